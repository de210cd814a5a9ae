/*
 * Drives a progress bar. now_value is kept between 0 and max_value and shown both as "now / max"
 * text and as a bar width scaled to max_bar_length. Start picks a per-frame routine from the
 * serialized mode, and Update runs it to swap the background sprite every interval. AddValue also
 * spawns a floating "+value" label, and OnMax fires when a change lands on max_value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScheduleBar : MonoBehaviour
{
    public Image scheduleBar;
    public Image scheduleBG; // 进度条对象
    public Text text; // 提示文本
    public Action OnMax;
    public GameObject pfbAddText;
    /// <summary>
    /// 闪烁条件
    /// </summary>
    [SerializeField]
    private EScheduleAnimate swtichColor;
    [SerializeField]
    private Sprite originColor;
    [SerializeField]
    private Sprite switchColor;
    [SerializeField]
    private float interval = 1f;
    private bool isOrigin = true;
    [SerializeField]
    private int max_bar_length; 
    [SerializeField]
    private int max_value; // 最大值
    private int now_value; // 当前值
    private float timecount;
    /// <summary>
    /// Chosen once in Start, so changing swtichColor later has no effect.
    /// </summary>
    Action Process;//缓存process函数
    void Start()
    {
        switch (swtichColor)
        {
            case EScheduleAnimate.NoAnimation:
                Process = () => { };
                break;
            case EScheduleAnimate.SwitchWhileZero:
                Process = () =>
                {
                    // Blinks only while the value is 0. Once it is positive, the original sprite
                    // is restored and blinking stops.
                    if (now_value > 0)
                    {
                        if (scheduleBG.sprite == switchColor)
                        {
                            scheduleBG.sprite = originColor;
                        }
                        return;
                    }
                    // timecount adds the frame time, so the sprite swaps roughly every interval
                    // seconds; with interval 1 that is about once a second.
                    timecount += Time.deltaTime;
                    if (timecount > interval)
                    {
                        timecount = 0;
                        isOrigin = !isOrigin;
                        scheduleBG.sprite = isOrigin ? originColor : switchColor;
                    }
                };
                break;
            case EScheduleAnimate.SwitchWhileOne:
                Process = () =>
                {
                    // Blinks while the value is below the maximum and stops at the maximum,
                    // keeping whichever sprite was showing.
                    if (now_value == max_value)
                    {
                        return;
                    }
                    timecount += Time.deltaTime;
                    if (timecount > interval)
                    {
                        timecount = 0;
                        isOrigin = !isOrigin;
                        scheduleBG.sprite = isOrigin ? originColor : switchColor;
                    }
                };
                break;
            default:
                break;
        }
    }
    void Update()
    {
        if (Process != null)
        {
            Process();
        }
    }
    // 增加now_value的值
    public void AddValue(int value)
    {
        var old = now_value;
        now_value += value;
        makeAddText(value.ToString());
        CheckValue(old);
        UpdateUI();
    }
    // 设定now_value的值
    public void SetValue(int value)
    {
        var old = now_value;
        now_value = value;
        CheckValue(old);
        UpdateUI();
    }
    // 设定max_value的值
    public void SetMaxValue(int value)
    {
        max_value = value;
        UpdateUI();
    }
    // 检测now_value和max_value的值
    void CheckValue(int oldValue)
    {
        // Clamps first; for example, with max 100, a value of 90 plus 20 becomes 100.
        if (now_value > max_value)
        {
            now_value = max_value;
        }
        else if (now_value < 0)
        {
            now_value = 0;
        }
        // OnMax fires only when the clamped value changed and equals the maximum. Going from 90 to
        // 100 fires it; adding 5 while already at 100 does not.
        if (oldValue != now_value && OnMax != null)
        {
            if (now_value == max_value)
            {
                OnMax();
            }
        }
    }
    // 更新UI
    void UpdateUI()
    {
        text.text = TextHelper.Clamp(now_value) + " / " + TextHelper.Clamp(max_value);
        // The width is now / max times max_bar_length; for example, 30 of 120 with a length of 400
        // gives 100. The height is kept.
        scheduleBar.GetComponent<RectTransform>().sizeDelta = new Vector2(now_value / (float)max_value * max_bar_length, scheduleBar.GetComponent<RectTransform>().sizeDelta.y);
    }
    void makeAddText(string text)
    {
        // The label is parented to the bar at unit scale, starts at (14, 56) and moves to (14,
        // 160) over 0.7 s, and destroyAnime is given a 0.6 s lifetime.
        var addText = Instantiate(pfbAddText, new Vector3(0, 0, 0), Quaternion.identity);
        addText.transform.SetParent(transform);
        addText.transform.localScale = new Vector3(1, 1, 1);
        addText.GetComponent<Text>().text = "+" + text;
        addText.GetComponent<destroyAnime>().setLifeTime(0.6f);
        addText.GetComponent<RectTransform>().anchoredPosition = new Vector2(14f, 56f);
        LeanTween.move(addText.GetComponent<RectTransform>(), new Vector2(14, 160), 0.7f);
    }
}

/*
 * Horizontal slider knob dragged along a 552-unit track centered on x = 0, clamped to -276..276
 * and held at anchored y = -85. barKind picks what it controls: 0 sets GM.touchDistance on
 * release, 1 sets BGM volume live during the drag, and 2 sets SE volume on release and plays a
 * confirmation sound. Each drag event first moves the knob with changePos and then derives the
 * value from the clamped anchored x. On release, the knob snaps to the position that the stored
 * value maps back to.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class config_bar : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public float original_Y;
    public int barKind;
    gameController GC;
    float x;

    /// <summary>
    /// Upper bound of touchDistance; the left end of the bar gives this value and the right end
    /// gives 0.
    /// </summary>
    float MAX_DISTANCE = 60;
    void Awake()
    {
        GameObject gc = GameObject.Find("gameController");
        GC = gc.GetComponent<gameController>();
    }

    public void OnBeginDrag(PointerEventData ped){
        // Only x ends up following the pointer, because changePos resets the anchored y to -85
        // right after placing the knob.
        original_Y = gameObject.GetComponent<RectTransform>().anchoredPosition.y;
    }

    //IDragHandlerのOnDragメソッドを実行　ドラッグ中に何度も呼ばれる
    public void OnDrag(PointerEventData ped)
    {
        changePos();

        //変化をすぐに反映させたいとき：
        switch(barKind){
            case 1:
                // Maps x from -276..276 to 0..1; for example, x = 0 gives (0+276)/552 = 0.5.
                GM.bgmVolume = (gameObject.GetComponent<RectTransform>().anchoredPosition.x+276)/552;
                GC.audioSourceBGM.volume = GM.bgmVolume;// ソースの音量を更新
            break;

        }
    }

    //IEndDragHandlerのOnEndDragメソッドを実行
    public void OnEndDrag(PointerEventData ped)
    {
        changePos();

        switch(barKind){
            case 0: setTouchDistance();
                    setPositionFromTouchDistance();
                    break;
            case 1: 
                GM.bgmVolume = (gameObject.GetComponent<RectTransform>().anchoredPosition.x+276)/552;

                setPositionFromData(GM.bgmVolume);
                GC.audioSourceBGM.volume = GM.bgmVolume;// ソースの音量を更新
                break;
            case 2: 
                GM.seVolume = (gameObject.GetComponent<RectTransform>().anchoredPosition.x+276)/552;

                setPositionFromData(GM.seVolume);
                GC.audioSource.volume = GM.seVolume;// ソースの音量を更新
                // Plays Enter at the newly set SE volume so the result can be heard.
                GC.PlaySE(SEType.Enter);
                break;



        }
            
    }

    /// <summary>
    /// Follows the mouse x in screen space, then fixes the anchored y at -85 and clamps the
    /// anchored x to ±276.
    /// </summary>
    void changePos(){
        transform.position = new Vector3(Input.mousePosition.x,original_Y,0);

        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(gameObject.GetComponent<RectTransform>().anchoredPosition.x,-85);
        if(gameObject.GetComponent<RectTransform>().anchoredPosition.x >= 276){
            gameObject.GetComponent<RectTransform>().anchoredPosition = (Vector3)new Vector3(276,gameObject.GetComponent<RectTransform>().anchoredPosition.y,0);
        }else if(gameObject.GetComponent<RectTransform>().anchoredPosition.x <= -276){
            gameObject.GetComponent<RectTransform>().anchoredPosition = (Vector3)new Vector3(-276,gameObject.GetComponent<RectTransform>().anchoredPosition.y,0);
        }
        
    }

    public void setTouchDistance (){
        Debug.Log ((this.gameObject.GetComponent<RectTransform>().anchoredPosition.x-276)/(-552)*MAX_DISTANCE);
        // Decreasing linear map: x = 276 gives 0, x = 0 gives 30, and x = -276 gives 60.
        GM.touchDistance = (this.gameObject.GetComponent<RectTransform>().anchoredPosition.x-276)/(-552)*MAX_DISTANCE;
    }
    public void setPositionFromTouchDistance () {
        Debug.Log ("touch Dis "+GM.touchDistance);
        // Inverse of setTouchDistance; for example, distance 30 gives 30/60*-552+276 = 0.
        this.gameObject.GetComponent<RectTransform>().anchoredPosition = (Vector3) new Vector3(GM.touchDistance/MAX_DISTANCE*-552+276,this.gameObject.GetComponent<RectTransform>().anchoredPosition.y,0);

    }

    public void setPositionFromData(float data){
        // Places the knob for a 0..1 value; for example, 0.25 gives 0.25*552-276 = -138.
        this.gameObject.GetComponent<RectTransform>().anchoredPosition = (Vector2) new Vector3(data*552-276,-85,0);
    }
}

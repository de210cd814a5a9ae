/*
 * Holds one reward of a given type and amount, and prepares in OnShow the effect of applying it.
 * The effect is not run here: IdleRewardPanel.ClickOK invokes OnShow for every listed reward when
 * the player confirms.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
public class IdleRewardData
{
    public EIdleRewardType type;
    public int value;
    public Action OnShow;
    public Action OnHide;
    public int EXP_PER_LEVEL = 100;//测试用
    public IdleRewardData(EIdleRewardType _type, int _value, IdleRewardPanel p_ui)
    {
        type = _type;
        value = _value;
        switch (type)
        {
            case EIdleRewardType.Money:
                // Money gets an empty action, so applying it changes nothing here.
                OnShow = () =>
                {
                };
                break;
            case EIdleRewardType.Loot:
                OnShow = () =>
                {
                    TraditionalEquip.Unlock(_value);
                };
                break;
            case EIdleRewardType.Exp:
                OnShow = () =>
                {
                    // The full Exp amount is added. The level panel opens only when the amount
                    // exceeds EXP_PER_LEVEL, and it uses the integer quotient; for example, 250
                    // gives 2.
                    GM.MyData.idledata.team_exp += _value;

                    if (EXP_PER_LEVEL < _value)//假设每级需求EXP_PER_LEVEL点经验值
                    {
                        p_ui.panelLevel.gameObject.SetActive(true);
                        p_ui.level_origin.text = GM.MyData.idledata.team_lv.ToString();
                        p_ui.level_now.text = GM.MyData.idledata.team_lv.ToString() + (_value / EXP_PER_LEVEL).ToString();//实际计算值
                    }
                }; 
                break;
            default:
                break;
        }
    }
}

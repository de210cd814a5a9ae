/*
 * Plays one fighter in the idle battle replay. Attack writes a text line to IdleBattle.stringlog
 * and queues animation steps on IdleBattle.actionlog. Hit then lowers HP at once and queues the
 * health bar change and, on death, DieDis, so the numbers change while the log is built and the
 * visuals follow later. init must run first because it finds the animators and picks the blood
 * prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class IdleChara : MonoBehaviour
{
    public GameObject Player;
    public float dodge_distance = 0.25f;
    public bool isMonster;
    #region 数据
    public IdleFightLog.EOwner Owner;
    public float HP = 100;
    public int ATK = 10;

	public HeartCounter heartCounter;
    public Animator animatorBody;
    public Animator animatorArm;
    public GameObject vfxLaunchCrit;
    public GameObject vfxCriticalHit;

    public GameObject bloodChina;
    public GameObject blood;
    public GameObject vfxDodge;
    public GameObject vfxBlook;

    public bool IsDead
    {
        get { return HP <= 0; }
    }
    public IdleEquipData bodyData;
    public int level;
    public IdleFightLog.EStandPosition pos;
    #endregion

	private GameObject pfbBlood;
   /// <summary>
   /// The arm animator is looked up under this object's body/arm first, then under Player's
   /// body/right/arm; if neither exists animatorArm keeps its inspector value, which the attack
   /// steps check for null.
   /// </summary>
   public void init()
	{
        animatorBody=this.Player.transform.Find("body").GetComponent<Animator>();
        if (this.transform.Find("body/arm"))  //传统宠物刚好用不上右手  
        {
            animatorArm= this.transform.Find("body/arm").GetComponent<Animator>();
        }
        else if (this.Player.transform.Find("body/right/arm"))  //机器人奴隶
        {
            animatorArm = this.Player.transform.Find("body/right/arm").GetComponent<Animator>();
        }

		// pfbBlood is used by HitDis for non-critical hits, so init has to run before them.
		if (GM.CHINESE)
			pfbBlood = bloodChina;
		else
			pfbBlood = blood;
    }

	static public float GetHP(IdleBodyCsvData body, int level)
	{
        // Example: HP_0 100, HP_G 20, level 10 gives 100 + 1.6289 × 20 = 132.58, rounded to 133.
        return Mathf.RoundToInt(1 * body.HP_0 + Mathf.Pow(1.05f, level) * body.HP_G);
	}

    public float GetHPMax()
    {
        float hp = 1;
        float hpGorw = 0;
        // The last Hp and HpGrow entries win; without them hp stays 1 and growth 0, giving a
        // maximum of 1.
        foreach (var item in this.bodyData.attribute)
        {
            if (item.type == EIdleEquipAttType.Hp)
                hp = item.value;
            if (item.type == EIdleEquipAttType.HpGrow)
                hpGorw = item.value;
        }
        return Mathf.RoundToInt(hp + Mathf.Pow(1.05f, level) * hpGorw);
    }
    /// <summary>
    /// 攻击
    /// </summary>
    public void Attack(IdleChara target, IdleFightLog.LogItem fight_effect)
    {
        IdleBattle.stringlog += Owner + string.Format("的{0} 进攻 - ", pos);
        AttackDis(target, fight_effect);
        target.Hit(fight_effect);
    }
    /// <summary>
    /// Queues three steps on actionlog with first arguments 0, 0.1 and 0.1: raise the prepare state
    /// with the crit launch effect, swing, then clear both states and play the target's hit
    /// effects; Interval(0.2) follows.
    /// </summary>
    public void AttackDis(IdleChara target, IdleFightLog.LogItem fight_effect)
    {
        
        IdleBattle.actionlog.Add(0, () => {
            if (this.animatorArm!= null)
        {
            animatorArm.SetBool("isPrepare",true);
        }
        animatorBody.SetBool("isPrepare", true);
            if (fight_effect.IsCrit)
            {
                Instantiate(vfxLaunchCrit, transform.position + new Vector3(0,1.9f,0), Quaternion.identity);
            }
            });
        IdleBattle.actionlog.Add(0.1F, () => {
            AudioHelper.Attack();
            if (this.animatorArm != null)
            {
                animatorArm.SetBool("isAttack", true);
            }
            animatorBody.SetBool("isAttack", true);
            });
        IdleBattle.actionlog.Add(0.1f, () => {
            if (this.animatorArm != null)
            {
                animatorArm.SetBool("isPrepare", false);
            }
            if (this.animatorArm != null)
            {
                animatorArm.SetBool("isAttack", false);
            }
            animatorBody.SetBool("isAttack", false);
            animatorBody.SetBool("isPrepare", false);
            // The target's hit effects are started from this attacker's last step, not from the
            // target's Hit.
            target.HitDis(fight_effect);
        });
        
        IdleBattle.actionlog.Interval(0.2F);
    }

	/// <summary>
	/// 被攻击
	/// </summary>
	public void Hit(IdleFightLog.LogItem fight_effect)
    {
        // HP is clamped at 0, and the HP == 0 test below then catches a killing blow even when the
        // log item's IsDead is false.
        HP -= (float)fight_effect.damage;
        if (HP < 0)
            HP = 0;

        // nHP captures this hit's value for the queued lambda: two 30 damage hits on 100 HP queue
        // 70 then 40, even though HP is already 40 when both run.
        float nHP;
        nHP = HP;

        // The damage line needs bodyData for GetHPMax, so it is left out without it.
        if (this.bodyData != null)
        {
            IdleBattle.stringlog += string.Format("{0}的{1} 受到 {2} 点伤害,剩余血量 {3} / {4}\r\n", Owner, pos, fight_effect.damage, HP, GetHPMax());
        }
        IdleBattle.actionlog.Add(0, () => {
            this.heartCounter.SetHealth(nHP);
            });
        if (fight_effect.IsDead || HP == 0)
        {
            IdleBattle.stringlog.TrimEnd('\r', '\n');
            IdleBattle.stringlog += string.Format("{0}的{1}战死。\r\n", Owner, pos);
            IdleBattle.actionlog.Add(0, this.DieDis, EIdleCharaState.Dead);
        }
    }

    [ContextMenu("假死")]
    public void DieDis()
    {
        if (isMonster)
        {
            DestroyImmediate(Player.GetComponent<Animator>());
            AudioHelper.MstDie();
        }
        else
        {
            AudioHelper.HumDie();
        }
        LeanTween.scale(Player, new Vector3(1.3f, 0.1f, 1.3f), 0.3f).setDelay(0.1f).setEase(LeanTweenType.linear);
    }
    public void HitDis(IdleFightLog.LogItem fight_effect)
    {
        if (!fight_effect.IsDodge)
        {
            // Block and crit are not exclusive: a blocked crit shows both effects, a blocked
            // non-crit shows the block effect and blood.
            if (fight_effect.IsBlock)
            {
            
                Instantiate(vfxBlook, transform.position + new Vector3(0, 0.7f, -1), Quaternion.identity);
                AudioHelper.BlockHit();
            }

            if (fight_effect.IsCrit)
            {
                AudioHelper.CrtiHit();
                Instantiate(vfxCriticalHit, transform.position + new Vector3(0, 0.7f, 0), Quaternion.identity);
            }
            else
            {
                Instantiate(pfbBlood, new Vector3(transform.position.x, 2, transform.position.z), Quaternion.Euler(0, 180, 0));
            }
        }
        else
        {
            AudioHelper.Hit();
            Vector3 startpos = transform.position;
            LeanTween.value(-1, 1, 0.5f).setOnUpdate((float val) => {
                // val runs from -1 to 1, so the offset is 0 at both ends and peaks at val 0; with
                // dodge_distance 0.25 the fighter moves 0.25 along world right and returns to
                // startpos.
                transform.position = startpos + (1 - Mathf.Abs(val)) * Vector3.right * dodge_distance;
            }).setEase(LeanTweenType.easeInOutQuart);
        }
    }
    public void FaceToRight()
    {
        Player.transform.localRotation = Quaternion.Euler(0, 90, 0);
    }
    public void FaceToLeft()
    {
        Player.transform.localRotation = Quaternion.Euler(0, -90, 0);
    }
}

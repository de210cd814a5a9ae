/*
 * Keeps a three-bit category mask (weapon 1, shield 2, body 4). The market UI toggles the mask,
 * and the code reads it back either as a comma-separated search argument or as a yes/no match for
 * one avatar type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class AvatarMarketFilter {

    //枚举类型
    public const int FilterAll = 7;//7的二进制为0111
    public uint Weapon = 1;
    public uint Shield = 2;
    public uint Body = 4;

    int nowFilt = FilterAll;

    public void Init() {
        this.nowFilt = AvatarMarketFilter.FilterAll;

    }

    public void ChangeType(int t) {
        nowFilt ^= t;
    }

    /// <summary>
    /// Toggles bit t but never leaves the mask empty. If the toggle clears the last bit, every
    /// other category is switched on instead. Example: mask 1 with t = 1 gives 0, so the mask
    /// becomes 7 ^ 1 = 6 (shield and body).
    /// </summary>
    public void ChangeTypeWithoutZero(int t) {
        this.nowFilt ^= t;
        if (nowFilt == 0) {
            this.nowFilt = FilterAll ^ t;
        }
    }

    public bool IsZero() {
        return nowFilt == 0;
    }

    public void SetFiltMask(int t) {
        this.nowFilt = t;
    }
    public bool IsWeaponOn() {
        return (this.nowFilt & Weapon) != 0;
    }

    public bool IsShieldOn() {
        return (this.nowFilt & Shield) != 0;
    }

    public bool IsBodyOn() {
        return (this.nowFilt & Body) != 0;
    }

    /// <summary>
    /// Maps set bits to indices in weapon, shield, body order. Mask 5 gives "0,2"; mask 0 gives an
    /// empty string.
    /// </summary>
    public string GetSearchUrlArgu() {
        List<string> argu = new List<string>();
        if (IsWeaponOn()) {
            argu.Add("0");
        }
        if (IsShieldOn()) {
            argu.Add("1");
        }
        if (IsBodyOn()) {
            argu.Add("2");
        }
        return String.Join(",", argu.ToArray());
    }

    /// <summary>
    /// Unknown type ids log a warning and never match.
    /// </summary>
    public bool IsMatchType(int avatar_type) {
        if (avatar_type == AvatarType.SWORD) {
            return IsWeaponOn();
        } else if (avatar_type == AvatarType.SHIELD) {
            return IsShieldOn();
        } else if (avatar_type == AvatarType.BODY) {
            return IsBodyOn();
        } else {
            Debug.LogWarning("出现了意料之外的装扮类型ID");
            return false;
        }
    }
}

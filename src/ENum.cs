/// <summary>
/// Declares the enumerations of the idle game part: quest kinds, arena and quest reward kinds,
/// attack target order, equipment attribute kinds, and idle and character states. The IdleFightLog
/// namespace adds EOwner and EStandPosition, which the fight log types use to mark a side and a
/// slot.
/// </summary>
public enum EIdleQuest
{
    游玩迷宫一定次数 = 1,
    提交装扮一定次数 = 2,
    提交迷宫一定次数 = 3,
    迷宫通关一定次数 = 4,
    购买装扮次数 = 5,
}

public enum EIdleArenaRewardType
{
    None = 0,
    Gold = 1,
    Diamond = 2,
    Avatar = 3,
}
public enum EIdleAttackTarget
{
    FrontFirst = 0,
    MiddleFirst = 1,
    BackFirst = 2,
}


public enum EIdleRewardType
{
    Money = 1,
    Diamond = 2,
    Exp = 3,
    Weapon = 4,
    Shield = 5,
    Body = 6,
    Loot = 7,
}
public enum EIdleEquipAttType
{
    Crit,   //暴击
    Accu,   //命中
    Block,  //格挡
    Dodge,  //闪避
    Toughness, //硬度
    Hp,
    HpGrow,
    Locked,   //強制攻撃期間（同型敵優先指定）
    Attack,
    AttackGrow,
    Defence,
    DefenceGrow,
    Position,
    Target,
    /// <summary>
    /// None is declared last, so its implicit value is 14, not 0.
    /// </summary>
    None,
}
public enum EIdleState
{
    Idle,
    BossFight,
    Moving,
}

public enum EIdleCharaState
{
    Normal,
    Dead,
}
public enum EIdleQuestRewardType
{
    /// <summary>
    /// Money is set to 1, so Diamond, Equip and StaminaPotion take 2, 3 and 4 in order.
    /// </summary>
    Money=1,
    Diamond,
    Equip,
    StaminaPotion,
}

namespace IdleFightLog
{
public enum EOwner
{
    /// <summary>
    /// Implicit values: Player = 0, Enemy = 1, none = 2.
    /// </summary>
    Player,
    Enemy,
    none
}
public enum EStandPosition
{
    /// <summary>
    /// Implicit values: Front = 0, Middle = 1, Back = 2, none = 3.
    /// </summary>
    Front,
    Middle,
    Back,
    none
}
}

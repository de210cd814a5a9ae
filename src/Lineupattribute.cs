using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 角色的属性
/// </summary>
public class Lineupattribute
{
    /// <summary>
    /// 战斗属性
    /// </summary>
    public AvatarAttribute Attributes { get; set; }

    /// <summary>
    /// 身体ID
    /// </summary>
    public string Body { get; set; }

    /// <summary>
    /// 武器ID
    /// </summary>
    public string Sword { get; set; }

    /// <summary>
    /// 盾牌ID
    /// </summary>
    public string Shield { get; set; }

    /// <summary>
    /// Attributes start as a fresh object so they are never null.
    /// </summary>
    public Lineupattribute()
    {
        Attributes = new AvatarAttribute();
    }
}

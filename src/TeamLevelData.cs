/// <summary>
/// Team level row giving the Exp tied to each Level.
/// </summary>
public class TeamLevelData : BaseCsvData
{
    /// <summary>
    /// Level字段
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// Exp字段
    /// </summary>
    public int Exp { get; set; }

}

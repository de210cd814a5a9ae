using UnityEngine;

/// <summary>
/// Row of the config table; Description and Argument are both kept as raw strings.
/// </summary>
public class ConfigCsvData : BaseCsvData
{
    /// <summary>
    /// Description
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Argument
    /// </summary>
    public string Argument { get; set; }
}

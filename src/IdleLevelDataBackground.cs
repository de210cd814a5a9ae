/*
 * Background rows hold sixteen chip values, C1 to C16, which Chip reads by zero-based index. The
 * front and back classes add nothing, so both tables share this layout and differ only by type.
 */
using UnityEngine;

public class BaseBackgroundCsvData : BaseCsvData
{
    /// <summary>
    /// Index 0 reads C1 and index 15 reads C16; any index outside 0 to 15, negative ones included,
    /// returns 0 rather than throwing, so a caller cannot tell an out-of-range index from a stored
    /// 0.
    /// </summary>
    public int Chip(int index)
    {
        switch (index)
        {
            case 0:
                return C1;
            case 1:
                return C2;
            case 2:
                return C3;
            case 3:
                return C4;
            case 4:
                return C5;
            case 5:
                return C6;
            case 6:
                return C7;
            case 7:
                return C8;
            case 8:
                return C9;
            case 9:
                return C10;
            case 10:
                return C11;
            case 11:
                return C12;
            case 12:
                return C13;
            case 13:
                return C14;
            case 14:
                return C15;
            case 15:
                return C16;
            default:
                return 0;
        }
    }

    public int C1 { get; set; }

    public int C2 { get; set; }

    public int C3 { get; set; }

    public int C4 { get; set; }

    public int C5 { get; set; }

    public int C6 { get; set; }

    public int C7 { get; set; }

    public int C8 { get; set; }

    public int C9 { get; set; }

    public int C10 { get; set; }

    public int C11 { get; set; }

    public int C12 { get; set; }

    public int C13 { get; set; }

    public int C14 { get; set; }

    public int C15 { get; set; }

    public int C16 { get; set; }
}

public class IdleLevelBackgroundCsvDataFront : BaseBackgroundCsvData
{
}

public class IdleLevelBackgroundCsvDataBack : BaseBackgroundCsvData
{
}

/*
 * Plain property holders with no logic. In the unit type, amounts such as num and send_num are
 * kept as strings, which is how TestRequest fills them.
 */
using System.Security.Cryptography;

public class MidasMpInfo
{
    public int ret { get; set; }

    public string type { get; set; }

    public string msg { get; set; }
}

public class MidasMpInfoUnit
{
    public string num { get; set; }

    public string send_rate { get; set; }

    public string send_num { get; set; }

    public string send_type { get; set; }

    public int send_ext { get; set; }
}

/*
 * Converts between DateTime values and whole seconds or days since the Unix epoch; the casts to
 * long drop fractions, so 90.9 seconds becomes 90.
 */
using System;

public class timeUtil
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    public static long getUnixTime(DateTime dateTime)
    {
        return (long)(dateTime - UnixEpoch).TotalSeconds;
    }

    public static DateTime getDateTime(long unixTime)
    {
        return UnixEpoch.AddSeconds(unixTime);
    }

    public static long getDays(DateTime dateTime)
    {
        return (long)(dateTime - UnixEpoch).TotalDays;
    }
}

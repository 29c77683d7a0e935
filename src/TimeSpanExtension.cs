/*
 * Formats a TimeSpan from a simple pattern. The format is lowercased and split into runs of
 * letters and runs of other characters. Each run starting with d, h, m, s or f becomes that
 * component, zero-padded to the run's length, and every other run is copied as it stands. For
 * example, "hh:mm:ss" on 1 h 2 m 3 s gives "01:02:03".
 */
using System;
using System.Text.RegularExpressions;

public static class TimeSpanExtension
{
    public static string ToString(this TimeSpan ts, string format)
    {
        string formatL = format.ToLower();

        // The alternation splits "hh:mm" into "hh", ":" and "mm"; an unbroken run such as "hms"
        // stays one token and is formatted as hours at width 3.
        Regex r = new Regex("[a-z]+|[^a-z]+");

        string ret = string.Empty;
        MatchCollection collection = r.Matches(formatL);
        foreach(Match match in collection)
        {
            int mlt = match.Value.Length;
            string bit = new string('0', mlt);

            switch(match.Value[0])
            {
                case 'd':
                    ret += ts.Days.ToString(bit);
                    break;
                case 'h':
                    ret += ts.Hours.ToString(bit);
                    break;
                case 'm':
                    ret += ts.Minutes.ToString(bit);
                    break;
                case 's':
                    ret += ts.Seconds.ToString(bit);
                    break;
                case 'f':
                    // Takes the fractional seconds and scales them by 10 to the run's length: "ff"
                    // on 1.257 s gives 25.7, which the "00" format rounds to "26".
                    double ms = ts.TotalSeconds - (int)ts.TotalSeconds;
                    ms *= Math.Pow(10d, match.Value.Length);
                    ret += ms.ToString(bit);
                    break;
                default:
                    ret += match.Value;
                    break;
            }
        }

        return ret;
    }
}

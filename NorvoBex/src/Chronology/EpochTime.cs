/*
 * Converts between epoch-relative millisecond offsets and formatted local times, and parses
 * integers from byte buffers. Every time method works from the local-time epoch that the static
 * constructor sets once.
 */
namespace Chronology
{
  using System;
  using System.Text;
  class EpochTime
  {
    internal static DateTime UnixEpoch;
    internal static string FormatOffset(double milliseconds)
    {
      // The epoch is converted back to UTC, the offset is added there, and the result is turned
      // back into local time; for example, 1000 ms formats as one second past the epoch.
      return UnixEpoch.ToUniversalTime().AddMilliseconds(milliseconds).ToLocalTime().ToString(StringTable.StringTable.GetString2(70238));
    }
    internal static double GetMillisecondFraction(DateTime time)
    {
      return time.AddMilliseconds((double)(-(double)UnixEpoch.Millisecond)).Millisecond;
    }
    internal static double ParseMillisecondOffset(string value)
    {
      return UnixEpoch.Millisecond + Convert.ToDouble(value);
    }
    internal static int ParseIntSegment(byte[] data, int offset, int length)
    {
      return int.Parse(Encoding.Default.GetString(data, offset, length));
    }
    internal static int ParseInt(byte[] data)
    {
      return int.Parse(Encoding.Default.GetString(data));
    }
    public EpochTime()
    {
    }
    static EpochTime()
    {
      UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).ToLocalTime();
    }
  }
}

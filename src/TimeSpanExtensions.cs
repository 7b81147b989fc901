using System;

namespace solbeBex.Utility.Extensions
{
  public static class TimeSpanExtensions
  {
    // Shows a time as m:ss under an hour and as h:mm:ss from an hour on.
    public static string ToHHMMSS(this TimeSpan time)
    {
      return time.TotalHours >= 1 ? (int)time.TotalHours + time.ToString(@"\:mm\:ss") : time.ToString(@"m\:ss");
    }
  }
}

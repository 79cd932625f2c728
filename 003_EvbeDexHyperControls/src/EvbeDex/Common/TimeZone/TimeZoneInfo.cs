using System;

namespace EvbeDex.Common.TimeZone
{
    /// <summary>
    /// A time zone that times are shown in.
    /// </summary>
    public class TimeZoneInfo
    {
        private readonly System.TimeZoneInfo _zone;

        public TimeZoneInfo(System.TimeZoneInfo zone)
        {
            _zone = zone;
        }

        public DateTime ConvertFromUtc(DateTime utc)
        {
            return System.TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), _zone);
        }
    }

    public static class TimeZoneImporter
    {
        /// <summary>
        /// The server's time zone.
        /// </summary>
        public static TimeZoneInfo GetCurrentTimeZone()
        {
            return new TimeZoneInfo(System.TimeZoneInfo.Local);
        }
    }
}

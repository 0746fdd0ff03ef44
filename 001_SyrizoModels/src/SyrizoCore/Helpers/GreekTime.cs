namespace SyrizoCore.Helpers
{
    /// <summary>
    /// Conversions between Greek local time (Europe/Athens, with daylight saving) and UTC.
    /// </summary>
    public static class GreekTime
    {
        private static readonly TimeZoneInfo Athens = TimeZoneInfo.FindSystemTimeZoneById("Europe/Athens");

        /// <summary>A value already marked UTC comes back unchanged.</summary>
        public static DateTime ToUtc(this DateTime greekTime)
        {
            if (greekTime.Kind == DateTimeKind.Utc) return greekTime;
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(greekTime, DateTimeKind.Unspecified), Athens);
        }

        public static DateTime FromUtc(this DateTime utcTime)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc), Athens);
        }
    }
}

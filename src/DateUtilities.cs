using System.Globalization;

namespace com.albedex.velmevex
{
    /// <summary>
    /// Date helpers shared by the entities, the requests and the pages: every date the app parses,
    /// formats or compares is read in the Gregorian calendar, whatever the device's calendar is.
    /// </summary>
    public static class DateUtilities
    {
        static readonly GregorianCalendar gregorian = new GregorianCalendar();

        static readonly string[] formats = { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy/MM/dd", "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss" };

        /// <summary>
        /// The invariant culture with ISO 8601 weeks: Monday first, week 1 holds the first Thursday.
        /// </summary>
        public static readonly IFormatProvider InvariantCultureWithIso8601 = CreateIso8601Culture();

        static CultureInfo CreateIso8601Culture()
        {
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.Calendar = gregorian;
            culture.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Monday;
            culture.DateTimeFormat.CalendarWeekRule = CalendarWeekRule.FirstFourDayWeek;
            return culture;
        }

        public static DateTime ConvertToGregorianCalendar(DateTime date)
        {
            return new DateTime(gregorian.GetYear(date), gregorian.GetMonth(date), gregorian.GetDayOfMonth(date),
                date.Hour, date.Minute, date.Second, date.Millisecond, gregorian, date.Kind);
        }

        public static DateTime ParseGregorianCalendar(string text)
        {
            if (DateTime.TryParseExact(text, formats, InvariantCultureWithIso8601, DateTimeStyles.AllowWhiteSpaces, out DateTime date))
                return date;
            return DateTime.Parse(text, InvariantCultureWithIso8601);
        }

        /// <summary>The given weekday on or before the date.</summary>
        public static DateTime BackTo(DayOfWeek dayOfWeek, DateTime date)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek - (int)dayOfWeek + 7) % 7));
        }

        /// <summary>The given weekday on or after the date.</summary>
        public static DateTime ForwardTo(DayOfWeek dayOfWeek, DateTime date)
        {
            return date.Date.AddDays(((int)dayOfWeek - (int)date.DayOfWeek + 7) % 7);
        }

        public static DateTime LastDateInMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }

        public static string GetOnlyDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", InvariantCultureWithIso8601);
        }

        /// <summary>The school year runs from 1 September to 31 August.</summary>
        public static DateTime GetStartDateScholarYear(DateTime date)
        {
            return new DateTime(date.Month >= 9 ? date.Year : date.Year - 1, 9, 1);
        }

        public static DateTime GetLastDateScholarYear(DateTime date)
        {
            return GetStartDateScholarYear(date).AddYears(1).AddDays(-1);
        }
    }
}

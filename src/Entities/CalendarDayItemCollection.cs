namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// The calendar cells in display order, Monday of the first week to Sunday of the last.
    /// </summary>
    public class CalendarDayItemCollection : List<CalendarDayItem> {
    }
}

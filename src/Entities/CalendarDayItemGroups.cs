namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// The calendar cells looked up by day; the time of day is ignored.
    /// </summary>
    public class CalendarDayItemGroups {
        Dictionary<string, CalendarDayItem> items = new Dictionary<string, CalendarDayItem>();

        public CalendarDayItem this[DateTime date] {
            get { return items[DateUtilities.GetOnlyDate(date)]; }
        }

        public bool ContainsDate(DateTime date) {
            return items.ContainsKey(DateUtilities.GetOnlyDate(date));
        }

        public void AddItem(CalendarDayItem item) {
            items.Add(DateUtilities.GetOnlyDate(item.Date), item);
        }

        public void Clear() {
            items.Clear();
        }
    }
}

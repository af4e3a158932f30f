/*
 * Fills a calendar cell's day label from its bound item each time the binding context changes to a
 * CalendarDayItem.
 */
using com.albedex.velmevex.Entities;

namespace com.albedex.velmevex.ViewCells;

public partial class viewCellCalendarDay : ViewCell
{
	public viewCellCalendarDay()
	{
		InitializeComponent();
        BindingContextChanged += ViewCellCalendarDay_BindingContextChanged;
    }

    private void ViewCellCalendarDay_BindingContextChanged(object sender, EventArgs e)
    {
        // Any other context, including null, leaves the previous label text unchanged.
        if (BindingContext is CalendarDayItem)
        {
            var day = (CalendarDayItem)BindingContext;
            lblDay.Text = day.Date.ToString();
        }
    }
}

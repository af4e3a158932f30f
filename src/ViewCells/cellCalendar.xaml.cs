/*
 * A calendar cell view that raises its own Tapped event when tapped anywhere on it, and shifts the
 * top margin of ellip to show focus.
 */
namespace com.albedex.velmevex.ViewCells;

public partial class cellCalendar : ContentView
{
	#region Events
	public event EventHandler Tapped;
	TapGestureRecognizer cellTap = new TapGestureRecognizer();
	#endregion

	public cellCalendar()
	{
		InitializeComponent();

		this.GestureRecognizers.Add(cellTap);
		cellTap.Tapped += CellTap_Tapped;
	}

	private void CellTap_Tapped(object sender, EventArgs e)
	{
		string parentPageName = GetParentPageName(base.Parent);
		Tapped?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Climbs the Parent chain recursively, returning the type name of the first Page found, or
	/// null if none is found.
	/// </summary>
	private string GetParentPageName(Element parent)
	{
		if (parent is Page)
		{
			var page = parent as Page;
			return page.GetType().Name;
		}
		else if (parent != null)
		{
			return GetParentPageName(parent.Parent);
		}else
			return null;
	}

	public void LostFocus()
	{
		ellip.Margin = new Thickness(0, -7, 0, 0);
	}

	/// <summary>
	/// A top margin of -5 sits ellip 2 units lower than the -7 set by LostFocus.
	/// </summary>
	public void Focus()
	{
		ellip.Margin = new Thickness(0, -5, 0, 0);
	}
}

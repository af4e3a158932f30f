/*
 * Backs a page header with a title, a back image and an info image, wired to tap recognizers in
 * the constructor. Tapping back logs an analytics event under the enclosing page's type name and
 * pops the navigation stack. Tapping info logs the same way and raises InfoClicked.
 */
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.mobile.Logs;


namespace com.albedex.velmevex.ViewCells;
[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class viewHeaderMenu : ContentView
{
    Element pParentPage = null;
    public event EventHandler InfoClicked;
    TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();
    TapGestureRecognizer imgInfo_tap = new TapGestureRecognizer();

    public viewHeaderMenu()
	{
		InitializeComponent();
        // Must follow InitializeComponent, which creates imgBack and imgInfo.
        AttachEvents();
	}

    private void AttachEvents()
    {
        imgBack.GestureRecognizers.Add(imgBack_tap);
        imgBack_tap.Tapped += btnBack_Clicked;

        imgInfo.GestureRecognizers.Add(imgInfo_tap);
        imgInfo_tap.Tapped += btnInfo_Clicked;
    }

    private void btnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(GetParentPageName(this.Parent), "imgBack", UserEventType.user_action);
        Navigation.PopAsync();
    }

    private void btnInfo_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(GetParentPageName(this.Parent), "imgInfo", UserEventType.user_action);
        InfoClicked?.Invoke(this, EventArgs.Empty);
    }
    public string Title
    {
        get
        {
            return lblTitle.Text;
        }
        set
        {
            lblTitle.Text = value;
        }
    }
    /// <summary>
    /// Walks up the Parent chain until it finds a Page and returns its type name. For example, a
    /// header inside a Grid on a ContentPage subclass yields that subclass's name. With no Page
    /// ancestor it returns null.
    /// </summary>
    private string GetParentPageName(Element parent)
    {
        // Check if the current element is a Page
        if (parent is Page page)
        {
            return page.GetType().Name;
        }
        // If there's a parent, recursively check it
        else if (parent != null)
        {
            return GetParentPageName(parent.Parent);
        }
        // If we get here, no Page was found
        return null;
    }
}

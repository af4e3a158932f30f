/*
 * Modal page hosting a web view: the constructor wires the close button and navigation events,
 * then stores the URL. Each navigation step's URL is written to the console, and closing logs a
 * user action before popping the page off the modal stack.
 */
namespace com.albedex.velmevex.Views.WebViewFiles;

public partial class WebViewShowFile
{
	#region private members
	private string _url;

    #endregion

    #region constructor
    public WebViewShowFile(string url)
	{
		InitializeComponent();
        // Must follow InitializeComponent, which creates btnClose and webMain; subscribing earlier
        // would dereference null controls.
        AttachEvents();
        this._url = url;
	}
	#endregion

	#region events
	private void AttachEvents()
	{
		this.btnClose.Clicked += this.btnClose_Clicked;
        this.webMain.Navigating += webMain_Navigating;
        this.webMain.Navigated += webMain_Navigated;
	}
	private void webMain_Navigated(object sender, Microsoft.Maui.Controls.WebNavigatedEventArgs e)
	{
        Console.WriteLine("*** NAVIGATED: " + e.Url);
    }
    private void btnClose_Clicked(object sender, EventArgs e)
	{
		// Logged before the pop so the action is recorded while the page is still shown.
		mobile.Logs.HonestlyticsManager.RegisterEvent("WebViewShowFile", "btnClose", mobile.Logs.Entities.UserEventType.user_action);
		this.Navigation.PopModalAsync();
	}
	private async void webMain_Navigating(object sender, Microsoft.Maui.Controls.WebNavigatingEventArgs e)
	{
        Console.WriteLine("*** NAVIGATING : " + e.Url);
    }
	#endregion
}

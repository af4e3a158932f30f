/*
 * Shows one access-delegate row. Each button logs a user action against the type name of the page
 * that contains the row, then passes the bound delegate to the application object to update or
 * delete it. A workspace flag, read once in the constructor, decides whether the row offers edit
 * and delete or only detail.
 */
namespace com.albedex.velmevex.ViewCells;

public partial class rowDelegate : ContentView
{
	public rowDelegate()
	{
		InitializeComponent();
        AttachEvents();

        // The flag is read only at construction, so changing it later does not alter rows already
        // built. When adding is off, only the detail button is shown.
        if (!Core.APPWorkSpace.AbilitaAggiuntaDelegati)
        {
            btnEditDelegate.IsVisible = false;
            btnDeleteDelegate.IsVisible = false;
            btnDetailDelegate.IsVisible = true;
        }
        else
        {
            btnEditDelegate.IsVisible = true;
            btnDeleteDelegate.IsVisible = true;
            btnDetailDelegate.IsVisible = false;
        }

    }

    private void AttachEvents()
    {
        btnEditDelegate.Clicked += BtnEditDelegate_Clicked;
        btnDeleteDelegate.Clicked += BtnDeleteDelegate_Clicked;
        btnDetailDelegate.Clicked += BtnDetailDelegate_Clicked;
    }

    private void BtnDeleteDelegate_Clicked(object sender, EventArgs e)
    {
        mobile.Logs.HonestlyticsManager.RegisterEvent(GetParentPageName(Parent), "btnDeleteDelegate", mobile.Logs.Entities.UserEventType.user_action);
        // The delegate is taken from the edit button's binding context, which it inherits from the
        // row. It is therefore read the same way whichever button was pressed, and is null if the
        // context is not a DelegatoAccesso.
        var delegato = btnEditDelegate.BindingContext as HTTP.DelegatoAccesso;
        (Application.Current as com.albedex.velmevex.mobile.App).DeleteDelegatoAccesso(delegato);

    }

    private void BtnDetailDelegate_Clicked(object sender, EventArgs e)
    {
        // Detail uses the same update call as edit; only the logged event name differs.
        mobile.Logs.HonestlyticsManager.RegisterEvent(GetParentPageName(Parent), "btnDetailDelegate", mobile.Logs.Entities.UserEventType.user_action);
        var delegato = btnEditDelegate.BindingContext as HTTP.DelegatoAccesso;
        (Application.Current as com.albedex.velmevex.mobile.App).UpdateDelegatoAccesso(delegato);
    }

    private void BtnEditDelegate_Clicked(object sender, EventArgs e)
    {
        mobile.Logs.HonestlyticsManager.RegisterEvent(GetParentPageName(Parent), "btnEditDelegate", mobile.Logs.Entities.UserEventType.user_action);
        var delegato = btnEditDelegate.BindingContext as HTTP.DelegatoAccesso;
        (Application.Current as com.albedex.velmevex.mobile.App).UpdateDelegatoAccesso(delegato);
    }

    /// <summary>
    /// Climbs the parent chain until it reaches a Page and returns that page's type name. Returns
    /// null when no Page ancestor exists, for example while the row is detached.
    /// </summary>
    private string GetParentPageName(Element parent)
    {
        if (parent is Page page)
            return page.GetType().Name;
        if (parent != null)
            return GetParentPageName(parent.Parent);
        return null;
    }

}

/*
 * Displays one communication's subject, decoded text and date, read from a static field that
 * callers set before the page appears.
 */
namespace com.albedex.velmevex.Views;


public partial class CommunicationDetailPage : ContentPage
{
    /// <summary>
    /// Shared by every instance and must be non-null before OnAppearing runs.
    /// </summary>
    public static Entities.CommunicationItem SelectedCommunication;
    public CommunicationDetailPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
        AttachEvents();
    }
    
    private void AttachEvents()
    {
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

        lblTitle.Text = SelectedCommunication.Subject;
        // HtmlDecode turns entities such as &amp; back into plain characters.
        lblText.Text = System.Web.HttpUtility.HtmlDecode(SelectedCommunication.Text);
        lblDate.Text = SelectedCommunication.CreationDateSTR;
    }
}

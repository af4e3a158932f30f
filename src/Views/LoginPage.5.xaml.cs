using com.albedex.velmevex.mobile.VelmeVex;
using com.albedex.velmevex.mobile.Utils;
#if ANDROID
using Com.Albedex.Velmevex.Xamarin.Droid;
#endif

namespace com.albedex.velmevex.Views;

public partial class LoginPage : ContentPage
{
	private LoginViewModel? MyContext;

	public LoginPage()
	{
		InitializeComponent();

		InitializeContext();
        MyContext?.LoginCommand.Execute(null);
    }

    MatomoMauiManager? _matomoMauiManager;

    protected override void OnAppearing()
    {
        AppVersionLabel.Text = $"v{Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString} ({Microsoft.Maui.ApplicationModel.AppInfo.Current.BuildString})";

        base.OnAppearing();

        _matomoMauiManager = MatomoMauiManager.GetInstance();
        _matomoMauiManager.TrackScreen(this);

	}

	private async void InitializeContext()
    {
		var dataToken = await UserDataToken.Instance;
        var apiKey = "";
		if (dataToken.Impiegato != null) apiKey = dataToken.ApiKey;
		if (this.MyContext == null) this.MyContext = new LoginViewModel(this, apiKey);

		this.BindingContext = this.MyContext;

        MyContext.PopupService = new PopupService(this.Navigation);
    }

}

public class LoginPageTemplateSelector : DataTemplateSelector
{
    public DataTemplate Template { get; set; }
    public DataTemplate TemplateWainting { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is not LoginButton button) return this.Template;

        return button.IsLoading ? this.TemplateWainting : this.Template;
    }
}

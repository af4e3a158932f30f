/*
 * A header for the change-password screen holds a title and a back image. Tapping back logs the
 * tap, then chooses between navigating back and logging out. It decides by reading static
 * APPWorkSpace flags that record how the screen was reached, and it clears the flag it acts on.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using System;
using Microsoft.Maui.Graphics;

namespace com.albedex.velmevex.ViewCells;

public partial class viewHeaderChangePassword : ContentView
{
    Element pParentPage;

    TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();

    public viewHeaderChangePassword()
    {

       
        InitializeComponent();

        AttachEvents();
    }

	void AttachEvents()
	{
		imgBack.GestureRecognizers.Add(imgBack_tap);


        imgBack_tap.Tapped += btnBack_Clicked;


    }

	private void btnBack_Clicked(object sender, EventArgs e)
	{
        HonestlyticsManager.RegisterEvent(GetParentPageName(Parent), nameof(imgBack), UserEventType.user_action);

        // Flags are tested in order and only the first true one is acted on; for example, if
        // fromProfileUser and fromDashboard are both true, the view pops, clears fromProfileUser
        // and leaves fromDashboard set.
        if (APPWorkSpace.fromProfileUser)
        {
            APPWorkSpace.fromProfileUser = false;
            Navigation.PopAsync();
        }
        else if (APPWorkSpace.fromChangeUser)
        {
            APPWorkSpace.fromChangeUser = false;

	        // A stored temporary token is installed as the bearer token on the shared RestService
	        // before going back; without one, the user is logged out.
	        if (!string.IsNullOrEmpty(APPWorkSpace.TemporaryToken))
	        {
	            RestService.GetInstance().SetBearerToken(APPWorkSpace.TemporaryToken);

	            Navigation.PopAsync();
	        }
	        else{
	            ((App)Application.Current).Logout(false);
	        }
        }
        else if (APPWorkSpace.fromDashboard && !APPWorkSpace.fromChangeUser)
        {
            APPWorkSpace.fromDashboard = false;
            ((App)Application.Current).Logout(false);
        }
        else
        {
            // No flag is set, so this is plain back navigation.
            Navigation.PopAsync();
        }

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

    public bool BackIsVisible
    {
		get
		{
			return imgBack.IsVisible;
		}
		set
		{
			imgBack.IsVisible = value;

		}
	
	}

    /// <summary>
    /// Returns the type name of the first Page ancestor, or null when there is none.
    /// </summary>
    private string GetParentPageName(Microsoft.Maui.Controls.Element parent)
    {
        if (parent is Page page)
        {
            return page.GetType().Name;
        }
        else if (parent != null)
        {
            return GetParentPageName(parent.Parent);
        }
        else
        {
            return null;
        }
    }
}

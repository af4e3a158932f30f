/*
 * A page header view shows a title, an optional back image and an optional videos button. Tapping
 * back logs the tap under the enclosing page's type name and pops the navigation stack. Tapping
 * videos logs the tap and opens a dialog built from VideoVelmeVex. Whether the videos element
 * shows depends only on whether VideoSection is empty.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Views;
using System;
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;


namespace com.albedex.velmevex.ViewCells;

public partial class viewHeader : ContentView
{
    Element pParentPage;

	/// <summary>
	/// Title reads and writes the label directly, so it keeps no value of its own.
	/// </summary>
	public string Title { 
		get
		{
			return lblTitle.Text;

		}
		set
		{
			lblTitle.Text = value;

		}
	
	}

    private string _videoSection;

    public string VideoSection
    {
		get
		{
			return _videoSection;
		}
		set
		{
			_videoSection = value;

			// Any non-empty string shows the videos element, while null or "" hides it; the
			// string's content is not otherwise read here.
			if (!string.IsNullOrEmpty(_videoSection))
			{
				videos.IsVisible = true;
			}
			else
			{
				videos.IsVisible = false;

			}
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

    private List<VideoTutorial> _videoVelmeVex { get; set; }

    /// <summary>
    /// This list is handed to the dialog when videos is tapped.
    /// </summary>
    public List<VideoTutorial> VideoVelmeVex
    {
		get
		{
			return _videoVelmeVex;
		}
		set
		{
			_videoVelmeVex = value;

		}
	
	}


    TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();
    TapGestureRecognizer video_tap = new TapGestureRecognizer();

    public viewHeader()
    {

       
        InitializeComponent();

        // Must run after InitializeComponent, because imgBack and videos are created by it.
        AttachEvents();
    }

	void AttachEvents()
	{
		imgBack.GestureRecognizers.Add(imgBack_tap);
        videos.GestureRecognizers.Add(video_tap);


        imgBack_tap.Tapped += btnBack_Clicked;
        video_tap.Tapped += video_tap_Tapped;


    }

	private async void video_tap_Tapped(object sender, EventArgs e)
	{
        HonestlyticsManager.RegisterEvent(GetParentPageName(this.Parent), nameof(video_tap_Tapped), UserEventType.user_action);

        DialogsManager.ShowDialog(new dialogVideos(VideoVelmeVex ,false));
    }

    void btnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(GetParentPageName(Parent), nameof(imgBack), UserEventType.user_action);

        Navigation.PopAsync();
    }

    /// <summary>
    /// Climbs Parent links until it reaches a Page; for example, a header inside a Grid inside a
    /// page of type LoginPage yields "LoginPage", and it returns null if no Page ancestor exists
    /// yet.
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

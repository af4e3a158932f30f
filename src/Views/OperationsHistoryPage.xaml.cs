/*
 * Loads the MovementPresenceItem records for the school year that contains today each time the
 * page appears, and lists them newest first. OnAppearing starts an HTTP request, and its
 * OnComplete handler rebuilds the list on the main thread, drops None and N records and binds the
 * result to the list view. Selecting a row only logs an analytics event.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.albedex.velmevex.Views;

public partial class OperationsHistoryPage : ContentPage
{
	/// <summary>
	/// Replaced on each successful response and null until the first one arrives.
	/// </summary>
	List<MovementPresenceItem> Operations;

    public OperationsHistoryPage()
	{
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();

        AttachEvents();

    }

	public void AttachEvents()
	{
		lstOperationHistory.ItemSelected += LstOperationHistory_ItemSelected;
	}

    private void LstOperationHistory_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("OperationsHistoryPage", "LstCommunications_ItemSelected", UserEventType.user_action);

        if (lstOperationHistory.SelectedItem != null)
        {
            _ = (MovementPresenceItem)lstOperationHistory.SelectedItem;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Runs on every appearance, so coming back to the page fetches the data again.
        StartHTTPGetMovimentiPresenze();
    }

    private void StartHTTPGetMovimentiPresenze()
    {
        HTTPGetMovimentiPresenze httpGetOperations = new HTTPGetMovimentiPresenze();
        httpGetOperations.OnComplete += HttpGetMovimentiPresenze_OnComplete;

        httpGetOperations.FromDate = DateUtilities.GetStartDateScholarYear(DateTime.Today);
        httpGetOperations.ToDate = DateUtilities.GetLastDateScholarYear(DateTime.Today);

        httpGetOperations.Execute();
    }

    private void HttpGetMovimentiPresenze_OnComplete(object sender, EventArgs e)
    {
        HTTPGetMovimentiPresenze httpGetOperations = (HTTPGetMovimentiPresenze)sender;

        // On failure nothing is changed, so any earlier list stays on screen.
        if (httpGetOperations.Result)
        {
            // The list view is updated on the main thread because OnComplete may be raised from
            // another thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Operations = new List<MovementPresenceItem>();

                // Sorting by ascending insert date and then inserting each item at index 0
                // reverses the order, so dates 1, 2, 3 end up as 3, 2, 1.
                foreach (var x in httpGetOperations.MovementPresences.OrderBy(x => x.InsertDate))
                    Operations.Insert(0, x);


                // Filtering runs after the reversal, so it keeps the newest-first order; None
                // and N records are never shown.
                Operations = Operations.Where(x => x.RecordType != RecordTypes.None && x.RecordType != RecordTypes.N).ToList();

                lstOperationHistory.ItemsSource = Operations;
            });
        }
    }



}

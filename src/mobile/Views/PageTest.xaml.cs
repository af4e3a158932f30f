/*
 * Fetches recharges over HTTP whenever the page appears and lists them newest first.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;

namespace com.albedex.velmevex.mobile.Views
{
	public partial class PageTest : ContentPage
	{
		ObservableCollection<RechargeItem>? Recharges;

		public PageTest()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Each appearance starts a new request that replaces the shown list.
			this.StartHTTPGetRicariche();
		}

		private void StartHTTPGetRicariche()
		{
			HTTPGetRicariche httpGetRicariche = new HTTPGetRicariche();

			httpGetRicariche.OnComplete += HttpGetRicariche_OnComplete;
			httpGetRicariche.Execute();
		}

		private void HttpGetRicariche_OnComplete(object? sender, EventArgs e)
		{
			HTTPGetRicariche httpGetRicariche = (HTTPGetRicariche)sender!;

			// On failure the list keeps its previous items.
			if (httpGetRicariche.Result)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					this.Recharges = new ObservableCollection<RechargeItem>();

					// Sorting ascending then inserting at index 0 reverses the order: dates 1, 2,
					// 3 show as 3, 2, 1.
					foreach (RechargeItem rechargeItem in httpGetRicariche.Recharges.OrderBy(x => x.DataDate))
					{
						this.Recharges.Insert(0, rechargeItem);
					}

					lstRecharges.ItemsSource = this.Recharges;
				});
			}
		}
	}
}

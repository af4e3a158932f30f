/*
 * Lists identity providers on a page and, when one is tapped, stores its URL with an enrollment
 * parameter added in the static Url property, then pops the page. Url is static, so it outlives
 * this page for code that runs after the pop.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using System.Collections.Generic;

namespace com.albedex.velmevex.Views
{
    public partial class IscrizioneListaSpidProviders 
    {
        public static IscrizioneInfo? _iscrizioneInfo { get; set; }
        List<IdP> _providers;
        public static string Url { get; set; }

        public IscrizioneListaSpidProviders(List<IdP> providers, IscrizioneInfo iscrizioneInfo)
        {
            InitializeComponent();
            AttachEvents();
            _iscrizioneInfo = iscrizioneInfo;
            _providers = providers;
        }
        void AttachEvents() {
            lstMySpidInfo.ItemSelected += LstMySpidInfo_ItemSelected;
        }

        private async void LstMySpidInfo_ItemSelected(object? sender, SelectedItemChangedEventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(IscrizioneListaSpidProviders), nameof(lstMySpidInfo), UserEventType.user_action);
            if (lstMySpidInfo.SelectedItem != null)
            {
                // The parameter is joined with "&", so the provider URL must already carry a query
                // string, for example "...?a=1" becomes "...?a=1&iscriviti=true".
                string url = ((IdP)lstMySpidInfo.SelectedItem).Url + "&iscriviti=true";

                OpenNuovaIscrizioneIdentitaDigitale(url);
            }
            // Clearing the selection fires ItemSelected again with a null item, which the check
            // above skips, and lets the same provider be tapped twice.
            lstMySpidInfo.SelectedItem = null;
        }

       
        private void OpenNuovaIscrizioneIdentitaDigitale(string url)
        {
            // Url is set before popping, so it is already in place when the page leaves the stack.
            Url = url;
            Navigation.PopAsync();
           
          
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list is bound here rather than in the constructor, so it is reassigned each time
            // the page appears.
            lstMySpidInfo.ItemsSource = _providers;
        }
    }
}

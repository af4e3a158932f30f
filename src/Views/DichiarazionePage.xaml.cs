/*
 * Shows a page for downloading a 730 or Welfare declaration form. The constructor takes the
 * declaration type and, for 730, a section response whose Abilitato flag can lock the page from
 * the start. OnAppearing sets the texts for the type and requests the tax codes; for 730 it also
 * requests the tutorial video list. The codes response fills Item, which both edit buttons need,
 * and decides whether generation is enabled. Tapping generate sends the matching request, and its
 * handler shows any server message and then opens the returned Detail in the browser.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

public partial class DichiarazionePage : ContentPage
{
    public CFUtentePagante Item { get; set; }
    /// <summary>
    /// Picks the texts, which generate request is sent, and whether _item730 is read at all.
    /// </summary>
    public TipoDichiarazione tipo { get; set; }
    /// <summary>
    /// Only read when tipo is D730, so for Welfare it can stay null.
    /// </summary>
    private GetSezione730Response _item730 { get; set; }
    public DichiarazionePage(TipoDichiarazione tipoDichiarazione, GetSezione730Response itemResponse = null)
	{
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();

        tipo = tipoDichiarazione;
        _item730 = itemResponse;

        // The && short-circuits, so _item730 is only read for 730. A locked page hides the first
        // column of both grids, blocks generating and editing, and shows the server's reason.
        if(tipo == TipoDichiarazione.D730 && !_item730.Abilitato)
        {
            gridMain.ColumnDefinitions[0].Width = 0;
            gridMain2.ColumnDefinitions[0].Width = 0;
            btnGenerate.IsEnabled = false;
            btnEditCFAlunno.IsVisible = false;
            btnEditCFPagante.IsVisible = false;
            frmNoAvailable.IsVisible = true;
            lbErrorInfo.Text = _item730.Message;  
        }
        // Handlers are attached once here rather than in OnAppearing, which can run many times and
        // would stack duplicate subscriptions.
        AttachEvents();

    }
    private void AttachEvents()
    {

        btnEditCFAlunno.Clicked += BtnEditCFAlunno_Clicked;
        btnEditCFPagante.Clicked += BtnEditCFPagante_Clicked;
        btnGenerate.Clicked += btnGenerate_Clicked;
    }

    /// <summary>
    /// Item stays null until the codes request completes, so a tap before then, or after that
    /// request failed, does nothing.
    /// </summary>
    private void BtnEditCFPagante_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(DichiarazionePage), "btnEditCFPagante", UserEventType.user_action);
        if (Item == null) return;
        Navigation.PushAsync(new EditCFUtentePagante("pagante", Item.CFPagante));

    }

    /// <summary>
    /// Works like the payer handler, but opens the editor on the student code with the "utente"
    /// key.
    /// </summary>
    private void BtnEditCFAlunno_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(DichiarazionePage), "btnEditCFAlunno", UserEventType.user_action);
        if (Item == null) return;
        Navigation.PushAsync(new EditCFUtentePagante("utente", Item.CFUtente));

    }

    private void btnGenerate_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(DichiarazionePage), "btnGenerate", UserEventType.user_action);

        // The enabled flag is the page's single gate; both the constructor and the codes response
        // may clear it.
        if (btnGenerate.IsEnabled)
        {
            if (tipo == TipoDichiarazione.D730)
            {
                var req = new HTTPGetGenera730();
                req.OnComplete += RequestGenera730_OnComplete;
                req.OnError += RequestGenera730_OnError;
                req.Execute();
            }
            else if (tipo == TipoDichiarazione.Welfare)
            {
                var req = new HTTPGetGeneraWelfare();
                req.OnComplete += RequestGeneraWelfare_OnComplete;
                req.OnError += RequestGeneraWelfare_OnError;
                // Both dates use year/month/day, for example 5 March 2024 becomes "2024/03/05".
                req.Dal = dateFrom.Date.Value.ToString("yyyy/MM/dd");
                req.Al = dateTo.Date.Value.ToString("yyyy/MM/dd");
                req.Execute();
            }
        }
    }

    private void RequestGeneraWelfare_OnError(object? sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    /// <summary>
    /// Any server message is awaited first, so the alert closes before the browser opens. An empty
    /// Detail shows the "cannot open file" alert even after a message was shown.
    /// </summary>
    private async void RequestGeneraWelfare_OnComplete(object? sender, EventArgs e)
    {
        var response = (HTTPGetGeneraWelfare)sender;
        if (!string.IsNullOrEmpty(response.GeneraWelfareResponse.MessageToShow))
        {
            await DisplayAlert("", response.GeneraWelfareResponse.MessageToShow,
                      "Ok");
        }
        if (!string.IsNullOrEmpty(response.GeneraWelfareResponse.Detail))
        {
            await FileManager.OpenBrowser(response.GeneraWelfareResponse.Detail);
        }
        else
        {
            await DisplayAlert("Attenzione",
                     "Impossibile aprire il file",
                     "Ok");
        }
    }

    private void RequestGenera730_OnError(object? sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    /// <summary>
    /// Same flow as the Welfare handler, but it reads Genera730Response.
    /// </summary>
    private async void RequestGenera730_OnComplete(object? sender, EventArgs e)
    {
        var response = (HTTPGetGenera730)sender;
        if (!string.IsNullOrEmpty(response.Genera730Response.MessageToShow))
        {
            await DisplayAlert("", response.Genera730Response.MessageToShow,
                      "Ok");
        }
        if (!string.IsNullOrEmpty(response.Genera730Response.Detail))
        {
            await FileManager.OpenBrowser(response.Genera730Response.Detail);
        }
        else
        {
            await DisplayAlert("Attenzione",
                     "Impossibile aprire il file",
                     "Ok");
        }    }

    /// <summary>
    /// Runs on every appearance, so the codes are fetched again when the user comes back from the
    /// editor, and the new values are shown.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (tipo == TipoDichiarazione.D730)
        {
            pageHeader.Title = "Dichiarazione 730";
            lbInfo.Text = "In questa sezione puoi scaricare il modulo utile alla dichiarazione 730!";
            gridDichiarazioneWelfare.IsVisible = false;
            btnGenerate.Text = "Scarica Dichiarazione 730";
            // The tutorial video list is only requested for 730.
            StartGetVideo();

        }
        else if (tipo == TipoDichiarazione.Welfare)
        {
            pageHeader.Title = "Dichiarazione Welfare";
            lbInfo.Text = "In questa sezione puoi scaricare il modulo utile alla dichiarazione Welfare. Inserisci le date di riferimento e premi \"Scarica dichiarazione Welfare\"";
            gridDichiarazioneWelfare.IsVisible = true;
            btnGenerate.Text = "Scarica Dichiarazione Welfare";
        }

      
        StartHttpGetCFUtentePagante();
    }

    private void StartGetVideo()
    {
        var req = new GetVideo();
        req.OnComplete += requestGetVideo_OnComplete;
        // The same section key is later set on the header when videos exist.
        req.Sezione = "pagamenti";
        req.Execute();
    }

    private void requestGetVideo_OnComplete(object? sender, EventArgs e)
    {
        var req = sender as GetVideo;
        AvailableIconVideo(req.VideoVelmeVex);
    }

    /// <summary>
    /// The list is given to the header even when it is null. A null or empty list clears
    /// VideoSection, and one or more videos sets it to "pagamenti".
    /// </summary>
    private void AvailableIconVideo(List<VideoTutorial> videos)
    {
        pageHeader.VideoVelmeVex = videos;
        if (videos == null)
        {
            pageHeader.VideoSection = null;
            return;
        }

        if (videos.Count == 0)
        {
            pageHeader.VideoSection = null;
            return;
        }
        pageHeader.VideoSection = "pagamenti";
    }
    private void StartHttpGetCFUtentePagante()
    {
        var req = new HTTPGetCFUtentePagante();
        req.OnComplete += RequestCFUtentePagante_OnComplete;
        req.OnError += RequestCFUtentePagante_OnError;
        req.Execute();
    }

    private void RequestCFUtentePagante_OnError(object? sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    /// <summary>
    /// enabledPage stays false for a locked 730, so the disabled state from the constructor is
    /// kept. Otherwise a non-empty MessageToShow disables generation and an empty one enables it;
    /// for example, a 730 with Abilitato true and no message gets an enabled button.
    /// </summary>
    private void RequestCFUtentePagante_OnComplete(object? sender, EventArgs e)
    {
        var resp = (HTTPGetCFUtentePagante)sender;
        Item = resp.UtentePaganteResponse;

        CodiceFiscaleAlunno.Text = Item.CFUtente;
        CodiceFiscalePagante.Text = Item.CFPagante;
        var enabledPage = true;
        if (tipo == TipoDichiarazione.D730 && !_item730.Abilitato)
        {
            enabledPage = false;
        }
        if(enabledPage == true)
        {
            if (!string.IsNullOrEmpty(Item.MessageToShow))
            {
                // The alert is not awaited, so the button is disabled while the alert is still
                // open.
                DisplayAlert("", Item.MessageToShow,
                          "Ok");
                btnGenerate.IsEnabled = false;
            }
            else
                btnGenerate.IsEnabled = true;
        }
    }
}

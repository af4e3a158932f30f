/*
 * Lets the user add a new access delegate or edit an existing one: name, tax code, birth date,
 * sex, birth province and city, and which of the paying account's associated users the delegate is
 * linked to. The constructor stores the id and the mode and wires the picker and button events. On
 * the first appearance, OnAppearing loads the associated users and, in edit mode, the delegate's
 * details, and then UpdateUI fills the pickers, preselects values, sets the users' Checked flags
 * and assigns the binding contexts. The picker handlers write the chosen codes into the shared
 * _delegatoAccesso. When the button is pressed, PrepareDelegatoAccesso combines those codes with
 * the entry texts into the request that is sent.
 */
#nullable disable
using com.albedex.velmevex.Core;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

public partial class DelegatesPageUpdate : ContentPage
{ 
    /// <summary>
    /// Shared by the form binding, the picker handlers and PrepareDelegatoAccesso; it stays null
    /// until OnAppearing creates it in add mode or the detail request completes in edit mode.
    /// </summary>
    GetDetailDelegatoAccessoResponse _delegatoAccesso;
    /// <summary>
    /// Used only as the id of the detail request in edit mode.
    /// </summary>
    int _idDelegatoAccesso;
    /// <summary>
    /// The list of users binds to this property through the page, and each Checked flag decides
    /// whether that user is sent as flagged.
    /// </summary>
    public List<GetUtentiAssociatiPaganteResponse> utentiAssociati { get; set; }

    /// <summary>
    /// Both lists are set only by their request's OnComplete handler; while one is null, its picker
    /// keeps its previous items.
    /// </summary>
    List<Provincia> Provinces;
    List<Comune> Comuni;

    /// <summary>
    /// True means a new delegate is built locally, every user starts checked and the Add request is
    /// sent; false means the existing delegate is fetched and the Update request is sent.
    /// </summary>
    bool AddNew;
    /// <summary>
    /// Limits the loading in OnAppearing to the first appearance, so coming back to the page does
    /// not reload the data or reset the user's edits.
    /// </summary>
    bool isFirstTime = true;
    public DelegatesPageUpdate(int IdDelegatoAccesso, bool addNewDelegate)
    {
        InitializeComponent();

        _idDelegatoAccesso = IdDelegatoAccesso;
        AddNew = addNewDelegate;
        // When the workspace disallows adding delegates, every field is disabled and the save
        // button is hidden, leaving the page read-only.
        if (!APPWorkSpace.AbilitaAggiuntaDelegati)
            SetEnableEntry(false);
        else
            SetEnableEntry(true);
        entryProvince.SelectedIndexChanged += entryProvince_SelectedIndexChanged;
        entrySex.SelectedIndexChanged += entrySex_SelectedIndexChanged;
        entryCity.SelectedIndexChanged += entryCity_SelectedIndexChanged;
        entryDateBirth.DateSelected += entryDateBirth_DateSelected;
        btnUpdateDelegate.Clicked += btnUpdateDelegate_Clicked;
    }

    private void entryDateBirth_DateSelected(object sender, DateChangedEventArgs e)
    {
        var pickerDate = sender as DatePicker;
        if(pickerDate is not null && _delegatoAccesso is not null)
        {
            // Stored as an invariant ISO date string; for example, 5 March 1990 becomes
            // "1990-03-05".
            _delegatoAccesso.DataNascita = pickerDate.Date.Value.ToString("yyyy-MM-dd", DateUtilities.InvariantCultureWithIso8601);
        }
    }

    void SetEnableEntry(bool enable)
    {
        entryName.IsEnabled = enable;
        entryLastName.IsEnabled = enable;
        entryCF.IsEnabled = enable;
        entryDateBirth.IsEnabled = enable;
        entrySex.IsEnabled = enable;
        entryProvince.IsEnabled = enable;
        entryCity.IsEnabled = enable;
        btnUpdateDelegate.IsVisible = enable;
    }

    private void entryCity_SelectedIndexChanged(object sender, EventArgs e)
    {
        var picker = sender as Picker;
        if(picker.SelectedItem != null)
        {
            var comune = picker.SelectedItem as Comune;
            // The code of the chosen city is stored, not its display text.
            _delegatoAccesso.CittaNascita = comune.Code;
        }
    }

    private void entrySex_SelectedIndexChanged(object sender, EventArgs e)
    {
        var picker = sender as Picker;
        // Any item other than "Maschio", compared case-insensitively, maps to "F"; UpdateUI offers
        // only "Maschio" and "Femmina".
        if ((picker.SelectedItem as string).ToLower() == "maschio")
            _delegatoAccesso.Sesso = "M";
        else
            _delegatoAccesso.Sesso = "F";
    }

    private DelegatoAccesso PrepareDelegatoAccesso()
    {
        var delegatoAccesso = new DelegatoAccesso();
        // Name, surname and tax code are read straight from the entries, while date, sex, province
        // and city come from _delegatoAccesso, where the picker handlers put them.
        delegatoAccesso.Id = _delegatoAccesso.Id;
        delegatoAccesso.Nome = entryName.Text;
        delegatoAccesso.Cognome = entryLastName.Text;
        delegatoAccesso.CodiceFiscale = entryCF.Text;
        delegatoAccesso.DataNascita = _delegatoAccesso.DataNascita;
        delegatoAccesso.Sesso = _delegatoAccesso.Sesso;
        delegatoAccesso.ProvinciaNascita = _delegatoAccesso.ProvinciaNascita;
        delegatoAccesso.CittaNascita = _delegatoAccesso.CittaNascita;
        delegatoAccesso.UtentidaAssociareDelegato = new List<UtenteAssociatoDelegatoRequest>();
        // Every associated user is sent, checked or not, and only checked ones carry
        // UtenteFlaggato; for example, user "12" checked and user "15" unchecked give IdUtente 12
        // with UtenteFlaggato "12", and IdUtente 15 without it.
        for(int i = 0; i < utentiAssociati.Count; i++)
        {
            var utenteAssociatoDelegato = new UtenteAssociatoDelegatoRequest();
            utenteAssociatoDelegato.IdUtente = int.Parse(utentiAssociati[i].CodiceUtente);
            if(utentiAssociati[i].Checked)
            {
                utenteAssociatoDelegato.UtenteFlaggato = utentiAssociati[i].CodiceUtente;
            }
            delegatoAccesso.UtentidaAssociareDelegato.Add(utenteAssociatoDelegato);
        }
        return delegatoAccesso;
    }

    private void btnUpdateDelegate_Clicked(object sender, EventArgs e)
    {
        // The click is logged before the guard, so clicks made before loading completes are logged
        // too.
        mobile.Logs.HonestlyticsManager.RegisterEvent(null, "btnUpdateDelegate", UserEventType.user_action);
        // Nothing is sent until the delegate and the associated users have loaded.
        if (_delegatoAccesso == null || utentiAssociati == null) return;
        // Both branches send the same payload and differ only in request type and handlers;
        // Execute is not awaited, and the outcome arrives through OnComplete or OnError.
        if (!AddNew)
        {
            var request = new HTTPUpdateDelegatoAccesso()
            {
                Delegato = PrepareDelegatoAccesso(),
            };
            request.OnComplete += requestUpdate_OnComplete;
            request.OnError += requestUpdate_OnError;
            request.Execute();
        }
        else
        {
            var request = new HTTPAddDelegatoAccesso()
            {
                Delegato = PrepareDelegatoAccesso()
            };
            request.OnComplete += requestAdd_OnComplete;
            request.OnError += requestAdd_OnError;
            request.Execute();
        }
        

    }

    private void requestAdd_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    private void requestUpdate_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    private async void requestAdd_OnComplete(object sender, EventArgs e)
    {
        var response = sender as HTTPAddDelegatoAccesso;
        // The page is closed only when the server returns a non-empty message and the request
        // succeeded, and only after the user dismisses the alert.
        if (!string.IsNullOrEmpty(response.MessageToShow))
        {
            await DisplayAlert("Avviso", response.MessageToShow, "Ok");
            if (response.Successful)
                Navigation.PopAsync();
        }
    }

    private async void requestUpdate_OnComplete(object sender, EventArgs e)
    {
        var response = sender as HTTPUpdateDelegatoAccesso;
        if (!string.IsNullOrEmpty(response.MessageToShow))
        {
            await DisplayAlert("Avviso", response.MessageToShow, "Ok");
            if (response.Successful)
                Navigation.PopAsync();
        }
    }

    /// <summary>
    /// Runs both when the user picks a province and when UpdateUI preselects one; it records the
    /// province code, loads that province's cities, clears the city picker and, in edit mode,
    /// reselects the stored city if it is in the new list.
    /// </summary>
    private async void entryProvince_SelectedIndexChanged(object sender, EventArgs e)
    {
        var picker = sender as Picker;
        
        var provincia = picker.SelectedItem as Provincia;
        _delegatoAccesso.ProvinciaNascita = provincia.Code;
        await RequestGetComuni(provincia.Code);
        if(Comuni is not null)
        {
            entryCity.SelectedIndex = -1;
            entryCity.ItemsSource = Comuni;
            if (!AddNew)
            {
                // Matching is by city code, so after the user switches province the stored city is
                // reselected only if the new province contains it.
                var CittaNascita = Comuni.Where(w => w.Code == _delegatoAccesso.CittaNascita).FirstOrDefault();
                if (CittaNascita is not null)
                {
                    entryCity.SelectedItem = CittaNascita;
                }
            }
        }
    }

    private async Task RequestGetProvince()
    {
        var httpRequest = new HTTPGetProvince();
        httpRequest.OnComplete += requestProvincie_OnComplete;
        await httpRequest.Execute();
       
    }

    /// <summary>
    /// UpdateUI reads Provinces right after awaiting RequestGetProvince, so this handler is what
    /// supplies the picker's items.
    /// </summary>
    private void requestProvincie_OnComplete(object sender, EventArgs e)
    {
        var request = sender as HTTPGetProvince;
        Provinces = request.Province;
    }

    private async Task RequestGetComuni(string code)
    {
        var httpRequest = new HTTPGetComuni();
        httpRequest.codeProv = code;
        httpRequest.OnComplete += requestComuni_OnComplete;
        await httpRequest.Execute();

    }

    private void requestComuni_OnComplete(object sender, EventArgs e)
    {
        var request = sender as HTTPGetComuni;
        Comuni = request.Comuni;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (isFirstTime)
        {
            
            // The flag is cleared before any await, so an appearance that happens during loading
            // does not start a second load.
            isFirstTime = false;
            if(AddNew)
            {
                btnUpdateDelegate.Text = "Aggiungi";
                title.Text = "Nuovo Delegato";
                if(_delegatoAccesso == null)
                {
                    _delegatoAccesso = new GetDetailDelegatoAccessoResponse();
                }
                // A new delegate starts with today's date in the same format the date picker
                // writes.
                _delegatoAccesso.DataNascita = DateTime.Today.ToString("yyyy-MM-dd", DateUtilities.InvariantCultureWithIso8601);
                await StartGetUtentiAssociatiPagante();
                UpdateUI();
            }
            else
            {
                // The users are awaited first, so UpdateUI, called from the detail request's
                // OnComplete, finds utentiAssociati already loaded.
                await StartGetUtentiAssociatiPagante();
                var request = new HTTPGetDetailDelegatoAccesso();
                request.OnComplete += request_DetailDelegatoAccesso_OnComplete;
                request.OnError += request_DetailDelegatoAccesso_OnError;
                request.IdDelegatoAccesso = _idDelegatoAccesso;
                // UpdateUI runs in the detail request's OnComplete, not here, because it needs the
                // fetched _delegatoAccesso.
                request.Execute();
            }
        }
    }

    private async Task StartGetUtentiAssociatiPagante()
    {
        var request = new GetUtentiAssociatiPagante();
        request.OnComplete += request_UtentiAssociati_OnComplete;
        request.OnError += request_UtentiAssociati_OnError;
        await request.Execute();
    }

    private void request_UtentiAssociati_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    private void request_UtentiAssociati_OnComplete(object sender, EventArgs e)
    {
        var request = sender as GetUtentiAssociatiPagante;
        utentiAssociati = request.UtentiAssociatiPaganteResponse;
    }

    private void request_DetailDelegatoAccesso_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    private void request_DetailDelegatoAccesso_OnComplete(object sender, EventArgs e)
    {
        var request = sender as HTTPGetDetailDelegatoAccesso;
        _delegatoAccesso = request.DelegatoAccesso;
        UpdateUI();
    }

    /// <summary>
    /// Works in this order: sex list, provinces, users' Checked flags, then bindings.
    /// </summary>
    async void UpdateUI()
    {
        // A failed associated-users request stops the loading here; its handler has shown the alert.
        if (utentiAssociati == null) return;
        var sexList = new List<string>();
        sexList.Add("Maschio");
        sexList.Add("Femmina");
        entrySex.ItemsSource = sexList;
        if (!AddNew)
        {
            // "M" in any case selects "Maschio" and any other value selects "Femmina"; setting
            // SelectedIndex fires entrySex_SelectedIndexChanged, which writes "M" or "F" back.
            if (_delegatoAccesso.Sesso.ToUpper() == "M")
                entrySex.SelectedIndex = 0;
            else
                entrySex.SelectedIndex = 1;
        }
        await RequestGetProvince();
        
        if (Provinces is not null)
        {
            entryProvince.ItemsSource = Provinces;
            if (!AddNew)
            {
                Provincia selectedProvincia = null;
                for (int i = 0; i < Provinces.Count; i++)
                {
                    // The match ignores case, so a stored "ab" selects the province whose code is
                    // "AB".
                    if (Provinces[i].Code.ToUpper() == _delegatoAccesso.ProvinciaNascita.ToUpper())
                    {
                        selectedProvincia = Provinces[i];
                        break;
                    }
                }
                if (selectedProvincia != null)
                {
                    // This assignment fires entryProvince_SelectedIndexChanged, an async void
                    // handler that is not awaited, so the cities load while UpdateUI carries on.
                    entryProvince.SelectedItem = selectedProvincia;
                }
            }
        }

        if (!AddNew)
        {
            // A user is checked when its parsed CodiceUtente equals any IdUtente linked to the
            // delegate; for users "12", "15" and "20" and a link to 15, only "15" is set, and the
            // others keep the flag they arrived with.
            for (int i = 0; i < utentiAssociati.Count; i++)
            {
                for (int j = 0; j < _delegatoAccesso.UtentiAssociatiADelegato.Count; j++)
                {
                    if(int.Parse(utentiAssociati[i].CodiceUtente) == _delegatoAccesso.UtentiAssociatiADelegato[j].IdUtente)
                    {
                        utentiAssociati[i].Checked = true;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < utentiAssociati.Count; i++)
            {
                // In add mode every user is preselected, so by default the new delegate is linked
                // to all of them.
                utentiAssociati[i].Checked = true;
            }
        }
        
        // The bindings are set last, after the Checked flags are final. The list binds to this
        // page's utentiAssociati, and the form binds to _delegatoAccesso.
        stackUtentiAssociati.BindingContext = this;
        gridMain.BindingContext = _delegatoAccesso;
       
    }

  
    
}

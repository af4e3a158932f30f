/*
 * Loads a paying user's detail record for the given type and code, shows its sex, birth province,
 * birth city and birth date in pickers, writes picker changes back into that record, and sends the
 * record in an update request. OnAppearing starts the detail request. Its completion stores the
 * record in _item and calls UpdateUI, which fills the sex picker, awaits the province list,
 * preselects the stored province and binds the grid. Selecting a province awaits that province's
 * city list and reselects the stored city if the list has it.
 */
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.mobile.Views;

namespace com.albedex.velmevex.Views;

public partial class EditCFUtentePagante : ContentPage
{
	/// <summary>
	/// City list for the most recently requested province, replaced by requestComuni_OnComplete.
	/// </summary>
	List<Comune> Comuni;
	List<Provincia> Provinces;

	/// <summary>
	/// Both values go into the detail request, and _tipo is also copied into the loaded record.
	/// </summary>
	private string _tipo;
	private string _cf;

	/// <summary>
	/// The record every picker handler edits and the update button sends; null until the detail
	/// request completes with a result.
	/// </summary>
	private UtentePaganteDetail _item = null;


    public EditCFUtentePagante(string tipo, string cf)
	{
		InitializeComponent();
		AttachEvents();

		_tipo = tipo;
		_cf = cf;
    }


	void AttachEvents()
	{
		entryProvinceCF.SelectedIndexChanged += entryProvince_SelectedIndexChanged;
		entrySexCF.SelectedIndexChanged += entrySex_SelectedIndexChanged;
		entryCityCF.SelectedIndexChanged += entryCity_SelectedIndexChanged;
		entryDateBirthCF.DateSelected += entryDateBirth_DateSelected;
        btnUpdateCF.Clicked += btnUpdateCF_Clicked;
    }

    private void btnUpdateCF_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("EditCFUtentePagante", "btnUpdateCF", UserEventType.user_action);
        // Nothing is sent until the detail has loaded into _item.
        if (_item == null) return;
        var request = new HTTP.UpdateCFUtentePagante();
        request.OnComplete += requestUpdateCFUtentePagante_OnComplete;
        request.OnError += requestUpdateCFUtentePagante_OnError;
        request.CFUtentePagante = _item;
        request.Execute();
    }

    private void requestUpdateCFUtentePagante_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
        return;
    }

    /// <summary>
    /// The alert appears only when the message is non-empty, and the page pops only after the alert
    /// is closed and only when the update succeeded.
    /// </summary>
    private async void requestUpdateCFUtentePagante_OnComplete(object sender, EventArgs e)
    {
        var response = (UpdateCFUtentePagante)sender;
        if (!string.IsNullOrEmpty(response.MessageToShow))
        {
            await DisplayAlert("Avviso", response.MessageToShow, "Ok");
            if (response.Successful)
            {
                Navigation.PopAsync();
            }
        }
    }

    private void entryDateBirth_DateSelected(object sender, DateChangedEventArgs e)
    {
        var picker = sender as DatePicker;
        if (picker != null && _item != null)
        {
            // The date is kept twice: as a "yyyy-MM-dd" string (for example 1990-03-07) and as the
            // DateTime itself.
            _item.DataNascita = picker.Date.Value.ToString("yyyy-MM-dd", DateUtilities.InvariantCultureWithIso8601);
            _item.DataNascitaDT = picker.Date.Value;
        }
    }

    private void entryCity_SelectedIndexChanged(object sender, EventArgs e)
    {
        var picker = sender as Picker;

        if (picker.SelectedItem != null)
        {
            var selectedObj = picker.SelectedItem as Comune;
            _item.CittaNascita = selectedObj.Code;
        }
    }

    private async void entryProvince_SelectedIndexChanged(object sender, EventArgs e)
    {
        var picker = sender as Picker;
        var selectedObj = picker.SelectedItem as Provincia;
        _item.ProvinciaNascita = selectedObj.Code;

        // Comuni is read after this await, holding whatever requestComuni_OnComplete last stored.
        await RequestGetComuni(selectedObj.Code);

        if (Comuni != null)
        {
            // Clearing the selection before swapping the list makes the city handler see a null
            // item, so CittaNascita keeps its old code when the new province has no matching city.
            entryCityCF.SelectedIndex = -1;
            entryCityCF.ItemsSource = Comuni;
            var item = Comuni.Where(w => w.Code == _item.CittaNascita).FirstOrDefault();
            if (item != null)
            {
                entryCityCF.SelectedItem = item;
            }
        }
    }

    async Task RequestGetComuni(string code)
    {
        var getComuni = new HTTPGetComuni() { codeProv = code };
        getComuni.OnComplete += requestComuni_OnComplete;
        await getComuni.Execute();
    }

    private void requestComuni_OnComplete(object sender, EventArgs e)
    {
        var response = sender as HTTPGetComuni;
        Comuni = response.Comuni;
    }

    private void entrySex_SelectedIndexChanged(object sender, EventArgs e)
    {
        var obj = sender as Picker;
        var objValue = obj.SelectedItem as string;

        // Any value other than "maschio", ignoring case, maps to "F", so "Femmina" gives "F".
        if (objValue.ToLower() == "maschio")
        {
            _item.Sesso = "M";
            return;
        }

        _item.Sesso = "F";
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Runs every time the page appears, so coming back to it reloads _item and refills the
        // pickers.
        StartHTTPGetCFUtentePaganteDetail();
    }


    void StartHTTPGetCFUtentePaganteDetail()
    {
        var request = new HTTPGetCFUtentePaganteDetail();
        request.OnComplete += RequestCFUtentePaganteDetail_OnComplete;
        request.OnError += RequestCFUtentePaganteDetail_OnError;
        request.CF = _cf;
        request.Tipo = _tipo;
        request.Execute();
    }

    private void RequestCFUtentePaganteDetail_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Attenzione", "Errore generico", "ok");
    }

    private void RequestCFUtentePaganteDetail_OnComplete(object sender, EventArgs e)
    {
        var response = (HTTPGetCFUtentePaganteDetail)sender;
        _item = response.UtentePaganteDetailResponse;
        // A null response leaves the pickers untouched, and the update button then does nothing.
        if (_item != null)
        {
            _item.tipo = _tipo;
            UpdateUI();
        }
    }

    private async Task RequestGetProvince()
    {
        var getProvinces = new HTTPGetProvince();
        getProvinces.OnComplete += requestProvincie_OnComplete;
        await getProvinces.Execute();
    }

    private void requestProvincie_OnComplete(object sender, EventArgs e)
    {
        var response = sender as HTTPGetProvince;
        Provinces = response.Province;
    }

    private async void UpdateUI()
    {
        var SesList = new List<string>() { "Maschio", "Femmina" };
        entrySexCF.ItemsSource = SesList;
        // "M" in any case selects index 0 and anything else selects index 1. Setting the index
        // fires entrySex_SelectedIndexChanged, which writes the same sex back.
        if (_item.Sesso.ToUpper() == "M")
        {
            entrySexCF.SelectedIndex = 0;
        } else
        {
            entrySexCF.SelectedIndex = 1;
        }

        await RequestGetProvince();

        if (Provinces != null)
        {
            entryProvinceCF.ItemsSource = Provinces;
            Provincia objSel = null;
            for (int i = 0; i < Provinces.Count; i++)
            {
                // The first province whose code matches, ignoring case, is selected. Setting it
                // fires entryProvince_SelectedIndexChanged, which loads and preselects the cities.
                if (Provinces[i].Code.ToUpper() == _item.ProvinciaNascita.ToUpper())
                {
                    objSel = Provinces[i];
                    break;
                }
            }
            if (objSel != null)
                entryProvinceCF.SelectedItem = objSel;
        }

        // The binding is set last, after the pickers are filled.
        gridMain.BindingContext = _item;
    }
}

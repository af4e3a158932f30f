/*
 * Shows one dish from a list that callers put in the static fields AvailableDishes, SelectedDish
 * and SelectedDishDate, and lets the user step to the previous or next dish. On appearing and on
 * each step, StartHTTPGetDayMenuDetail finds the dish by ID, shows its name and image, clears the
 * old details, sets the arrows and requests details for that dish and date. The reply handler
 * stores a successful, still-current reply in DishDetails, and UpdateUI draws it on the main
 * thread.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;

using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

public partial class DishDetailsPage : ContentPage
{
    public static DateTime SelectedDishDate;
    public static List<DishItem> AvailableDishes;
    public static DishItem? SelectedDish;
    /// <summary>
    /// Position of SelectedDish in AvailableDishes. StartHTTPGetDayMenuDetail recomputes it from
    /// the ID, so the arrow handlers only choose which dish becomes selected.
    /// </summary>
    private int pDishIndex;
    public static DishDetailsItem DishDetails;

    public DishDetailsPage()
	{
		InitializeComponent();
		AttachEvents();
	}

    private void AttachEvents()
    {
        pageHeader.InfoClicked += pageHeader_InfoClicked;
		btnBack.Clicked += btnBack_Clicked;
		btnForward.Clicked += BtnForward_Clicked;
    }

	

	private void BtnForward_Clicked(object sender, EventArgs e)
	{
        HonestlyticsManager.RegisterEvent("DishDetailsPage", "btnForward", UserEventType.user_action);
        pDishIndex++;
		// Clamped to the last index: with 3 dishes at index 2, a tap stays on index 2.
		if (pDishIndex > AvailableDishes.Count - 1)
		{
			pDishIndex = AvailableDishes.Count - 1;
		}
        SelectedDish = AvailableDishes[pDishIndex];
		StartHTTPGetDayMenuDetail();
    }

    private void btnBack_Clicked(object sender, EventArgs e)
    {

        HonestlyticsManager.RegisterEvent("DishDetailsPage", "btnBack", UserEventType.user_action);
        pDishIndex--;
        // Clamped at 0, as Forward is clamped at the last index.
        if (pDishIndex < 0)
        {
            pDishIndex = 0;
        }
        SelectedDish = AvailableDishes[pDishIndex];
        StartHTTPGetDayMenuDetail();
    }

    private void pageHeader_InfoClicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("DishDetailsPage", "pageHeader", UserEventType.user_action);

        panelInformations.IsVisible = !panelInformations.IsVisible;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        StartHTTPGetDayMenuDetail();
    }

    private void StartHTTPGetDayMenuDetail()
    {
        // If no dish has the selected ID, pDishIndex keeps its previous value.
        for (int i = 0; i < AvailableDishes.Count; i++)
        {
            if (AvailableDishes[i].ID == SelectedDish.ID)
            {
                pDishIndex = i;
                break;
            }
        }
        imgDish.Source = SelectedDish.ImageURI;
        lblDishName.Text = SelectedDish.Name;
        this.Title = SelectedDish.Name;
        // Clearing these stops the previous dish's recipe and ingredients from showing while the
        // new request runs.
        this.lblInformations.Text = null;
        this.lstIngredients.ItemsSource = null;

        // Back is hidden on the first dish and Forward on the last, so with one dish both are
        // hidden.
        if (pDishIndex <= 0)
        {
            pDishIndex = 0;
            btnBack.IsVisible = false;
        }
        else
        {
            btnBack.IsVisible = true;
        }

        if (pDishIndex >= AvailableDishes.Count - 1)
        {
            pDishIndex = AvailableDishes.Count - 1;
            btnForward.IsVisible = false;
        }
        else
        {
            btnForward.IsVisible = true;
        }


        // Each call creates a new request, so replies for earlier dishes can still arrive later;
        // the ID check in OnComplete discards them.
        HTTPGetDayMenuDetail http = new HTTPGetDayMenuDetail();
        http.OnComplete += HttpGetDayMenuDetail_OnComplete;
        http.Date = SelectedDishDate;
        http.DishID = SelectedDish.ID;
        http.Execute();
    }

    private void HttpGetDayMenuDetail_OnComplete(object sender, EventArgs e)
    {
        HTTPGetDayMenuDetail http = (HTTPGetDayMenuDetail)sender;
        // When Result is not true, or the reply is for a dish other than the one now shown (a later
        // tap on Forward or Back), DishDetails and the screen are left unchanged.
        if (http.Result == true && http.DishID == SelectedDish.ID)
        {
            DishDetails = http.DishDetails;
            UpdateUI();
        }
    }

    private void UpdateUI()
    {
        // Runs the control updates on the main thread whichever thread raised OnComplete.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            imgDish.Source = SelectedDish.ImageURI;
            lblDishName.Text = SelectedDish.Name;
            this.Title = SelectedDish.Name;
            if (DishDetails == null)
            {
                Console.Write(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>NULLO");
                return;
            }
            this.lblInformations.Text = DishDetails.Recipe;
            this.lstIngredients.ItemsSource = DishDetails.Ingredients;
            for (int i = 0; i < DishDetails.Ingredients.Count; i++)
            {
                Console.WriteLine(DishDetails.Ingredients[i].ImageURI);
            }

        });
    }
}

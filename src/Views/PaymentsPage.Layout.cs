using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace com.albedex.velmevex.Views;

public partial class PaymentsPage : ContentPage
{
	private global::com.albedex.velmevex.ViewCells.viewHeader pageHeader;
	private global::Microsoft.Maui.Controls.Grid prepaid;
	private global::Microsoft.Maui.Controls.Frame framePrepaidAmount;
	private global::Microsoft.Maui.Controls.Label lblPrepaidAmount;
	private global::Microsoft.Maui.Controls.ImageButton btnRefresh;
	private global::Microsoft.Maui.Controls.ActivityIndicator btnRefreshWorking;
	private global::Microsoft.Maui.Controls.Picker pickerFiltri;
	private global::Microsoft.Maui.Controls.ListView lstRecharges;
	private global::Microsoft.Maui.Controls.Button btnRechargeNow;
	private global::Microsoft.Maui.Controls.Grid postpaid;
	private global::Microsoft.Maui.Controls.ListView lstUnpaid;
	private global::Microsoft.Maui.Controls.ListView lstPaid;

	[GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
	[MemberNotNull("pageHeader")]
	[MemberNotNull("prepaid")]
	[MemberNotNull("framePrepaidAmount")]
	[MemberNotNull("lblPrepaidAmount")]
	[MemberNotNull("btnRefresh")]
	[MemberNotNull("btnRefreshWorking")]
	[MemberNotNull("pickerFiltri")]
	[MemberNotNull("lstRecharges")]
	[MemberNotNull("btnRechargeNow")]
	[MemberNotNull("postpaid")]
	[MemberNotNull("lstUnpaid")]
	[MemberNotNull("lstPaid")]
	private void InitializeComponent()
	{
		global::Microsoft.Maui.Controls.Internals.INameScope __namescope;
		__namescope = global::Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new global::Microsoft.Maui.Controls.Internals.NameScope();
		global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, __namescope);
		global::com.albedex.velmevex.ViewCells.viewHeader pageHeader = new global::com.albedex.velmevex.ViewCells.viewHeader();
		global::Microsoft.Maui.Controls.Grid prepaid = new global::Microsoft.Maui.Controls.Grid();
		global::Microsoft.Maui.Controls.Frame framePrepaidAmount = new global::Microsoft.Maui.Controls.Frame();
		global::Microsoft.Maui.Controls.Label lblPrepaidAmount = new global::Microsoft.Maui.Controls.Label();
		global::Microsoft.Maui.Controls.ImageButton btnRefresh = new global::Microsoft.Maui.Controls.ImageButton();
		global::Microsoft.Maui.Controls.ActivityIndicator btnRefreshWorking = new global::Microsoft.Maui.Controls.ActivityIndicator();
		global::Microsoft.Maui.Controls.Picker pickerFiltri = new global::Microsoft.Maui.Controls.Picker();
		global::Microsoft.Maui.Controls.ListView lstRecharges = new global::Microsoft.Maui.Controls.ListView(global::Microsoft.Maui.Controls.ListViewCachingStrategy.RecycleElement);
		global::Microsoft.Maui.Controls.Button btnRechargeNow = new global::Microsoft.Maui.Controls.Button();
		global::Microsoft.Maui.Controls.Grid postpaid = new global::Microsoft.Maui.Controls.Grid();
		global::Microsoft.Maui.Controls.ListView lstUnpaid = new global::Microsoft.Maui.Controls.ListView(global::Microsoft.Maui.Controls.ListViewCachingStrategy.RecycleElement);
		global::Microsoft.Maui.Controls.ListView lstPaid = new global::Microsoft.Maui.Controls.ListView(global::Microsoft.Maui.Controls.ListViewCachingStrategy.RecycleElement);
		__namescope.RegisterName("pageHeader", pageHeader);
		if (pageHeader.StyleId == null) {
			pageHeader.StyleId = "pageHeader";
		}
		__namescope.RegisterName("prepaid", prepaid);
		if (prepaid.StyleId == null) {
			prepaid.StyleId = "prepaid";
		}
		__namescope.RegisterName("framePrepaidAmount", framePrepaidAmount);
		if (framePrepaidAmount.StyleId == null) {
			framePrepaidAmount.StyleId = "framePrepaidAmount";
		}
		__namescope.RegisterName("lblPrepaidAmount", lblPrepaidAmount);
		if (lblPrepaidAmount.StyleId == null) {
			lblPrepaidAmount.StyleId = "lblPrepaidAmount";
		}
		__namescope.RegisterName("btnRefresh", btnRefresh);
		if (btnRefresh.StyleId == null) {
			btnRefresh.StyleId = "btnRefresh";
		}
		__namescope.RegisterName("btnRefreshWorking", btnRefreshWorking);
		if (btnRefreshWorking.StyleId == null) {
			btnRefreshWorking.StyleId = "btnRefreshWorking";
		}
		__namescope.RegisterName("pickerFiltri", pickerFiltri);
		if (pickerFiltri.StyleId == null) {
			pickerFiltri.StyleId = "pickerFiltri";
		}
		__namescope.RegisterName("lstRecharges", lstRecharges);
		if (lstRecharges.StyleId == null) {
			lstRecharges.StyleId = "lstRecharges";
		}
		__namescope.RegisterName("btnRechargeNow", btnRechargeNow);
		if (btnRechargeNow.StyleId == null) {
			btnRechargeNow.StyleId = "btnRechargeNow";
		}
		__namescope.RegisterName("postpaid", postpaid);
		if (postpaid.StyleId == null) {
			postpaid.StyleId = "postpaid";
		}
		__namescope.RegisterName("lstUnpaid", lstUnpaid);
		if (lstUnpaid.StyleId == null) {
			lstUnpaid.StyleId = "lstUnpaid";
		}
		__namescope.RegisterName("lstPaid", lstPaid);
		if (lstPaid.StyleId == null) {
			lstPaid.StyleId = "lstPaid";
		}
		this.pageHeader = pageHeader;
		this.prepaid = prepaid;
		this.framePrepaidAmount = framePrepaidAmount;
		this.lblPrepaidAmount = lblPrepaidAmount;
		this.btnRefresh = btnRefresh;
		this.btnRefreshWorking = btnRefreshWorking;
		this.pickerFiltri = pickerFiltri;
		this.lstRecharges = lstRecharges;
		this.btnRechargeNow = btnRechargeNow;
		this.postpaid = postpaid;
		this.lstUnpaid = lstUnpaid;
		this.lstPaid = lstPaid;
		this.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundProperty, new global::Microsoft.Maui.Controls.SolidColorBrush(new global::Microsoft.Maui.Graphics.Color(0.16862746f, 0.34509805f, 0.41568628f, 1f)));

		global::Microsoft.Maui.Controls.Grid root = new global::Microsoft.Maui.Controls.Grid();
		root.SetValue(global::Microsoft.Maui.Controls.Grid.RowSpacingProperty, 0d);
		{
			global::Microsoft.Maui.Controls.RowDefinition headerRow = new global::Microsoft.Maui.Controls.RowDefinition();
			headerRow.SetValue(global::Microsoft.Maui.Controls.RowDefinition.HeightProperty, global::Microsoft.Maui.GridLength.Auto);
			root.RowDefinitions.Add(headerRow);
			root.RowDefinitions.Add(new global::Microsoft.Maui.Controls.RowDefinition());
		}
		{
			pageHeader.Title = "Pagamenti";
			pageHeader.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
			root.Children.Add(pageHeader);
		}

		global::Microsoft.Maui.Controls.Grid body = new global::Microsoft.Maui.Controls.Grid();
		body.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);

		global::Microsoft.Maui.Controls.Grid content = new global::Microsoft.Maui.Controls.Grid();
		content.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BGGeneral");
		{
			global::Microsoft.Maui.Controls.Grid bandHolder = new global::Microsoft.Maui.Controls.Grid();
			global::Microsoft.Maui.Controls.Grid bandGrid = new global::Microsoft.Maui.Controls.Grid();
			{
				global::Microsoft.Maui.Controls.RowDefinition bandRow = new global::Microsoft.Maui.Controls.RowDefinition();
				bandRow.SetValue(global::Microsoft.Maui.Controls.RowDefinition.HeightProperty, new global::Microsoft.Maui.GridLength(1d, global::Microsoft.Maui.GridUnitType.Star));
				bandGrid.RowDefinitions.Add(bandRow);
			}
			{
				global::Microsoft.Maui.Controls.RowDefinition restRow = new global::Microsoft.Maui.Controls.RowDefinition();
				restRow.SetValue(global::Microsoft.Maui.Controls.RowDefinition.HeightProperty, new global::Microsoft.Maui.GridLength(3d, global::Microsoft.Maui.GridUnitType.Star));
				bandGrid.RowDefinitions.Add(restRow);
			}
			{
				global::Microsoft.Maui.Controls.Grid band = new global::Microsoft.Maui.Controls.Grid();
				band.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BarBGColor");
				bandGrid.Children.Add(band);
			}
			bandHolder.Children.Add(bandGrid);
			content.Children.Add(bandHolder);
		}

		{
			global::Microsoft.Maui.Controls.RowDefinition topRow = new global::Microsoft.Maui.Controls.RowDefinition();
			topRow.SetValue(global::Microsoft.Maui.Controls.RowDefinition.HeightProperty, global::Microsoft.Maui.GridLength.Auto);
			prepaid.RowDefinitions.Add(topRow);
			prepaid.RowDefinitions.Add(new global::Microsoft.Maui.Controls.RowDefinition());
		}
		{
			global::Microsoft.Maui.Controls.StackLayout topStack = new global::Microsoft.Maui.Controls.StackLayout();
			{
				framePrepaidAmount.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(30d, 0d));
				framePrepaidAmount.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
				framePrepaidAmount.SetValue(global::Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 8f);
				framePrepaidAmount.SetValue(global::Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
				framePrepaidAmount.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 80d);
				{
					global::Microsoft.Maui.Controls.StackLayout amountStack = new global::Microsoft.Maui.Controls.StackLayout();
					amountStack.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
					{
						global::Microsoft.Maui.Controls.Grid amountGrid = new global::Microsoft.Maui.Controls.Grid();
						{
							amountGrid.ColumnDefinitions.Add(new global::Microsoft.Maui.Controls.ColumnDefinition());
						}
						{
							global::Microsoft.Maui.Controls.ColumnDefinition buttonColumn = new global::Microsoft.Maui.Controls.ColumnDefinition();
							buttonColumn.SetValue(global::Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, global::Microsoft.Maui.GridLength.Auto);
							amountGrid.ColumnDefinitions.Add(buttonColumn);
						}
						{
							lblPrepaidAmount.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
							lblPrepaidAmount.SetValue(global::Microsoft.Maui.Controls.Label.FontAttributesProperty, global::Microsoft.Maui.Controls.FontAttributes.Bold);
							lblPrepaidAmount.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, global::Microsoft.Maui.Controls.Device.GetNamedSize(global::Microsoft.Maui.Controls.NamedSize.Medium, lblPrepaidAmount.GetType()));
							lblPrepaidAmount.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Saldo");
							lblPrepaidAmount.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
							amountGrid.Children.Add(lblPrepaidAmount);
						}
						{
							btnRefresh.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
							btnRefresh.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Transparent);
							btnRefresh.SetValue(global::Microsoft.Maui.Controls.ImageButton.SourceProperty, global::Microsoft.Maui.Controls.ImageSource.FromFile("refresh.png"));
							btnRefresh.SetValue(global::Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 30d);
							amountGrid.Children.Add(btnRefresh);
						}
						{
							btnRefreshWorking.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
							btnRefreshWorking.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 30d);
							btnRefreshWorking.SetValue(global::Microsoft.Maui.Controls.ActivityIndicator.IsRunningProperty, true);
							btnRefreshWorking.SetValue(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.VisualElement.VisibilityConverter().ConvertFromInvariantString("false"));
							btnRefreshWorking.SetValue(global::Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 30d);
							amountGrid.Children.Add(btnRefreshWorking);
						}
						amountStack.Children.Add(amountGrid);
					}
					framePrepaidAmount.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, amountStack);
				}
				topStack.Children.Add(framePrepaidAmount);
			}
			{
				global::Microsoft.Maui.Controls.Label filterLabel = new global::Microsoft.Maui.Controls.Label();
				filterLabel.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(30d, 5d));
				filterLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Filtra ricariche per servizio");
				topStack.Children.Add(filterLabel);
			}
			{
				pickerFiltri.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(30d, 0d, 30d, 5d));
				topStack.Children.Add(pickerFiltri);
			}
			prepaid.Children.Add(topStack);
		}
		{
			global::Microsoft.Maui.Controls.Grid rechargesGrid = new global::Microsoft.Maui.Controls.Grid();
			rechargesGrid.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
			{
				rechargesGrid.RowDefinitions.Add(new global::Microsoft.Maui.Controls.RowDefinition());
				global::Microsoft.Maui.Controls.RowDefinition buttonRow = new global::Microsoft.Maui.Controls.RowDefinition();
				buttonRow.SetValue(global::Microsoft.Maui.Controls.RowDefinition.HeightProperty, global::Microsoft.Maui.GridLength.Auto);
				rechargesGrid.RowDefinitions.Add(buttonRow);
			}
			{
				lstRecharges.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BGGeneral");
				lstRecharges.SetValue(global::Microsoft.Maui.Controls.ListView.HasUnevenRowsProperty, true);
				lstRecharges.SetValue(global::Microsoft.Maui.Controls.ListView.SelectionModeProperty, global::Microsoft.Maui.Controls.ListViewSelectionMode.None);
				lstRecharges.SetValue(global::Microsoft.Maui.Controls.ListView.SeparatorVisibilityProperty, global::Microsoft.Maui.Controls.SeparatorVisibility.None);
				{
					global::Microsoft.Maui.Controls.DataTemplate rechargeTemplate = new global::Microsoft.Maui.Controls.DataTemplate(() =>
					{
						return new RechargeTemplate().LoadDataTemplate();
					});
					lstRecharges.SetValue(global::Microsoft.Maui.Controls.ItemsView<global::Microsoft.Maui.Controls.Cell>.ItemTemplateProperty, rechargeTemplate);
				}
				rechargesGrid.Children.Add(lstRecharges);
			}
			{
				btnRechargeNow.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
				btnRechargeNow.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(30d, 10d));
				btnRechargeNow.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BarBGColor");
				btnRechargeNow.SetValue(global::Microsoft.Maui.Controls.Button.CornerRadiusProperty, 10);
				btnRechargeNow.SetValue(global::Microsoft.Maui.Controls.Button.TextProperty, "Ricarica ora");
				btnRechargeNow.SetValue(global::Microsoft.Maui.Controls.Button.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
				rechargesGrid.Children.Add(btnRechargeNow);
			}
			prepaid.Children.Add(rechargesGrid);
		}
		content.Children.Add(prepaid);

		{
			global::Microsoft.Maui.Controls.RowDefinition unpaidTitleRow = new global::Microsoft.Maui.Controls.RowDefinition();
			unpaidTitleRow.SetValue(global::Microsoft.Maui.Controls.RowDefinition.HeightProperty, global::Microsoft.Maui.GridLength.Auto);
			postpaid.RowDefinitions.Add(unpaidTitleRow);
			postpaid.RowDefinitions.Add(new global::Microsoft.Maui.Controls.RowDefinition());
			postpaid.RowDefinitions.Add(new global::Microsoft.Maui.Controls.RowDefinition());
			postpaid.RowDefinitions.Add(new global::Microsoft.Maui.Controls.RowDefinition());
		}
		{
			global::Microsoft.Maui.Controls.StackLayout unpaidTitle = new global::Microsoft.Maui.Controls.StackLayout();
			{
				global::Microsoft.Maui.Controls.Frame topLine = new global::Microsoft.Maui.Controls.Frame();
				topLine.SetValue(global::Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0d));
				topLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Red);
				topLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 2d);
				unpaidTitle.Children.Add(topLine);
			}
			{
				global::Microsoft.Maui.Controls.Label unpaidLabel = new global::Microsoft.Maui.Controls.Label();
				unpaidLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontAttributesProperty, global::Microsoft.Maui.Controls.FontAttributes.Bold);
				unpaidLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, global::Microsoft.Maui.Controls.Device.GetNamedSize(global::Microsoft.Maui.Controls.NamedSize.Large, unpaidLabel.GetType()));
				unpaidLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Red);
				unpaidLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Da pagare");
				unpaidTitle.Children.Add(unpaidLabel);
			}
			{
				global::Microsoft.Maui.Controls.Frame bottomLine = new global::Microsoft.Maui.Controls.Frame();
				bottomLine.SetValue(global::Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0d));
				bottomLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Red);
				bottomLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 2d);
				unpaidTitle.Children.Add(bottomLine);
			}
			postpaid.Children.Add(unpaidTitle);
		}
		{
			global::Microsoft.Maui.Controls.Grid unpaidGrid = new global::Microsoft.Maui.Controls.Grid();
			unpaidGrid.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
			{
				lstUnpaid.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BGGeneral");
				lstUnpaid.SetValue(global::Microsoft.Maui.Controls.ListView.HasUnevenRowsProperty, true);
				lstUnpaid.SetValue(global::Microsoft.Maui.Controls.ListView.SelectionModeProperty, global::Microsoft.Maui.Controls.ListViewSelectionMode.None);
				lstUnpaid.SetValue(global::Microsoft.Maui.Controls.ListView.SeparatorVisibilityProperty, global::Microsoft.Maui.Controls.SeparatorVisibility.None);
				{
					global::Microsoft.Maui.Controls.DataTemplate unpaidTemplate = new global::Microsoft.Maui.Controls.DataTemplate(() =>
					{
						return LoadPaymentTemplate();
					});
					lstUnpaid.SetValue(global::Microsoft.Maui.Controls.ItemsView<global::Microsoft.Maui.Controls.Cell>.ItemTemplateProperty, unpaidTemplate);
				}
				unpaidGrid.Children.Add(lstUnpaid);
			}
			postpaid.Children.Add(unpaidGrid);
		}
		{
			global::Microsoft.Maui.Controls.StackLayout paidTitle = new global::Microsoft.Maui.Controls.StackLayout();
			paidTitle.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 2);
			{
				global::Microsoft.Maui.Controls.Frame topLine = new global::Microsoft.Maui.Controls.Frame();
				topLine.SetValue(global::Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0d));
				topLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Green);
				topLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 2d);
				paidTitle.Children.Add(topLine);
			}
			{
				global::Microsoft.Maui.Controls.Label paidLabel = new global::Microsoft.Maui.Controls.Label();
				paidLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontAttributesProperty, global::Microsoft.Maui.Controls.FontAttributes.Bold);
				paidLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, global::Microsoft.Maui.Controls.Device.GetNamedSize(global::Microsoft.Maui.Controls.NamedSize.Large, paidLabel.GetType()));
				paidLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Green);
				paidLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Pagate");
				paidTitle.Children.Add(paidLabel);
			}
			{
				global::Microsoft.Maui.Controls.Frame bottomLine = new global::Microsoft.Maui.Controls.Frame();
				bottomLine.SetValue(global::Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0d));
				bottomLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Green);
				bottomLine.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 2d);
				paidTitle.Children.Add(bottomLine);
			}
			postpaid.Children.Add(paidTitle);
		}
		{
			global::Microsoft.Maui.Controls.Grid paidGrid = new global::Microsoft.Maui.Controls.Grid();
			paidGrid.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 3);
			{
				lstPaid.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BGGeneral");
				lstPaid.SetValue(global::Microsoft.Maui.Controls.ListView.HasUnevenRowsProperty, true);
				lstPaid.SetValue(global::Microsoft.Maui.Controls.ListView.SelectionModeProperty, global::Microsoft.Maui.Controls.ListViewSelectionMode.None);
				lstPaid.SetValue(global::Microsoft.Maui.Controls.ListView.SeparatorVisibilityProperty, global::Microsoft.Maui.Controls.SeparatorVisibility.None);
				{
					global::Microsoft.Maui.Controls.DataTemplate paidTemplate = new global::Microsoft.Maui.Controls.DataTemplate(() =>
					{
						return LoadPaymentTemplate();
					});
					lstPaid.SetValue(global::Microsoft.Maui.Controls.ItemsView<global::Microsoft.Maui.Controls.Cell>.ItemTemplateProperty, paidTemplate);
				}
				paidGrid.Children.Add(lstPaid);
			}
			postpaid.Children.Add(paidGrid);
		}
		content.Children.Add(postpaid);

		body.Children.Add(content);
		root.Children.Add(body);
		this.Content = root;
	}
}

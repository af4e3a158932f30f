/*
 * Fetches the service enrolments over HTTP each time the page appears and shows them in lvServizi.
 * OnAppearing fills the header colour palette and then starts the request. The completion handler
 * takes the result from the request, marks which enrolments show their fixed fee, gives each
 * enrolment the next palette colour, and only then binds the list. The palette is shared between
 * these two steps.
 */
using System.Resources;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.ViewCells;
using Microsoft.Maui.Graphics;

namespace com.albedex.velmevex.Views;

public partial class SaldiServiziPage : ContentPage
{
    private Service _services = null;
    List<string> _colors = new List<string>();

    public SaldiServiziPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        _colors.Add("#F0C24B");
        _colors.Add("#B5D56A");
        _colors.Add("#EA7066");
        _colors.Add("#84BED6");
        _colors.Add("#A597E7");
        _colors.Add("#EA77AD");
        _colors.Add("#2F3C43");

        StartHTTPGetElencoSaldiServizi();
    }

    void StartHTTPGetElencoSaldiServizi()
    {
        HTTPGetElencoSaldiServizi request = new HTTPGetElencoSaldiServizi();
        // The handlers are attached before Execute, so a result raised during Execute still
        // reaches them.
        request.OnComplete += requestElencoServizi_OnComplete;
        request.OnError += requestElencoServizi_OnError;
        request.Execute();
    }

    private void requestElencoServizi_OnError(object sender, EventArgs e)
    {

    }
    private void requestElencoServizi_OnComplete(object sender, EventArgs e)
    {
        // The sender must be the request instance created above.
        HTTPGetElencoSaldiServizi request = (HTTPGetElencoSaldiServizi)sender;

        _services = request.Service;

        // With no service, the list keeps whatever it showed before.
        if (_services != null)
        {

            int counterColors = 0;
            for (int i = 0; i < _services.iscrizioniServizi.Count; i++)
            {
                IscrizioneServizi x = _services.iscrizioniServizi[i];

                //visibiliiamo x la prima iscrizone se la quota fissa è > 0
                if (i == 0)
                {
                    // The first enrolment shows the fixed fee only when it is a number above zero
                    // (for example "12,50"); a missing fee leaves it hidden.
                    if (double.TryParse(x.QuotafissaServizio, out double quotaFissa) && quotaFissa > 0)
                    {
                        x.QuotaFissaVisible = true;
                    }
                }
                //visibiliiamo x le altre iscrizioni se Addebito è 0
                else if (x.Addebito == "0")
                {
                    x.QuotaFissaVisible = true;
                }

                // This wraps the index back to the start of the palette. With the seven colours of
                // a first appearance, the eighth enrolment gets index 0 again.
                if (counterColors > _colors.Count - 1)
                {
                    counterColors = 0;
                }

                x.ColoreHeader = _colors[counterColors];
                counterColors++;


            }


            // Binding after the loop means the cells see flags and colours that are already set.
            lvServizi.ItemsSource = _services.iscrizioniServizi;
        }

    }

    private void SetFrameColor(Frame frame, Label label, bool userReturn)
    {

        // A true userReturn gives a light green frame with green text, otherwise a white frame
        // with light grey text.
        if (userReturn)
        {
            frame.BackgroundColor = Color.FromHex("D4EDDA");
            label.TextColor = Colors.Green;
        }
        else
        {
            frame.BackgroundColor = Colors.White;
            label.TextColor = Colors.LightGray;
        }
    }

}

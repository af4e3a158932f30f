/*
 * Contract for setting up, showing and hiding a loading page, optionally passed as a ContentPage.
 */
using Microsoft.Maui.Controls;

namespace com.albedex.velmevex.Services;

public interface ILoadingPageService
{
    void InitLoadingPage(ContentPage loadingIndicatorPage = null);
    void ShowLoadingPage();
    void HideLoadingPage();
}

namespace com.albedex.velmevex.Core
{
    /// <summary>
    /// Shows a dialog page over the current one; the dialog closes itself with PopModalAsync.
    /// </summary>
    public static class DialogsManager
    {
        public static void ShowDialog(Page dialog)
        {
            Application.Current.MainPage.Navigation.PushModalAsync(dialog, false);
        }
    }
}

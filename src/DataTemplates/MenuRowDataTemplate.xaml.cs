/*
 * Backs a MAUI data template whose row layout is declared in XAML.
 */
namespace com.albedex.velmevex.DataTemplates {
    public partial class MenuRowDataTemplate : global::Microsoft.Maui.Controls.DataTemplate {
        
        public MenuRowDataTemplate () {
            // Builds the template from its paired XAML markup.
            InitializeComponent ();
        }
    }
}

/*
 * Code-behind for a XAML data template; its constructor loads the markup through
 * InitializeComponent.
 */
using Microsoft.Maui.Controls;

namespace com.albedex.velmevex.DataTemplates
{
    public partial class MenuWithSubRowDataTemplate : DataTemplate
    {
        public MenuWithSubRowDataTemplate()
        {
            InitializeComponent();
        }
    }
}

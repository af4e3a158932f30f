using com.albedex.velmevex.Entities;
using Microsoft.Maui.Controls;
using System;

namespace com.albedex.velmevex.DataTemplateSelectors
{
    //DataTemplateSelector per le voci di menu interne
    //visibili quando navigo all'interno dei servizi di un ente
    public class MenuDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MenuRowDataTemplate { get; set; }
        public DataTemplate MenuWithSubRowDataTemplate { get; set; }

        /// <summary>
        /// Rows with a null SubMenu get the plain template, and any other row gets the one that
        /// nests its children.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A direct cast throws InvalidCastException itself for a non-HomeMenuItem, so the null
            // check below only catches a null item.
            var homeMenuItem = (HomeMenuItem)item;

            if (homeMenuItem == null)
                throw new InvalidCastException("The Item must be HomeMenuItem");

            // MenuWithSubRowDataTemplate is never set in the XAML resources, so rows with a
            // submenu get a null template unless it is assigned elsewhere.
            return homeMenuItem.SubMenu == null ? MenuRowDataTemplate : MenuWithSubRowDataTemplate;
        }
    }
}

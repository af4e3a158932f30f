/*
 * Refreshes the dashboard from the values held in Core.APPWorkSpace.UserConfig, making every
 * control change inside one callback queued to the main thread. UpdateUI fills the user header and
 * decides whether the update-block panel covers the page. It also toggles the news carousel and
 * its timer, sets the cancellation and merchant frames and the balance card, and for the menu may
 * start one of two HTTP requests. Their OnComplete handlers store the returned dishes in the
 * shared dishes field and bind them to carouselMenu in groups of four. The currentDate field
 * persists between calls and lets a repeated UpdateUI on the same day skip the menu request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace com.albedex.velmevex.Views
{
    public partial class DashboardHomePage
    {
        /// <summary>
        /// UserConfig is read inside the queued callback, so the values shown are the ones present
        /// when the callback runs, not when UpdateUI was called.
        /// </summary>
        private void UpdateUI()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                //User Header
                this.lblFullName.Text = Core.APPWorkSpace.UserConfig.Fullname;
                this.lblUserState.Text = Core.APPWorkSpace.UserConfig.StateDescrizione;

                // IsStatoAttivo picks one colour for both the status circle and the status label
                // text, so the two always match.
                if (Core.APPWorkSpace.UserConfig.IsStatoAttivo)
                {
                    this.circleUserState.Fill = Colors.LightGreen;
                    this.lblUserState.TextColor = Colors.LightGreen;
                }
                else
                {
                    this.circleUserState.Fill = Color.FromHex("#ea9999");
                    this.lblUserState.TextColor = Color.FromHex("#ea9999");
                }

                string message = "";
                string androidLink = "";
                string iosLink = "";
                string appversion = "";

                // The package name decides which of two parallel sets of block text, store links
                // and required version is read. For example, a package name containing
                // "areaschool" uses TestoBloccoAppNuova, the LinkAppNuova links and
                // VersioneAppAreaSchool.
                if (AppInfo.PackageName.Contains("areaschool"))
                {
                    message = Core.APPWorkSpace.UserConfig.TestoBloccoAppNuova;
                    androidLink = Core.APPWorkSpace.UserConfig.LinkAppNuovaAndroid;
                    iosLink = Core.APPWorkSpace.UserConfig.LinkAppNuovaIOS;
                    appversion = Core.APPWorkSpace.UserConfig.VersioneAppAreaSchool;
                }
                else
                {
                    message = Core.APPWorkSpace.UserConfig.TestoBloccoApp;
                    androidLink = Core.APPWorkSpace.UserConfig.LinkAppAndroid;
                    iosLink = Core.APPWorkSpace.UserConfig.LinkAppIOS;
                    appversion = Core.APPWorkSpace.UserConfig.VersioneAppVelmevex;
                }

                // An empty message means no block at all, whatever the version, because the panel
                // is considered only when there is text to show.
                if (!string.IsNullOrEmpty(message))
                {
                    bool showBlockMessage = true;

                    // With a message but no required version the panel stays shown, since
                    // showBlockMessage starts true and only a successful version comparison clears
                    // it.
                    if (!string.IsNullOrEmpty(appversion))
                    {
                        // Blocking is lifted only when the installed version is at least the
                        // required one, e.g. installed 2.4.0 against required 2.3.9 hides the
                        // panel. A single number counts as its major version (9 as 9.0); a value
                        // that still cannot be read (e.g. with a suffix) lifts nothing.
                        if (Version.TryParse(appversion.Contains('.') ? appversion : appversion + ".0", out Version required) && AppInfo.Version >= required)
                            showBlockMessage = false;
                    }

                    if (showBlockMessage)
                    {
                        this.panelBlockUpdate.IsVisible = true;
                        this.lblBlockUpdateMessage.Text = message;

                        // Only the button for the current platform's link is toggled. On a
                        // platform that is neither Android nor iOS, the button's visibility is
                        // left as it was.
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            if (!string.IsNullOrEmpty(androidLink))
                            {
                                this.btnGoToUpdate.IsVisible = true;
                            }
                            else
                            {
                                this.btnGoToUpdate.IsVisible = false;
                            }
                        }

                        if (DeviceInfo.Platform == DevicePlatform.iOS)
                        {
                            if (!string.IsNullOrEmpty(iosLink))
                            {
                                this.btnGoToUpdate.IsVisible = true;
                            }
                            else
                            {
                                this.btnGoToUpdate.IsVisible = false;
                            }
                        }

                        // The navigation bar is hidden together with showing the block panel.
                        NavigationPage.SetHasNavigationBar(this, false);
                    }
                }

                //Notizie
                if (Core.APPWorkSpace.UserConfig.NewsCount == 0)
                {
                    // The choice follows NewsCount, not the News list itself. With no news the
                    // timer is stopped as well as the carousel hidden, and it is started again
                    // only on a call that finds news.
                    this.carouselNews.IsVisible = false;
                    this.lblNewsEmpty.IsVisible = true;
                    this.pTimer.Stop();
                }
                else
                {
                    this.lblNewsEmpty.IsVisible = false;
                    this.carouselNews.ItemsSource = Core.APPWorkSpace.UserConfig.News;
                    this.carouselNews.IsVisible = true;
                    this.pTimer.Start();
                }

                //UserProfile
                if (Core.APPWorkSpace.UserConfig.AppMode == Entities.AppManagementModes.Cancellation &&
                    this.pUserProfile.IsValidDayOfWeek(DateTime.Today.DayOfWeek))
                {
                    // Cancellation mode shows frameCancel only when pUserProfile.IsValidDayOfWeek
                    // accepts today; on other days the news frame is shown instead. frameDisabled
                    // is updated only in this branch and is shown when the user is not active.
                    this.frameCancel.IsVisible = true;

                    if (Core.APPWorkSpace.UserConfig.IsStatoAttivo)
                        this.frameDisabled.IsVisible = false;
                    else
                        this.frameDisabled.IsVisible = true;

                    this.frameNews.IsVisible = false;
                }
                else
                {
                    this.frameCancel.IsVisible = false;
                    this.frameNews.IsVisible = true;
                }


                // Both balance branches colour the card the same way: zero or above gets the light
                // background with green text, below zero gets the darker background with white
                // text. ToString("0.00") follows the current culture. For example, -3.5 shows as
                // "-3.50€" (or "-3,50€" with a comma culture) in the non-postpaid form and as "€
                // -3.50" in the postpaid form.
                double balance = 0;

                // Non-postpaid reads UserConfig.Balance under a fixed "Saldo" title. Postpaid
                // reads PostBalanceInfo, whose Message becomes the title.
                if (Core.APPWorkSpace.UserConfig.ApplicationManagementType != Entities.ApplicationManagementTypes.Postpaid)
                {
                    balance = Core.APPWorkSpace.UserConfig.Balance;

                    this.lblBalanceTitle.Text = "Saldo";
                    this.lblBalanceDesc.Text = balance.ToString("0.00") + "€";

                    if (balance >= 0)
                    {
                        this.frameBalance.BackgroundColor = Color.FromHex("D4EDDA");
                        this.frameBalance.BorderColor = Color.FromHex("D4EDDA");
                        this.lblBalanceTitle.TextColor = Colors.Green;
                        this.lblBalanceDesc.TextColor = Colors.Green;
                    }
                    else
                    {
                        this.frameBalance.BackgroundColor = Color.FromHex("EA7066");
                        this.frameBalance.BorderColor = Color.FromHex("EA7066");
                        this.lblBalanceTitle.TextColor = Colors.White;
                        this.lblBalanceDesc.TextColor = Colors.White;
                    }
                }
                else
                {
                    Entities.InfoBalance balanceInfo = Core.APPWorkSpace.UserConfig.PostBalanceInfo;
                    balance = balanceInfo.Balance;

                    this.lblBalanceTitle.Text = balanceInfo.Message;
                    this.lblBalanceDesc.Text = "€ " + balance.ToString("0.00");

                    if (balance >= 0)
                    {
                        this.frameBalance.BackgroundColor = Color.FromHex("D4EDDA");
                        this.frameBalance.BorderColor = Color.FromHex("D4EDDA");
                        this.lblBalanceTitle.TextColor = Colors.Green;
                        this.lblBalanceDesc.TextColor = Colors.Green;
                    }
                    else
                    {
                        this.frameBalance.BackgroundColor = Color.FromHex("EA7066");
                        this.frameBalance.BorderColor = Color.FromHex("EA7066");
                        this.lblBalanceTitle.TextColor = Colors.White;
                        this.lblBalanceDesc.TextColor = Colors.White;
                    }
                }

                // The merchants frame is visible exactly when MerchantCount is nonzero.
                if (Core.APPWorkSpace.UserConfig.MerchantCount == 0)
                {
                    this.frameMerchants.IsVisible = false;
                }
                else
                {
                    this.frameMerchants.IsVisible = true;
                }

                //Menu
                if (Core.APPWorkSpace.UserConfig.ShowMenu)
                {
                    // The first call records today and loads the menu. Later calls reload only
                    // when the day has changed, for example a call just after midnight, and skip
                    // the request on the same day.
                    bool reload = true;

                    if (this.currentDate == null)
                    {
                        this.currentDate = DateTime.Today;
                    }
                    else
                    {
                        if (this.currentDate == DateTime.Today)
                        {
                            reload = false;
                        }
                        else
                        {
                            this.currentDate = DateTime.Today;
                        }
                    }

                    // The diet-specific menu is requested on every call, regardless of whether the
                    // date changed.
                    if (Core.APPWorkSpace.UserConfig.VisualizzaSoloDietaUtenteComunicaMenu)
                    {
                        reload = true;
                    }

                    if (reload)
                    {
                        // Clearing the carousel first means nothing from the earlier menu stays on
                        // screen while the request runs. If the request fails, the carousel stays
                        // empty, because the handlers bind only when Result is true.
                        this.carouselMenu.ItemsSource = null;

                        if (Core.APPWorkSpace.UserConfig.VisualizzaSoloDietaUtenteComunicaMenu)
                        {
                            HTTP.HTTPGetDayMenuByDietId request = new HTTP.HTTPGetDayMenuByDietId();
                            request.OnComplete += this.requestDietaID_OnComplete;
                            // currentDate was given a value just above, so the cast from the
                            // nullable field succeeds.
                            request.Date = (DateTime)this.currentDate;
                            request.DietaID = Core.APPWorkSpace.UserConfig.DietaUtenteComunicaMenu;
                            request.Execute();
                        }
                        else
                        {
                            HTTP.HTTPGetDayMenu httpGetDayMenu = new HTTP.HTTPGetDayMenu();
                            httpGetDayMenu.OnComplete += this.HttpGetDaymenu_OnComplete;
                            httpGetDayMenu.Date = (DateTime)this.currentDate;
                            httpGetDayMenu.Execute();
                        }
                    }
                }
                else
                {
                    // When ShowMenu is off, currentDate is left untouched, so a later call with
                    // the menu enabled still compares against the last day that was loaded.
                    this.todayMenuSection.IsVisible = false;
                }
            });
        }

        /// <summary>
        /// Fills the menu carousel from the diet-specific response. When Result is false it does
        /// nothing, leaving the carousel as UpdateUI cleared it.
        /// </summary>
        private void requestDietaID_OnComplete(object sender, EventArgs e)
        {
            HTTP.HTTPGetDayMenuByDietId request = (HTTP.HTTPGetDayMenuByDietId)sender;

            if (request.Result)
            {
                List<Entities.DishItemGroup> groups = new List<Entities.DishItemGroup>();
                Entities.DishItemGroup group = null;

                // The dishes are also kept in the dishes field, which the other handler writes
                // too, so whichever response completes last determines its contents.
                this.dishes = request.MenuDay.Dishes;

                if (this.dishes != null)
                {
                    // Packs the dishes four per group, filling Dish0 to Dish3 in order. After
                    // Dish3 it drops the group reference, so the next dish opens a new group. For
                    // example, 6 dishes give two groups, the second holding only Dish0 and Dish1
                    // with Dish2 and Dish3 null. A null or empty list yields an empty groups list.
                    for (int i = 0; i < this.dishes.Count; i++)
                    {
                        if (group is null)
                        {
                            group = new Entities.DishItemGroup();
                            groups.Add(group);
                        }

                        if (group.Dish0 == null)
                        {
                            group.Dish0 = this.dishes[i];
                        }
                        else if (group.Dish1 == null)
                        {
                            group.Dish1 = this.dishes[i];   
                        }
                        else if (group.Dish2 == null)
                        {
                            group.Dish2 = this.dishes[i];
                        }
                        else if (group.Dish3 == null)
                        {
                            group.Dish3 = this.dishes[i];

                            group = null;
                        }
                    }
                }
                // Both ItemsSource and CurrentItem are cleared before the new list is assigned, so
                // the carousel does not keep the item that was current in the previous menu.
                this.carouselMenu.ItemsSource = null;
                this.carouselMenu.CurrentItem = null;
                this.carouselMenu.ItemsSource = groups;
            }
        }

        /// <summary>
        /// Does the same grouping and binding as requestDietaID_OnComplete, but for the response of
        /// the general day-menu request started by UpdateUI.
        /// </summary>
        private void HttpGetDaymenu_OnComplete(object sender, EventArgs e)
        {
            HTTP.HTTPGetDayMenu request = (HTTP.HTTPGetDayMenu)sender;

            if (request.Result)
            {
                List<Entities.DishItemGroup> groups = new List<Entities.DishItemGroup>();
                Entities.DishItemGroup group = null;

                // This overwrites the shared dishes field, just as the diet handler does.
                this.dishes = request.MenuDay.Dishes;

                if (this.dishes != null)
                {
                    for (int i = 0; i < this.dishes.Count; i++)
                    {
                        if (group is null)
                        {
                            group = new Entities.DishItemGroup();
                            groups.Add(group);
                        }

                        if (group.Dish0 == null)
                        {
                            group.Dish0 = this.dishes[i];
                        }
                        else if (group.Dish1 == null)
                        {
                            group.Dish1 = this.dishes[i];
                        }
                        else if (group.Dish2 == null)
                        {
                            group.Dish2 = this.dishes[i];
                        }
                        else if (group.Dish3 == null)
                        {
                            group.Dish3 = this.dishes[i];

                            group = null;
                        }
                    }
                }
                this.carouselMenu.ItemsSource = null;
                this.carouselMenu.CurrentItem = null;
                this.carouselMenu.ItemsSource = groups;
            }
        }
    }
}

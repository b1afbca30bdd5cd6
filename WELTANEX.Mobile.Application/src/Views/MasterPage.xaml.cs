/*
 * Fills the side menu with seven entries, each holding a localized title, a route name, an icon
 * and a log-out flag. A blank entry with no route or icon sits between About and Log out. Only the
 * Log out entry, routed to WelcomeView, has IsLogOut set.
 */
using System;
using System.Collections.Generic;
using WELTANEX.Mobile.Application.Localization;
using WELTANEX.Mobile.Application.Models;
using WELTANEX.Mobile.Application.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Views
{
	public partial class MasterPage : ContentPage
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="MasterPage"/> class.
        /// </summary>
		public MasterPage()
		{
			// Must run first, because it creates the listView control used below.
			InitializeComponent();

			var mainMenuList = new List<MasterPageItem>
			{
                new MasterPageItem() { Title = AppResources.ChangeEnterprise, Uri = "ChangeEnterprise", IconSource = SVGResourcePaths.Entreprise_menu,IsLogOut =false },
                new MasterPageItem() { Title = AppResources.ContainerTree, Uri = "DocumentTree", IconSource = SVGResourcePaths.Container ,IsLogOut =false },
                new MasterPageItem() { Title = AppResources.Favourites, Uri = "Favourites", IconSource = SVGResourcePaths.Favourites ,IsLogOut =false},
                new MasterPageItem() { Title = AppResources.MenuPreferences ,Uri = "Preferences" , IconSource = SVGResourcePaths.Settings ,IsLogOut =false},
                new MasterPageItem() { Title = AppResources.MenuAbout, Uri = "About", IconSource = SVGResourcePaths.About,IsLogOut =false },
                new MasterPageItem() { Title = string.Empty },
                new MasterPageItem() { Title = AppResources.LogOut, Uri = "WelcomeView", IconSource = SVGResourcePaths.LogOut ,IsLogOut =true }
            };
			// The list is assigned once here and never changed afterwards.
			listView.ItemsSource = mainMenuList;
		}
	}
}

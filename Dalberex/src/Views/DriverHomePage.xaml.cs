/*
 * Builds a five-tab home screen (browse, trips, payments, inbox, more) on a ReactiveUI tabbed page
 * typed to DriverHomePageViewModel, and chooses the tab shown first. A tab index stored in
 * StateManager under "NavigationTabIndex" is taken once and deleted, so it affects only this
 * construction. On iOS under a right-to-left culture, the page list is reversed and the index
 * mirrored before any page is added. CurrentPage is then taken from Children, which at that point
 * holds the final order.
 */
using System.Collections.Generic;

using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;

using Dalberex.Modules.Messaging.Views;
using Dalberex.Modules.Payment.Views.Driver;
using Dalberex.Modules.Vehicle.Views.BrowseVehicle;
using Dalberex.Modules.Vehicle.Views.Trip.DriverTrip;
using Dalberex.Resources;
using Dalberex.ViewModels;
using Dalberex.Views.DriverSideMenu;

using ReactiveUI.XamForms;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace Dalberex.Views
{
    #region Using Directives

    #endregion

    public sealed partial class DriverHomePage : ReactiveTabbedPage<DriverHomePageViewModel>
    {
        #region Constants

        private const int MainPageIndex = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// The culture manager is consulted only for whether the current culture writes right to
        /// left.
        /// </summary>
        public DriverHomePage(ICultureManager cultureManager)
        {
            // Loads the XAML part of the page first; the tabs built below are added in code
            // afterwards.
            this.InitializeComponent();

            // Listed in left-to-right order with titles from the non-capitalised resource strings.
            // The first tab starts with its selected image as its icon, the rest with their
            // unselected image.
            List<Page> pages = new List<Page>
                               {
                                   new BrowseVehicleListPage
                                   {
                                       Title              = AppResource.dalberexNonCaps,
                                       IconImageSource    = "selectedBrowsing.png",
                                       SelectedIcon       = "selectedBrowsing.png",
                                       UnSelectedIcon     = "unSelectedBrowsing.png"
                                   },
                                   new DriverTripPage
                                   {
                                       Title              = AppResource.tripsNonCaps,
                                       IconImageSource    = "unSelectedtrips.png",
                                       SelectedIcon       = "selectedtrips.png",
                                       UnSelectedIcon     = "unSelectedtrips.png"
                                   },
                                   new DrarinoPaymentsPage
                                   {
                                       Title              = AppResource.myPaymentNonCaps,
                                       IconImageSource    = "unSelectedPayment.png",
                                       SelectedIcon       =  "selectedPayment.png",
                                       UnSelectedIcon     = "unSelectedPayment.png"
                                   },
                                   new InboxPage
                                   {
                                       Title          = AppResource.inboxNonCaps,
                                       IconImageSource= "unSelectedInbox.png",
                                       SelectedIcon   = "selectedInbox.png",
                                       UnSelectedIcon = "unSelectedInbox.png"
                                   },
                                   new DriverMorePage
                                   {
                                       Title          = AppResource.moreNonCaps,
                                       IconImageSource= "UnSelectedMore.png",
                                       SelectedIcon   = "selectedMore.png",
                                       UnSelectedIcon = "UnSelectedMore.png"
                                   }
                               };

            // Falls back to the first tab when no int is stored under the key.
            int index = 0;

            //restore index
            if (StateManager.Instance.GetItem("NavigationTabIndex") is int newIndex)
            {
                index = newIndex;

                // Deleting the key stops the same tab from being reselected by later
                // constructions. Any stored value must be within 0 to 4, since it ends up indexing
                // Children.
                StateManager.Instance.DeleteItem("NavigationTabIndex");
            }

            //fix the position
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                if (cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                {
                    pages.Reverse();

                    // Keeps the index on the same page after reversal. A stored 0 (browse) becomes
                    // 5 - 1 - 0 = 4, the last slot, while a stored 2 (payments) stays 2 because it
                    // is the middle tab.
                    index = pages.Count - 1 - index;
                }
            }

            foreach (Page page in pages)
            {
                this.Children.Add(page);
            }

            // Must follow the loop above, because the index refers to the order in which pages
            // were added.
            this.CurrentPage = this.Children[index];
        }

        #endregion
    }
}

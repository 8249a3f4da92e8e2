/*
 * Builds a five-tab home screen (cars, earnings, trips, inbox, more) and chooses which tab opens
 * first. A tab index saved in StateManager under "NavigationTabIndex" is read once and then
 * removed. On iOS with a right-to-left culture, the tab list is reversed and the index is mirrored
 * so it still points at the same page. Pages go into Children only after this reordering, and
 * CurrentPage is picked from that final order.
 */
using System.Collections.Generic;

using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;

using Dalberex.Modules.Messaging.Views;
using Dalberex.Modules.Payment.Views.Owner;
using Dalberex.Modules.Vehicle.Views;
using Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip;
using Dalberex.Resources;
using Dalberex.Views.SideMenu;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace Dalberex.Views
{
    #region Using Directives

    #endregion

    public sealed partial class CarOwnerHomePage
    {
        #region Constants

        private const int MainPageIndex = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// The culture manager is read only for the current culture's text direction, which decides
        /// the iOS tab order.
        /// </summary>
        public CarOwnerHomePage(ICultureManager cultureManager)
        {
            // Loads the XAML-defined part of the page before any tab is added in code.
            this.InitializeComponent();

            // Tabs are listed in left-to-right order. Only the first tab starts with its selected
            // image as its icon; each tab also keeps both images.
            List<Page> pages = new List<Page>
                               {
                                   new VehicleListPage
                                   {
                                       Title              = AppResource.carsCaps,
                                       IconImageSource    = "selectedBrowsing.png",
                                       SelectedIcon       = "selectedBrowsing.png",
                                       UnSelectedIcon     = "unSelectedBrowsing.png"
                                   },
                                   new OwnerIncentivePage
                                   {
                                       Title            = AppResource.earningsCaps,
                                       IconImageSource  = "unSelectedPayment.png",
                                       SelectedIcon     = "selectedPayment.png",
                                       UnSelectedIcon   = "unSelectedPayment.png"
                                   },
                                   new TripsPage
                                   {
                                       Title          = AppResource.tripCaps,
                                       IconImageSource= "unSelectedtrips.png",
                                       SelectedIcon   = "selectedtrips.png",
                                       UnSelectedIcon = "unSelectedtrips.png"
                                   },
                                   new InboxPage
                                   {
                                       Title          = AppResource.inboxCaps,
                                       IconImageSource= "unSelectedInbox.png",
                                       SelectedIcon   = "selectedInbox.png",
                                       UnSelectedIcon = "unSelectedInbox.png"
                                   },
                                   new MorePage
                                   {
                                       Title          = AppResource.moreCaps,
                                       IconImageSource= "UnSelectedMore.png",
                                       SelectedIcon   = "selectedMore.png",
                                       UnSelectedIcon = "UnSelectedMore.png"
                                   }
                               };


            // Stays on the first tab when nothing was saved or the stored item is not an int.
            int index = 0;

            if (StateManager.Instance.GetItem("NavigationTabIndex") is int newIndex)
            {
                index = newIndex;

                // Removing the item limits the saved tab to this construction. The value must lie
                // in 0 to 4, or the Children lookup below throws.
                StateManager.Instance.DeleteItem("NavigationTabIndex");
            }

            //fix the position
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                if (cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                {
                    pages.Reverse();

                    // Mirrors the index to match the reversal. For example, a stored 1 (earnings)
                    // becomes 5 - 1 - 1 = 3, which is where earnings now sits.
                    index = pages.Count - 1 - index;
                }
            }

            foreach (Page page in pages)
            {
                this.Children.Add(page);
            }

            // Indexes the final, possibly reversed order, so this must run after Children is
            // filled.
            this.CurrentPage = this.Children[index];
        }

        #endregion
    }
}

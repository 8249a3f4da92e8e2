/*
 * Updates the price number shown inside the pickup and drop-off delivery price labels of the
 * booking review page. Each update method copies the label's spans, clears the label, puts the new
 * price into the third span and reattaches the spans through a fresh FormattedString. It then
 * forces the label to re-measure so its size fits the new text. Any exception is swallowed, so a
 * failed update raises nothing to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BookingReviewPage : ReactiveContentPage<BookingReviewPageViewModel>
    {
        public BookingReviewPage()
        {
            // Builds the XAML controls, including both price labels that the update methods read
            // and rewrite.
            InitializeComponent();
        }

        /// <summary>
        /// Writes pickupPrice into the label's third span. For example, 1500 becomes the invariant
        /// digits "1500" and then goes through ConvertToCurrentCulture.
        /// </summary>
        private void UpdatePickUpDeliveryPrice(int pickupPrice)
        {
            try
            {
                // A label with no formatted text has no spans to update, so it is left as it is.
                if (PickUpDeliveryLocationPriceTag.FormattedText?.Spans == null)
                {
                    return;
                }

                if (PickUpDeliveryLocationPriceTag.FormattedText.Spans.Count < 2)
                {
                    return;
                }


                // The spans are copied first so they can be moved into a new FormattedString after
                // the old one is detached below.
                List<Span> list = PickUpDeliveryLocationPriceTag.FormattedText.Spans.ToList();
                PickUpDeliveryLocationPriceTag.Text = null;
                PickUpDeliveryLocationPriceTag.FormattedText = null;
                // Clearing the text first means setting the new value always counts as a change,
                // even when the price text is unchanged.
                list[2].Text = null;
                list[2].Text =
                NumbersHandler.ConvertToCurrentCulture(pickupPrice.ToString(CultureInfo.InvariantCulture));

                // A new FormattedString instance makes the label see a changed FormattedText and
                // rebuild its shown text.
                FormattedString stringFormatted = new FormattedString();
                foreach (var span in list)
                {
                    stringFormatted.Spans.Add(span);
                }

                PickUpDeliveryLocationPriceTag.FormattedText = stringFormatted;
                // Re-measuring keeps a longer price, such as 99 becoming 1250, from being clipped
                // at the old width.
                PickUpDeliveryLocationPriceTag.InvalidateMeasureNonVirtual(InvalidationTrigger.MeasureChanged | InvalidationTrigger.SizeRequestChanged | InvalidationTrigger.RendererReady);
                PickUpDeliveryLocationPriceTag.NativeSizeChanged();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Mirrors the pickup update for the drop-off label, so any change to one should be made to
        /// both.
        /// </summary>
        private void UpdateDropOffDeliveryPrice(int dropOffPrice)
        {
            try
            {
                if (DropOffDeliveryLocationPriceTag.FormattedText?.Spans == null)
                {
                    return;
                }

                if (DropOffDeliveryLocationPriceTag.FormattedText.Spans.Count < 2)
                {
                    return;
                }


                List<Span> list = DropOffDeliveryLocationPriceTag.FormattedText.Spans.ToList();
                DropOffDeliveryLocationPriceTag.Text = null;
                DropOffDeliveryLocationPriceTag.FormattedText = null;
                list[2].Text = null;
                list[2].Text =
                    NumbersHandler.ConvertToCurrentCulture(dropOffPrice.ToString(CultureInfo.InvariantCulture));

                FormattedString stringFormatted = new FormattedString();
                foreach (var span in list)
                {
                    stringFormatted.Spans.Add(span);
                }

                DropOffDeliveryLocationPriceTag.FormattedText = stringFormatted;
                DropOffDeliveryLocationPriceTag.InvalidateMeasureNonVirtual(InvalidationTrigger.MeasureChanged | InvalidationTrigger.SizeRequestChanged | InvalidationTrigger.RendererReady);
                DropOffDeliveryLocationPriceTag.NativeSizeChanged();
            }
            catch (Exception)
            {
            }
        }
    }
}

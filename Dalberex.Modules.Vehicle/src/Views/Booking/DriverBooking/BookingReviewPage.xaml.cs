/*
 * Sets up the page's reactive view bindings in the constructor, all disposed together through
 * ViewBindings. Four subscriptions watch command CanExecute streams and show or dim the matching
 * buttons. Two more watch the pickup and drop-off prices and write each one into the third span of
 * a price label's formatted text. After each write the span list is rebuilt into a new
 * FormattedString and the label's measurement is invalidated.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Span = Xamarin.Forms.Span;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    public sealed partial class BookingReviewPage : ReactiveContentPage<BookingReviewPageViewModel>
    {
        public BookingReviewPage()
        {
            InitializeComponent();

            // The resource is cast to double, so construction throws if it holds any other type.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            //Toggle associated commands
            this.WhenAnyObservable(view => view.ViewModel.ChangePickUpLocationCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe((canExecute) =>
                {
                    // StartWith(true) shows the button as active before the ViewModel or its
                    // command has produced a value. DistinctUntilChanged limits the calls to real
                    // changes of state.
                    ChangePickUpLocationButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(view => view.ViewModel.ChangeDropOffLocationCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe((canExecute) =>
                {
                    ChangeDropOffLocationButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(view => view.ViewModel.OpenKmPackagesCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe((canExecute) =>
                {
                    OpenKmPackagesAltButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(view => view.ViewModel.ChangePaymentMethodCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe((canExecute) =>
                {
                    ChangePaymentMethodButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            // Throttle emits on a timer scheduler, so ObserveOn is needed to return to the main
            // thread before the label is touched. A burst of changes within 1 ms delivers only its
            // last value.
            this.WhenAnyValue(x => x.ViewModel.PickupPrice)
                .Throttle(TimeSpan.FromMilliseconds(1))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .SubscribeOn(RxApp.MainThreadScheduler)
                .Subscribe((pickupPrice) =>
                {
                    try
                    {
                        // The label is expected to carry at least three spans, with the price at
                        // index 2; any other shape leaves the label as it is.
                        if (PickUpDeliveryLocationPriceTag.FormattedText?.Spans is null)
                        {
                            return;
                        }

                        if (PickUpDeliveryLocationPriceTag.FormattedText.Spans.Count < 3)
                        {
                            return;
                        }

                        // Spans are copied into a list first because the label's FormattedText is
                        // cleared below.
                        var spans = PickUpDeliveryLocationPriceTag.FormattedText.Spans.ToList();

                        // Both properties are cleared so that assigning the rebuilt
                        // FormattedString later counts as a new value.
                        PickUpDeliveryLocationPriceTag.Text = null;
                        PickUpDeliveryLocationPriceTag.FormattedText = null;
                        
                        // Nulling first makes the next assignment a real property change, even
                        // when the price text is unchanged.
                        spans[2].Text = null;
                        // For example, a price of 12.5 formats as "12.5" under the invariant
                        // culture, and that string is then passed through ConvertToCurrentCulture.
                        spans[2].Text = pickupPrice.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            .ConvertToCurrentCulture();

                        var formattedString = new FormattedString();
                        
                        foreach (var span in spans)
                        {
                            formattedString.Spans.Add(span);
                        }

                        PickUpDeliveryLocationPriceTag.FormattedText = formattedString;

                        // Without this invalidation and the native size notification, the label
                        // can keep its old size after the price text changes length.
                        PickUpDeliveryLocationPriceTag.InvalidateMeasureNonVirtual(InvalidationTrigger.MeasureChanged | InvalidationTrigger.SizeRequestChanged | InvalidationTrigger.RendererReady);
                        
                        PickUpDeliveryLocationPriceTag.NativeSizeChanged();
                    }
                    catch (Exception)
                    {
                    }
                })
                .DisposeWith(ViewBindings);
            
            
            // Mirrors the pickup price subscription, applied to the drop-off price label.
            this.WhenAnyValue(x => x.ViewModel.DropOffPrice)
                .Throttle(TimeSpan.FromMilliseconds(1))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .SubscribeOn(RxApp.MainThreadScheduler)
                .Subscribe((dropOffPrice) =>
                {
                    try
                    {
                        // Returns early under the same rules as for pickup: no formatted text, or
                        // fewer than three spans.
                        if (DropOffDeliveryLocationPriceTag.FormattedText?.Spans is null)
                        {
                            return;
                        }

                        if (DropOffDeliveryLocationPriceTag.FormattedText.Spans.Count < 3)
                        {
                            return;
                        }

                        var spans = DropOffDeliveryLocationPriceTag.FormattedText.Spans.ToList();

                        DropOffDeliveryLocationPriceTag.Text = null;
                        DropOffDeliveryLocationPriceTag.FormattedText = null;
                        
                        // Nulling first gives Text a real change here too.
                        spans[2].Text = null;
                        spans[2].Text = dropOffPrice.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            .ConvertToCurrentCulture();

                        var formattedString = new FormattedString();
                        
                        foreach (var span in spans)
                        {
                            formattedString.Spans.Add(span);
                        }

                        // Assigning a fresh FormattedString is what makes the label show the
                        // updated span list.
                        DropOffDeliveryLocationPriceTag.FormattedText = formattedString;

                        DropOffDeliveryLocationPriceTag.InvalidateMeasureNonVirtual(InvalidationTrigger.MeasureChanged | InvalidationTrigger.SizeRequestChanged | InvalidationTrigger.RendererReady);
                        
                        // Any exception in this handler is caught and ignored, so a failed update
                        // leaves the label as the steps before the failure left it.
                        DropOffDeliveryLocationPriceTag.NativeSizeChanged();
                    }
                    catch (Exception)
                    {
                    }
                })
                .DisposeWith(ViewBindings);
        }
    }
}

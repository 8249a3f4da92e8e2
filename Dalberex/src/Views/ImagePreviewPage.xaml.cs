/*
 * Keeps the retake and delete buttons in step with whether the view model's matching commands can
 * run, passing each CanExecute value and a shared inactive opacity to ToggleVisibility. Each
 * subscription is tied to ViewBindings for disposal.
 */
using System;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.ViewModels;
using ReactiveUI;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views
{
    ///	<summary>
    /// The image preview page.
    /// </summary>
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Adding subscriptions to multiple reactive commands")]
    public sealed partial class ImagePreviewPage : ReactiveContentPage<ImagePreviewPageViewModel>
    {
        ///	<summary>
        /// Initializes a new instance of the <see cref="ImagePreviewPage"/> class.
        /// </summary>
        public ImagePreviewPage()
        {
            InitializeComponent();

            // Read once and shared by both buttons; the lookup and cast fail during construction
            // if the resource is absent or not a double.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) treats retake as available before any ViewModel reports, and
            // DistinctUntilChanged turns true, true, false into true, false, so each change
            // toggles once.
            this.WhenAnyObservable(p => p.ViewModel.RetakeCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    RetakeButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            // Same pipeline as retake, but independent, so either button can be inactive alone.
            this.WhenAnyObservable(p => p.ViewModel.DeleteCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    DeleteButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);
        }
    }
}

/*
 * Keeps four add/edit buttons in step with whether their view-model commands can run. Each button
 * follows its command's CanExecute stream and hands the state, with one shared inactive opacity,
 * to ToggleVisibility. Every subscription is added to ViewBindings for disposal.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels.Profile;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverExtraInfoPage : ReactiveContentPage<DriverExtraInfoPageViewModel>
    {
        public DriverExtraInfoPage()
        {
            // Must run first, because it creates the named buttons the subscriptions below use.
            InitializeComponent();

            // The lookup and cast throw if the resource is missing or is not a double.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) treats the button as usable before any CanExecute value arrives, and
            // DistinctUntilChanged passes on only changes, so a repeated true or false is skipped.
            this
                .WhenAnyObservable(x => x.ViewModel!.ProfessionAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ProfessionAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel!.MaritalAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => MaritalAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel!.FacebookAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => FacebookAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel!.LinkedInAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => LinkedInAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
        }
    }
}

/*
 * Keeps the resend button's look in step with whether the view model's resend command can run, for
 * as long as the page's view bindings live.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels.Login;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class EnterTempPasswordPage
    {
        public EnterTempPasswordPage()
        {
            InitializeComponent();

            // The cast throws if this application resource is missing or not a double.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) treats the button as usable before the command reports, and
            // DistinctUntilChanged skips repeated values.
            this
                .WhenAnyObservable(x => x.ViewModel.ResendTempPasswordCommand!.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    ResendTempPasswordButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings!);
        }
    }
}

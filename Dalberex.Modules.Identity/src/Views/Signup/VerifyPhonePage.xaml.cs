/*
 * Code-behind for a phone verification page with a row of digit entries. The constructor ties the
 * CanExecute stream of each of three view model commands to how its button is shown, and all three
 * subscriptions are disposed with ViewBindings. The TextChanged handlers move focus forward as
 * digits are typed, and the sixth entry fires its submit command.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Signup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class VerifyPhonePage : ReactiveContentPage<VerifyPhonePageViewModel>
    {
        public VerifyPhonePage()
        {
            InitializeComponent();

            // Read once and shared by all three toggles; the unboxing cast only succeeds if the
            // resource holds a double.
            var unfocusedAlpha = (double) Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) shows the button as available before the command first reports, and
            // DistinctUntilChanged skips repeated values.
            this.WhenAnyObservable(x => x.ViewModel.ResendVerificationCodeCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    ResendVerificationCodeButton.ToggleVisibility(canExecute, unfocusedAlpha);
                })
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.CallMeCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    CallMeButton.ToggleVisibility(canExecute, unfocusedAlpha);
                })
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.CallUsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    CallUsButton.ToggleVisibility(canExecute, unfocusedAlpha);
                })
                .DisposeWith(ViewBindings);
        }

        private void FocusEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is EntryExtension entry))
            {
                return;
            }

            // Focus moves on when the old text was blank or the text grew, so "" to "4" advances
            // but "4" to "" stays.
            if (string.IsNullOrWhiteSpace(e?.OldTextValue) || e.NewTextValue.Length > e.OldTextValue.Length)
            {
                entry?.NextFocus?.Focus();
            }
        }

        private void Digit6Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is EntryExtension entry))
            {
                return;
            }

            // Runs on every text change of the last entry, deletions included.
            entry?.SubmitCommand?.TryExecuteCommand();
        }
    }
}

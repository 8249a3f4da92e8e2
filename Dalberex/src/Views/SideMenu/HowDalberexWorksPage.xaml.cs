/*
 * Starts video playback automatically once the media element gets a source, and stops playback
 * when the close button is tapped before handing off to the view model's close command.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.ViewModels.SideMenu;
using ReactiveUI;
using Xamarin.CommunityToolkit.Core;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    public sealed partial class HowDalberexWorksPage
        : ReactiveContentPage<HowDalberexWorksPageViewModel>
    {
        public HowDalberexWorksPage()
        {
            InitializeComponent();
            
            // Play waits until the source has stayed unchanged for 100 ms, then runs back on the
            // main thread because Throttle emits on a background scheduler.
            this.WhenAnyValue(vm => vm.CurrentMediaElement.Source)
                .Where(source => null != source)
                .Throttle(TimeSpan.FromMilliseconds(100))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => CurrentMediaElement.Play())
                .DisposeWith(ViewBindings);
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CurrentMediaElement.Stop();
            
            // Clearing the source sets it to null, which the filter above drops, so closing never
            // triggers a replay.
            CurrentMediaElement.ClearValue(MediaElement.SourceProperty);
        
            ViewModel.CloseVideoCommand.TryExecuteCommand();
        }
    }
}

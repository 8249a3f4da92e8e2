/*
 * Backs a page that shows one image passed in through navigation and offers retake, delete and
 * download. The ImagePreview object supplies the retake and delete actions. Each of those commands
 * is enabled only while its action is set and no command is running. Download saves the image from
 * its Url through the file manager and confirms with an alert. Every command ends by navigating
 * back when its earlier steps do not throw.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Dalberex.Common.Models;
using Core.FE.XAM.Enums;
using Dalberex.Resources;

namespace Dalberex.ViewModels
{
    public sealed class ImagePreviewPageViewModel : ReactivePageViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IFileManager _fileManager;
        /// <summary>
        /// Set from the "ImagePreview" navigation parameter in Initialize; a new value re-evaluates
        /// whether retake and delete are enabled.
        /// </summary>
        [Reactive] public ImagePreview ImagePreview { get; set; }
        public ReactiveCommand<Unit, Unit> RetakeCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DeleteCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DownloadCommand { get; set; }

        public ImagePreviewPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            ICameraService cameraService,
            ISessionManager sessionManager,
            IFileManager fileManager)
            : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _fileManager = fileManager;

            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Maps each change to the retake action only when both the preview and its action are
            // set, otherwise to null, then reduces it to a bool.
            var canRetake = this
                .WhenAnyValue(vm => vm.ImagePreview, vm => vm.ImagePreview.RetakeAction)
                .Select((changed) =>
                    {
                        if (changed.Item1 == null || changed.Item2 == null)
                            return null;
                        return changed.Item2;
                    })
                .StartWith(new Func<Task<ImageSource>>[] { null })
                .Select((retakeAction) => retakeAction != null);
            // Retake is allowed only when no command is running and canRetake is true, merged
            // through CanExecuteCombiner.
            RetakeCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRetakeCommand,
                NoCommandsIsExecuting.CombineLatest(canRetake).Select(ReactiveHelpers.CanExecuteCombiner),
                Exceptions);

            // Same gating as retake but keyed on DeleteAction, a plain Action with nothing to
            // await.
            var canDelete = this
                .WhenAnyValue(vm => vm.ImagePreview, vm => vm.ImagePreview.DeleteAction)
                .Select((changed) =>
                    {
                        if (changed.Item1 == null || changed.Item2 == null)
                            return null;
                        return changed.Item2;
                    })
                .StartWith(new Action[] { null })
                .Select((deleteAction) => deleteAction != null);
            DeleteCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteDeleteCommand,
                NoCommandsIsExecuting.CombineLatest(canDelete).Select(ReactiveHelpers.CanExecuteCombiner),
                Exceptions);

            // Download has no condition beyond no command running; a blank Url is handled inside
            // the command by just going back.
            DownloadCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteDownloadCommand, NoCommandsIsExecuting,
                Exceptions);

            // Ensures that this view model will be busy upon pull-to-refresh to reflect what users will be doing.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Makes sure that if a command is executing, no other commands can be called. This will ensure
            // a focused experience on real async operation happening.
            RegisterNonParallelCommands(
                RetakeCommand.IsExecuting,
                DeleteCommand.IsExecuting,
                DownloadCommand.IsExecuting);
        }

        private async Task ExecuteRetakeCommand()
        {
            // A missing preview or action is replaced by a completed task, so the page still goes
            // back. The ImageSource returned by the retake action is not used here.
            await (ImagePreview?.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            await NavigationService.GoBackAsync();
        }

        private async Task ExecuteDeleteCommand()
        {
            // The synchronous delete action runs first; if it throws, GoBackAsync is not reached.
            ImagePreview?.DeleteAction?.Invoke();
            await NavigationService.GoBackAsync();
        }

        private async Task ExecuteDownloadCommand()
        {
            // Only a non-blank Url is saved, and the confirmation alert is awaited before going
            // back. A blank or missing Url skips straight to going back; a throwing save ends the
            // command there.
            if (!string.IsNullOrWhiteSpace(ImagePreview?.Url))
            {
                await _fileManager.Save(ImagePreview.Url, FileType.Image);
                await _pageDialogService.DisplayAlertAsync(null, AppResource.imageSavedSuccessfully,
                    Core.FE.XAM.Resources.AppResource.ok);
            }
            await NavigationService.GoBackAsync();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The preview is replaced only when the parameter is found. Otherwise ImagePreview
            // keeps its current value, null on first use, which leaves retake and delete disabled.
            if (parameters.TryGetValue("ImagePreview", out ImagePreview imagePreview))
            {
                ImagePreview = imagePreview;
            }
        }
    }
}

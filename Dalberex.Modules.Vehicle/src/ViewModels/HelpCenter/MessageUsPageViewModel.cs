/*
 * Bindable state for a help-center message form: validated message text, a list of attached
 * photos, image-adding flags and an optional category. The category is read from the shared
 * StateManager on every navigation. Attached photos come from the camera service's picker, and
 * subclasses can replace the send command.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.HelpCenter.Commands;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.HelpCenter
{
    public class MessageUsPageViewModel : PageViewModel
    {
        private ValidatableObject<string> _message = new ValidatableObject<string>();
        private ValidatableObject<string> _imagePath = new ValidatableObject<string>();
        /// <summary>
        /// Index of the most recently added image; -1 until one is added.
        /// </summary>
        private int _addIndex = -1;
        private bool _isAddingImage;
        private bool _isFirstTime;
        private bool _isMin;
        private string _categoryName;

        public MessageUsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }

        public ValidatableObject<string> Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public ObservableCollection<ImagesIssue> ImageList { get; } = new ObservableCollection<ImagesIssue>();

        public ValidatableObject<string> ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        public int AddIndex
        {
            get => _addIndex;
            set => SetProperty(ref _addIndex, value);
        }

        public bool IsAddingImage
        {
            get => _isAddingImage;
            set => SetProperty(ref _isAddingImage, value);
        }

        public bool IsFirstTime
        {
            get => _isFirstTime;
            set => SetProperty(ref _isFirstTime, value);
        }

        public bool IsMin
        {
            get => _isMin;
            set => SetProperty(ref _isMin, value);
        }

        public string CategoryName
        {
            get => _categoryName;
            set
            {
                SetProperty(ref _categoryName, value);
                // HasCategory derives from CategoryName, so its change is raised alongside it.
                RaisePropertyChanged(nameof(HasCategory));
            }
        }

        public bool HasCategory => !string.IsNullOrEmpty(CategoryName);

        /// <summary>
        /// Each command property builds a new command every time it is read.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand MessageValidationCommand => new RequiredValidationCommand<string>(Message, AppResource.message);

        public DelegateCommand AddImage => new DelegateCommand(async () =>
        {
            // The camera service is resolved from the container at the moment of picking; a
            // cancelled pick returns null and nothing changes.
            var file = await ContainerLocator.Container.Resolve<ICameraService>().PickPhotoAsync();
            if (file == null)
            {
                return;
            }

            // Index takes the count before adding, so images are numbered 0, 1, 2 in order of
            // addition, and AddIndex then points at the new one.
            var image = new ImagesIssue { Index = ImageList.Count, MediaFile = file, ImageSource = Xamarin.Forms.ImageSource.FromFile(file.Path) };
            image.ImageSourcePath.Value = file.Path;
            ImageList.Add(image);
            AddIndex = ImageList.Count - 1;
            IsAddingImage = true;
            IsFirstTime = true;
            // IsMin stays true while fewer than five images are attached: after the fourth image
            // it is true, after the fifth it is false.
            IsMin = ImageList.Count < 5;
        });

        public virtual DelegateCommand SendMessage => new MessageUsSendMessageCommandHandler(this).Subscribe();

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Read on every navigation mode. A missing entry, or one that is not a string, gives
            // null and makes HasCategory false.
            CategoryName = Singleton<StateManager>.Instance.GetItem("CategoryName") as string;
            return Task.CompletedTask;
        }
    }
}

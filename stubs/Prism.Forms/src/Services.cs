// Stand-in for Prism.Forms (Prism 8): page dialogs, action sheets, device, dialogs and application services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs.Xaml;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IActionSheetButton
    {
        bool IsCancel { get; set; }

        bool IsDestroy { get; set; }

        string Text { get; set; }

        Task PressButton();
    }

    public class ActionSheetButton : IActionSheetButton
    {
        private Action _action;

        public bool IsCancel { get; set; }

        public bool IsDestroy { get; set; }

        public string Text { get; set; }

        public static IActionSheetButton CreateButton(string text, Action action) => new ActionSheetButton { Text = text, _action = action };

        public static IActionSheetButton CreateButton<T>(string text, Action<T> action, T parameter) => new ActionSheetButton { Text = text, _action = () => action(parameter) };

        public static IActionSheetButton CreateCancelButton(string text, Action action = null) => new ActionSheetButton { Text = text, IsCancel = true, _action = action };

        public Task PressButton()
        {
            _action?.Invoke();
            return Task.CompletedTask;
        }
    }

    public interface IPageDialogService
    {
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton, FlowDirection flowDirection);

        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task DisplayAlertAsync(string title, string message, string cancelButton, FlowDirection flowDirection);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, FlowDirection flowDirection, params string[] otherButtons);

        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);

        Task DisplayActionSheetAsync(string title, FlowDirection flowDirection, params IActionSheetButton[] buttons);
    }

    public interface IKeyboardMapper
    {
    }

    public class KeyboardMapper : IKeyboardMapper
    {
    }

    public class PageDialogService : IPageDialogService
    {
        public PageDialogService(IApplicationProvider applicationProvider, IKeyboardMapper keyboardMapper)
        {
            ApplicationProvider = applicationProvider;
            KeyboardMapper = keyboardMapper;
        }

        protected IApplicationProvider ApplicationProvider { get; }

        protected IKeyboardMapper KeyboardMapper { get; }

        public virtual Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return DisplayAlertAsync(title, message, acceptButton, cancelButton, FlowDirection.MatchParent);
        }

        public virtual Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton, FlowDirection flowDirection)
        {
            return CurrentPage.DisplayAlert(title, message, acceptButton, cancelButton, flowDirection);
        }

        public virtual Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return DisplayAlertAsync(title, message, cancelButton, FlowDirection.MatchParent);
        }

        public virtual Task DisplayAlertAsync(string title, string message, string cancelButton, FlowDirection flowDirection)
        {
            return CurrentPage.DisplayAlert(title, message, cancelButton, flowDirection);
        }

        public virtual Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return DisplayActionSheetAsync(title, cancelButton, destroyButton, FlowDirection.MatchParent, otherButtons);
        }

        public virtual Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, FlowDirection flowDirection, params string[] otherButtons)
        {
            return CurrentPage.DisplayActionSheet(title, cancelButton, destroyButton, flowDirection, otherButtons);
        }

        public virtual Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            return DisplayActionSheetAsync(title, FlowDirection.MatchParent, buttons);
        }

        public virtual async Task DisplayActionSheetAsync(string title, FlowDirection flowDirection, params IActionSheetButton[] buttons)
        {
            if (buttons == null || buttons.All(b => b == null))
            {
                throw new ArgumentException("At least one button needs to be supplied", nameof(buttons));
            }

            IActionSheetButton cancel = buttons.FirstOrDefault(b => b != null && b.IsCancel);
            IActionSheetButton destroy = buttons.FirstOrDefault(b => b != null && b.IsDestroy);
            string[] others = buttons.Where(b => b != null && !b.IsCancel && !b.IsDestroy).Select(b => b.Text).ToArray();
            string pressed = await DisplayActionSheetAsync(title, cancel?.Text, destroy?.Text, flowDirection, others);
            IActionSheetButton button = buttons.FirstOrDefault(b => b != null && b.Text == pressed);
            if (button != null)
            {
                await button.PressButton();
            }
        }

        protected virtual Page CurrentPage => PageUtilities.GetCurrentPage(ApplicationProvider.MainPage)
            ?? throw new InvalidOperationException("There is no page to show the dialog on.");
    }

    public interface IDeviceService
    {
        string DeviceRuntimePlatform { get; }

        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceService : IDeviceService
    {
        public string DeviceRuntimePlatform => Device.RuntimePlatform;

        public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
    }
}

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters : IParameters
    {
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }
    }

    public interface IDialogAware
    {
        event Action<IDialogParameters> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name) => dialogService.ShowDialog(name, null, null);
    }

    public sealed class DialogContainer : Grid
    {
        public System.Windows.Input.ICommand Dismiss { get; set; }
    }

    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IApplicationProvider _applicationProvider;

        public DialogService(IContainerProvider containerProvider, IApplicationProvider applicationProvider)
        {
            _containerProvider = containerProvider;
            _applicationProvider = applicationProvider;
        }

        /// <summary>
        /// Unlike Prism, which reports a failed open to the callback through an IDialogResult that
        /// also carries an Exception, this stub throws from ShowDialog itself, and its
        /// IDialogResult has only Parameters.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (View)_containerProvider.Resolve(typeof(object), name);
            if (view.GetValue(ViewModelLocator.AutowireViewModelProperty) == null)
            {
                ViewModelLocator.SetAutowireViewModel(view, true);
            }

            var dialogAware = view.BindingContext as IDialogAware ?? throw new ArgumentException("The ViewModel of a Dialog must implement IDialogAware");
            var page = (ContentPage)PageUtilities.GetCurrentPage(_applicationProvider.MainPage);
            var content = page.Content;
            var mask = new BoxView { BackgroundColor = Color.Black, Opacity = 0.75 };
            page.Content = null;
            var layout = new DialogContainer { Children = { content, mask, view } };
            page.Content = layout;

            void Close(IDialogParameters result)
            {
                if (!dialogAware.CanCloseDialog())
                {
                    return;
                }

                dialogAware.RequestClose -= Close;
                layout.Children.Clear();
                page.Content = content;
                dialogAware.OnDialogClosed();
                callback?.Invoke(new DialogResult(result ?? new DialogParameters()));
            }

            dialogAware.RequestClose += Close;
            layout.Dismiss = new Command(() => Close(null));
            if (DialogLayout.GetCloseOnBackgroundTapped(view))
            {
                mask.GestureRecognizers.Add(new TapGestureRecognizer { Command = layout.Dismiss });
            }

            dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
        }

        private sealed class DialogResult : IDialogResult
        {
            public DialogResult(IDialogParameters parameters)
            {
                Parameters = parameters;
            }

            public IDialogParameters Parameters { get; }
        }
    }
}

namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();

        void OnSleep();
    }

    public interface IApplicationStore
    {
        IDictionary<string, object> Properties { get; }

        Task SavePropertiesAsync();
    }

    public class ApplicationStore : IApplicationStore
    {
        public IDictionary<string, object> Properties => Application.Current.Properties;

        public Task SavePropertiesAsync() => Application.Current.SavePropertiesAsync();
    }
}

/*
 * Builds a contact page: it loads contact settings, turns them into app links, display text and
 * localized opening hours, and opens those links on request. InitializeAsync awaits the Identity
 * configuration group and copies its values into the [Reactive] input properties. The WhenAnyValue
 * pipelines in the constructor then recompute every [ObservableAsProperty] output from those
 * inputs. The five commands read the derived links and open them through Xamarin.Essentials
 * Launcher, trying the app scheme before the https one. Before InitializeAsync runs, the inputs
 * are null, so the links hold only their fixed prefixes.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using EnumsNET;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Dalberex.Modules.Identity.Resources;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Dalberex.Modules.Identity.ViewModels
{
    public sealed class ContactLinksPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Kept only for InitializeAsync, which loads the Identity group through it and reads the
        /// contact values.
        /// </summary>
        private readonly IConfigurationsManager _configurationsManager;

        /// <summary>
        /// Input properties, assigned from configuration in InitializeAsync; each change pushes a
        /// new value through the matching pipeline in the constructor.
        /// </summary>
        [Reactive] public string LandPhoneNumber { get; set; }
        [Reactive] public string MobilePhoneNumber { get; set; }
        [Reactive] public string TelegramId { get; set; }
        [Reactive] public string FacebookId { get; set; }
        [Reactive] public string InstagramId { get; set; }
        [Reactive] public string StartHourString { get; set; }
        [Reactive] public string EndHourString { get; set; }
        [Reactive] public string StartDaysString { get; set; }
        [Reactive] public string EndDaysString { get; set; }
        [Reactive] public string WhatsAppStartHourString { get; set; }
        [Reactive] public string WhatsAppEndHourString { get; set; }
        [Reactive] public string WhatsAppStartDaysString { get; set; }
        [Reactive] public string WhatsAppEndDaysString { get; set; }

        /// <summary>
        /// Read-only outputs filled by ToPropertyEx; their values come only from the WhenAnyValue
        /// pipelines, never from direct assignment.
        /// </summary>
        [ObservableAsProperty] public string LandPhoneNumberText { get; }
        [ObservableAsProperty] public string WhatsAppCustomSchemeLink { get; }
        [ObservableAsProperty] public string WhatsAppHttpLink { get; }
        [ObservableAsProperty] public string MobilePhoneNumberText { get; }
        [ObservableAsProperty] public string TelegramCustomSchemeLink { get; }
        [ObservableAsProperty] public string TelegramHttpLink { get; }
        [ObservableAsProperty] public string TelegramText { get; }
        [ObservableAsProperty] public string FacebookCustomSchemeLink { get; }
        [ObservableAsProperty] public string FacebookHttpLink { get; }
        [ObservableAsProperty] public string FacebookText { get; }
        [ObservableAsProperty] public string InstagramCustomSchemeLink { get; }
        [ObservableAsProperty] public string InstagramHttpLink { get; }
        [ObservableAsProperty] public string InstagramText { get; }
        [ObservableAsProperty] public string StartTimeOfDay { get; }
        [ObservableAsProperty] public string EndTimeOfDay { get; }
        [ObservableAsProperty] public string StartDay { get; }
        [ObservableAsProperty] public string EndDay { get; }
        [ObservableAsProperty] public string WhatsAppStartTimeOfDay { get; }
        [ObservableAsProperty] public string WhatsAppEndTimeOfDay { get; }
        [ObservableAsProperty] public string WhatsAppStartDay { get; }
        [ObservableAsProperty] public string WhatsAppEndDay { get; }


        /// <summary>
        /// Each command runs one of the private Execute methods and shares the
        /// NoCommandsIsExecuting gate and the Exceptions sink set up in the constructor.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CallUsCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToWhatsAppCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToTelegramCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToFacebookCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToInstagramCommand { get; }


        public ContactLinksPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IConfigurationsManager configurationsManager) : base(navigationService, cultureManager)
        {
            _configurationsManager = configurationsManager;


            // WhenAnyValue emits the current value when subscribed and again on every change, so
            // this display text is recomputed after InitializeAsync sets the number. The tel: link
            // in ExecuteCallUsCommand uses the raw LandPhoneNumber, not this converted text.
            this.WhenAnyValue(vm => vm.LandPhoneNumber, (string landPhoneNumber) => NumbersHandler.ConvertToCurrentCulture(landPhoneNumber))
                .ToPropertyEx(this, vm => vm.LandPhoneNumberText, string.Empty).DisposeWith(Disposal);


            this.WhenAnyValue(vm => vm.MobilePhoneNumber, (string mobilePhoneNumber) => $"whatsapp://send?phone={mobilePhoneNumber}")
                .ToPropertyEx(this, vm => vm.WhatsAppCustomSchemeLink, string.Empty).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.MobilePhoneNumber, (string mobilePhoneNumber) => $"https://wa.me/+20{mobilePhoneNumber}")
                .ToPropertyEx(this, vm => vm.WhatsAppHttpLink, string.Empty).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.MobilePhoneNumber, (string mobilePhoneNumber) => NumbersHandler.ConvertToCurrentCulture(mobilePhoneNumber))
                .ToPropertyEx(this, vm => vm.MobilePhoneNumberText, string.Empty).DisposeWith(Disposal);


            this.WhenAnyValue(vm => vm.TelegramId, (string telegramId) => $"tg://msg?to={telegramId}")
                .ToPropertyEx(this, vm => vm.TelegramCustomSchemeLink, string.Empty).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.TelegramId, (string telegramId) => $"https://t.me/{telegramId}")
                .ToPropertyEx(this, vm => vm.TelegramHttpLink, string.Empty).DisposeWith(Disposal);

            // Chained from the derived TelegramHttpLink rather than from TelegramId, so the text
            // shows the full https URL and updates one step after that link does.
            this.WhenAnyValue(vm => vm.TelegramHttpLink, (string telegramHttpLink) => telegramHttpLink)
                .ToPropertyEx(this, vm => vm.TelegramText, string.Empty).DisposeWith(Disposal);


            this.WhenAnyValue(vm => vm.FacebookId, (string facebookId) => $"fb://{facebookId}")
                .ToPropertyEx(this, vm => vm.FacebookCustomSchemeLink, string.Empty).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.FacebookId, (string facebookId) => $"https://facebook.com/{facebookId}")
                .ToPropertyEx(this, vm => vm.FacebookHttpLink, string.Empty).DisposeWith(Disposal);

            // AppResource.followUsOn is used as a format string, with "@" plus the id as its only
            // argument; an id "abc" fills the placeholder with "@abc".
            this.WhenAnyValue(vm => vm.FacebookId, (string facebookId) => string.Format(AppResource.followUsOn, $"@{facebookId}"))
                .ToPropertyEx(this, vm => vm.FacebookText, string.Empty).DisposeWith(Disposal);


            this.WhenAnyValue(vm => vm.InstagramId, (string instagramId) => $"instagram://user?username={instagramId}")
                .ToPropertyEx(this, vm => vm.InstagramCustomSchemeLink, string.Empty).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.InstagramId, (string instagramId) => $"https://instagram.com/{instagramId}")
                .ToPropertyEx(this, vm => vm.InstagramHttpLink, string.Empty).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.InstagramId, (string instagramId) => string.Format(AppResource.followUsOn, $"@{instagramId}"))
                .ToPropertyEx(this, vm => vm.InstagramText, string.Empty).DisposeWith(Disposal);


            // No initial value is passed here, so the output starts as whatever GetTimeOfDay
            // returns for a null input, which is null.
            this.WhenAnyValue(vm => vm.StartHourString, (string hourString) => GetTimeOfDay(hourString))
                .ToPropertyEx(this, vm => vm.StartTimeOfDay).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.EndHourString, (string hourString) => GetTimeOfDay(hourString))
                .ToPropertyEx(this, vm => vm.EndTimeOfDay).DisposeWith(Disposal);



            // The day name is parsed case-insensitively by its DayOfWeek name, and its numeric
            // value indexes DayNames, where Sunday is 0. For example, "friday" gives DayNames[5]
            // in the current culture. A blank or unparsable value, such as "Funday", falls back to
            // Sunday.
            this.WhenAnyValue(vm => vm.StartDaysString,
                dayString =>  string.IsNullOrWhiteSpace(dayString) || !EnumsNET.Enums.TryParse<DayOfWeek>(dayString, true, out var day, EnumFormat.Name) ?
                    CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Sunday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day])
                .ToPropertyEx(this, vm => vm.StartDay).DisposeWith(Disposal);

            // Same lookup as StartDay, but the fallback for a blank or unparsable value is
            // Thursday, which is DayNames[4].
            this.WhenAnyValue(vm => vm.EndDaysString,
                daysString => string.IsNullOrWhiteSpace(daysString) || !EnumsNET.Enums.TryParse<DayOfWeek>(daysString, true, out var day, EnumFormat.Name) ?
                    CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Thursday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day])
                .ToPropertyEx(this, vm => vm.EndDay).DisposeWith(Disposal);


            this.WhenAnyValue(vm => vm.WhatsAppStartHourString, (string hourString) => GetTimeOfDay(hourString))
                .ToPropertyEx(this, vm => vm.WhatsAppStartTimeOfDay).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.WhatsAppEndHourString, (string hourString) => GetTimeOfDay(hourString))
                .ToPropertyEx(this, vm => vm.WhatsAppEndTimeOfDay).DisposeWith(Disposal);



            // WhatsApp hours repeat the general schedule rules: blank or unknown start days fall
            // back to Sunday, and end days to Thursday.
            this.WhenAnyValue(vm => vm.WhatsAppStartDaysString,
                    daysString => string.IsNullOrWhiteSpace(daysString) || !EnumsNET.Enums.TryParse<DayOfWeek>(daysString, true, out var day, EnumFormat.Name) ?
                        CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Sunday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day])
                .ToPropertyEx(this, vm => vm.WhatsAppStartDay).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.WhatsAppEndDaysString,
                daysString => string.IsNullOrWhiteSpace(daysString) || !EnumsNET.Enums.TryParse<DayOfWeek>(daysString, true, out var day, EnumFormat.Name) ?
                    CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Thursday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day])
                .ToPropertyEx(this, vm => vm.WhatsAppEndDay).DisposeWith(Disposal);


            // Routes errors pushed into the shared Exceptions stream to the injected handler. The
            // subscription is tied to Disposal like the pipelines above.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // All commands are built with the same NoCommandsIsExecuting can-execute stream and
            // the same Exceptions target.
            CallUsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCallUsCommand, NoCommandsIsExecuting, Exceptions);

            GoToWhatsAppCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToWhatsAppCommand, NoCommandsIsExecuting, Exceptions);

            GoToTelegramCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToTelegramCommand, NoCommandsIsExecuting, Exceptions);

            GoToFacebookCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToFacebookCommand, NoCommandsIsExecuting, Exceptions);

            GoToInstagramCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToInstagramCommand, NoCommandsIsExecuting, Exceptions);

            // Busy state is derived from the same NoCommandsIsExecuting stream that gates the
            // commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // The IsExecuting streams of all five commands are registered together, so they are
            // the inputs to the shared non-parallel gating.
            RegisterNonParallelCommands(CallUsCommand.IsExecuting,
                GoToWhatsAppCommand.IsExecuting,
                GoToTelegramCommand.IsExecuting,
                GoToFacebookCommand.IsExecuting,
                GoToInstagramCommand.IsExecuting);
        }


        #region -- Private Helpers --

        private async Task ExecuteCallUsCommand()
        {
            // The dial URI is built from the raw configured number; CanOpenAsync is checked first,
            // and when it returns false the command does nothing.
            var landPhoneNumberLink = new Uri($"tel:{LandPhoneNumber}");
            var canOpenLink = await Launcher.CanOpenAsync(landPhoneNumberLink);
            if (canOpenLink)
            {
                await Launcher.OpenAsync(landPhoneNumberLink);
            }
        }

        /// <summary>
        /// The app-scheme link is tried first, and the early return keeps the https link from also
        /// opening. When neither can be opened, the command returns without opening anything.
        /// </summary>
        private async Task ExecuteGoToWhatsAppCommand()
        {
            var whatsAppCustomSchemeLink = new Uri(WhatsAppCustomSchemeLink);
            var canOpenCustomSchemeLink = await Launcher.CanOpenAsync(whatsAppCustomSchemeLink);
            if (canOpenCustomSchemeLink)
            {
                await Launcher.OpenAsync(whatsAppCustomSchemeLink);
                return;
            }

            var whatsAppHttpLink = new Uri(WhatsAppHttpLink);
            var canOpenHttpLink = await Launcher.CanOpenAsync(whatsAppHttpLink);
            if (canOpenHttpLink)
            {
               await Launcher.OpenAsync(whatsAppHttpLink);
            }
        }

        private async Task ExecuteGoToTelegramCommand()
        {
            var telegramCustomSchemeLink = new Uri(TelegramCustomSchemeLink);
            var canOpenCustomSchemeLink = await Launcher.CanOpenAsync(telegramCustomSchemeLink);
            if (canOpenCustomSchemeLink)
            {
                await Launcher.OpenAsync(telegramCustomSchemeLink);
                return;
            }

            var telegramHttpLink = new Uri(TelegramHttpLink);
            var canOpenHttpLink = await Launcher.CanOpenAsync(telegramHttpLink);
            if (canOpenHttpLink)
            {
                await Launcher.OpenAsync(telegramHttpLink);
            }
        }

        private async Task ExecuteGoToFacebookCommand()
        {
            var facebookCustomSchemeLink = new Uri(FacebookCustomSchemeLink);
            var canOpenCustomSchemeLink = await Launcher.CanOpenAsync(facebookCustomSchemeLink);
            if (canOpenCustomSchemeLink)
            {
                await Launcher.OpenAsync(facebookCustomSchemeLink);
                return;
            }

            var facebookHttpLink = new Uri(FacebookHttpLink);
            var canOpenHttpLink = await Launcher.CanOpenAsync(facebookHttpLink);
            if (canOpenHttpLink)
            {
                await Launcher.OpenAsync(facebookHttpLink);
            }
        }

        private async Task ExecuteGoToInstagramCommand()
        {
            var instagramCustomSchemeLink = new Uri(InstagramCustomSchemeLink);
            var canOpenCustomSchemeLink = await Launcher.CanOpenAsync(instagramCustomSchemeLink);
            if (canOpenCustomSchemeLink)
            {
                await Launcher.OpenAsync(instagramCustomSchemeLink);
                return;
            }

            var instagramHttpLink = new Uri(InstagramHttpLink);
            var canOpenHttpLink = await Launcher.CanOpenAsync(instagramHttpLink);
            if (canOpenHttpLink)
            {
                await Launcher.OpenAsync(instagramHttpLink);
            }
        }

        #endregion

        #region -- Public Helpers --

        /// <summary>
        /// The base initialization runs before the title is set and before the configuration is
        /// read.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            Title = AppResource.contactSupport;

            // The reads below depend on the Identity group being loaded, so this await must come
            // before any Configurations.Identity access.
            await _configurationsManager.EnsureConfigurationsLoaded(Dalberex.Common.Managers.Abstractions.Interfaces.ConfigurationGroup.Identity);

            // Each assignment raises change notification on a [Reactive] property, which
            // immediately recomputes the dependent links, texts, hours and day names.
            LandPhoneNumber = _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;

            // The mobile number used for both WhatsApp links comes from the WhatsAppId setting.
            MobilePhoneNumber = _configurationsManager.Configurations.Identity.WhatsAppId;
            TelegramId = _configurationsManager.Configurations.Identity.TelegramId;
            FacebookId = _configurationsManager.Configurations.Identity.FacebookId;
            InstagramId = _configurationsManager.Configurations.Identity.InstagramId;

            // Working hours and days are stored as strings; GetTimeOfDay and the day-name
            // pipelines turn them into localized display text.
            StartHourString = _configurationsManager.Configurations.Identity.WorkingHoursStart;
            EndHourString = _configurationsManager.Configurations.Identity.WorkingHoursEnd;
            StartDaysString = _configurationsManager.Configurations.Identity.WorkingDaysStart;
            EndDaysString = _configurationsManager.Configurations.Identity.WorkingDaysEnd;

            // WhatsApp has its own schedule settings, which feed the WhatsApp-prefixed outputs.
            WhatsAppStartHourString = _configurationsManager.Configurations.Identity.WorkingHoursStartWhatsApp;
            WhatsAppEndHourString = _configurationsManager.Configurations.Identity.WorkingHoursEndWhatsApp;
            WhatsAppStartDaysString = _configurationsManager.Configurations.Identity.WorkingDaysStartWhatsApp;
            WhatsAppEndDaysString = _configurationsManager.Configurations.Identity.WorkingDaysEndWhatsApp;


        }

        /// <summary>
        /// Turns an hour string into a localized short time on today's date, or null when the input
        /// is blank, unparsable or out of range. double.TryParse uses the current culture, so the
        /// decimal separator depends on it.
        /// </summary>
        static string GetTimeOfDay(string hourString) 
        {
            if (string.IsNullOrWhiteSpace(hourString))
                return default;

            if (!double.TryParse(hourString, out var hours))
                return default;

            // Fractional hours are rounded to the nearest whole hour. Math.Round rounds halves to
            // even: "8.6" gives 9, "8.5" gives 8 and "9.5" gives 10.
            var hour = (int)Math.Round(hours);

            // 0 through 24 are accepted; 24 adds a full day and shows as the next midnight, while
            // -1 or 25 return null.
            if (hour < 0 || hour > 24)
                return default;

            // Only the hour matters; today's date is just a base for building the DateTime passed
            // to DateTimeHandler.
            var date = DateTime.Now.Date.AddHours(hour);

            var dateHandler = new DateTimeHandler(date, Core.FE.XAM.Enums.DateFormat.ShortTime);

            // With the ShortTime format, an input of "9" is shown as the current culture's short
            // rendering of 09:00.
            return dateHandler.Localized;
        }

        string GetTimeDay(string dayString)
        {
            return string.IsNullOrWhiteSpace(dayString) || !EnumsNET.Enums.TryParse<DayOfWeek>(dayString, true, out var day, EnumFormat.Name) ?
                    CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Sunday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day];
        }

        string GetEndDay(string daysString)
        {
            return string.IsNullOrWhiteSpace(daysString) || !EnumsNET.Enums.TryParse<DayOfWeek>(daysString, true, out var day, EnumFormat.Name) ?
                    CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Thursday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day];
        }


        string GetWhatsAppStartDay(string daysString)
        {
            return string.IsNullOrWhiteSpace(daysString) || !EnumsNET.Enums.TryParse<DayOfWeek>(daysString, true, out var day, EnumFormat.Name) ?
                    CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Sunday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day];
        }
        string GetWhatsAppEndDay(string daysString)
        {
            return string.IsNullOrWhiteSpace(daysString) || !EnumsNET.Enums.TryParse<DayOfWeek>(daysString, true, out var day, EnumFormat.Name) ?
                    CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)DayOfWeek.Thursday] : CultureManager.CurrentCulture.DateTimeFormat.DayNames[(int)day];
        }

        #endregion
    }
}

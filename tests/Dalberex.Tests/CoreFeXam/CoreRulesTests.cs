/*
 * Exercises core framework rules with small fakes. The session manager judges expiry from the JWT,
 * validation commands write messages into a ValidatableObject, and a command handler validates,
 * shows loading, runs and recovers from errors. Non-parallel commands drive IsBusy, and helpers
 * for dates, list merging, images and push navigation are checked too. Timing in the handler test
 * is set by TaskCompletionSources that the handler awaits, so the in-flight state can be asserted
 * before the work finishes.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Reflection;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Prism;
using Core.FE.XAM.ViewModels.Reactive;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Xunit;

namespace Dalberex.Tests.CoreFeXam
{
    public sealed class CoreRulesTests
    {
        [Fact]
        public async Task Session_expiry_follows_the_token()
        {
            // FakeStorage starts empty, so there is no stored session and the manager reports it
            // as both anonymous and expired.
            var sessions = new SessionManager(new FakeStorage());
            Assert.True(await sessions.IsAnonymousSession());
            Assert.True(await sessions.IsSessionExpired());

            // A token that expires an hour ahead is live; the next one expired an hour ago, and
            // starting it replaces the session, which makes it expired.
            await sessions.StartSession(new UserSession("u1", Token(DateTime.UtcNow.AddHours(1)), "EG"));
            Assert.False(await sessions.IsSessionExpired());
            Assert.False(await sessions.IsAnonymousSession());

            await sessions.StartSession(new UserSession("u1", Token(DateTime.UtcNow.AddHours(-1)), "EG"));
            Assert.True(await sessions.IsSessionExpired());

            // Ending the session leaves an anonymous session object rather than none.
            sessions.EndSession();
            Assert.True((await sessions.GetCurrentSession()).IsAnonymous);
        }

        [Fact]
        public void Validation_commands_fill_errors()
        {
            var name = new ValidatableObject<string>();
            var required = new RequiredValidationCommand<string>(name, "Name");
            // The value is still null, so the required check fails with the field label in its
            // message.
            required.Execute();
            Assert.False(name.IsValid);
            Assert.Equal("Name is required", Assert.Single(name.Errors));

            name.Value = "Sam";
            required.Execute();
            Assert.True(name.IsValid);

            var password = new ValidatableObject<string> { Value = "abc12345" };
            var retype = new ValidatableObject<string> { Value = "abc1234" };
            new PasswordValidationCommand<string>(password).Execute();
            // The retype check compares against the password object's value; abc1234 lacks the
            // last character, so it fails while the password itself passes.
            new PasswordRetypeValidationCommand<string>(retype, password).Execute();
            Assert.True(password.IsValid);
            Assert.False(retype.IsValid);

            var cc = new ValidatableObject<string> { Value = "20000" };
            // 20000 lies above the upper bound of 10000, so the range check fails.
            new OutOfRangeValidationCommand<string>(cc, "CC", true, 500, 10000).Execute();
            Assert.False(cc.IsValid);
        }

        [Fact]
        public async Task Command_handler_validates_runs_and_routes_errors()
        {
            var context = new HandlerContext();
            var handler = new SampleHandler(context);
            var command = handler.Subscribe();

            context.Valid = false;
            // With validation failing, Execute never reaches DoHandle, so Runs stays 0.
            command.Execute();
            Assert.Equal(0, handler.Runs);

            context.Valid = true;
            // DoHandle now blocks on Release, so the command is mid-run: it refuses further
            // execution and has called ShowLoading once.
            command.Execute();
            Assert.False(command.CanExecute());
            Assert.Equal(1, context.Busy);
            handler.Release.SetResult(true);
            // Done is set inside DoHandle before it returns; Task.Yield gives the code that
            // follows DoHandle a turn to hide loading and re-enable the command before the
            // asserts.
            await handler.Done.Task;
            await Task.Yield();
            Assert.Equal(1, handler.Runs);
            Assert.True(command.CanExecute());
            Assert.Equal(0, context.Busy);

            handler.Throw = true;
            // A new, already completed Release lets the throwing run reach the exception at once;
            // Done still holds the first run's result.
            handler.Release = new TaskCompletionSource<bool>();
            handler.Release.SetResult(true);
            command.Execute();
            // The exception does not surface from Execute. After the short wait, loading is hidden
            // again and Runs is unchanged, because the throw comes before Runs++.
            await Task.Delay(50);
            Assert.Equal(0, context.Busy);
            Assert.Equal(1, handler.Runs);
        }

        [Fact]
        public void Non_parallel_commands_drive_is_busy()
        {
            var viewModel = new SampleViewModel();
            Assert.False(viewModel.IsBusy);
            // Running true means a non-parallel command is executing, so NoCommandsIsExecuting
            // turns false: IsBusy goes on and CanRun goes off.
            viewModel.Running.OnNext(true);
            Assert.True(viewModel.IsBusy);
            Assert.False(viewModel.CanRun);
            viewModel.Running.OnNext(false);
            Assert.False(viewModel.IsBusy);
            Assert.True(viewModel.CanRun);
        }

        [Fact]
        public void Date_handler_reads_server_dates_and_formats()
        {
            // The input is read with the Iso format and written with DateOnly, so Value drops the
            // time part.
            var handler = new DateTimeHandler("2024-03-05T14:30:00", Core.FE.XAM.Enums.DateFormat.Iso, Core.FE.XAM.Enums.DateFormat.DateOnly);
            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), handler.Date);
            Assert.Equal("2024-03-05", handler.Value);
            // Ranges that only touch, the first ending on the day the second starts, do not
            // intersect; ranges that overlap by a day do. GetDaysCount gives the gap between the
            // two dates, three here.
            Assert.False(DateTimeHandler.IsIntersected(new DateTime(2024, 1, 1), new DateTime(2024, 1, 5), new DateTime(2024, 1, 5), new DateTime(2024, 1, 9)));
            Assert.True(DateTimeHandler.IsIntersected(new DateTime(2024, 1, 1), new DateTime(2024, 1, 5), new DateTime(2024, 1, 4), new DateTime(2024, 1, 9)));
            Assert.Equal(3, DateTimeHandler.GetDaysCount(new DateTime(2024, 1, 1), new DateTime(2024, 1, 4)));
        }

        [Fact]
        public void Merging_a_next_page_keeps_the_loaded_items()
        {
            // Trace: b2 matches b1 by first letter and takes its place, a1 has no newer copy and
            // stays, and c2 is new and is appended.
            var merged = CollectionHandler.UpdateMergedList(new[] { "a1", "b1" }, new[] { "b2", "c2" }, (old, item) => old[0] == item[0]);

            Assert.Equal(new[] { "a1", "b2", "c2" }, merged);
        }

        [Fact]
        public void A_missing_image_has_a_source_only_when_a_placeholder_is_asked_for()
        {
            // Without a placeholder a null image yields no source; with a file name, one is built.
            Assert.Null(ImageManager.GetImageSource((Image)null));
            Assert.NotNull(ImageManager.GetImageSource((Image)null, "profile.png"));
        }

        [Fact]
        public void Only_a_push_navigation_goes_through_OnNavigationFromPush()
        {
            var viewModel = new PushAwareViewModel();

            viewModel.OnNavigatedTo(NewNavigation());
            // The first call has no NavigationFromPush key and goes to OnNavigation; the second
            // sets it to true and goes only to OnNavigationFromPush, which gives exactly two
            // recorded calls.
            viewModel.OnNavigatedTo(NewNavigation(("NavigationFromPush", true)));

            Assert.Equal(new[] { "navigation", "push" }, viewModel.Calls);
        }

        private static NavigationParameters NewNavigation(params (string Key, object Value)[] pairs)
        {
            var parameters = new NavigationParameters();
            foreach (var (key, value) in pairs)
            {
                parameters.Add(key, value);
            }

            // Mode is looked up only among non-public instance properties and set to New through
            // reflection; if no such property exists, the lookup gives null and this line throws.
            typeof(NavigationParameters).GetProperty("Mode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(parameters, NavigationMode.New);
            return parameters;
        }

        /// <summary>
        /// The token is unsigned, and notBefore is two hours before expires; this keeps notBefore
        /// earlier than expires, as the JwtSecurityToken constructor requires, for both past and
        /// future expiries.
        /// </summary>
        private static string Token(DateTime expires) =>
            new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(issuer: "test", claims: null, notBefore: expires.AddHours(-2), expires: expires));

        /// <summary>
        /// Busy counts ShowLoading calls minus HideLoading calls and never drops below zero; Valid
        /// is the switch that DoValidate reads. Both services are null.
        /// </summary>
        private sealed class HandlerContext : INavigationServiceHolder, IPageDialogServiceHolder, ILoadingIndicatorHolder
        {
            public bool Valid { get; set; }

            public int Busy { get; private set; }

            public INavigationService NavigationService => null;

            public IPageDialogService PageDialogService => null;

            public void ShowLoading(string message = null) => Busy++;

            public void HideLoading() => Busy = System.Math.Max(0, Busy - 1);
        }

        /// <summary>
        /// Release gates DoHandle so the test can see the running state, Done signals a finished
        /// successful run, and Throw makes a run fail after Release without being counted.
        /// </summary>
        private sealed class SampleHandler : BaseCommandHandler<HandlerContext>
        {
            public SampleHandler(HandlerContext context) : base("Tests", nameof(SampleHandler), context)
            {
            }

            public int Runs { get; private set; }

            public bool Throw { get; set; }

            public TaskCompletionSource<bool> Release { get; set; } = new TaskCompletionSource<bool>();

            public TaskCompletionSource<bool> Done { get; } = new TaskCompletionSource<bool>();

            protected override bool DoValidate() => Context.Valid;

            protected override async Task DoHandle()
            {
                await Release.Task;
                if (Throw)
                {
                    throw new InvalidOperationException("boom");
                }

                Runs++;
                Done.TrySetResult(true);
            }
        }

        private sealed class PushAwareViewModel : PageViewModel
        {
            public PushAwareViewModel() : base(null, null)
            {
            }

            public List<string> Calls { get; } = new List<string>();

            public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
            {
                Calls.Add("navigation");
                return Task.CompletedTask;
            }

            public override Task OnNavigationFromPush(INavigationParameters parameters)
            {
                Calls.Add("push");
                return Task.CompletedTask;
            }
        }

        private sealed class SampleViewModel : ReactivePageViewModel
        {
            /// <summary>
            /// Running comes from an auto-property initializer, so it already exists when it is
            /// registered here; CanRun mirrors NoCommandsIsExecuting.
            /// </summary>
            public SampleViewModel()
            {
                NoCommandsIsExecuting.Subscribe(value => CanRun = value);
                SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
                RegisterNonParallelCommands(Running);
            }

            public BehaviorSubject<bool> Running { get; } = new BehaviorSubject<bool>(false);

            public bool CanRun { get; private set; }
        }
    }
}

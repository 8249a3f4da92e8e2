/*
 * Exercises LoginManager against small in-memory implementations: a scripted data service answers
 * identity calls by path, SessionSpy records the session that gets started, and MemoryStorage
 * backs the UserSettingsManager. Create wires up one fresh manager per test. A test may overwrite
 * an answer before it calls Login or LoginFromAccessToken. Tokens are unsigned JWTs built by
 * Token, so each test controls every claim the token carries. The assertions check the returned
 * status, the session token and what ends up in the stored settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Managers;
using Dalberex.Modules.Identity.Services.Identity;
using Newtonsoft.Json;
using Segment;
using Xunit;

namespace Dalberex.Tests.Identity
{
    public sealed class LoginManagerTests
    {
        /// <summary>
        /// Builds an unsigned token shaped header.payload. with an empty signature part; the header
        /// declares alg none and the payload is the claims object serialized by Newtonsoft.
        /// </summary>
        private static string Token(object claims)
        {
            // Base64url without padding: trailing '=' is removed, '+' becomes '-' and '/' becomes
            // '_'; e.g. Base64 "ab+/==" comes out as "ab-_".
            static string Encode(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

            return $"{Encode("{\"alg\":\"none\",\"typ\":\"JWT\"}")}.{Encode(JsonConvert.SerializeObject(claims))}.";
        }

        /// <summary>
        /// Returns the manager together with the pieces a test inspects or rescripts; every call
        /// builds new objects, so tests share only the Segment client initialized here.
        /// </summary>
        private static (LoginManager Manager, ScriptedDataService Data, SessionSpy Session, UserSettingsManager Settings) Create(string token)
        {
            Analytics.Initialize("test");
            var data = new ScriptedDataService();
            // Answers are factories keyed by call path; the login answer carries the token passed
            // in, which is null in the refused-login test.
            data.Answers["identity/login"] = () => new { SuccessCode = 0, AccessToken = token };
            data.Answers["identity/driver_profile"] = () => new { SuccessCode = 0, Data = new { Email = "sam@example.com", ChangePasswordIsRequired = false } };
            // The extra-info call answers code 14 with no data; the first test expects the
            // verification status to end as NotSubmitted under this answer.
            data.Answers["identity/get_extra_info"] = () => new { SuccessCode = 14, Data = (object)null };
            var session = new SessionSpy();
            var settings = new UserSettingsManager(new MemoryStorage());
            // IdentityService gets null for its two other dependencies, and the four Quiet
            // instances fill the remaining interface slots with no-ops.
            var manager = new LoginManager(new IdentityService(data, null, null), session, new Quiet(), settings, new Quiet(), new Quiet(), new Quiet());
            return (manager, data, session, settings);
        }

        [Fact]
        public async Task Password_login_starts_the_session_and_mirrors_token_and_profile_into_settings()
        {
            // The test expects this role claim to map to UserRole.Driver, sub to UserId and the
            // terms_acceptance_date value to IsTermsAccepted true; exp is a far-future expiry in
            // seconds.
            var token = Token(new Dictionary<string, object>
            {
                ["sub"] = "u-1001",
                ["name"] = "Sam",
                ["phone_number"] = "+201000000001",
                ["terms_acceptance_date"] = "1/15/2026 10:00:00 AM",
                ["role"] = "UberDriver",
                ["exp"] = 4102444800
            });
            var (manager, data, session, settings) = Create(token);

            // The country comes from this argument, since the token has no country claim; the test
            // expects it in UserCountry.
            var (status, response) = await manager.Login("+201000000001", "EG", "secret");

            var userSettings = await settings.GetSettings();
            Assert.Equal(LoginManager.LoginStatus.Success, status);
            Assert.Equal(token, response.AccessToken);
            Assert.Equal(token, session.Current.Token);
            Assert.Equal("u-1001", userSettings.UserId);
            Assert.Equal(UserRole.Driver, userSettings.UserRole);
            Assert.True(userSettings.IsTermsAccepted);
            Assert.Equal("EG", userSettings.UserCountry);
            Assert.Equal("sam@example.com", userSettings.Email);
            Assert.Equal(VerificationStatus.NotSubmitted, userSettings.IdentificationDocumentVerificationStatus);
            // A driver login must fetch only the driver profile and leave the owner profile call
            // untouched.
            Assert.Equal(0, data.CallsTo("identity/owner_profile"));
        }

        [Fact]
        public async Task A_refused_login_yields_no_token_and_starts_no_session()
        {
            var (manager, data, session, _) = Create(null);
            // A failure code with no AccessToken replaces the scripted success.
            data.Answers["identity/login"] = () => new { SuccessCode = 101 };

            var (status, response) = await manager.Login("+201000000001", "EG", "secret");

            // The status reports a missing token, but the raw response is still returned, so the
            // caller can read the server code 101.
            Assert.Equal(LoginManager.LoginStatus.NoToken, status);
            Assert.Equal(101, response.SuccessCode);
            Assert.Null(session.Current);
        }

        [Fact]
        public async Task Stored_token_login_restores_the_role_and_an_expired_one_does_not()
        {
            var live = Token(new Dictionary<string, object> { ["sub"] = "u-1", ["role"] = "CarOwner", ["exp"] = 4102444800 });
            var (manager, data, session, _) = Create(live);
            // This run restores an owner token, so an owner profile answer is scripted as well.
            data.Answers["identity/owner_profile"] = () => new { SuccessCode = 0, Data = new { Email = "o@example.com", CompletedTripsCount = 2 } };
            // LoginFromAccessToken takes its token from the current session rather than from a
            // login call, so the session is seeded directly.
            session.Current = new UserSession("u-1", live, "EG");

            Assert.Equal((LoginManager.LoginStatus.Success, (UserRole?)UserRole.CarOwner), await manager.LoginFromAccessToken());

            // Same claims but exp 1000 seconds, long past, so the stored token counts as expired
            // and no role comes back.
            session.Current = new UserSession("u-1", Token(new Dictionary<string, object> { ["sub"] = "u-1", ["role"] = "CarOwner", ["exp"] = 1000 }), "EG");
            Assert.Equal((LoginManager.LoginStatus.NoToken, null), await manager.LoginFromAccessToken());
        }

        [Fact]
        public async Task A_profile_answer_without_data_still_completes_the_login()
        {
            var (manager, data, _, settings) = Create(Token(new Dictionary<string, object> { ["sub"] = "u-1001", ["role"] = "UberDriver", ["exp"] = 4102444800 }));
            // Profile answer with a success code but no Data member; the login must not depend on
            // it.
            data.Answers["identity/driver_profile"] = () => new { SuccessCode = 0 };

            var (status, _) = await manager.Login("+201000000001", "EG", "secret");

            Assert.Equal(LoginManager.LoginStatus.Success, status);
            // IsFirstTime is still cleared, so the settings are written even without profile data.
            Assert.False((await settings.GetSettings()).IsFirstTime);
        }

        /// <summary>
        /// Records the session the manager starts; GetCurrentSession never returns null and hands
        /// back an empty UserSession when none is set.
        /// </summary>
        private sealed class SessionSpy : ISessionManager
        {
            public UserSession Current { get; set; }

            public Task<UserSession> GetCurrentSession() => Task.FromResult(Current ?? new UserSession());

            public Task StartSession(UserSession session)
            {
                Current = session;
                return Task.CompletedTask;
            }

            public void EndSession() => Current = null;

            /// <summary>
            /// Both checks treat a missing session as expired and anonymous, and any set session as
            /// neither.
            /// </summary>
            public Task<bool> IsSessionExpired() => Task.FromResult(Current is null);

            public Task<bool> IsAnonymousSession() => Task.FromResult(Current is null);
        }

        /// <summary>
        /// Keeps each value as a JSON string, so each read deserializes a new object rather than
        /// returning the stored instance; the secure flag is ignored.
        /// </summary>
        private sealed class MemoryStorage : IStorageManager
        {
            private readonly Dictionary<string, string> _items = new Dictionary<string, string>();

            /// <summary>
            /// A missing key yields default(T), which is null for reference types.
            /// </summary>
            public Task<T> GetItemAsync<T>(string key, bool secure = false) =>
                Task.FromResult(_items.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : default);

            public Task SetItemAsync<T>(string key, T value, bool secure = false)
            {
                _items[key] = JsonConvert.SerializeObject(value);
                return Task.CompletedTask;
            }

            public Task DeleteItemAsync(string key)
            {
                // Removing an absent key does nothing.
                _items.Remove(key);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// One no-op class implements all four notification and tracking interfaces the manager
        /// takes, so none of those calls has side effects.
        /// </summary>
        private sealed class Quiet : IPushNotificationManager, IFacebookTracker, IFirebaseTracker, IIntercomService
        {
            public Task RegisterForPush() => Task.CompletedTask;

            public Task UnregisterForPush() => Task.CompletedTask;

            public void Identify(string userId, string email, string firstName, string lastName, string phone)
            {
            }

            public void Logout()
            {
            }

            public void Track(string userId, string eventName, IDictionary<string, object> properties, IDictionary<string, object> options = null)
            {
            }

            public void SetLauncherVisibility(bool visible)
            {
            }

            public void TryAndFixWindow()
            {
            }

            public void RegisterIdentifiedUser(string userId)
            {
            }
        }
    }
}

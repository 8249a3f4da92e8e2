/*
 * Checks rules of the common layer against scripted or in-memory backends. Configuration groups
 * load once and can be retried after a failure, and one group can pull in another group's
 * settings. User settings survive a fresh manager over the same storage, and logout clears all but
 * the first-time flag. Lookups cache only successful answers until cleared, and the documents
 * action follows the verification flags. ScriptedDataService answers each request key from its
 * Answers table and counts calls per key, which is how fetching and caching are observed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Managers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Services;
using Newtonsoft.Json;
using Xunit;

namespace Dalberex.Tests.Common
{
    public sealed class CommonRulesTests
    {
        [Fact]
        public async Task Configurations_load_key_value_settings_once_per_group()
        {
            var dataService = new ScriptedDataService();
            // The answer is a factory run on each request, so CallsTo counts every real fetch; the
            // two key/value settings are mapped onto the Identity configuration.
            dataService.Answers["identity/configurations/settings"] = () => new BaseResponse<object>
            {
                Data = new List<Setting>
                {
                    new Setting { Key = "DefaultCountry", Value = "EG" },
                    new Setting { Key = "DalberexAzureBlobContainer", Value = "dalberex" }
                }
            };
            var manager = new ConfigurationsManager(dataService);

            await manager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);
            // A second call for a group already loaded must not fetch again, so the count stays at
            // one.
            await manager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);

            Assert.Equal(1, dataService.CallsTo("identity/configurations/settings"));
            Assert.Equal("EG", manager.Configurations.Identity.DefaultCountry);
            Assert.Equal("dalberex", manager.Configurations.Identity.DalberexAzureBlobContainer);
        }

        [Fact]
        public async Task Configurations_retry_a_group_after_a_failed_load()
        {
            var dataService = new ScriptedDataService();
            var fail = true;
            // The factory reads fail on every call, so flipping it after the first attempt turns
            // the next fetch into an empty but successful answer.
            dataService.Answers["vehicle/configurations/settings"] = () => fail
                ? throw new InvalidOperationException("offline")
                : new BaseResponse<object> { Data = new List<Setting>() };
            var manager = new ConfigurationsManager(dataService);

            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.EnsureConfigurationsLoaded(ConfigurationGroup.Vehicle));
            fail = false;
            await manager.EnsureConfigurationsLoaded(ConfigurationGroup.Vehicle);

            // Two calls show that the failed load was not recorded as done, so the group is
            // fetched again rather than skipped.
            Assert.Equal(2, dataService.CallsTo("vehicle/configurations/settings"));
        }

        [Fact]
        public async Task The_cart_engagement_group_loads_the_vehicle_settings_it_reads()
        {
            var dataService = new ScriptedDataService();
            // Only the vehicle endpoint is scripted, yet asking for EngagementGroup fills Vehicle;
            // the key is mapped to a property with a different name, and the text 3 is parsed into
            // the number 3.
            dataService.Answers["vehicle/configurations/settings"] = () => new BaseResponse<object>
            {
                Data = new List<Setting> { new Setting { Key = "Booking:MaxNumberOfPendingRequestsForDriverAtATime", Value = "3" } }
            };
            var manager = new ConfigurationsManager(dataService);

            await manager.EnsureConfigurationsLoaded(ConfigurationGroup.EngagementGroup);

            Assert.Equal(3, manager.Configurations.Vehicle.MaximumNumberOfPendingRequestsForDriverAtATime);
        }

        [Fact]
        public async Task User_settings_persist_and_logout_keeps_only_first_time_flag()
        {
            var storage = new MemoryStorage();
            var manager = new UserSettingsManager(storage);
            var settings = await manager.GetSettings();
            settings.UserId = "u-1";
            settings.IsFirstTime = false;
            // New managers over the same storage are used below, so the values must come from the
            // stored JSON and not from this instance.
            await manager.UpdateProfile(settings);

            var reloaded = await new UserSettingsManager(storage).GetSettings();
            Assert.Equal("u-1", reloaded.UserId);
            Assert.True(reloaded.IsLoggedIn);

            // Logout goes through the first manager and a third manager rereads storage: UserId
            // and login state are gone, but IsFirstTime stays false.
            await manager.Logout();
            var afterLogout = await new UserSettingsManager(storage).GetSettings();
            Assert.Null(afterLogout.UserId);
            Assert.False(afterLogout.IsLoggedIn);
            Assert.False(afterLogout.IsFirstTime);
        }

        [Fact]
        public async Task Lookups_cache_successful_answers_until_cleared()
        {
            var dataService = new ScriptedDataService();
            var successCode = 5;
            dataService.Answers["identity/countries"] = () => new BaseResponse<object>
            {
                SuccessCode = successCode,
                Data = new List<Country> { new Country { CountryCode = "EG", CurrencyName = "EGP" } }
            };
            var lookups = new Lookups(dataService);

            await lookups.GetCountries();
            successCode = 0;
            // Trace: the first call got code 5 and was not kept, so this call fetches again (count
            // 2) and gets code 0; the next call is then served from the cache, leaving the count
            // at 2.
            var countries = await lookups.GetCountries();
            await lookups.GetCountries();

            Assert.Equal("EGP", countries.Data[0].CurrencyName);
            Assert.Equal(2, dataService.CallsTo("identity/countries"));

            // Clearing drops the cached countries, so the next call fetches a third time.
            lookups.ClearLookups();
            await lookups.GetCountries();
            Assert.Equal(3, dataService.CallsTo("identity/countries"));
        }

        [Fact]
        public void Documents_action_is_required_while_any_document_is()
        {
            // The extra flag alone leaves no documents action, while a payment requirement alone
            // is enough to need one.
            Assert.False(new UserVerificationStatus { IsExtraAvailable = true }.IsDocumentsActionRequired);
            Assert.True(new UserVerificationStatus { IsPaymentRequired = true }.IsDocumentsActionRequired);
        }

        /// <summary>
        /// Stores items as JSON strings, so every read deserializes a new object; the secure flag
        /// is ignored and a missing key gives default(T).
        /// </summary>
        private sealed class MemoryStorage : IStorageManager
        {
            private readonly Dictionary<string, string> _items = new Dictionary<string, string>();

            public Task<T> GetItemAsync<T>(string key, bool secure = false) =>
                Task.FromResult(_items.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : default);

            public Task SetItemAsync<T>(string key, T value, bool secure = false)
            {
                _items[key] = JsonConvert.SerializeObject(value);
                return Task.CompletedTask;
            }

            public Task DeleteItemAsync(string key)
            {
                _items.Remove(key);
                return Task.CompletedTask;
            }
        }
    }
}

/*
 * Loads configuration settings for each group from the data service once and stores them in the
 * shared Configurations object. Each group maps to a Lazy<Task> in a concurrent dictionary, so
 * concurrent callers for one group await the same single load. A failed load is removed, so the
 * next call retries. The parameterless overload starts the loads for every enum group and finishes
 * when all of them do.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;

namespace Dalberex.Common.Managers
{
    public sealed class ConfigurationsManager : IConfigurationsManager
    {
        private readonly IDataService _dataService;
        private readonly ConcurrentDictionary<ConfigurationGroup, Lazy<Task>> _loads = new ConcurrentDictionary<ConfigurationGroup, Lazy<Task>>();

        public ConfigurationsManager(IDataService dataService)
        {
            _dataService = dataService;
        }

        public Configurations Configurations { get; } = new Configurations();

        public Task EnsureConfigurationsLoaded() =>
            Task.WhenAll(Enum.GetValues(typeof(ConfigurationGroup)).Cast<ConfigurationGroup>().Select(EnsureConfigurationsLoaded));

        public async Task EnsureConfigurationsLoaded(ConfigurationGroup configurationGroup)
        {
            // Under a race, GetOrAdd can build more than one Lazy, but only the stored one is
            // returned and has Value read, so Load runs once per group.
            var load = _loads.GetOrAdd(configurationGroup, group => new Lazy<Task>(() => Load(group)));
            try
            {
                await load.Value.ConfigureAwait(false);
            }
            catch
            {
                // Removing the failed entry lets a later call retry. Callers already awaiting the
                // same task still receive the exception.
                _loads.TryRemove(configurationGroup, out _);
                throw;
            }
        }

        private async Task Load(ConfigurationGroup configurationGroup)
        {
            // For example, Payment requests "payment/configurations". A group with no service name
            // stores an empty list without making a request.
            var serviceName = configurationGroup switch
            {
                ConfigurationGroup.Identity => "identity",
                ConfigurationGroup.Vehicle => "vehicle",
                ConfigurationGroup.Payment => "payment",
                _ => null
            };

            // A null response or null Data also stores an empty list, so each loaded group always
            // has a non-null list.
            var settings = serviceName == null
                ? new List<Setting>()
                : (await _dataService.Get<List<Setting>>(serviceName + "/configurations", "settings").ConfigureAwait(false))?.Data
                  ?? new List<Setting>();

            Configurations.SetSettingsList(configurationGroup, settings);
        }
    }
}

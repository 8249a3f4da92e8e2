using Dalberex.Common.Models;
using System.Threading.Tasks;

namespace Dalberex.Common.Managers.Abstractions.Interfaces
{
    /// <summary>
    /// Pre-Caches some basic configurations that are used in many places in the app and have to be loaded quickly
    /// This includes
    /// * Messaging & call numbers
    /// * Payment Settings
    /// </summary>
    public interface IConfigurationsManager
    {
        Configurations Configurations { get; }
        Task EnsureConfigurationsLoaded();
        /// <summary>
        /// This overload targets a single ConfigurationGroup rather than all of them.
        /// </summary>
        Task EnsureConfigurationsLoaded(ConfigurationGroup configurationGroup);
    }
    /// <summary>
    /// The Identity and Vehicle groups exist beyond the Messaging and Payment items the summary
    /// lists.
    /// </summary>
    public enum ConfigurationGroup
    {
        Messaging,
        Payment,
        Identity,
        Vehicle,
        EngagementGroup = Vehicle,
    }
}

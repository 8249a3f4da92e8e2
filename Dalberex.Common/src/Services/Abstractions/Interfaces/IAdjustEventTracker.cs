/*
 * One method tracks a named event with properties for a user; options defaults to null, so callers
 * may omit it.
 */
using System.Collections.Generic;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    public interface IAdjustEventTracker
    {
        void Track(string userId, string eventName, IDictionary<string, object> properties, IDictionary<string, object> options = null);
    }

}

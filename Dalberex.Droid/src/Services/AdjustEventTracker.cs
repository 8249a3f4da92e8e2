// Stand-in for the Adjust SDK on Android: the events are not sent anywhere.
using System.Collections.Generic;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Droid.Services
{
    public sealed class AdjustEventTracker : IAdjustEventTracker
    {
        public void Track(string userId, string eventName, IDictionary<string, object> properties, IDictionary<string, object> options = null)
        {
        }
    }
}

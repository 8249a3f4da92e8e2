// Stand-in for the Firebase Analytics SDK on Android: the events are not sent anywhere.
using System.Collections.Generic;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Droid.Services
{
    public sealed class FirebaseTracker : IFirebaseTracker
    {
        public void Identify(string userId, string email, string firstName, string lastName, string phone)
        {
        }

        public void Logout()
        {
        }

        public void Track(string userId, string eventName, IDictionary<string, object> properties, IDictionary<string, object> options = null)
        {
        }
    }
}

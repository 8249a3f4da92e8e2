// Stand-in for the Intercom SDK on Android: the support chat is not built, so every call does nothing.
using Core.FE.XAM.Services.Abstractions.Interfaces;

namespace Dalberex.Droid.Services
{
    public sealed class IntercomService : IIntercomService
    {
        public void SetLauncherVisibility(bool visible)
        {
        }

        public void TryAndFixWindow()
        {
        }

        public void Logout()
        {
        }

        public void RegisterIdentifiedUser(string userId)
        {
        }
    }
}

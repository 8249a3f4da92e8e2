/*
 * Requests an in-app store review and discards the returned task, so its failures go unobserved.
 */
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Plugin.StoreReview;

namespace Dalberex.Droid.Services
{
    public sealed class InAppReview : IInAppReview
    {
        public void LaunchReview()
        {
            _ = CrossStoreReview.Current.RequestReview(false);
        }
    }
}

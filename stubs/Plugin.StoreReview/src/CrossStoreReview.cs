// Stand-in for Plugin.StoreReview: the review request is a device screen, recorded for the host.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Plugin.StoreReview
{
    public enum ReviewStatus
    {
        Error = 0,
        Succeeded = 1,
        Canceled = 2
    }

    public interface IStoreReview
    {
        Task<ReviewStatus> RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        private static readonly Lazy<IStoreReview> _implementation = new Lazy<IStoreReview>(() => new StoreReviewImplementation());

        public static IStoreReview Current => _implementation.Value;
    }

    internal sealed class StoreReviewImplementation : IStoreReview
    {
        /// <summary>
        /// Always Succeeded here, with testMode only recorded; the plugin shows the store's review
        /// prompt.
        /// </summary>
        public Task<ReviewStatus> RequestReview(bool testMode)
        {
            DeviceCalls.Record($"StoreReview.RequestReview testMode={testMode}");
            return Task.FromResult(ReviewStatus.Succeeded);
        }
    }
}

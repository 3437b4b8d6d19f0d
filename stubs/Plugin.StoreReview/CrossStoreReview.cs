// Stand-in for Plugin.StoreReview: no store exists here, so each request is recorded in Requests for a run to read.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    /// <summary>
    /// The review calls the app makes.
    /// </summary>
    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);

        Task RequestReview(bool testMode);
    }

    /// <summary>
    /// Access to the platform's review service.
    /// </summary>
    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }

    /// <summary>
    /// Keeps every request as text, e.g. "OpenStoreReviewPage(123)" or "RequestReview(False)".
    /// </summary>
    public sealed class StoreReviewImplementation : IStoreReview
    {
        private readonly List<string> _requests = new List<string>();

        /// <summary>
        /// Stand-in only (the app never reads it): the requests made so far, oldest first.
        /// </summary>
        public IReadOnlyList<string> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToArray();
                }
            }
        }

        public void OpenStoreReviewPage(string appId)
        {
            Record($"OpenStoreReviewPage({appId})");
        }

        public Task RequestReview(bool testMode)
        {
            Record($"RequestReview({testMode})");
            return Task.CompletedTask;
        }

        private void Record(string request)
        {
            lock (_requests)
            {
                _requests.Add(request);
            }
        }
    }
}

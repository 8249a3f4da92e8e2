/*
 * A ListView that recycles item cells and turns on pull to refresh when constructed.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Resources
{
    public class RefreshViewEx : ListView
    {
        public RefreshViewEx() : base(ListViewCachingStrategy.RecycleElement)
        {
            IsPullToRefreshEnabled = true;
        }
    }
}

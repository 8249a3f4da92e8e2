/*
 * Wraps a single Image in a mutable holder that raises no change notifications.
 */
using Core.FE.XAM.Models;
using System.Reactive.Linq;
 
namespace Dalberex.Common.Models
{
    public sealed class ImageObservable
    {
        #region Properties
        public Image Image { get; set; }
        #endregion Properties
    }
}

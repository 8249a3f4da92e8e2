/*
 * An observable collection of the range slider's Items type that adds nothing to its base.
 */
using System.Collections.ObjectModel;
using Syncfusion.SfRangeSlider.XForms;

namespace Dalberex.Common.Models
{
    public class ObservableCollectionList : ObservableCollection<Items>
    {
        public ObservableCollectionList()
        {
        }
    }
}

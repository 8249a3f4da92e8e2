/*
 * Code-behind for a XAML resource dictionary whose constructor loads its markup-defined resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Theme {
    public sealed partial class Styles : ResourceDictionary {
        public Styles() {
            // Without this call, the dictionary stays empty.
            InitializeComponent();
        }
    }
}

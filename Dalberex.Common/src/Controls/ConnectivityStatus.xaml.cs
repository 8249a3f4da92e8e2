/*
 * A Label whose content is defined in its compiled XAML and loaded by InitializeComponent in the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ConnectivityStatus : Label
    {
        public ConnectivityStatus()
        {
            InitializeComponent();
        }
    }
}

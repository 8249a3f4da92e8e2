/*
 * Code-behind for a build-time-compiled XAML page deriving from TabbedContentPage; construction
 * only loads its markup.
 */
using Core.FE.XAM.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI.XamForms;
using Dalberex.Common.Models;
using Dalberex.Common;
using ReactiveUI;
using System.Reactive.Linq;
using Xamarin.Essentials;

namespace Dalberex.Modules.Payment.Views.Owner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerIncentivePage : TabbedContentPage
    {
        public OwnerIncentivePage()
        {
            // Builds the XAML-declared elements, which must exist before any later code touches
            // them.
            InitializeComponent();
        }
    }
}

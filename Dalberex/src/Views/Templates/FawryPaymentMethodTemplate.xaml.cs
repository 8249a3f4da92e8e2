/*
 * Defines a reusable data template whose visual content comes from the paired XAML markup, which
 * is compiled at build time rather than parsed at runtime.
 */
using Core.FE.XAM.Converters;
using Dalberex.Common.Models;
using Dalberex.Enums;
using Dalberex.Models;
using Dalberex.Resources;
using Dalberex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;
using TapGestureRecognizer = Xamarin.Forms.TapGestureRecognizer;

namespace Dalberex.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class FawryPaymentMethodTemplate : DataTemplate
    {
        public FawryPaymentMethodTemplate()
        {
            // Loads the XAML-defined content into this template; without it the template would
            // have no content.
            InitializeComponent();
        }
    }
}

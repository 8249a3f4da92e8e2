/*
 * Card view that picks its arrow image once, at construction, from the current culture's
 * right-to-left flag, using a culture manager resolved from the Prism container.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RepairLocationCard : ContentView
    {
        public string RtlImage { get; set; } = "left_arrow.png";
        public string LtrImage { get; set; } = "right_arrow.png";

        public RepairLocationCard()
        {
            InitializeComponent();
            // The image names are read here, so values set after construction, such as from XAML,
            // do not change the arrow. Only the defaults apply.
            arrowImage.Source = ContainerLocator.Container.Resolve<ICultureManager>().CurrentCulture.TextInfo.IsRightToLeft ? RtlImage : LtrImage; ;
        }
    }
}

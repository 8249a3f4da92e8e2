/*
 * Card view that picks its arrow image once, when it is built: the left arrow for right-to-left
 * cultures and the right arrow otherwise.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RepairCenterCard : ContentView
    {
        public string RtlImage { get; set; } = "left_arrow.png";
        public string LtrImage { get; set; } = "right_arrow.png";

        public RepairCenterCard()
        {
            InitializeComponent();
            // This runs after InitializeComponent creates arrowImage, so the image is chosen only
            // once; values set on RtlImage or LtrImage after construction do not change the arrow.
            arrowImage.Source = (ContainerLocator.Container.Resolve<ICultureManager>().CurrentCulture.TextInfo.IsRightToLeft) ? RtlImage : LtrImage;
        }
    }
}

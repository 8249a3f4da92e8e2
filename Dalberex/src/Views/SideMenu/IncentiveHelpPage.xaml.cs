using System.Diagnostics.CodeAnalysis;
using Core.FE.XAM.Forms;
using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms.Xaml;
using Dalberex.ViewModels.SideMenu;

namespace Dalberex.Views.SideMenu
{
    /// <summary>
    /// This page shows help on incentives,
    /// as provided by <see cref="IncentiveHelpPageViewModel"/>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class IncentiveHelpPage : ReactiveContentPage<IncentiveHelpPageViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IncentiveHelpPage"/> class.
        /// </summary>
        public IncentiveHelpPage()
        {
            // InitializeComponent loads the compiled XAML layout and creates its named elements;
            // it has to run in the constructor before any code reads those elements or their
            // bindings.
            InitializeComponent();
            TiersCarousel.ItemTemplate = new Xamarin.Forms.DataTemplate(new an().LoadDataTemplate);
        }
    }
}

/*
 * Xamarin.Forms page that loads its XAML layout and exposes its binding context as a calendar view
 * model.
 */
using Dalberex.Modules.Vehicle.ViewModels.Calendar;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Calender
{
    public sealed partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when BindingContext is unset or of another type.
        /// </summary>
        public CalendarPageViewModel ViewModel => BindingContext as CalendarPageViewModel;
    }
}

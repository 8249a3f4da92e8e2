/*
 * A frame card for browsing vehicles on a map. At construction it aligns the labels egpPerDay and
 * egp to the start of the line in right-to-left cultures and to the end otherwise. It exposes a
 * one-way bindable ParentBindingContext, and it hides itself whenever it has no binding context.
 */
using System.Runtime.CompilerServices;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Dalberex.Common.Controls;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowingOnMapVehicleCard : ExtFrame
    {
        /// <summary>
        /// Set only in the constructor, so a later culture change does not re-align the labels.
        /// </summary>
        private readonly bool Rtl;

        /// <summary>
        /// Defaults to null and binds one-way, so values flow from the source into the card only.
        /// </summary>
        public static readonly BindableProperty ParentBindingContextProperty = BindableProperty.Create(
            nameof(ParentBindingContext),
            typeof(object),
            typeof(BrowingOnMapVehicleCard),
            null,
            BindingMode.OneWay);

        public object ParentBindingContext
        {
            get => GetValue(ParentBindingContextProperty);
            set => SetValue(ParentBindingContextProperty, value);
        }

        public BrowingOnMapVehicleCard()
        {
            InitializeComponent();
            // The culture is resolved in the constructor, so the Prism container must be able to
            // supply ICultureManager before any card is built.
            Rtl = ContainerLocator.Container.Resolve<ICultureManager>().CurrentCulture.TextInfo.IsRightToLeft;
            egpPerDay.HorizontalTextAlignment = Rtl ? TextAlignment.Start : TextAlignment.End;
            egp.HorizontalTextAlignment = Rtl ? TextAlignment.Start : TextAlignment.End;
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue && newValue != null)
            {
                if (bindable is BrowingOnMapVehicleCard card)
                {
                    card.ParentBindingContext = newValue;
                }
            }
        }

        /// <summary>
        /// Runs on every property change, including BindingContext, so visibility follows it: a
        /// null context hides the card and any non-null context shows it.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            IsVisible = BindingContext != null;
        }
    }
}

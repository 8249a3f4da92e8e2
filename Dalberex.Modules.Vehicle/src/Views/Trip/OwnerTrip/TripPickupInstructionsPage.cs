/*
 * Defines a Xamarin.Forms content page whose constructor does nothing beyond building the page's
 * declared layout.
 */
namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
	using global::System;
	using global::System.IO;
	using global::System.Reflection;
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.Serialization;
	using global::Xamarin.Forms;
	using global::Xamarin.Forms.Internals;
	using global::Xamarin.Forms.Xaml;
	
	public partial class TripPickupInstructionsPage : global::Xamarin.Forms.ContentPage
	{		
		
		public TripPickupInstructionsPage()
		{
			
			// Builds the page's XAML-declared content; without this call the page shows nothing.
			this.InitializeComponent();
		}
	}
}

/*
 * Tab page renderer that sets the base AutoPackage flag off and clears the bottom navigation icon
 * tint before each layout pass.
 */
using Android.Content;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Dalberex.Droid.Renderers
{
    internal sealed class TabbedPageExtensionRenderer : TabbedPageRenderer
    {
        public TabbedPageExtensionRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        private BottomNavigationView _bottomNavigationView;


        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // A null tint list lets the tab icons draw in their own colors instead of the selected
            // and unselected tint.
            if (this._bottomNavigationView != null)
                this._bottomNavigationView.ItemIconTintList = null;
            base.OnLayout(changed, l, t, r, b);
        }
    }
}

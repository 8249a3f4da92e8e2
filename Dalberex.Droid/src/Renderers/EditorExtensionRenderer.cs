/*
 * Renders the custom EditorExtension element on Android as a scrollable text box, and supplies a
 * touch listener that lets the box scroll inside a scrolling parent. On first attachment the
 * renderer enables vertical scroll bars and attaches DroidTouchListener. For each new
 * EditorExtension it copies the placeholder into the hint and colors the hint with the element's
 * text color. When HasLine is false it also clears the background and sets the multi-line input
 * type. The listener stops the parent from taking over touches during a gesture and gives them
 * back on a qualifying action.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Dalberex.Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Android.Graphics.Color;

namespace Dalberex.Droid.Renderers
{
    internal sealed class EditorExtensionRenderer : EditorRenderer
    {
        public EditorExtensionRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            // This scroll setup runs only when the renderer is first attached, with no earlier
            // element.
            if (e.OldElement == null)
            {
                Control.OverScrollMode = OverScrollMode.Always;
                Control.ScrollBarStyle = ScrollbarStyles.InsideInset;
                Control.SetOnTouchListener(new DroidTouchListener());
                Control.VerticalScrollBarEnabled = true;
                Control.ScrollBarStyle = ScrollbarStyles.InsideInset;
                // InitializeScrollbars reads its settings from a TypedArray, so one is obtained
                // from the theme with an empty attribute list and recycled once it has been read,
                // because TypedArray instances are pooled.
                var outAttrs = Control.Context!.Theme!.ObtainStyledAttributes(Array.Empty<int>());
                InitializeScrollbars(outAttrs);
                outAttrs.Recycle();
            }

            if (e.NewElement != null)
            {
                // Other Editor types still get the scroll setup but keep the hint, hint color and
                // background set by the base renderer.
                if (e.NewElement is EditorExtension editorControl)
                {
                    Control.Hint = editorControl.Placeholder;
                    Control.SetHintTextColor(editorControl.TextColor.ToAndroid());
                    if (!editorControl.HasLine)
                    {
                        var shape = new GradientDrawable();
                        shape.SetColor((int)Color.Transparent);
                        Control.SetBackground(shape);
                        // Only editors without a line get the multi-line raw input type; editors
                        // with a line keep the input type set by the base renderer.
                        Control.SetRawInputType(Android.Text.InputTypes.TextFlagMultiLine);
                    }
                }
            }
        }
    }

    public sealed class DroidTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        public bool OnTouch(Android.Views.View? v, MotionEvent? e)
        {
            // Every touch first asks the parent not to intercept, so a scrolling container cannot
            // take over the gesture while the text box scrolls.
            v?.Parent?.RequestDisallowInterceptTouchEvent(true);

            // This is a bit test, not an equality check: Up is 1, so any action whose lowest bit
            // is set passes. For example, Cancel (3) also releases the parent, while Down (0) and
            // Move (2) do not.
            if (((int)e!.Action & (int)MotionEventActions.Up) != 0 &&
                ((int)e!.ActionMasked & (int)MotionEventActions.Up) != 0)
            {
                v?.Parent?.RequestDisallowInterceptTouchEvent(false);
            }

            // Returning false leaves the event unconsumed, so the text view still handles it for
            // scrolling and cursor placement.
            return false;
        }
    }
}

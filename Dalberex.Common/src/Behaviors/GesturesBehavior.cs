/*
 * Attached property that makes any View tappable from XAML. Setting TapCommand adds a
 * TapGestureRecognizer carrying that command, and changing it first removes recognizers that carry
 * the previous command.
 */
using Xamarin.Forms;
using System.Windows.Input;
using System.Linq;

namespace Dalberex.Common.Behaviors
{
    public static class GesturesBehavior
    {
        public static readonly BindableProperty TapCommandProperty = BindableProperty.CreateAttached("TapCommand", typeof(ICommand), typeof(GesturesBehavior), default(ICommand), BindingMode.OneWay, null, (BindableObject bindable, object oldValue, object newValue) => { OnTapCommandPropertyChanged(bindable, oldValue, newValue); });

        public static ICommand GetTapCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(TapCommandProperty);
        }

        public static void SetTapCommand(BindableObject view, ICommand value)
        {
            view.SetValue(TapCommandProperty, value);
        }

        static void OnTapCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Bindables that are not Views have no GestureRecognizers, so the value is stored but
            // has no effect.
            if (!(bindable is View view))
                return;
            if (oldValue is ICommand oldTapCommand)
            {
                // Materialized with ToList so the collection is not modified while the query
                // enumerates it. Only tap recognizers whose Command is the old instance are
                // removed, leaving other gestures in place.
                var gestureRecognizers = view.GestureRecognizers
                                              .Where(gestureRecognizer => gestureRecognizer is TapGestureRecognizer
                                                                          && ((TapGestureRecognizer)gestureRecognizer).Command == oldTapCommand)
                                              .ToList();
                foreach (var gestureRecognizer in gestureRecognizers)
                {
                    view.GestureRecognizers.Remove(gestureRecognizer);
                }
            }
            // Setting null only removes the old recognizer; no replacement is added.
            if (newValue is ICommand newTapCommand)
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = newTapCommand });
        }
    }
}

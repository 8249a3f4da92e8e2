/*
 * Lets ReactiveUI's BindCommand attach a command to any Xamarin.Forms View through a tap gesture
 * when no event name is given.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using ReactiveUI;
using Xamarin.Forms;

namespace Core.FE.XAM.Utilities
{
    public sealed class TapGestureCommandBinder : ICreatesCommandBinding
    {
        /// <summary>
        /// Affinity 1 claims plain View bindings; 0 leaves event-named bindings and non-View
        /// targets to other binders.
        /// </summary>
        public int GetAffinityForObject(Type type, bool hasEventTarget) =>
            !hasEventTarget && typeof(View).IsAssignableFrom(type) ? 1 : 0;

        public IDisposable BindCommandToObject(ICommand command, object target, IObservable<object> commandParameter)
        {
            var view = (View)target;
            // An existing tap recognizer is reused, so the view does not collect extra recognizers
            // when it is bound again.
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap == null)
            {
                tap = new TapGestureRecognizer();
                view.GestureRecognizers.Add(tap);
            }

            tap.Command = command;
            // Disposing stops only the parameter updates; the command stays assigned to the
            // recognizer.
            return commandParameter.Subscribe(parameter => tap.CommandParameter = parameter);
        }

        public IDisposable BindCommandToObject<TEventArgs>(ICommand command, object target, IObservable<object> commandParameter, string eventName) =>
            Disposable.Empty;
    }
}

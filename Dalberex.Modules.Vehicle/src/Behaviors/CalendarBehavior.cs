/*
 * Drives a month-by-month calendar header. On attach it looks up a calendar, a header label and
 * two image buttons by name, makes the buttons step the calendar backward and forward, and
 * rewrites the label each time the shown month changes. Lookup and wiring both happen in
 * OnAttachedTo, and OnDetachingFrom removes the same handlers, so the four fields are the state
 * both sides share.
 */
using System;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Behaviors
{
    public sealed class CalendarBehavior : Behavior<Element>
    {
        private SfCalendar _mainCalendar;
        private Label _headerLabel;
        private ImageButton _leftButton;
        private ImageButton _rightButton;

        private void WireEvents()
        {
            if (_leftButton != null)
                _leftButton.Clicked += LeftButton_Clicked;

            if (_rightButton != null)
                _rightButton.Clicked += RightButton_Clicked;

            if (_mainCalendar != null)
                _mainCalendar.MonthChanged += MainCalendarMonthChanged;
        }

        private void MainCalendarMonthChanged(object sender, MonthChangedEventArgs e)
        {
            // The header text changes only on MonthChanged, so nothing here sets it before the
            // first month change.
            if (_headerLabel != null)
                _headerLabel.Text = new DateTimeHandler(e.CurrentValue, DateFormat.MonthFormat).Localized;
        }

        private void RightButton_Clicked(object sender, EventArgs e)
            => _mainCalendar?.Forward();

        private void LeftButton_Clicked(object sender, EventArgs e)
            => _mainCalendar?.Backward();

        private void UnWireEvents()
        {
            if (_leftButton != null)
                _leftButton.Clicked -= LeftButton_Clicked;

            if (_rightButton != null)
                _rightButton.Clicked -= RightButton_Clicked;

            if (_mainCalendar != null)
                _mainCalendar.MonthChanged -= MainCalendarMonthChanged;
        }

        protected override void OnAttachedTo(Element bindable)
        {
            base.OnAttachedTo(bindable);

            // Each lookup runs against the attached element's name scope. A name that is not found
            // leaves its field null, and every later use of that field is skipped.
            _mainCalendar = bindable.FindByName<SfCalendar>("MainCalendar");
            _headerLabel = bindable.FindByName<Label>("HeaderLabel");
            _leftButton = bindable.FindByName<ImageButton>("LeftButton");
            _rightButton = bindable.FindByName<ImageButton>("RightButton");

            // Sets the lower date bound to the moment of attaching; it is not refreshed while the
            // behavior stays attached.
            if (_mainCalendar != null)
                _mainCalendar.MinDate = DateTime.Now;

            WireEvents();
        }

        protected override void OnDetachingFrom(Element bindable)
        {
            base.OnDetachingFrom(bindable);

            // Only the event handlers are removed. The looked-up fields keep their references
            // until the next attach replaces them.
            UnWireEvents();
        }
    }
}

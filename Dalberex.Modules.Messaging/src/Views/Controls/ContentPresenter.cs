/*
 * Shows any object through a data template. Whenever Content or ContentTemplate changes, a new
 * view is created from the template, given the content as its binding context, and placed as the
 * inner ContentView content. The new Content property hides the base one, so the base property can
 * only be reached by casting. With no template, or a template that does not produce a View, the
 * presenter shows nothing.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Messaging.Views.Controls
{
    public class ContentPresenter : ContentView
    {
        public static new readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(object), typeof(ContentPresenter), propertyChanged: OnPresentationChanged);

        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ContentPresenter), propertyChanged: OnPresentationChanged);

        public new object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        /// <summary>
        /// Rebuilds the whole view on each change, so setting both properties creates the view
        /// twice.
        /// </summary>
        private static void OnPresentationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var presenter = (ContentPresenter)bindable;
            var view = presenter.ContentTemplate?.CreateContent() as View;

            if (view != null)
            {
                view.BindingContext = presenter.Content;
            }

            ((ContentView)presenter).Content = view;
        }
    }
}

/*
 * Renders a vertical list of ratings from a bindable collection by rebuilding every child view
 * whenever the source changes. OnItemsSourceChanged moves the CollectionChanged subscription from
 * the old collection to the new one, then calls Build. A collection that raises CollectionChanged
 * also triggers Build on each change. Build clears Children and adds one three-label block per
 * Rating item, skipping items of any other type.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using Dalberex.Common.Models.Rating;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class ReviewUserGroup : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ReviewUserGroup), propertyChanged: OnItemsSourceChanged);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var group = (ReviewUserGroup)bindable;
            // Unsubscribing here stops a replaced collection from still rebuilding this control
            // when it changes later.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= group.OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += group.OnCollectionChanged;
            }

            group.Build();
        }

        /// <summary>
        /// Any change, even a single added item, clears and recreates every row.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                if (item is not Rating rating)
                {
                    continue;
                }

                // With the "0.#" format a rate of 4 shows as "4" and 4.5 as "4.5", using the
                // current culture's decimal separator.
                Children.Add(new StackLayout
                {
                    Padding = new Thickness(0, 8),
                    Children =
                    {
                        new Label { Text = rating.ReviewerName, FontAttributes = FontAttributes.Bold },
                        new Label { Text = "★ " + rating.Rate.ToString("0.#", CultureInfo.CurrentCulture) + "  " + rating.RatingDate },
                        new Label { Text = rating.Review }
                    }
                });
            }
        }
    }
}

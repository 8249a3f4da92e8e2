/*
 * Renders invoice data as a vertical list of label-and-amount rows. Any change to ItemsSource,
 * HasTitle, TitleStyle or IsPayingSide clears and rebuilds every child. Build first turns
 * ItemsSource into a sequence. Each InvoiceDetails then yields an optional title, one row per line
 * and a bold total row; a bare InvoiceLine yields one row, and any other item is skipped.
 * InvoiceGroupComponent adds IsDriver, which feeds IsPayingSide.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Dalberex.Common.Models.Payment;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class InvoiceGroupComponent2 : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(InvoiceGroupComponent2), propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty HasTitleProperty =
            BindableProperty.Create(nameof(HasTitle), typeof(bool), typeof(InvoiceGroupComponent2), true, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty TitleStyleProperty =
            BindableProperty.Create(nameof(TitleStyle), typeof(Style), typeof(InvoiceGroupComponent2), propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty IsPayingSideProperty =
            BindableProperty.Create(nameof(IsPayingSide), typeof(bool), typeof(InvoiceGroupComponent2), true, propertyChanged: OnLayoutChanged);

        /// <summary>
        /// Has no callback because rows read it only when tapped, so changing it needs no rebuild.
        /// </summary>
        public static readonly BindableProperty ToolTipCommandProperty =
            BindableProperty.Create(nameof(ToolTipCommand), typeof(ICommand), typeof(InvoiceGroupComponent2));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool HasTitle
        {
            get => (bool)GetValue(HasTitleProperty);
            set => SetValue(HasTitleProperty, value);
        }

        public Style TitleStyle
        {
            get => (Style)GetValue(TitleStyleProperty);
            set => SetValue(TitleStyleProperty, value);
        }

        public bool IsPayingSide
        {
            get => (bool)GetValue(IsPayingSideProperty);
            set => SetValue(IsPayingSideProperty, value);
        }

        public ICommand ToolTipCommand
        {
            get => (ICommand)GetValue(ToolTipCommandProperty);
            set => SetValue(ToolTipCommandProperty, value);
        }

        private static void OnLayoutChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((InvoiceGroupComponent2)bindable).Build();

        protected void Build()
        {
            Children.Clear();
            // TransactionInvoices is matched before the general IEnumerable arm, and a null
            // InvoicesDetails gives no rows. The last arm wraps any other single object so it can
            // still match InvoiceDetails or InvoiceLine below.
            var items = ItemsSource switch
            {
                null => Enumerable.Empty<object>(),
                TransactionInvoices invoices => invoices.InvoicesDetails?.Cast<object>() ?? Enumerable.Empty<object>(),
                IEnumerable enumerable => enumerable.Cast<object>(),
                var single => new[] { single }
            };

            foreach (var item in items)
            {
                switch (item)
                {
                    case InvoiceDetails invoice:
                        // The title label is added only when HasTitle is on and the invoice has
                        // non-blank title text.
                        if (HasTitle && !string.IsNullOrWhiteSpace(invoice.Title))
                        {
                            Children.Add(new Label { Text = invoice.Title, Style = TitleStyle });
                        }

                        foreach (var line in invoice.Lines ?? Enumerable.Empty<InvoiceLine>())
                        {
                            AddRow(line.Title, line.NetTotal, line.Description);
                        }

                        // The total row uses Total, falling back to TotalDue when Total is null;
                        // if both are null, the amount cell is empty.
                        AddRow(null, invoice.Total ?? invoice.TotalDue, null, true);
                        break;
                    case InvoiceLine line:
                        AddRow(line.Title, line.NetTotal, line.Description);
                        break;
                }
            }
        }

        private void AddRow(string title, decimal? amount, string description, bool isTotal = false)
        {
            // Only the receiving side gets a "+" prefix. Example: 1234.5 on the receiving side
            // under an en-US culture shows "+1,234.50"; on the paying side it shows "1,234.50".
            var sign = IsPayingSide ? string.Empty : "+";
            // The title column stretches, while the amount column is sized to its content and
            // placed at column 1, row 0.
            var row = new Grid { ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } } };
            // A total row shows "=" in place of a title, and both of its cells are bold.
            row.Children.Add(new Label { Text = isTotal ? "=" : title, FontAttributes = isTotal ? FontAttributes.Bold : FontAttributes.None });
            row.Children.Add(new Label
            {
                Text = amount.HasValue ? sign + amount.Value.ToString("N2", CultureInfo.CurrentCulture) : string.Empty,
                FontAttributes = isTotal ? FontAttributes.Bold : FontAttributes.None
            }, 1, 0);
            // Only rows with a non-blank description become tappable; a tap sends that description
            // to ToolTipCommand, read at tap time.
            if (!string.IsNullOrWhiteSpace(description))
            {
                row.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        if (ToolTipCommand?.CanExecute(description) == true)
                        {
                            ToolTipCommand.Execute(description);
                        }
                    })
                });
            }
            Children.Add(row);
        }
    }

    /// <summary>
    /// Setting IsDriver copies the value into IsPayingSide, which triggers a rebuild. Both default
    /// to true. Setting IsPayingSide directly is not reflected back into IsDriver.
    /// </summary>
    public class InvoiceGroupComponent : InvoiceGroupComponent2
    {
        public static readonly BindableProperty IsDriverProperty =
            BindableProperty.Create(nameof(IsDriver), typeof(bool), typeof(InvoiceGroupComponent), true,
                propertyChanged: (bindable, oldValue, newValue) => ((InvoiceGroupComponent)bindable).IsPayingSide = (bool)newValue);

        public static readonly BindableProperty AdditionalInfoProperty =
            BindableProperty.Create(nameof(AdditionalInfo), typeof(bool), typeof(InvoiceGroupComponent));

        public bool IsDriver
        {
            get => (bool)GetValue(IsDriverProperty);
            set => SetValue(IsDriverProperty, value);
        }

        public bool AdditionalInfo
        {
            get => (bool)GetValue(AdditionalInfoProperty);
            set => SetValue(AdditionalInfoProperty, value);
        }
    }
}

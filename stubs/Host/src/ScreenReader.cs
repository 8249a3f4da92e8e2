// Stand-in for the phone's screen: the shown pages and their visual trees as text, with what can be tapped or typed into.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dalberex.Host
{
    public sealed class ScreenTarget
    {
        public ScreenTarget(string kind, string text, string name, object element, int layer)
        {
            Kind = kind;
            Text = text;
            Name = name;
            Element = element;
            Layer = layer;
        }

        public string Kind { get; }

        public string Text { get; }

        public string Name { get; }

        public object Element { get; }

        public int Layer { get; }
    }

    internal sealed class ScreenReader
    {
        private static readonly FieldInfo _nameScopeValues = typeof(NameScope).GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo _getContext = typeof(BindableObject).GetMethod("GetContext", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        private readonly StringBuilder _text = new StringBuilder();
        private readonly Dictionary<object, string> _names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        private List<string> _item;
        private int _layer;

        public List<ScreenTarget> Targets { get; } = new List<ScreenTarget>();

        public Dictionary<Element, (ItemsView View, object Item)> Items { get; } = new Dictionary<Element, (ItemsView, object)>();

        public Dictionary<Cell, (ListView List, int Group, int Index)> Cells { get; } = new Dictionary<Cell, (ListView, int, int)>();

        public Dictionary<Page, TabbedPage> Tabs { get; } = new Dictionary<Page, TabbedPage>();

        public int TopLayer => _layer;

        public static ICommand TouchCommand(Element element)
        {
            var touch = TouchEffectProperty(element);
            return touch == null ? null : element.GetValue(touch) as ICommand;
        }

        public static bool TouchTap(Element element)
        {
            return TouchEffectType()?.GetMethod("Tap", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, new object[] { element }) is true;
        }

        public string Read(Application app, IReadOnlyList<Page> popups)
        {
            var modals = app.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                ReadPage(modals[modals.Count - 1], $"modal {modals.Count}: ");
            }
            else if (app.MainPage != null)
            {
                ReadPage(app.MainPage, string.Empty);
            }
            else
            {
                _text.AppendLine("== (no page)");
            }

            foreach (var popup in popups)
            {
                _layer++;
                ReadPage(popup, "popup: ");
            }

            return _text.ToString();
        }

        public string NameOf(object element)
        {
            if (_names.TryGetValue(element, out var name))
            {
                return name;
            }

            var e = element as Element;
            return string.IsNullOrEmpty(e?.AutomationId) ? (string.IsNullOrEmpty(e?.StyleId) ? BoundName(e) : e.StyleId) : e.AutomationId;
        }

        /// <summary>
        /// A view with no name and no text is named by what it is bound to: an entry by its text's property, a switch
        /// by its value's, a button by its command, a carousel by its items', an image with no file or address by the
        /// tap command of it or its container.
        /// </summary>
        private static string BoundName(Element element)
        {
            switch (element)
            {
                case InputView input when string.IsNullOrEmpty(input.Placeholder):
                    return BoundPath(input, InputView.TextProperty);
                case Switch toggle:
                    return BoundPath(toggle, Switch.IsToggledProperty);
                case Button button when string.IsNullOrEmpty(button.Text):
                    return BoundPath(button, Button.CommandProperty);
                case ImageButton imageButton when Source(imageButton.Source) == null:
                    return BoundPath(imageButton, ImageButton.CommandProperty);
                case CarouselViewControl carousel:
                    return BoundPath(carousel, CarouselViewControl.ItemsSourceProperty);
                case Xamarin.Forms.CarouselView carousel:
                    return BoundPath(carousel, ItemsView.ItemsSourceProperty);
                case Image image when Source(image.Source) == null:
                    for (var view = image as View; view != null; view = view.Parent as View)
                    {
                        var path = view.GestureRecognizers.OfType<TapGestureRecognizer>().Select(tap => BoundPath(tap, TapGestureRecognizer.CommandProperty)).FirstOrDefault(p => p != null)
                                   ?? (TouchEffectProperty(view) is BindableProperty touch ? BoundPath(view, touch) : null);
                        if (path != null)
                        {
                            return path;
                        }
                    }

                    return null;
                default:
                    return null;
            }
        }

        private static string BoundPath(BindableObject bindable, BindableProperty property)
        {
            var context = _getContext?.Invoke(bindable, new object[] { property });
            var binding = context?.GetType().GetField("Binding")?.GetValue(context);
            if (binding is Binding plain)
            {
                return plain.Path;
            }

            var parts = binding?.GetType().GetField("_handlers", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(binding) as Array;
            return parts == null || parts.Length == 0 ? null : string.Join(".", parts.Cast<object>().Select(part => part.GetType().GetProperty("PropertyName")?.GetValue(part)));
        }

        private static Type TouchEffectType()
        {
            return Type.GetType("Xamarin.CommunityToolkit.Effects.TouchEffect, Xamarin.CommunityToolkit");
        }

        private static BindableProperty TouchEffectProperty(Element element)
        {
            return TouchEffectType()?.GetField("CommandProperty", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as BindableProperty;
        }

        private static bool IsTappable(Element element)
        {
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                return true;
            }

            return TouchCommand(element) != null;
        }

        private static string LabelText(Label label)
        {
            if (label.FormattedText != null)
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }

            return label.Text;
        }

        private static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\n", "\\n") + "\"";
        }

        private void ReadPage(Page page, string layer)
        {
            var chain = new List<string>();
            var toolbar = new List<ToolbarItem>();
            var inner = page;
            while (true)
            {
                AddNames(inner);
                toolbar.AddRange(inner.ToolbarItems);
                if (inner is NavigationPage navigation && navigation.CurrentPage != null)
                {
                    chain.Add($"NavigationPage({navigation.Navigation.NavigationStack.Count})");
                    inner = navigation.CurrentPage;
                }
                else if (inner is TabbedPage tabbed && tabbed.CurrentPage != null)
                {
                    chain.Add("TabbedPage");
                    var tabs = tabbed.Children.Select(c => c == tabbed.CurrentPage ? $"[{c.Title}]" : c.Title);
                    foreach (var child in tabbed.Children)
                    {
                        Tabs[child] = tabbed;
                        Targets.Add(new ScreenTarget("tab", child.Title, null, child, _layer));
                    }

                    chain.Add("tabs " + string.Join(" ", tabs));
                    inner = tabbed.CurrentPage;
                }
                else if (inner is FlyoutPage flyout && flyout.Detail != null)
                {
                    chain.Add("FlyoutPage");
                    if (flyout.IsPresented)
                    {
                        foreach (var child in ((IElementController)flyout.Flyout).LogicalChildren)
                        {
                            Walk(child, false);
                        }
                    }

                    inner = flyout.Detail;
                }
                else if (inner is CarouselPage carousel && carousel.CurrentPage != null)
                {
                    chain.Add("CarouselPage");
                    inner = carousel.CurrentPage;
                }
                else
                {
                    break;
                }
            }

            chain.Add($"{inner.GetType().Name} {Quote(inner.Title)}");
            _text.AppendLine("== " + layer + string.Join(" > ", chain));
            if (inner.IsBusy)
            {
                _text.AppendLine("  (busy)");
            }

            foreach (var item in toolbar)
            {
                Emit("toolbar", item.Text, item, $"toolbar {Quote(item.Text)}{(item.IsEnabled ? string.Empty : " (disabled)")}");
            }

            foreach (var child in ((IElementController)inner).LogicalChildren)
            {
                Walk(child, false);
            }
        }

        private void AddNames(Element element)
        {
            if (NameScope.GetNameScope(element) is NameScope scope && _nameScopeValues?.GetValue(scope) is Dictionary<object, string> names)
            {
                foreach (var pair in names)
                {
                    _names[pair.Key] = pair.Value;
                }
            }
        }

        private void Walk(Element element, bool tappable)
        {
            if (element == null || element is Page || element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            AddNames(element);
            var tap = IsTappable(element) || element is View view && HostSession.Cover(view) != null;
            var mark = (tappable || tap) && _item == null ? " (tap)" : string.Empty;
            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : string.Empty;
            tappable |= tap;
            var name = NameOf(element);
            var shown = name ?? "_";
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrEmpty(text))
                    {
                        Emit("label", text, element, $"label {Quote(text)}{mark}", text);
                    }

                    return;
                case Button button:
                    Emit("button", button.Text, element, $"button {(string.IsNullOrEmpty(button.Text) ? name : Quote(button.Text))}{disabled}", $"[{button.Text ?? name}]");
                    return;
                case ImageButton imageButton:
                    Emit("button", Source(imageButton.Source), element, $"imagebutton {name ?? Source(imageButton.Source)}{disabled}", $"[{shown}]");
                    return;
                case Entry entry:
                    Emit("entry", entry.Placeholder, element, $"entry {shown} = {Quote(entry.Text)}{Placeholder(entry.Placeholder)}{disabled}", $"{shown}={Quote(entry.Text)}");
                    return;
                case Editor editor:
                    Emit("editor", editor.Placeholder, element, $"editor {shown} = {Quote(editor.Text)}{Placeholder(editor.Placeholder)}{disabled}", $"{shown}={Quote(editor.Text)}");
                    return;
                case SearchBar search:
                    Emit("search", search.Placeholder, element, $"search {shown} = {Quote(search.Text)}{Placeholder(search.Placeholder)}{disabled}", $"{shown}={Quote(search.Text)}");
                    return;
                case Switch toggle:
                    Emit("switch", null, element, $"switch {shown} = {(toggle.IsToggled ? "on" : "off")}{disabled}", $"{shown}={(toggle.IsToggled ? "on" : "off")}");
                    return;
                case CheckBox check:
                    Emit("checkbox", null, element, $"checkbox {shown} = {(check.IsChecked ? "on" : "off")}{disabled}", $"{shown}={(check.IsChecked ? "on" : "off")}");
                    return;
                case RadioButton radio when radio.Content is string radioText:
                    Emit("radio", radioText, element, $"radio {Quote(radioText)} = {(radio.IsChecked ? "on" : "off")}{disabled}", $"({radioText})");
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    Emit("picker", picker.Title, element, $"picker {shown} = {Quote(selected)}{Placeholder(picker.Title)}{disabled}", $"{shown}={Quote(selected)}");
                    return;
                case DatePicker date:
                    Emit("date", null, element, $"date {shown} = {date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}{disabled}", $"{shown}={date.Date:yyyy-MM-dd}");
                    return;
                case TimePicker time:
                    Emit("time", null, element, $"time {shown} = {time.Time}{disabled}", $"{shown}={time.Time}");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Emit("busy", null, element, "(busy)", null);
                    }

                    return;
                case Image image:
                    if (tappable)
                    {
                        Emit("image", Source(image.Source), element, $"image {name ?? Source(image.Source)}{mark}", null);
                    }

                    return;
                case ListView list:
                    ReadList(list, name);
                    return;
                case CarouselViewControl carousel:
                    EmitCarousel(carousel, shown, carousel.Position, carousel.ItemsSource);
                    break;
                case Xamarin.Forms.CarouselView carousel:
                    EmitCarousel(carousel, shown, carousel.Position, carousel.ItemsSource);
                    ReadItems(carousel, name);
                    return;
                case ItemsView items:
                    ReadItems(items, name);
                    return;
                case WebView web:
                    Emit("web", null, element, $"web {(web.Source as UrlWebViewSource)?.Url}", null);
                    return;
                case Xamarin.Forms.Maps.Map map:
                    var centre = map.VisibleRegion?.Center;
                    Emit("map", null, element, $"map {shown}{(centre == null ? string.Empty : FormattableString.Invariant($" at {centre.Value.Latitude},{centre.Value.Longitude}"))}", null);
                    break;
            }

            if (ValueProperty(element) is BindableProperty valueProperty)
            {
                Emit("slider", null, element, $"slider {shown} = {Convert.ToString(element.GetValue(valueProperty), CultureInfo.InvariantCulture)}", null);
            }

            if (element is View && !(element is Layout) && element.GetType().GetProperty("Text")?.GetValue(element) is string other && other.Length > 0)
            {
                Emit("text", other, element, $"{element.GetType().Name} {Quote(other)}{mark}", other);
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, tappable);
            }
        }

        /// <summary>
        /// The number a control such as a slider or a rating bar holds, which `type` sets.
        /// </summary>
        internal static BindableProperty ValueProperty(Element element)
        {
            return element?.GetType().GetField("ValueProperty", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) is BindableProperty property
                   && property.ReturnType == typeof(double) ? property : null;
        }

        private void ReadList(ListView list, string name)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            _text.AppendLine($"  list{(name == null ? string.Empty : " " + name)}{(list.IsRefreshing ? " (refreshing)" : string.Empty)}");
            Walk(list.Header as View, false);
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    ReadCell(templated[g], list, g, -1, "  # ");
                    for (var i = 0; i < group.Count; i++)
                    {
                        ReadCell(group[i], list, g, i, "  - ");
                    }
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++)
                {
                    ReadCell(templated[i], list, -1, i, "  - ");
                }
            }

            Walk(list.Footer as View, false);
        }

        private void ReadCell(Cell cell, ListView list, int group, int index, string prefix)
        {
            if (cell == null)
            {
                return;
            }

            if (index >= 0)
            {
                Cells[cell] = (list, group, index);
            }

            _item = new List<string>();
            switch (cell)
            {
                case ViewCell viewCell:
                    Walk(viewCell.View, false);
                    break;
                case TextCell textCell:
                    Emit("label", textCell.Text, cell, null, textCell.Text);
                    Emit("label", textCell.Detail, cell, null, textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    Emit("switch", switchCell.Text, cell, null, $"{switchCell.Text}={(switchCell.On ? "on" : "off")}");
                    break;
                case EntryCell entryCell:
                    Emit("entry", entryCell.Label, cell, null, $"{entryCell.Label}={Quote(entryCell.Text)}");
                    break;
            }

            EndItem(prefix);
        }

        private void ReadItems(ItemsView items, string name)
        {
            _text.AppendLine($"  items{(name == null ? string.Empty : " " + name)}");
            Walk((items as StructuredItemsView)?.Header as View, false);
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                if (items.EmptyView is View empty)
                {
                    Walk(empty, false);
                }
                else if (items.EmptyView is string emptyText)
                {
                    Emit("label", emptyText, items, $"label {Quote(emptyText)}", emptyText);
                }
            }

            var grouped = items is GroupableItemsView groupable && groupable.IsGrouped;
            foreach (var entry in source)
            {
                if (grouped && entry is IEnumerable group)
                {
                    ReadItem(items, entry, ((GroupableItemsView)items).GroupHeaderTemplate, "  # ");
                    foreach (var member in group)
                    {
                        ReadItem(items, member, items.ItemTemplate, "  - ");
                    }
                }
                else
                {
                    ReadItem(items, entry, items.ItemTemplate, "  - ");
                }
            }

            Walk((items as StructuredItemsView)?.Footer as View, false);
        }

        private void ReadItem(ItemsView items, object item, DataTemplate template, string prefix)
        {
            _item = new List<string>();
            if (template == null)
            {
                var text = item?.ToString();
                Emit("label", text, items, null, text);
                EndItem(prefix);
                return;
            }

            var views = _itemViews.GetOrCreateValue(items);
            var key = item ?? items;
            if (!views.TryGetValue(key, out var view))
            {
                var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : template;
                var content = chosen.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view != null)
                {
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                    views[key] = view;
                }
            }

            if (view != null)
            {
                Items[view] = (items, item);
                Walk(view, false);
            }

            EndItem(prefix);
        }

        private void EndItem(string prefix)
        {
            var parts = _item.Where(p => !string.IsNullOrEmpty(p)).ToList();
            _item = null;
            _text.AppendLine(prefix + (parts.Count == 0 ? "(item)" : string.Join(" | ", parts)));
        }

        private void Emit(string kind, string text, object element, string line, string part = null)
        {
            Targets.Add(new ScreenTarget(kind, text, NameOf(element), element, _layer));
            if (_item != null)
            {
                _item.Add(part);
            }
            else if (line != null)
            {
                _text.AppendLine("  " + line);
            }
        }

        private void EmitCarousel(View carousel, string shown, int position, IEnumerable items)
        {
            var count = items?.Cast<object>().Count() ?? 0;
            Emit("carousel", null, carousel, $"carousel {shown} = {(count == 0 ? 0 : position + 1)} of {count}");
        }

        private static string Placeholder(string placeholder)
        {
            return string.IsNullOrEmpty(placeholder) ? string.Empty : $" ({Quote(placeholder)})";
        }

        private static string Source(ImageSource source)
        {
            return source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : null;
        }
    }
}

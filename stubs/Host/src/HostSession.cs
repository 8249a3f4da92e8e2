// Stand-in for the phone: runs an Application on the headless platform and takes the user's touches and system events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dalberex.Host
{
    public sealed class HostSession : IDisposable
    {
        private readonly List<PendingDialog> _dialogs = new List<PendingDialog>();
        private readonly List<string> _notes = new List<string>();
        private readonly List<Exception> _errors = new List<Exception>();
        private List<Page> _visible = new List<Page>();
        private int _notesShown;
        private bool _disposed;

        private HostSession(string dataDirectory)
        {
            DataDirectory = dataDirectory;
            Loop = new MainLoop();
            Loop.Error += OnError;
            Loop.AfterWork += SyncAppearing;
            HeadlessPlatform.DeviceCall += OnDeviceCall;
            HeadlessPlatform.Init(Loop, dataDirectory);
        }

        public MainLoop Loop { get; }

        public Application App { get; private set; }

        public string DataDirectory { get; }

        public TimeSpan Settle { get; set; } = TimeSpan.FromMilliseconds(100);

        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(10);

        public Func<string, Task> PushHandler { get; set; }

        public IReadOnlyList<string> Notes
        {
            get
            {
                lock (_notes)
                {
                    return _notes.ToList();
                }
            }
        }

        public IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (_notes)
                {
                    return _errors.ToList();
                }
            }
        }

        public IReadOnlyList<PendingDialog> Dialogs => Loop.Invoke(() => _dialogs.ToList());

        public Page CurrentPage => Loop.Invoke(() => Inner(TopPage()));

        public static HostSession Start(Func<Application> createApp, string dataDirectory = null)
        {
            return Start(_ => createApp(), dataDirectory);
        }

        public static HostSession Start(Func<HostSession, Application> createApp, string dataDirectory = null)
        {
            var session = new HostSession(dataDirectory ?? Path.Combine(Path.GetTempPath(), "dalberex-host-" + Guid.NewGuid().ToString("N")));
            try
            {
                session.Loop.Invoke(() =>
                {
                    session.Subscribe();
                    session.App = createApp(session);
                    Application.Current = session.App;
                    session.App.SendStart();
                });
            }
            catch
            {
                session.Dispose();
                throw;
            }

            session.WaitIdle();
            return session;
        }

        public void Note(string note)
        {
            lock (_notes)
            {
                _notes.Add(note);
            }
        }

        public bool WaitIdle()
        {
            return Loop.WaitIdle(Settle, IdleTimeout);
        }

        public T OnMain<T>(Func<T> func)
        {
            return Loop.Invoke(func);
        }

        public void OnMain(Action action)
        {
            Loop.Invoke(action);
        }

        public string Screen()
        {
            WaitIdle();
            return Loop.Invoke(() =>
            {
                var text = new StringBuilder(new ScreenReader().Read(App, Popups()));
                foreach (var dialog in _dialogs)
                {
                    text.AppendLine("!! " + dialog);
                }

                return text.ToString();
            });
        }

        public string WaitFor(string text, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? IdleTimeout);
            while (true)
            {
                var screen = Screen();
                if (screen.Contains(text))
                {
                    return screen;
                }

                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException($"'{text}' did not show up. The screen:\n{screen}");
                }
            }
        }

        public string Tap(string text)
        {
            return Command(() =>
            {
                RefuseWhileDialog();
                var reader = new ScreenReader();
                reader.Read(App, Popups());
                var target = Find(reader, text, _ => true);
                Activate(target, reader, text);
            });
        }

        public string Type(string name, string text)
        {
            return Command(() =>
            {
                RefuseWhileDialog();
                var reader = new ScreenReader();
                reader.Read(App, Popups());
                var target = Find(reader, name, t => t.Element is InputView || t.Element is Switch || ScreenReader.ValueProperty(t.Element as Element) != null);
                if (target.Element is Switch toggle)
                {
                    if (!toggle.IsEnabled || text != "on" && text != "off")
                    {
                        throw new InvalidOperationException($"'{name}' is {(toggle.IsEnabled ? "a switch: type NAME on|off" : "disabled")}");
                    }

                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, text == "on");
                    return;
                }

                if (ScreenReader.ValueProperty(target.Element as Element) is BindableProperty valueProperty)
                {
                    ((Element)target.Element).SetValue(valueProperty, double.Parse(text, CultureInfo.InvariantCulture));
                    return;
                }

                var input = (InputView)target.Element;
                if (!input.IsEnabled || input.IsReadOnly)
                {
                    throw new InvalidOperationException($"'{name}' does not take text");
                }

                var controller = (IElementController)input;
                controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                controller.SetValueFromRenderer(InputView.TextProperty, text);
                controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        /// <summary>
        /// Drags a list (by name, or the first on the screen) to its end: each of its rows appears
        /// in turn, as on a phone, so a list that loads more on its last row does so.
        /// </summary>
        public string Scroll(string name)
        {
            return Command(() =>
            {
                RefuseWhileDialog();
                var reader = new ScreenReader();
                reader.Read(App, Popups());
                var rows = reader.Cells.Where(c => name.Length == 0 || c.Value.List.StyleId == name).ToList();
                if (rows.Count == 0)
                {
                    throw new InvalidOperationException($"no list with rows called '{name}' is on the screen");
                }

                var list = rows[0].Value.List;
                foreach (var row in rows.Where(r => r.Value.List == list))
                {
                    list.SendCellAppearing(row.Key);
                }
            });
        }

        /// <summary>
        /// Drags a map (by name, or the first on the screen) until its centre is at the given
        /// position, keeping its zoom; the map then shows that region, as its renderer would report.
        /// </summary>
        public string Drag(string name, double latitude, double longitude)
        {
            return Command(() =>
            {
                RefuseWhileDialog();
                var reader = new ScreenReader();
                reader.Read(App, Popups());
                var map = (Xamarin.Forms.Maps.Map)FindOrFirst(reader, name, t => t.Element is Xamarin.Forms.Maps.Map, "map");
                var region = map.VisibleRegion;
                map.MoveToRegion(new Xamarin.Forms.Maps.MapSpan(new Xamarin.Forms.Maps.Position(latitude, longitude), region?.LatitudeDegrees ?? 0.1, region?.LongitudeDegrees ?? 0.1));
            });
        }

        /// <summary>
        /// Sends the shown web view to a URL as a page's redirect or link would: the view tells of the navigation
        /// (which the app may cancel) and, when it goes ahead, of its end, and then shows that URL.
        /// </summary>
        public string Web(string url)
        {
            return Command(() =>
            {
                RefuseWhileDialog();
                var reader = new ScreenReader();
                reader.Read(App, Popups());
                var web = (WebView)FindOrFirst(reader, string.Empty, t => t.Element is WebView, "web view");
                var source = new UrlWebViewSource { Url = url };
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                ((IWebViewController)web).SendNavigating(navigating);
                if (!navigating.Cancel)
                {
                    ((IElementController)web).SetValueFromRenderer(WebView.SourceProperty, source);
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
                }
            });
        }

        /// <summary>
        /// Swipes a carousel (by name, or the first on the screen) to its item at a number from 1, as a finger does:
        /// its renderer reports the new position and current item, and the carousel shows that item.
        /// </summary>
        public string Swipe(string name, int number)
        {
            return Command(() =>
            {
                RefuseWhileDialog();
                var reader = new ScreenReader();
                reader.Read(App, Popups());
                var carousel = (View)FindOrFirst(reader, name, t => t.Element is Xamarin.Forms.CarouselView || t.Element is CarouselViewControl, "carousel");
                var items = ((carousel as Xamarin.Forms.CarouselView)?.ItemsSource ?? (carousel as CarouselViewControl)?.ItemsSource)?.Cast<object>().ToList() ?? new List<object>();
                if (!((carousel as Xamarin.Forms.CarouselView)?.IsSwipeEnabled ?? ((CarouselViewControl)carousel).IsSwipeEnabled) || number < 1 || number > items.Count)
                {
                    throw new InvalidOperationException($"the carousel does not swipe to item {number} of {items.Count}");
                }

                var controller = (IElementController)carousel;
                if (carousel is Xamarin.Forms.CarouselView)
                {
                    controller.SetValueFromRenderer(Xamarin.Forms.CarouselView.CurrentItemProperty, items[number - 1]);
                    controller.SetValueFromRenderer(Xamarin.Forms.CarouselView.PositionProperty, number - 1);
                }
                else
                {
                    controller.SetValueFromRenderer(CarouselViewControl.PositionProperty, number - 1);
                }
            });
        }

        public string Back()
        {
            return Command(() =>
            {
                if (_dialogs.Count > 0)
                {
                    var dialog = _dialogs[0];
                    _dialogs.RemoveAt(0);
                    dialog.Answer(null);
                    return;
                }

                var popups = Popups();
                var modals = App.NavigationProxy.ModalStack;
                if (popups.Count > 0)
                {
                    System.Type.GetType("Rg.Plugins.Popup.Popup, Rg.Plugins.Popup").GetMethod("SendBackPressed").Invoke(null, new object[] { null });
                }
                else if (modals.Count > 0)
                {
                    if (!modals[modals.Count - 1].SendBackButtonPressed())
                    {
                        App.NavigationProxy.PopModalAsync();
                    }
                }
                else if (App.MainPage == null || !App.MainPage.SendBackButtonPressed())
                {
                    Note("* back left the app");
                    App.SendSleep();
                }
            });
        }

        public string Answer(string text)
        {
            return Command(() =>
            {
                if (_dialogs.Count == 0)
                {
                    throw new InvalidOperationException("no alert is open");
                }

                if (!_dialogs[0].Answer(text))
                {
                    throw new InvalidOperationException($"'{text}' is not an answer to {_dialogs[0]}");
                }

                _dialogs.RemoveAt(0);
            });
        }

        public string Link(string uri)
        {
            return Command(() => App.SendOnAppLinkRequestReceived(new Uri(uri)));
        }

        public string Push(string json)
        {
            return Command(() =>
            {
                if (PushHandler == null)
                {
                    throw new InvalidOperationException("no push handler is wired");
                }

                PushHandler(json);
            });
        }

        public string Sleep()
        {
            return Command(() => App.SendSleep());
        }

        public string Resume()
        {
            return Command(() => App.SendResume());
        }

        public string Run(string line)
        {
            var output = new StringBuilder();
            string screen;
            try
            {
                screen = Execute(line.Trim());
            }
            catch (Exception e)
            {
                output.AppendLine("! " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
                screen = Screen();
            }

            lock (_notes)
            {
                foreach (var note in _notes.Skip(_notesShown))
                {
                    output.AppendLine(note);
                }

                _notesShown = _notes.Count;
            }

            return output.Append(screen).ToString();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            HeadlessPlatform.DeviceCall -= OnDeviceCall;
            try
            {
                Loop.Invoke(() =>
                {
                    MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                    MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                    MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
                    Application.ClearCurrent();
                });
            }
            finally
            {
                Loop.Dispose();
            }
        }

        private static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        private static PropertyInfo PopupNavigation()
        {
            return System.Type.GetType("Rg.Plugins.Popup.Services.PopupNavigation, Rg.Plugins.Popup")?.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
        }

        private static IReadOnlyList<Page> Popups()
        {
            var navigation = PopupNavigation();
            var instance = navigation?.GetValue(null);
            var stack = instance == null ? null : navigation.PropertyType.GetProperty("PopupStack")?.GetValue(instance) as IEnumerable;
            return stack?.OfType<Page>().ToList() ?? new List<Page>();
        }

        private static Page Inner(Page page)
        {
            while (true)
            {
                var next = page is IPageContainer<Page> container ? container.CurrentPage : (page as FlyoutPage)?.Detail;
                if (next == null)
                {
                    return page;
                }

                page = next;
            }
        }

        private static bool Touch(View view)
        {
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps?.Count > 0)
            {
                foreach (var tap in taps)
                {
                    tap.SendTapped(view);
                }

                return true;
            }

            if (view != null && ScreenReader.TouchCommand(view) != null)
            {
                ScreenReader.TouchTap(view);
                return true;
            }

            return false;
        }

        internal static View Cover(View view)
        {
            if (!(view.Parent is Grid grid))
            {
                return null;
            }

            bool Covers(View other) =>
                Grid.GetRow(other) <= Grid.GetRow(view) && Grid.GetRow(view) < Grid.GetRow(other) + Grid.GetRowSpan(other)
                && Grid.GetColumn(other) <= Grid.GetColumn(view) && Grid.GetColumn(view) < Grid.GetColumn(other) + Grid.GetColumnSpan(other);

            return grid.Children.Skip(grid.Children.IndexOf(view) + 1)
                .LastOrDefault(other => other.IsVisible && !other.InputTransparent && Covers(other)
                    && (other.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || ScreenReader.TouchCommand(other) != null));
        }

        private static object FindOrFirst(ScreenReader reader, string name, Func<ScreenTarget, bool> filter, string kind)
        {
            return (name.Length == 0
                ? reader.Targets.FirstOrDefault(t => t.Layer == reader.TopLayer && filter(t)) ?? throw new InvalidOperationException($"no {kind} is on the screen")
                : Find(reader, name, filter)).Element;
        }

        private static ScreenTarget Find(ScreenReader reader, string text, Func<ScreenTarget, bool> filter)
        {
            var candidates = reader.Targets.Where(t => t.Layer == reader.TopLayer && filter(t)).ToList();
            var nth = 1;
            var mark = text.LastIndexOf(" #", StringComparison.Ordinal);
            if (mark > 0 && int.TryParse(text.Substring(mark + 2), out var number) && number > 0)
            {
                nth = number;
                text = text.Substring(0, mark);
            }
            var tests = new Func<string, bool>[]
            {
                s => s == text,
                s => string.Equals(s, text, StringComparison.OrdinalIgnoreCase),
                s => s != null && s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0,
            };
            foreach (var test in tests)
            {
                var match = candidates.Where(t => test(t.Text?.Trim()) || test(t.Name)).Skip(nth - 1).FirstOrDefault();
                if (match != null)
                {
                    return match;
                }
            }

            throw new InvalidOperationException($"nothing called '{text}' is on the screen");
        }

        private void Activate(ScreenTarget target, ScreenReader reader, string text)
        {
            if (target.Kind == "tab")
            {
                var page = (Page)target.Element;
                reader.Tabs[page].CurrentPage = page;
                return;
            }

            if (target.Element is MenuItem menuItem)
            {
                if (!menuItem.IsEnabled)
                {
                    throw new InvalidOperationException($"'{text}' is disabled");
                }

                ((IMenuItemController)menuItem).Activate();
                return;
            }

            for (var element = target.Element as Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled || element is Cell cell && !cell.IsEnabled)
                {
                    throw new InvalidOperationException($"'{text}' is disabled");
                }

                var controller = (IElementController)element;
                switch (element)
                {
                    case Button _:
                    case ImageButton _:
                        var button = (IButtonController)element;
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                        return;
                    case Switch toggle:
                        controller.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                        return;
                    case CheckBox check:
                        controller.SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                        return;
                    case RadioButton _:
                        controller.SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
                        return;
                    case Picker picker:
                        OpenPicker(picker);
                        return;
                    case DatePicker datePicker:
                        OpenDatePicker(datePicker);
                        return;
                    case TimePicker timePicker:
                        OpenTimePicker(timePicker);
                        return;
                }

                if (element is View view && (Touch(view) || Touch(Cover(view))))
                {
                    return;
                }

                if (element is Cell tappedCell && reader.Cells.TryGetValue(tappedCell, out var row))
                {
                    if (!row.List.IsEnabled)
                    {
                        throw new InvalidOperationException($"'{text}' is disabled");
                    }

                    if (row.Group >= 0)
                    {
                        row.List.NotifyRowTapped(row.Group, row.Index, tappedCell);
                    }
                    else
                    {
                        row.List.NotifyRowTapped(row.Index, tappedCell);
                    }

                    return;
                }

                if (reader.Items.TryGetValue(element, out var item))
                {
                    if (item.View is Xamarin.Forms.CarouselView carousel)
                    {
                        ((IElementController)carousel).SetValueFromRenderer(Xamarin.Forms.CarouselView.PositionProperty, carousel.ItemsSource.Cast<object>().ToList().IndexOf(item.Item));
                        continue;
                    }

                    if (item.View is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                    {
                        selectable.SelectedItem = item.Item;
                        return;
                    }

                    if (item.View is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple)
                    {
                        if (!multiple.SelectedItems.Remove(item.Item))
                        {
                            multiple.SelectedItems.Add(item.Item);
                        }

                        return;
                    }

                    break;
                }
            }

            throw new InvalidOperationException($"'{text}' does not take taps");
        }

        private string Command(Action action)
        {
            Loop.Invoke(action);
            return Screen();
        }

        private string Execute(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "":
                case "screen":
                    return Screen();
                case "tap":
                    return Tap(Unquote(rest));
                case "type":
                    var end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
                    if (end <= 0)
                    {
                        return Type(Unquote(rest), string.Empty);
                    }

                    return Type(Unquote(rest.Substring(0, end)), Unquote(rest.Substring(end)));
                case "back":
                    return Back();
                case "scroll":
                    return Scroll(Unquote(rest));
                case "drag":
                    var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var place = words.Length == 0 ? Array.Empty<string>() : words[words.Length - 1].Split(',');
                    if (place.Length != 2 || !double.TryParse(place[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude) || !double.TryParse(place[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                    {
                        throw new InvalidOperationException("drag takes [MAP] LATITUDE,LONGITUDE");
                    }

                    return Drag(Unquote(string.Join(" ", words.Take(words.Length - 1))), latitude, longitude);
                case "swipe":
                    var last = rest.LastIndexOf(' ');
                    if (!int.TryParse(rest.Substring(last + 1), out var number))
                    {
                        throw new InvalidOperationException("swipe takes [CAROUSEL] NUMBER");
                    }

                    return Swipe(last < 0 ? string.Empty : Unquote(rest.Substring(0, last)), number);
                case "web":
                    return Web(rest);
                case "link":
                    return Link(rest);
                case "push":
                    return Push(rest);
                case "answer":
                    return Answer(Unquote(rest));
                case "sleep":
                    return Sleep();
                case "resume":
                    return Resume();
                default:
                    throw new InvalidOperationException($"unknown command '{verb}' (screen, tap, type, back, scroll, drag, swipe, web, link, push, answer, sleep, resume, quit)");
            }
        }

        private void OpenPicker(Picker picker)
        {
            _dialogs.Add(new PendingDialog("choose", picker.Title, null, picker.Items.Concat(new[] { "Cancel" }), answer =>
            {
                var index = picker.Items.IndexOf(answer);
                if (index < 0)
                {
                    index = picker.Items.ToList().FindIndex(i => string.Equals(i, answer, StringComparison.OrdinalIgnoreCase));
                }

                if (index >= 0)
                {
                    ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    return true;
                }

                return answer == null || string.Equals(answer, "Cancel", StringComparison.OrdinalIgnoreCase);
            }));
        }

        private void OpenDatePicker(DatePicker picker)
        {
            OpenValueDialog("date", picker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), answer =>
            {
                if (!DateTime.TryParseExact(answer, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    return false;
                }

                ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
                return true;
            });
        }

        private void OpenTimePicker(TimePicker picker)
        {
            OpenValueDialog("time", picker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture), answer =>
            {
                if (!TimeSpan.TryParseExact(answer, new[] { @"h\:mm", @"hh\:mm" }, CultureInfo.InvariantCulture, out var time))
                {
                    return false;
                }

                ((IElementController)picker).SetValueFromRenderer(TimePicker.TimeProperty, time);
                return true;
            });
        }

        private void OpenValueDialog(string kind, string value, Func<string, bool> set)
        {
            _dialogs.Add(new PendingDialog(kind, null, value, new[] { "Cancel" }, answer =>
                answer == null || string.Equals(answer, "Cancel", StringComparison.OrdinalIgnoreCase) || set(answer)));
        }

        private void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
                _dialogs.Add(new PendingDialog("alert", args.Title, args.Message, new[] { args.Accept, args.Cancel }, answer =>
                {
                    if (answer == null || string.Equals(answer, args.Cancel, StringComparison.OrdinalIgnoreCase))
                    {
                        args.SetResult(false);
                        return true;
                    }

                    if (string.Equals(answer, args.Accept, StringComparison.OrdinalIgnoreCase))
                    {
                        args.SetResult(true);
                        return true;
                    }

                    return false;
                })));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                PendingDialog dialog = null;
                dialog = new PendingDialog("sheet", args.Title, null, args.Buttons.Concat(new[] { args.Destruction, args.Cancel }), answer =>
                {
                    var choice = answer == null ? args.Cancel : dialog.Choice(answer);
                    if (answer != null && choice == null)
                    {
                        return false;
                    }

                    args.SetResult(choice);
                    return true;
                });
                _dialogs.Add(dialog);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
                _dialogs.Add(new PendingDialog("prompt", args.Title, args.Message, new[] { args.Accept, args.Cancel }, answer =>
                {
                    if (answer == null || string.Equals(answer, args.Cancel, StringComparison.OrdinalIgnoreCase))
                    {
                        args.SetResult(null);
                    }
                    else
                    {
                        args.SetResult(string.Equals(answer, args.Accept, StringComparison.OrdinalIgnoreCase) ? args.InitialValue ?? string.Empty : answer);
                    }

                    return true;
                })));
        }

        private void RefuseWhileDialog()
        {
            if (_dialogs.Count > 0)
            {
                throw new InvalidOperationException($"answer the open {_dialogs[0].Kind} first");
            }
        }

        private Page TopPage()
        {
            var modals = App?.NavigationProxy.ModalStack;
            return modals == null || modals.Count == 0 ? App?.MainPage : modals[modals.Count - 1];
        }

        private void SyncAppearing()
        {
            for (var round = 0; round < 5 && App != null; round++)
            {
                var shown = new List<Page>();
                foreach (var top in new[] { TopPage() }.Concat(Popups()))
                {
                    for (var page = top; page != null; page = page is IPageContainer<Page> container ? container.CurrentPage : (page as FlyoutPage)?.Detail)
                    {
                        shown.Add(page);
                    }
                }

                if (shown.SequenceEqual(_visible))
                {
                    return;
                }

                var hidden = _visible.Where(p => !shown.Contains(p)).ToList();
                var appeared = shown.Where(p => !_visible.Contains(p)).ToList();
                _visible = shown;
                foreach (var page in hidden)
                {
                    page.SendDisappearing();
                }

                foreach (var page in appeared)
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            }
        }

        private void OnDeviceCall(string call)
        {
            Note("* " + call);
        }

        private void OnError(Exception error)
        {
            var inner = error;
            while ((inner is TargetInvocationException || inner is AggregateException) && inner.InnerException != null)
            {
                inner = inner.InnerException;
            }

            lock (_notes)
            {
                _errors.Add(inner);
                _notes.Add($"! {inner.GetType().Name}: {inner.Message}");
            }
        }
    }
}

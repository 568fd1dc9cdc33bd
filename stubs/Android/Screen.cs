// Stands in for the phone's screen, touch and Xamarin.Forms' Android renderers: it shows the page
// on screen as lines of text, sends OnAppearing/OnDisappearing as that page changes, realises
// ListView cells, shows alerts, and carries out taps, typing, picks, back, sleep and resume.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    /// <summary>
    /// The screen of the phone: what it shows and what a finger and the buttons do to it. Every
    /// call runs on the main-thread loop of the app that Launcher started.
    /// </summary>
    public static class Screen
    {
        /// <summary>How many rows of a list fit on the screen.</summary>
        public const int Rows = 10;

        static readonly object alertToken = new object();
        static readonly List<object> alerts = new List<object>();
        static ConditionalWeakTable<VisualElement, Android.Views.View> natives = new ConditionalWeakTable<VisualElement, Android.Views.View>();
        static ConditionalWeakTable<ListView, ListState> lists = new ConditionalWeakTable<ListView, ListState>();
        static List<Page> shown = new List<Page>();
        static Page printed;
        static Application application;

        /// <summary>
        /// Where a Droid project's cell renderer gets the cell for a row: (list, item, create)
        /// returns the cell to show. Unset, the screen keeps the cells it creates.
        /// </summary>
        public static Func<ListView, object, Func<Cell>, Cell> CellSource { get; set; }

        /// <summary>Where the screen prints; standard output by default.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>Raised with every line printed.</summary>
        public static event Action<string> Printed;

        sealed class ListState
        {
            public int First;
            public readonly Dictionary<object, Cell> Cells = new Dictionary<object, Cell>();
            public readonly Dictionary<object, Cell> OnScreen = new Dictionary<object, Cell>();
        }

        sealed class Target
        {
            public string Text;
            public object Element;
        }

        sealed class Item
        {
            public string Line;
            public readonly List<Target> Targets = new List<Target>();
        }

        static MainLoop Loop => MainLoop.Current ?? throw new InvalidOperationException("no app is running: call Launcher.Start first");

        /// <summary>Prints a line, as the host's other parts (open, share) do.</summary>
        public static void Print(string line)
        {
            lock (alertToken)
            {
                Output?.WriteLine(line);
                Output?.Flush();
            }
            Printed?.Invoke(line);
        }

        internal static void Attach(Application app)
        {
            application = app;
            MessagingCenter.Subscribe<Page, AlertArguments>(alertToken, Page.AlertSignalName, (page, args) => ShowAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(alertToken, Page.ActionSheetSignalName, (page, args) => ShowAlert(args));
            MainLoop.Current.Idle = Refresh;
        }

        internal static void Detach()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alertToken, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(alertToken, Page.ActionSheetSignalName);
            application = null;
            alerts.Clear();
            shown = new List<Page>();
            printed = null;
            natives = new ConditionalWeakTable<VisualElement, Android.Views.View>();
            lists = new ConditionalWeakTable<ListView, ListState>();
        }

        static void ShowAlert(object args)
        {
            alerts.Add(args);
            if (alerts.Count == 1)
            {
                foreach (var line in AlertLines())
                {
                    Print(line);
                }
            }
        }

        // ---- the calls of a person and of the tests ----

        /// <summary>The lines the screen shows now: title, controls, list rows, then any alert.</summary>
        public static IReadOnlyList<string> Lines() => Loop.Invoke(() => Content().Select(i => i.Line).Concat(AlertLines()).ToList());

        /// <summary>The alert on screen as "title: message", or null when none.</summary>
        public static string Alert => Loop.Invoke(() =>
        {
            switch (alerts.FirstOrDefault())
            {
                case AlertArguments a:
                    return string.IsNullOrEmpty(a.Title) ? a.Message : a.Title + ": " + a.Message;
                case ActionSheetArguments s:
                    return s.Title ?? "";
                default:
                    return null;
            }
        });

        /// <summary>Prints what the screen shows now.</summary>
        public static void Show()
        {
            foreach (var line in Lines())
            {
                Print(line);
            }
        }

        /// <summary>
        /// Waits until a line on screen contains text; throws TimeoutException (with the screen)
        /// after timeout, 10 seconds by default.
        /// </summary>
        public static IReadOnlyList<string> WaitFor(string text, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
            while (true)
            {
                var lines = Lines();
                if (lines.Any(l => l.Contains(text, StringComparison.Ordinal)))
                {
                    return lines;
                }
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("'" + text + "' did not come on screen. The screen:\n" + string.Join("\n", lines));
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Taps the control that shows text: a Button runs its command, a view with a
        /// TapGestureRecognizer (or inside one) runs that, a list row is selected and tapped, a
        /// switch or check box flips, "menu" opens or closes the drawer.
        /// </summary>
        public static void Tap(string text)
        {
            Loop.Invoke(() =>
            {
                if (alerts.Count > 0)
                {
                    throw new InvalidOperationException("an alert covers the screen: answer it first");
                }
                var target = Find(text);
                Touch(target.Element);
                Refresh();
            });
        }

        /// <summary>Types text into the Entry, Editor or SearchBar whose placeholder or x:Name is field.</summary>
        public static void Type(string field, string text)
        {
            Loop.Invoke(() =>
            {
                var view = Field<InputView>(field) ?? throw new InvalidOperationException("no field '" + field + "' on screen");
                view.Text = text;
                Refresh();
            });
        }

        /// <summary>Selects item in the picker whose title or x:Name is picker.</summary>
        public static void Pick(string picker, string item)
        {
            Loop.Invoke(() =>
            {
                var view = Field<Picker>(picker) ?? throw new InvalidOperationException("no picker '" + picker + "' on screen");
                var index = view.Items.IndexOf(item);
                if (index < 0)
                {
                    throw new InvalidOperationException("picker '" + picker + "' has no item '" + item + "': " + string.Join(", ", view.Items));
                }
                view.SelectedIndex = index;
                Refresh();
            });
        }

        /// <summary>Answers the alert on screen with one of its buttons.</summary>
        public static void Answer(string button)
        {
            Loop.Invoke(() =>
            {
                switch (alerts.FirstOrDefault())
                {
                    case AlertArguments a when a.Accept == button:
                        alerts.RemoveAt(0);
                        a.SetResult(true);
                        break;
                    case AlertArguments a when a.Cancel == button:
                        alerts.RemoveAt(0);
                        a.SetResult(false);
                        break;
                    case ActionSheetArguments s when s.Buttons.Contains(button) || s.Cancel == button || s.Destruction == button:
                        alerts.RemoveAt(0);
                        s.SetResult(button);
                        break;
                    case null:
                        throw new InvalidOperationException("no alert on screen");
                    default:
                        throw new InvalidOperationException("the alert has no button '" + button + "': " + string.Join(" ", AlertLines()));
                }
                foreach (var line in AlertLines())
                {
                    Print(line);
                }
                Refresh();
            });
        }

        /// <summary>Scrolls the first list on screen down by a screenful.</summary>
        public static void Scroll()
        {
            Loop.Invoke(() =>
            {
                var list = Content().SelectMany(i => i.Targets).Select(t => FindParent<ListView>(t.Element)).FirstOrDefault(l => l != null)
                    ?? throw new InvalidOperationException("no list on screen");
                var state = lists.GetOrCreateValue(list);
                // This stub scrolls by exactly Rows items, and a list shows at most Rows rows. A
                // real Android ListView instead shows as many rows as its height fits and scrolls
                // by the distance swiped.
                state.First = Math.Max(0, Math.Min(state.First + Rows, Items(list).Count - Rows));
                Refresh();
            });
        }

        /// <summary>Presses Android's back button: it goes to the activity's OnBackPressed.</summary>
        public static void Back()
        {
            Loop.Invoke(() =>
            {
                var activity = Launcher.Activity;
                if (alerts.FirstOrDefault() is AlertArguments a && a.Cancel != null)
                {
                    alerts.RemoveAt(0);
                    a.SetResult(false);
                }
                else if (alerts.FirstOrDefault() is ActionSheetArguments s)
                {
                    alerts.RemoveAt(0);
                    s.SetResult(s.Cancel);
                }
                else
                {
                    activity.OnBackPressed();
                }
                Refresh();
            });
        }

        /// <summary>Sends the app to the background (Application.OnSleep).</summary>
        public static void Sleep() => Loop.Invoke(() => Launcher.Activity.PerformPause());

        /// <summary>Brings the app back (Application.OnResume).</summary>
        public static void Resume() => Loop.Invoke(() => Launcher.Activity.PerformResume());

        /// <summary>
        /// Reads commands, one a line, until quit, the end of input or the app closing: tap
        /// TEXT, type FIELD TEXT, pick PICKER ITEM, answer BUTTON, scroll, back, sleep, resume,
        /// show, quit.
        /// </summary>
        public static void Run(TextReader input)
        {
            string line;
            while (Launcher.Activity != null && !Launcher.Activity.IsFinishing && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                try
                {
                    switch (command)
                    {
                        case "": break;
                        case "quit": return;
                        case "tap": Soon(rest); Tap(rest); break;
                        case "type": Soon(rest.Split(' ')[0]); Split(rest, typeof(InputView), Type); break;
                        case "pick": Soon(rest.Split(' ')[0]); Split(rest, typeof(Picker), Pick); break;
                        case "answer": Soon("[" + rest + "]"); Answer(rest); break;
                        case "scroll": Scroll(); break;
                        case "back": Back(); break;
                        case "sleep": Sleep(); break;
                        case "resume": Resume(); break;
                        case "show": Show(); break;
                        default: Print("commands: tap TEXT, type FIELD TEXT, pick PICKER ITEM, answer BUTTON, scroll, back, sleep, resume, show, quit"); break;
                    }
                }
                catch (Exception e) when (e is InvalidOperationException || e is TimeoutException)
                {
                    Print("error: " + e.Message);
                }
            }
            if (Launcher.Activity != null && Launcher.Activity.IsFinishing)
            {
                Print("(the app closed)");
            }
        }

        /// <summary>Gives the app up to 5 seconds to show text, as a person waits before touching it.</summary>
        static void Soon(string text)
        {
            try
            {
                WaitFor(text, TimeSpan.FromSeconds(5));
            }
            catch (TimeoutException)
            {
            }
        }

        /// <summary>Splits "FIELD WORDS" at the longest field name that is on screen; a bare FIELD gets no words.</summary>
        static void Split(string rest, Type kind, Action<string, string> action)
        {
            var words = rest.Split(' ');
            for (var i = words.Length; i >= 1; i--)
            {
                var field = string.Join(" ", words.Take(i));
                if (Loop.Invoke(() => (kind == typeof(Picker) ? Field<Picker>(field) : (object)Field<InputView>(field)) != null))
                {
                    action(field, string.Join(" ", words.Skip(i)));
                    return;
                }
            }
            throw new InvalidOperationException("no field on screen starts '" + rest + "'");
        }

        // ---- what the platform does as the page on screen changes ----

        /// <summary>
        /// Sends Appearing/Disappearing for pages that came on or left the screen, enables and
        /// initialises what is shown, and prints the page when it is another one.
        /// </summary>
        internal static void Refresh()
        {
            if (application == null)
            {
                return;
            }
            for (var round = 0; round < 10; round++)
            {
                var chain = Chain();
                var changed = false;
                foreach (var page in shown.AsEnumerable().Reverse().Where(p => !chain.Contains(p)).ToList())
                {
                    changed = true;
                    page.SendDisappearing();
                }
                var before = shown;
                shown = chain;
                foreach (var page in chain.Where(p => !before.Contains(p)))
                {
                    changed = true;
                    Enable(page);
                    page.SendAppearing();
                }
                var items = Content();
                var current = Displayed();
                if (current != printed)
                {
                    printed = current;
                    Print("");
                    foreach (var item in items)
                    {
                        Print(item.Line);
                    }
                }
                if (!changed && Chain().SequenceEqual(chain))
                {
                    break;
                }
            }
        }

        /// <summary>The pages on screen, outermost first: root or top modal, down to the page shown, then a popup.</summary>
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var root = application?.MainPage;
            if (root == null)
            {
                return chain;
            }
            var modals = root.Navigation.ModalStack;
            AddPage(chain, modals.Count > 0 ? modals[modals.Count - 1] : root);
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                chain.Add(popups[popups.Count - 1]);
            }
            return chain;
        }

        static void AddPage(List<Page> chain, Page page)
        {
            if (page == null)
            {
                return;
            }
            chain.Add(page);
            switch (page)
            {
                case MasterDetailPage md:
                    if (md.IsPresented)
                    {
                        chain.Add(md.Master);
                    }
                    AddPage(chain, md.Detail);
                    break;
                case NavigationPage nav:
                    AddPage(chain, nav.CurrentPage);
                    break;
                case TabbedPage tabs:
                    AddPage(chain, tabs.CurrentPage);
                    break;
            }
        }

        /// <summary>The page whose content the screen shows: a popup, an open drawer, else the innermost page.</summary>
        static Page Displayed()
        {
            var chain = shown;
            if (chain.Count == 0)
            {
                return null;
            }
            var drawer = chain.OfType<MasterDetailPage>().FirstOrDefault(md => md.IsPresented);
            var last = chain[chain.Count - 1];
            if (drawer != null && !(last is Rg.Plugins.Popup.Pages.PopupPage))
            {
                return drawer.Master;
            }
            return last;
        }

        static void Enable(VisualElement element)
        {
            element.IsPlatformEnabled = true;
            if (!natives.TryGetValue(element, out _))
            {
                // This stub gives every element the same plain Android.Views.View, whatever its
                // type. Xamarin.Forms' Android renderers instead create a native control suited to
                // the element, such as a button or an edit text, before raising ViewInitialized
                // with it.
                var native = new Android.Views.View();
                natives.Add(element, native);
                Forms.RaiseViewInitialized(element, native);
                if (element is Page page)
                {
                    Launcher.Render(page);
                }
            }
        }

        // ---- the screen's content ----

        static List<Item> Content()
        {
            var items = new List<Item>();
            var page = Displayed();
            if (page == null)
            {
                return items;
            }
            items.Add(new Item { Line = "== " + page.Title + " ==" });
            var md = shown.OfType<MasterDetailPage>().LastOrDefault();
            var nav = shown.OfType<NavigationPage>().LastOrDefault();
            if (md != null && page != md.Master && (nav == null || nav.StackDepth <= 1) && Application.Current.MainPage.Navigation.ModalStack.Count == 0)
            {
                var menu = new Item { Line = "[menu]" };
                menu.Targets.Add(new Target { Text = "menu", Element = md });
                items.Add(menu);
            }
            foreach (var tool in page.ToolbarItems)
            {
                var item = new Item { Line = "[" + tool.Text + "]" };
                item.Targets.Add(new Target { Text = tool.Text, Element = tool });
                items.Add(item);
            }
            Walk(page, items, null);
            return items;
        }

        static void Walk(Element element, List<Item> items, Item row)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }
                Enable(visual);
            }
            string line = null;
            string text = null;
            switch (element)
            {
                case ListView list:
                    WalkList(list, items);
                    return;
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    line = text;
                    break;
                case Button button:
                    text = button.Text;
                    line = "[" + text + "]";
                    break;
                case Entry entry:
                    text = entry.Placeholder ?? entry.StyleId;
                    // In this stub, a password Entry that holds text shows a fixed four asterisks,
                    // whatever the text's length. A real Android password field masks each
                    // character typed one by one.
                    line = text + ": " + (entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text);
                    break;
                case Editor editor:
                    text = editor.Placeholder ?? editor.StyleId;
                    line = text + ": " + editor.Text;
                    break;
                case SearchBar bar:
                    text = bar.Placeholder ?? bar.StyleId;
                    line = text + ": " + bar.Text;
                    break;
                case Picker picker:
                    text = picker.Title ?? picker.StyleId;
                    line = text + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "");
                    break;
                case Switch toggle:
                    text = toggle.StyleId ?? "switch";
                    line = text + ": " + (toggle.IsToggled ? "on" : "off");
                    break;
                case CheckBox box:
                    text = box.StyleId ?? "check";
                    line = "(" + (box.IsChecked ? "x" : " ") + ")";
                    break;
                case TextCell cell:
                    text = cell.Text;
                    line = string.IsNullOrEmpty(cell.Detail) ? text : text + " | " + cell.Detail;
                    break;
                case SwitchCell cell:
                    text = cell.Text;
                    line = text + ": " + (cell.On ? "on" : "off");
                    break;
            }
            // A text's line breaks read as one space: it prints on one line, and a tap finds it so.
            text = text == null ? null : Regex.Replace(text, @"\s*\n\s*", " ");
            line = line == null ? null : Regex.Replace(line, @"\s*\n\s*", " ");
            if (!string.IsNullOrEmpty(line) || !string.IsNullOrEmpty(text))
            {
                if (row != null)
                {
                    row.Line = row.Line == null ? line : row.Line + " | " + line;
                    row.Targets.Add(new Target { Text = text, Element = element });
                }
                else
                {
                    var item = new Item { Line = line };
                    item.Targets.Add(new Target { Text = text, Element = element });
                    items.Add(item);
                }
            }
            if (element is ViewCell viewCell)
            {
                Walk(viewCell.View, items, row);
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, items, row);
            }
        }

        static IList<object> Items(ListView list)
        {
            var items = new List<object>();
            if (list.ItemsSource == null)
            {
                return items;
            }
            foreach (var item in list.ItemsSource)
            {
                // In this stub, grouped items are flattened into one run of rows with no header
                // row between groups. A real grouped ListView shows a header for each group.
                if (list.IsGroupingEnabled && item is IEnumerable group && !(item is string))
                {
                    items.AddRange(group.Cast<object>());
                }
                else
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>Shows the rows of a list that fit on screen, realising their cells as a renderer would.</summary>
        static void WalkList(ListView list, List<Item> items)
        {
            var state = lists.GetValue(list, l =>
            {
                l.ScrollToRequested += (sender, e) => ScrollTo(l, ((ITemplatedItemsListScrollToRequestedEventArgs)e).Item, e.Position);
                return new ListState();
            });
            if (list.Header is View header)
            {
                Walk(header, items, null);
            }
            var all = Items(list);
            state.First = Math.Max(0, Math.Min(state.First, all.Count - Rows));
            var visible = all.Skip(state.First).Take(Rows).ToList();
            var controller = (IListViewController)list;
            foreach (var gone in state.OnScreen.Keys.Where(k => !visible.Contains(k)).ToList())
            {
                controller.SendCellDisappearing(state.OnScreen[gone]);
                state.OnScreen.Remove(gone);
            }
            foreach (var stale in state.Cells.Keys.Where(k => !all.Contains(k)).ToList())
            {
                state.Cells.Remove(stale);
            }
            foreach (var item in visible)
            {
                var cell = GetCell(list, state, item);
                var row = new Item();
                row.Targets.Add(new Target { Element = cell });
                Walk(cell, items, row);
                row.Line = "- " + row.Line;
                row.Targets[0].Text = row.Line.Substring(2);
                items.Add(row);
                if (!state.OnScreen.ContainsKey(item))
                {
                    state.OnScreen[item] = cell;
                    controller.SendCellAppearing(cell);
                }
            }
            if (list.Footer is View footer)
            {
                Walk(footer, items, null);
            }
        }

        static Cell GetCell(ListView list, ListState state, object item)
        {
            Func<Cell> create = () =>
            {
                var template = list.ItemTemplate;
                if (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(item, list);
                }
                var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
                cell.BindingContext = item;
                cell.Parent = list;
                return cell;
            };
            if (CellSource != null)
            {
                return CellSource(list, item, create);
            }
            if (!state.Cells.TryGetValue(item, out var found))
            {
                found = state.Cells[item] = create();
            }
            return found;
        }

        static void ScrollTo(ListView list, object item, ScrollToPosition position)
        {
            if (!lists.TryGetValue(list, out var state))
            {
                return;
            }
            var index = Items(list).IndexOf(item);
            if (index < 0)
            {
                return;
            }
            // This stub ignores the request's ShouldAnimate flag and moves the first shown row at
            // once. A real Android ListView animates the scroll when asked to.
            state.First = position == ScrollToPosition.Center ? index - Rows / 2 : position == ScrollToPosition.End ? index - Rows + 1 : position == ScrollToPosition.MakeVisible && index >= state.First && index < state.First + Rows ? state.First : index;
            state.First = Math.Max(0, state.First);
            MainLoop.Current?.Post(() => { });
        }

        static List<string> AlertLines()
        {
            var lines = new List<string>();
            switch (alerts.FirstOrDefault())
            {
                case AlertArguments a:
                    lines.Add("! " + a.Title);
                    lines.Add("! " + a.Message);
                    lines.Add("! " + string.Join(" ", new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")));
                    break;
                case ActionSheetArguments s:
                    lines.Add("! " + s.Title);
                    lines.Add("! " + string.Join(" ", new[] { s.Destruction }.Concat(s.Buttons).Concat(new[] { s.Cancel }).Where(b => b != null).Select(b => "[" + b + "]")));
                    break;
            }
            return lines;
        }

        // ---- touch ----

        static Target Find(string text)
        {
            var items = Content();
            var targets = items.SelectMany(i => i.Targets).ToList();
            return targets.FirstOrDefault(t => t.Text == text)
                ?? targets.FirstOrDefault(t => t.Text != null && t.Text.Trim() == text.Trim())
                ?? items.Where(i => i.Line == text).Select(i => i.Targets.FirstOrDefault()).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("nothing on screen shows '" + text + "'. The screen:\n" + string.Join("\n", items.Select(i => i.Line)));
        }

        static void Touch(object element)
        {
            switch (element)
            {
                case MasterDetailPage md:
                    md.IsPresented = !md.IsPresented;
                    return;
                case MenuItem tool:
                    ((IMenuItemController)tool).Activate();
                    return;
                case Button button:
                    if (button.IsEnabled)
                    {
                        button.SendClicked();
                    }
                    return;
                case Switch toggle:
                    if (toggle.IsEnabled)
                    {
                        toggle.IsToggled = !toggle.IsToggled;
                        return;
                    }
                    break;
                case CheckBox box:
                    if (box.IsEnabled)
                    {
                        box.IsChecked = !box.IsChecked;
                        return;
                    }
                    break;
                case SwitchCell switchCell:
                    switchCell.On = !switchCell.On;
                    return;
            }
            for (var e = element as Element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View view && view.IsEnabled)
                {
                    // In this stub, every TapGestureRecognizer fires on a single tap, whatever its
                    // NumberOfTapsRequired. Xamarin.Forms fires a recognizer only after that many
                    // taps.
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count > 0)
                    {
                        foreach (var tap in taps)
                        {
                            tap.SendTapped(view);
                        }
                        return;
                    }
                }
                if (e is Cell cell && cell.Parent is ListView list)
                {
                    if (cell.IsEnabled)
                    {
                        list.NotifyRowTapped(Items(list).IndexOf(cell.BindingContext), cell);
                    }
                    return;
                }
            }
        }

        static T Field<T>(string field) where T : Element
        {
            var items = Content();
            var found = items.SelectMany(i => i.Targets).Select(t => t.Element).OfType<T>()
                .FirstOrDefault(e => e.StyleId == field || (e is Entry en && en.Placeholder == field) || (e is Editor ed && ed.Placeholder == field)
                    || (e is SearchBar sb && sb.Placeholder == field) || (e is Picker p && p.Title == field)
                    || (e is VisualElement ve && natives.TryGetValue(ve, out var native) && native.ContentDescription == field));
            if (found == null && Displayed() is Page page)
            {
                found = page.FindByName<object>(field) as T;
            }
            return found;
        }

        static T FindParent<T>(object element) where T : Element
        {
            for (var e = element as Element; e != null; e = e.Parent)
            {
                if (e is T t)
                {
                    return t;
                }
            }
            return null;
        }
    }
}

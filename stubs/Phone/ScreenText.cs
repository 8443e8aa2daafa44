// Stands in for the phone's display: turns the open dialogs and the page on screen into text, and
// notes each spot that can be tapped, typed into or toggled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace Phone
{
    /// <summary>What a spot on screen takes.</summary>
    internal enum SpotKind
    {
        Option,
        Tap,
        Entry,
        Switch
    }

    /// <summary>Something on screen that a command reaches by its text.</summary>
    internal sealed class Spot
    {
        public SpotKind Kind;
        public string Text;
        public Action Act;
        public Action<string> Enter;
        public Action DoubleAct;
    }

    /// <summary>The pages of an app and which of them are on screen.</summary>
    internal static class PageTree
    {
        /// <summary>The top modal page, else MainPage.</summary>
        public static Page Top(Application app) => app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;

        /// <summary>What the user looks at: the top page down to its innermost current page.</summary>
        public static List<Page> Shown(Application app) => Chain(Top(app));

        public static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            for (; page != null; page = Inner(page))
            {
                chain.Add(page);
            }
            return chain;
        }

        /// <summary>The pages laid out, parents first: as on Android, a flyout page lays out both its
        /// drawer and its detail.</summary>
        public static List<Page> OnScreen(Application app)
        {
            var pages = new List<Page>();
            var top = Top(app);
            if (top != null)
            {
                Add(top, pages);
            }
            return pages;
        }

        private static Page Inner(Page page)
        {
            return page is FlyoutPage flyout ? flyout.Detail
                : page is NavigationPage navigation ? navigation.CurrentPage
                : (page as MultiPage<Page>)?.CurrentPage;
        }

        private static void Add(Page page, List<Page> pages)
        {
            pages.Add(page);
            if (page is FlyoutPage flyout && flyout.Flyout != null)
            {
                Add(flyout.Flyout, pages);
            }
            if (Inner(page) is Page inner && !pages.Contains(inner))
            {
                Add(inner, pages);
            }
        }
    }

    /// <summary>One reading of the screen: its lines and its spots, from top to bottom.</summary>
    internal sealed class ScreenText
    {
        private List<string> _lines = new List<string>();
        private string _indent = "";

        public List<Spot> Spots { get; } = new List<Spot>();

        public string Text => string.Join(Environment.NewLine, _lines);

        public static ScreenText Read(Application app, IReadOnlyList<Dialog> dialogs)
        {
            var screen = new ScreenText();
            foreach (var dialog in dialogs.Reverse())
            {
                screen.AddDialog(dialog);
            }
            if (app?.MainPage != null)
            {
                screen.AddPage(PageTree.Shown(app));
            }
            return screen;
        }

        private void AddDialog(Dialog dialog)
        {
            Emit($"+ {dialog.Kind}: {dialog.Title}".TrimEnd(' ', ':'));
            foreach (var line in (dialog.Message ?? "").Split('\n'))
            {
                Emit("| " + line.Trim());
            }
            if (dialog.Format != null)
            {
                Emit($"| [{dialog.Format}: {dialog.Value}]");
                Add(SpotKind.Entry, dialog.Format, null, dialog.Enter);
            }
            var options = dialog.Options.Select(o => $"<{o}>").ToList();
            foreach (var line in dialog.Kind == DialogKind.ActionSheet ? options : new List<string> { string.Join(" ", options) })
            {
                Emit("| " + line);
            }
            foreach (var option in dialog.Options)
            {
                Add(SpotKind.Option, option, () => dialog.Choose(option));
            }
            Emit("+--");
        }

        private void AddPage(List<Page> chain)
        {
            // A tab's title names its tab; the bar shows the title of the page holding the tabs.
            var title = chain.Where(p => !(p.Parent is TabbedPage)).Select(p => p.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? chain.Last().Title;
            var flyout = chain.OfType<FlyoutPage>().LastOrDefault();
            var canGoBack = chain.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1);
            Emit($"# {title}" + (canGoBack ? "  [back]" : "") + (flyout != null ? "  [drawer]" : ""));
            var items = chain.SelectMany(p => p.ToolbarItems).Distinct().ToList();
            if (items.Count > 0)
            {
                Emit("toolbar: " + string.Join(" ", items.Select(i => $"<{i.Text}>" + (i.IsEnabled ? "" : " (disabled)"))));
            }
            foreach (var item in items.Where(i => i.IsEnabled))
            {
                Add(SpotKind.Tap, item.Text, ((IMenuItemController) item).Activate);
            }
            foreach (var tabs in chain.OfType<TabbedPage>())
            {
                Emit("tabs: " + string.Join(" | ", tabs.Children.Select((c, i) => $"{i + 1} {c.Title}" + (c == tabs.CurrentPage ? "*" : ""))));
            }
            if (flyout?.Flyout != null && flyout.IsPresented)
            {
                var drawer = PageTree.Chain(flyout.Flyout);
                Emit("drawer: " + drawer.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t)));
                _indent = "  | ";
                AddContent(drawer.Last());
                _indent = "";
                Emit("  +--");
            }
            AddContent(chain.Last());
        }

        private void AddContent(Page page)
        {
            if (page is ContentPage content && content.Content != null)
            {
                Walk(content.Content, null);
            }
        }

        /// <summary>Emits a view and what it holds; row is the tap of the list row it sits in.</summary>
        private void Walk(Element element, Action row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is View view && Handset.DescribeView(view) is string described)
            {
                Emit(described);
                return;
            }
            switch (element)
            {
                case Label label:
                    AddText(label, label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text, row);
                    break;
                case Button button:
                    Emit($"<{button.Text}>" + (button.IsEnabled ? "" : " (disabled)"));
                    if (button.IsEnabled)
                    {
                        Add(SpotKind.Tap, button.Text, ((IButtonController) button).SendClicked);
                    }
                    break;
                case Entry entry:
                    AddEntry(entry.Placeholder, entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text, v => entry.Text = v, entry);
                    var name = string.IsNullOrEmpty(entry.Placeholder) ? FieldLabel(entry) : entry.Placeholder;
                    if (name.Length > 0)
                    {
                        Add(SpotKind.Tap, name, () => Focus(entry));
                    }
                    break;
                case Editor editor:
                    AddEntry(editor.Placeholder, editor.Text, v => editor.Text = v, editor);
                    break;
                case SearchBar search:
                    AddEntry(search.Placeholder, search.Text, v => search.Text = v);
                    break;
                case Switch toggle:
                    Emit(toggle.IsToggled ? "(on)" : "(off)");
                    Add(SpotKind.Switch, SwitchLabel(toggle), () => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case Image image:
                    // Only a tappable image with no label beside it shows (by its file name).
                    if (HasTap(image) && !Siblings(image).OfType<Label>().Any(l => l.IsVisible))
                    {
                        AddText(image, (image.Source as FileImageSource)?.File ?? "image", null);
                    }
                    break;
                case WebView web:
                    var html = Regex.Replace((web.Source as HtmlWebViewSource)?.Html ?? (web.Source as UrlWebViewSource)?.Url ?? "", @"\s+", " ").Trim();
                    Emit("web: " + (html.Length > 200 ? html.Substring(0, 200) + "..." : html));
                    break;
                case ListView list:
                    AddList(list);
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    OnOneLine("  ", "", () => WalkChildren(stack, row));
                    break;
                case Layout layout:
                    WalkChildren(layout, row);
                    break;
            }
        }

        private void WalkChildren(Layout layout, Action row)
        {
            var children = ((ILayoutController) layout).Children;
            if (!(layout is Grid))
            {
                children.ToList().ForEach(child => Walk(child, row));
                return;
            }
            // A grid row of several cells reads as one line, as it shows side by side.
            foreach (var cells in children.GroupBy(Grid.GetRow).OrderBy(g => g.Key).Select(g => g.OrderBy(Grid.GetColumn).ToList()))
            {
                if (cells.Count == 1)
                {
                    Walk(cells[0], row);
                }
                else
                {
                    OnOneLine("  ", "", () => cells.ForEach(cell => Walk(cell, row)));
                }
            }
        }

        private void AddText(View view, string text, Action row)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            var owner = TapOwner(view);
            Emit(owner != null ? $"{{{text}}}" : text);
            if (owner != null || row != null)
            {
                Add(SpotKind.Tap, text, owner != null ? () => SendTap(owner, 1) : row);
                if (owner != null && owner.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.NumberOfTapsRequired == 2))
                {
                    Spots.Last().DoubleAct = () => SendTap(owner, 2);
                }
            }
        }

        /// <summary>A field without a placeholder is also reached by the label beside it.</summary>
        private void AddEntry(string placeholder, string text, Action<string> enter, View field = null)
        {
            Emit($"[{placeholder}: {text}]");
            Add(SpotKind.Entry, placeholder, null, enter);
            if (field != null && string.IsNullOrEmpty(placeholder) && FieldLabel(field).Length > 0)
            {
                Add(SpotKind.Entry, FieldLabel(field), null, enter);
            }
        }

        private void AddList(ListView list)
        {
            AddExtra(list.Header);
            var items = ((ITemplatedItemsView<Cell>) list).TemplatedItems;
            for (var g = 0; g < items.Count; g++)
            {
                var groupIndex = g;
                if (!list.IsGroupingEnabled)
                {
                    var cell = items[g];
                    AddCell(cell, "> ", () => list.NotifyRowTapped(groupIndex, cell));
                    continue;
                }
                var group = items.GetGroup(g);
                AddCell(group.HeaderContent, "## ", null);
                for (var i = 0; i < group.Count; i++)
                {
                    var (index, cell) = (i, group[i]);
                    AddCell(cell, "> ", () => list.NotifyRowTapped(groupIndex, index, cell));
                }
            }
            AddExtra(list.Footer);
        }

        private void AddExtra(object extra)
        {
            if (extra is View view)
            {
                Walk(view, null);
            }
            else
            {
                Emit(extra?.ToString());
            }
        }

        /// <summary>Emits a cell as one line; a row also takes taps on its whole text.</summary>
        private void AddCell(Cell cell, string mark, Action row)
        {
            var tap = cell.IsEnabled ? row : null;
            var first = Spots.Count;
            var line = OnOneLine(" | ", mark, () =>
            {
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    Walk(viewCell.View, tap);
                }
                else if (cell is TextCell textCell)
                {
                    AddText(new Label(), textCell.Text, tap);
                    AddText(new Label(), textCell.Detail, tap);
                }
            });
            if (tap != null && line != null)
            {
                Spots.Insert(first, new Spot { Kind = SpotKind.Tap, Text = line.Substring(mark.Length), Act = tap });
            }
        }

        /// <summary>Emits on one line, joined by the separator, what body emits; returns that line.</summary>
        private string OnOneLine(string separator, string mark, Action body)
        {
            var (lines, indent) = (_lines, _indent);
            (_lines, _indent) = (new List<string>(), "");
            body();
            var parts = _lines;
            (_lines, _indent) = (lines, indent);
            var line = parts.Count == 0 ? null : mark + string.Join(separator, parts);
            Emit(line);
            return line;
        }

        private void Emit(string line)
        {
            if (!string.IsNullOrWhiteSpace(line) && line.Trim() != "|")
            {
                _lines.Add(_indent + line);
            }
        }

        private void Add(SpotKind kind, string text, Action act, Action<string> enter = null)
        {
            Spots.Add(new Spot { Kind = kind, Text = text?.Trim() ?? "", Act = act, Enter = enter });
        }

        private static IEnumerable<Element> Siblings(View view) => (view.Parent as Layout as ILayoutController)?.Children ?? new Element[0];

        /// <summary>The label beside a switch in its layout: the one before it, else the one after.</summary>
        private static string SwitchLabel(Switch toggle)
        {
            var siblings = Siblings(toggle).ToList();
            var at = siblings.IndexOf(toggle);
            var label = siblings.Take(at).OfType<Label>().LastOrDefault() ?? siblings.Skip(at + 1).OfType<Label>().FirstOrDefault();
            return label?.Text ?? "";
        }

        /// <summary>The label beside a field: in a grid the one in its row, else the one before it (or
        /// before the frame holding it) in its layout.</summary>
        private static string FieldLabel(View field)
        {
            if (field.Parent is Frame frame)
            {
                return FieldLabel(frame);
            }
            var siblings = Siblings(field).ToList();
            var label = field.Parent is Grid
                ? siblings.OfType<Label>().FirstOrDefault(l => Grid.GetRow(l) == Grid.GetRow(field))
                : siblings.Take(siblings.IndexOf(field)).OfType<Label>().LastOrDefault();
            return label?.Text ?? "";
        }

        /// <summary>A tap on a field focuses it; the phone also carries out the app's Focus and
        /// Unfocus calls on it, as a platform does.</summary>
        private static void Focus(VisualElement field)
        {
            field.FocusChangeRequested -= OnFocusChangeRequested;
            field.FocusChangeRequested += OnFocusChangeRequested;
            field.Focus();
        }

        private static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            ((IVisualElementController) sender).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            e.Result = true;
        }

        /// <summary>The view whose tap recognizer a tap on this view reaches: itself, an image beside it
        /// in its layout (as in the app's menu), or its nearest ancestor with one.</summary>
        private static View TapOwner(View view)
        {
            if (HasTap(view))
            {
                return view;
            }
            var icon = Siblings(view).OfType<View>().FirstOrDefault(v => (v is Image || v is ImageButton) && v.IsVisible && HasTap(v));
            for (var parent = view.Parent as View; icon == null && parent != null; parent = parent.Parent as View)
            {
                icon = HasTap(parent) ? parent : null;
            }
            return icon;
        }

        private static bool HasTap(View view)
        {
            return view.IsEnabled && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.NumberOfTapsRequired == 1);
        }

        /// <summary>Sends the recognizers for that many taps only (as Android does for a double tap).</summary>
        private static void SendTap(View owner, int taps)
        {
            foreach (var tap in owner.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == taps).ToList())
            {
                tap.SendTapped(owner);
            }
        }
    }
}

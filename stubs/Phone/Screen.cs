// Stands in for the phone's screen and touch input: shows the app, takes what a user does (tap,
// type, toggle, back, drawer, tab) and sends Appearing/Disappearing as a platform does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace Phone
{
    /// <summary>A command could not be carried out (e.g. no such element); the message says why.</summary>
    public class ScreenException : Exception
    {
        public ScreenException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The stand-in phone's screen, running one app. Each command runs on the UI thread and
    /// waits for the action itself, not for the async work it starts: use WaitFor for that.</summary>
    public sealed class Screen : IDisposable
    {
        private static readonly TimeSpan DefaultWait = TimeSpan.FromSeconds(10);
        private readonly UiThread _ui;
        private readonly PlatformServices _services;
        private readonly List<Page> _shown = new List<Page>();
        private readonly List<Exception> _errors = new List<Exception>();
        private Timer _poll;
        private bool _updating;
        private int _disposed;

        internal Screen(UiThread ui, PlatformServices services)
        {
            _ui = ui;
            _services = services;
            _ui.Failed += OnFailed;
            _ui.Ran += UpdatePages;
            _services.QuitRequested += Dispose;
        }

        public Application App { get; private set; }

        /// <summary>The open dialogs (answered by Tap/Type/Back, or directly).</summary>
        public DialogList Dialogs => UserDialogs.Dialogs;

        public bool IsRunning => Volatile.Read(ref _disposed) == 0;

        /// <summary>What the app threw on the UI thread and nobody caught (a phone would crash).</summary>
        public IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (_errors)
                {
                    return _errors.ToArray();
                }
            }
        }

        /// <summary>The innermost page the user looks at.</summary>
        public Page CurrentPage => Invoke(() => App.MainPage == null ? null : PageTree.Shown(App).Last());

        /// <summary>Runs f on the UI thread and returns its result (e.g. to read the app's state).</summary>
        public T Invoke<T>(Func<T> f) => _ui.Invoke(f, DefaultWait);

        public void Invoke(Action action) => _ui.Invoke(action, DefaultWait);

        /// <summary>The screen as text: the open dialogs (top one first), then the page.</summary>
        public string Render() => Invoke(() => Read().Text);

        /// <summary>Taps an open dialog's option, else a toolbar item, button, tappable text or list row.</summary>
        public void Tap(string text)
        {
            Act(screen =>
            {
                var dialog = TopDialog();
                var kind = dialog == null ? SpotKind.Tap : SpotKind.Option;
                var spot = Match(screen, kind, text) ?? throw (dialog == null ? NoSuch("to tap", text, screen)
                    : new ScreenException($"\"{text}\" is not an option of the open dialog ({dialog.Kind}: {dialog.Title}): {string.Join(", ", dialog.Options)}"));
                spot.Act();
            });
        }

        /// <summary>Double-taps tappable text that has a double-tap recognizer.</summary>
        public void DoubleTap(string text)
        {
            Act(screen =>
            {
                CheckNoDialog();
                var spot = Match(screen, SpotKind.Tap, text) ?? throw NoSuch("to double-tap", text, screen);
                (spot.DoubleAct ?? throw new ScreenException($"\"{text}\" takes no double tap.")).Invoke();
            });
        }

        /// <summary>Types into the Entry, Editor or SearchBar with that placeholder, or answers the open
        /// date prompt ("yyyy-MM-dd") or time prompt ("HH:mm"), whatever the placeholder.</summary>
        public void Type(string placeholder, string value)
        {
            Act(screen =>
            {
                var dialog = TopDialog();
                if (dialog?.Format != null)
                {
                    dialog.Enter(value);
                    return;
                }
                CheckNoDialog();
                (Match(screen, SpotKind.Entry, placeholder) ?? throw NoSuch("to type into", placeholder, screen)).Enter(value);
            });
        }

        /// <summary>Flips the switch beside the label with that text.</summary>
        public void Toggle(string text)
        {
            Act(screen =>
            {
                CheckNoDialog();
                (Match(screen, SpotKind.Switch, text) ?? throw NoSuch("to toggle", text, screen)).Act();
            });
        }

        /// <summary>The back key: closes the top dialog, else the drawer, else pops the page showing.</summary>
        public void Back()
        {
            Act(screen =>
            {
                var dialog = TopDialog();
                var flyout = PageTree.Shown(App).OfType<FlyoutPage>().LastOrDefault();
                var top = PageTree.Top(App);
                if (dialog != null)
                {
                    dialog.Cancel();
                }
                else if (flyout?.IsPresented == true)
                {
                    flyout.IsPresented = false;
                }
                else if (!top.SendBackButtonPressed())
                {
                    if (top == App.MainPage)
                    {
                        throw new ScreenException("Nothing to go back to (a phone would leave the app).");
                    }
                    top.Navigation.PopModalAsync();
                }
            });
        }

        /// <summary>Opens or closes the drawer (the flyout page's IsPresented).</summary>
        public void Drawer()
        {
            Act(screen =>
            {
                CheckNoDialog();
                var flyout = PageTree.Shown(App).OfType<FlyoutPage>().LastOrDefault() ?? throw new ScreenException("This screen has no drawer.");
                flyout.IsPresented = !flyout.IsPresented;
            });
        }

        /// <summary>Selects tab number (1 = first) of the tabbed page showing.</summary>
        public void Tab(int number)
        {
            Act(screen =>
            {
                CheckNoDialog();
                var tabs = PageTree.Shown(App).OfType<TabbedPage>().LastOrDefault() ?? throw new ScreenException("This screen has no tabs.");
                if (number < 1 || number > tabs.Children.Count)
                {
                    throw new ScreenException($"There is no tab {number}; tabs are 1 to {tabs.Children.Count}.");
                }
                tabs.CurrentPage = tabs.Children[number - 1];
            });
        }

        /// <summary>Carries out one console command (Handset.Help); returns false after quit.</summary>
        public bool Execute(string command)
        {
            var match = Regex.Match(command ?? "", @"^\s*(\S*)\s*(.*?)\s*$");
            var rest = match.Groups[2].Value;
            switch (match.Groups[1].Value.ToLowerInvariant())
            {
                case "":
                    break;
                case "tap":
                    Tap(Unquote(rest));
                    break;
                case "doubletap":
                    DoubleTap(Unquote(rest));
                    break;
                case "type":
                    var (placeholder, value) = SplitType(rest);
                    Type(placeholder, value);
                    break;
                case "toggle":
                    Toggle(Unquote(rest));
                    break;
                case "back":
                    Back();
                    break;
                case "drawer":
                    Drawer();
                    break;
                case "tab":
                    Tab(int.TryParse(rest, out var number) ? number : throw new ScreenException("tab N: N is the tab's number (1 = first)."));
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    throw new ScreenException($"Unknown command. {Handset.Help}");
            }
            return true;
        }

        /// <summary>Polls the screen until it shows text (any case); returns that rendering.</summary>
        public string WaitFor(string text, TimeSpan? timeout = null)
        {
            return Poll(r => r.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0, timeout, $"\"{text}\" did not show");
        }

        /// <summary>Polls the screen until it no longer shows text; returns that rendering.</summary>
        public string WaitUntilGone(string text, TimeSpan? timeout = null)
        {
            return Poll(r => r.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0, timeout, $"\"{text}\" did not go");
        }

        /// <summary>Waits until the rendering has stayed the same for quiet (0.4 s), at most timeout.</summary>
        public string WaitUntilStable(TimeSpan? quiet = null, TimeSpan? timeout = null)
        {
            var clock = Stopwatch.StartNew();
            var last = Render();
            var since = clock.Elapsed;
            while (clock.Elapsed - since < (quiet ?? TimeSpan.FromMilliseconds(400)) && clock.Elapsed < (timeout ?? DefaultWait) && IsRunning)
            {
                Thread.Sleep(50);
                var now = Render();
                if (now != last)
                {
                    (last, since) = (now, clock.Elapsed);
                }
            }
            return last;
        }

        /// <summary>Switches the phone off: ends the UI thread and its timers.</summary>
        public void Quit() => Dispose();

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _poll?.Dispose();
                _services.StopTimers();
                _ui.Stop();
                Dialogs.Clear();
            }
        }

        internal void Attach(Application app)
        {
            App = app;
            UpdatePages();
            _poll = new Timer(_ => _ui.Post(__ => UpdatePages(), null), null, 200, 200);
        }

        /// <summary>Sends Disappearing to a page that left the screen (innermost first), else Appearing to
        /// one that came (outermost first), until nothing changes; each may change the screen.</summary>
        private void UpdatePages()
        {
            if (_updating || App == null || !IsRunning)
            {
                return;
            }
            _updating = true;
            try
            {
                for (var step = 0; step < 100; step++)
                {
                    var now = PageTree.OnScreen(App);
                    var gone = _shown.LastOrDefault(p => !now.Contains(p));
                    var came = now.FirstOrDefault(p => !_shown.Contains(p));
                    if (gone != null)
                    {
                        _shown.Remove(gone);
                        Safely(gone.SendDisappearing);
                    }
                    else if (came != null)
                    {
                        _shown.Add(came);
                        Safely(came.SendAppearing);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private void Act(Action<ScreenText> action)
        {
            if (!IsRunning)
            {
                throw new ObjectDisposedException(nameof(Screen), "The phone has been switched off.");
            }
            // As a person waits for a loading spinner to go before touching the screen.
            Poll(_ => TopDialog()?.Kind != DialogKind.Loading, null, "The loading dialog did not go");
            Invoke(() =>
            {
                Dialogs.DismissToasts();
                try
                {
                    action(Read());
                }
                catch (Exception ex) when (!(ex is ScreenException || ex is FormatException))
                {
                    OnFailed(ex);
                    throw;
                }
                finally
                {
                    UpdatePages();
                }
            });
        }

        /// <summary>Reads the screen as drawn: pages that came or left have been told first.</summary>
        private ScreenText Read()
        {
            UpdatePages();
            return ScreenText.Read(App, Dialogs.Open);
        }

        private Dialog TopDialog() => Dialogs.Open.LastOrDefault(d => d.IsModal);

        private void CheckNoDialog()
        {
            var dialog = TopDialog();
            if (dialog != null)
            {
                throw new ScreenException($"A dialog is open ({dialog.Kind}: {dialog.Title}); answer it first.");
            }
        }

        /// <summary>The first spot whose whole text matches (any case), else the first containing it.</summary>
        private static Spot Match(ScreenText screen, SpotKind kind, string text)
        {
            var wanted = (text ?? "").Trim();
            var spots = screen.Spots.Where(s => s.Kind == kind).ToList();
            return spots.FirstOrDefault(s => string.Equals(s.Text, wanted, StringComparison.OrdinalIgnoreCase))
                ?? spots.FirstOrDefault(s => wanted.Length > 0 && s.Text.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static ScreenException NoSuch(string what, string text, ScreenText screen)
        {
            return new ScreenException($"No such element {what}: \"{text}\".{Environment.NewLine}On screen:{Environment.NewLine}{screen.Text}");
        }

        private string Poll(Func<string, bool> done, TimeSpan? timeout, string failure)
        {
            if (_ui.IsOnThread)
            {
                throw new InvalidOperationException("Waiting on the UI thread would block the app.");
            }
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var rendering = Render();
                if (done(rendering))
                {
                    return rendering;
                }
                if (clock.Elapsed > (timeout ?? DefaultWait) || !IsRunning)
                {
                    var errors = string.Concat(Errors.Select(e => Environment.NewLine + "App error: " + e));
                    throw new ScreenException($"{failure} in {clock.Elapsed.TotalSeconds:0.#} s.{Environment.NewLine}Last screen:{Environment.NewLine}{rendering}{errors}");
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>Splits "PLACEHOLDER VALUE" at the longest placeholder on screen that starts it; else,
        /// with a prompt open, all is the value; else at the first space. Quotes may group words.</summary>
        private (string, string) SplitType(string rest)
        {
            var quoted = Regex.Match(rest, "^\"([^\"]*)\"\\s*(.*)$");
            if (quoted.Success)
            {
                return (quoted.Groups[1].Value, Unquote(quoted.Groups[2].Value));
            }
            var known = Invoke(() => Read().Spots.Where(s => s.Kind == SpotKind.Entry).Select(s => s.Text).ToList())
                .Where(p => p.Length > 0 && (rest + " ").StartsWith(p + " ", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(p => p.Length)
                .FirstOrDefault();
            var space = rest.IndexOf(' ');
            var at = known?.Length ?? (TopDialog()?.Format != null ? 0 : space < 0 ? rest.Length : space);
            return (rest.Substring(0, at), Unquote(rest.Substring(at).Trim()));
        }

        private static string Unquote(string text) => Regex.Replace(text, "^\"(.*)\"$", "$1");

        private void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                OnFailed(ex);
            }
        }

        private void OnFailed(Exception ex)
        {
            lock (_errors)
            {
                _errors.Add(ex);
            }
            Console.Error.WriteLine($"! app error: {ex}");
        }
    }
}

// Stands in for Acr.UserDialogs' platform dialogs: with no real screen, the open dialogs are kept
// in a list that the stand-in phone shows and answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>Gives the app its dialogs: the one list the stand-in phone shows.</summary>
    public static class UserDialogs
    {
        public static DialogList Dialogs { get; } = new DialogList();

        public static IUserDialogs Instance => Dialogs;
    }

    /// <summary>What sort of dialog is open.</summary>
    public enum DialogKind
    {
        Alert,
        Confirm,
        ActionSheet,
        DatePrompt,
        TimePrompt,
        Loading,
        Success
    }

    /// <summary>One open dialog and the ways to answer it (from any thread).</summary>
    public sealed class Dialog
    {
        private readonly DialogList _owner;
        private readonly Action<int> _chosen;
        private readonly Action<object> _entered;
        private readonly int _cancelIndex;
        private string _title;

        internal Dialog(DialogList owner, DialogKind kind, string title, string message, string[] options, int cancelIndex, Action<int> chosen, string format = null, string value = null, Action<object> entered = null)
        {
            _owner = owner;
            Kind = kind;
            _title = title;
            Message = message;
            Options = options;
            _cancelIndex = cancelIndex;
            _chosen = chosen;
            Format = format;
            Value = value;
            _entered = entered;
        }

        public DialogKind Kind { get; }
        public string Message { get; }

        /// <summary>The texts that can be tapped, in order (a sheet's options, then Cancel).</summary>
        public IReadOnlyList<string> Options { get; }

        /// <summary>"yyyy-MM-dd" for a date prompt, "HH:mm" for a time prompt, else null.</summary>
        public string Format { get; }

        /// <summary>What a prompt preselects (what its OK answers).</summary>
        public string Value { get; }

        /// <summary>All but the success toast cover the page.</summary>
        public bool IsModal => Kind != DialogKind.Success;

        public string Title
        {
            get { return _title; }
            internal set
            {
                _title = value;
                _owner.Touch();
            }
        }

        /// <summary>Taps an option (whole text, any case) and runs what it does.</summary>
        public void Choose(string option)
        {
            var index = Options.ToList().FindIndex(o => string.Equals(o, option, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new ArgumentException($"The dialog has no option \"{option}\".");
            }
            Close();
            _chosen?.Invoke(index);
        }

        /// <summary>Answers a date prompt ("yyyy-MM-dd") or a time prompt ("HH:mm").</summary>
        public void Enter(string value)
        {
            if (Format == null)
            {
                throw new InvalidOperationException("This dialog takes no typed value.");
            }
            var formats = Kind == DialogKind.DatePrompt ? new[] { Format } : new[] { Format, "H:mm" };
            var parsed = DateTime.ParseExact(value.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            Close();
            _entered(Kind == DialogKind.DatePrompt ? (object) parsed.Date : parsed.TimeOfDay);
        }

        /// <summary>Closes the dialog as the back key does: Cancel where there is one, else OK.</summary>
        public void Cancel()
        {
            if (Kind == DialogKind.Loading && _cancelIndex < 0)
            {
                throw new InvalidOperationException("This loading dialog can't be cancelled.");
            }
            Close();
            _chosen?.Invoke(Math.Max(_cancelIndex, 0));
        }

        internal void Dismiss() => _owner.Remove(this);

        private void Close()
        {
            if (!_owner.Remove(this))
            {
                throw new InvalidOperationException("The dialog is already closed.");
            }
        }
    }

    /// <summary>The IUserDialogs the app gets: each dialog it opens stays in Open until answered.</summary>
    public sealed class DialogList : IUserDialogs
    {
        private readonly List<Dialog> _open = new List<Dialog>();
        private int _version;

        /// <summary>Raised, on the changing thread, when a dialog opens, closes or changes.</summary>
        public event EventHandler Changed;

        /// <summary>Counts the changes so far.</summary>
        public int Version => Volatile.Read(ref _version);

        /// <summary>The open dialogs, oldest first (the last one is on top).</summary>
        public IReadOnlyList<Dialog> Open
        {
            get
            {
                lock (_open)
                {
                    return _open.ToArray();
                }
            }
        }

        /// <summary>Closes the success toasts (the phone does before each action).</summary>
        public void DismissToasts()
        {
            foreach (var toast in Open.Where(d => d.Kind == DialogKind.Success))
            {
                toast.Dismiss();
            }
        }

        /// <summary>Forgets every open dialog unanswered (a new phone start).</summary>
        public void Clear()
        {
            lock (_open)
            {
                _open.Clear();
            }
            Touch();
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            return new Handle(Add(new Dialog(this, DialogKind.Alert, title, message, new[] { okText ?? "OK" }, 0, null)));
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var done = Source<bool>();
            Add(new Dialog(this, DialogKind.Alert, title, message, new[] { okText ?? "OK" }, 0, i => done.SetResult(true)));
            return done.Task;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var done = Source<bool>();
            Add(new Dialog(this, DialogKind.Confirm, title, message, new[] { okText ?? "OK", cancelText ?? "Cancel" }, 1, i => done.SetResult(i == 0)));
            return done.Task;
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = config.Options.ToList();
            var texts = options.Select(o => o.Text).Concat(new[] { "Cancel" }).ToArray();
            return new Handle(Add(new Dialog(this, DialogKind.ActionSheet, config.Title, null, texts, options.Count, i =>
            {
                if (i < options.Count)
                {
                    options[i].Action?.Invoke();
                }
            })));
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var options = onCancel == null ? new string[0] : new[] { cancelText ?? "Cancel" };
            var dialog = new Dialog(this, DialogKind.Loading, title ?? "Loading", null, options, onCancel == null ? -1 : 0, i => onCancel?.Invoke());
            return new Handle(show ? Add(dialog) : dialog);
        }

        public void ShowSuccess(string message, int timeoutMillis = 2000)
        {
            Add(new Dialog(this, DialogKind.Success, message, null, new string[0], -1, null));
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            var done = Source<DatePromptResult>();
            var selected = (config.SelectedDate ?? DateTime.Today).Date;
            Add(new Dialog(this, DialogKind.DatePrompt, config.Title, null, new[] { "OK", "Cancel" }, 1,
                i => done.SetResult(new DatePromptResult(i == 0, selected)),
                "yyyy-MM-dd", selected.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                value => done.SetResult(new DatePromptResult(true, (DateTime) value))));
            return done.Task;
        }

        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null)
        {
            var done = Source<TimePromptResult>();
            var selected = config.SelectedTime ?? TimeSpan.Zero;
            Add(new Dialog(this, DialogKind.TimePrompt, config.Title, null, new[] { "OK", "Cancel" }, 1,
                i => done.SetResult(new TimePromptResult(i == 0, selected)),
                "HH:mm", DateTime.MinValue.Add(selected).ToString("HH:mm", CultureInfo.InvariantCulture),
                value => done.SetResult(new TimePromptResult(true, (TimeSpan) value))));
            return done.Task;
        }

        internal bool Remove(Dialog dialog)
        {
            bool removed;
            lock (_open)
            {
                removed = _open.Remove(dialog);
            }
            if (removed)
            {
                Touch();
            }
            return removed;
        }

        internal void Touch()
        {
            Interlocked.Increment(ref _version);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private Dialog Add(Dialog dialog)
        {
            lock (_open)
            {
                _open.Add(dialog);
            }
            Touch();
            return dialog;
        }

        /// <summary>Awaiting code resumes after the answering call returns, on its own context.</summary>
        private static TaskCompletionSource<T> Source<T>() => new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>Closes its dialog when disposed.</summary>
        private sealed class Handle : IProgressDialog
        {
            private readonly Dialog _dialog;

            public Handle(Dialog dialog)
            {
                _dialog = dialog;
            }

            public string Title
            {
                get { return _dialog.Title; }
                set { _dialog.Title = value; }
            }

            public void Dispose()
            {
                _dialog.Dismiss();
            }
        }
    }
}

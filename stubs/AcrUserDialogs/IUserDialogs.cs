// Stands in for the Acr.UserDialogs API: only the members the app calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>The dialogs an app can open.</summary>
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        IDisposable ActionSheet(ActionSheetConfig config);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void ShowSuccess(string message, int timeoutMillis = 2000);
        Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null);
        Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null);
    }

    /// <summary>How a loading dialog covers the screen.</summary>
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    /// <summary>A loading dialog, open until disposed.</summary>
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
    }

    /// <summary>One option of an action sheet.</summary>
    public class ActionSheetOption
    {
        public string Text { get; set; }
        public Action Action { get; set; }
        public string ItemIcon { get; set; }
    }

    /// <summary>A list of options to pick one from, plus Cancel.</summary>
    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();

        public ActionSheetConfig Add(string text, Action action = null, string icon = null)
        {
            Options.Add(new ActionSheetOption { Text = text, Action = action, ItemIcon = icon });
            return this;
        }
    }

    /// <summary>Asks for a date.</summary>
    public class DatePromptConfig
    {
        public string Title { get; set; }
        public DateTime? SelectedDate { get; set; }
    }

    /// <summary>The answer to a date prompt.</summary>
    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    /// <summary>Asks for a time of day.</summary>
    public class TimePromptConfig
    {
        public string Title { get; set; }
        public TimeSpan? SelectedTime { get; set; }
    }

    /// <summary>The answer to a time prompt.</summary>
    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan selectedTime)
        {
            Ok = ok;
            SelectedTime = selectedTime;
        }

        public bool Ok { get; }
        public TimeSpan SelectedTime { get; }
    }
}

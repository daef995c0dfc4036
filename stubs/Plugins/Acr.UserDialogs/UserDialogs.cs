// Stand-in for Acr.UserDialogs: each dialog prints one line; confirm/prompt/action sheet answers come from UserDialogs.Answers (empty: the positive button).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Bottom, Top }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public bool IsCancellable { get; set; } = true;
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public ToastPosition Position { get; set; }
    }

    public interface IProgressDialog : IDisposable
    {
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(ToastConfig cfg);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();
        public static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        static void Print(string kind, params string[] parts) => Console.WriteLine($"[dialog] {kind}: {string.Join(" | ", parts)}".Replace("\r", "").Replace('\n', ' '));
        static string Next() => Answers.TryDequeue(out var a) ? a : null;

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Print("alert", title, message);
            return new Progress(null, false);
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Print("alert", title, message);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            // Nothing is shown and the cancel token is unused; instead of waiting for a tap, OK
            // here means no queued answer, "true" in any case, or the exact okText, while "false"
            // or the cancel text gives Cancel.
            var a = Next();
            bool ok = a == null || a.Equals("true", StringComparison.OrdinalIgnoreCase) || (a == okText && okText != null);
            Print("confirm", title, message, (ok ? okText ?? "OK" : cancelText ?? "Cancel"));
            return Task.FromResult(ok);
        }

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var a = Next();
            // A queued answer equal to CancelText cancels only when IsCancellable; on cancel, and
            // with no answer, Text falls back to config.Text instead of the user's typing.
            bool ok = !(config.IsCancellable && a != null && a == config.CancelText);
            var result = new PromptResult(ok, ok ? a ?? config.Text : config.Text);
            Print("prompt", config.Title, config.Message, result.Text);
            return Task.FromResult(result);
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // With no queued answer, the first button is chosen, then destructive, then cancel, in
            // place of the user's tap.
            var choice = Next() ?? (buttons != null && buttons.Length > 0 ? buttons[0] : destructive ?? cancel);
            Print("actionsheet", title, string.Join(", ", buttons ?? Array.Empty<string>()), choice);
            return Task.FromResult(choice);
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
            => new Progress(title, show);

        public void ShowLoading(string title = null) => Print("loading", title);

        public void HideLoading() => Print("loading", "hide");

        public IDisposable Toast(ToastConfig cfg)
        {
            Print("toast", cfg.Message);
            return new Progress(null, false);
        }

        sealed class Progress : IProgressDialog
        {
            public Progress(string title, bool show) { Title = title; if (show) Show(); }
            readonly string Title;
            bool IsShowing;
            public void Show() { IsShowing = true; Print("loading", Title); }
            public void Hide() { if (IsShowing) Print("loading", "hide"); IsShowing = false; }
            public void Dispose() => Hide();
        }
    }
}

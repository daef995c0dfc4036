// Stand-in for Mono.Android: Android.App (Application, Activity, ActivityAttribute, AlertDialog), Android.OS, Android.Runtime,
// Android.Util.Base64 (real decoding), Android.Provider.MediaStore and Android.Manifest.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
        public override Context ApplicationContext => this;
    }

    public class Activity : Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        /// <summary>
        /// Unlike Android's Activity.OnCreate, this base OnCreate registers the activity with
        /// CrossCurrentActivity itself.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
        /// <summary>
        /// Runs the action at once on the calling thread, whereas Android posts it to the UI thread
        /// when called from another thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action();
        /// <summary>
        /// Does nothing here, whereas Android's default finishes the activity.
        /// </summary>
        public virtual void OnBackPressed() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
    }

    public class Dialog : Java.Lang.Object
    {
        public bool IsShowing { get; private set; }
        public bool CanceledOnTouchOutside { get; private set; }
        public event EventHandler DismissEvent;
        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;
        public void Show() => IsShowing = true;
        public void Dismiss() { if (!IsShowing) return; IsShowing = false; DismissEvent?.Invoke(this, EventArgs.Empty); }
    }

    // The dialog is not drawn: it keeps its title, items and buttons; Click(which) answers as the user's tap would and dismisses it.
    public class AlertDialog : Dialog
    {
        public string Title { get; private set; }
        public IReadOnlyList<string> Items { get; private set; }
        public string NegativeButtonText { get; private set; }
        EventHandler<DialogClickEventArgs> _onItem, _onNegative;

        public void Click(int which)
        {
            (which >= 0 ? _onItem : _onNegative)?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog = new AlertDialog();
            /// <summary>
            /// The context is ignored in this stub, while Android uses it for the dialog's theme.
            /// </summary>
            public Builder(Context context) { }
            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetTitle(Java.Lang.ICharSequence title) { _dialog.Title = title.ToString(); return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _dialog.Items = items; _dialog._onItem = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.NegativeButtonText = text; _dialog._onNegative = handler; return this; }
            /// <summary>
            /// Returns the same dialog on every call, whereas Android builds a new dialog each
            /// time.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => Context.Folder("sdcard");
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => System.Environment.TickCount64;
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Empty in this stub, so no resource ids are updated.
        /// </summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object { }

    [Flags]
    public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, Crlf = 4, UrlSafe = 8, NoClose = 16 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags)
        {
            var s = new System.Text.StringBuilder(str.Length + 3);
            foreach (var c in str)
                if (!char.IsWhiteSpace(c)) s.Append(flags.HasFlag(Base64Flags.UrlSafe) ? c switch { '-' => '+', '_' => '/', _ => c } : c);
            while (s.Length % 4 != 0) s.Append('=');
            try { return Convert.FromBase64String(s.ToString()); }
            catch (FormatException) { throw new ArgumentException("bad base-64"); }
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

// Stands in for the Android platform types that MainActivity uses: Activity, ActivityAttribute,
// Bundle, Environment.ExternalStorageDirectory, the PM enums, GeneratedEnumAttribute, the
// native View whose ContentDescription Forms.ViewInitialized hands out, and the Intent with which
// the app's ShareImplementation hands a share to the phone's share sheet.
using System;
using System.IO;

namespace Android.App
{
    /// <summary>
    /// Marks an activity and carries the manifest settings of its declaration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        /// <summary>Gets or sets the label shown for the activity.</summary>
        public string Label { get; set; }

        /// <summary>Gets or sets the theme resource.</summary>
        public string Theme { get; set; }

        /// <summary>Gets or sets whether this is the launcher activity.</summary>
        public bool MainLauncher { get; set; }

        /// <summary>Gets or sets the screen orientation.</summary>
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        /// <summary>Gets or sets the configuration changes that do not recreate the activity.</summary>
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>
    /// An Android activity: the system calls its lifecycle methods.
    /// </summary>
    public class Activity
    {
        /// <summary>Gets whether Finish was called.</summary>
        public bool IsFinishing { get; private set; }

        /// <summary>Raised when the activity finishes.</summary>
        public event EventHandler Finished;

        /// <summary>Called when the activity is created.</summary>
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>Called when the activity comes to the foreground.</summary>
        protected virtual void OnResume()
        {
        }

        /// <summary>Called when the activity leaves the foreground.</summary>
        protected virtual void OnPause()
        {
        }

        /// <summary>The back button with nothing else to handle it finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>Called with the answer to a permission request.</summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>Closes the activity.</summary>
        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                OnPause();
                Finished?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the activity the intent names. Here the only other app is the share sheet:
        /// a share (ActionSend, or a chooser of one) is printed as "share TEXT".
        /// </summary>
        public virtual void StartActivity(Android.Content.Intent intent)
        {
            var send = intent.Action == Android.Content.Intent.ActionChooser ? intent.GetIntentExtra(Android.Content.Intent.ExtraIntent) : intent;
            if (send?.Action != Android.Content.Intent.ActionSend)
            {
                throw new InvalidOperationException("no activity handles " + intent.Action);
            }
            var parts = new[] { send.GetStringExtra(Android.Content.Intent.ExtraSubject), send.GetStringExtra(Android.Content.Intent.ExtraText), send.GetStringExtra(Android.Content.Intent.ExtraStream) };
            AndroidHost.Screen.Print("share " + string.Join(" | ", Array.FindAll(parts, p => !string.IsNullOrEmpty(p))));
        }

        internal void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();
    }
}

namespace Android.OS
{
    /// <summary>
    /// Saved instance state; the host always starts with none.
    /// </summary>
    public class Bundle
    {
    }

    /// <summary>
    /// The device's storage folders.
    /// </summary>
    public static class Environment
    {
        /// <summary>
        /// The shared storage folder: QUARATO_STORAGE, or a folder under the user's local data,
        /// created when asked for.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("QUARATO_STORAGE");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "QuaraTo", "storage");
                }
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }
    }
}

namespace Android.Content.PM
{
    /// <summary>Screen orientations of an activity.</summary>
    public enum ScreenOrientation
    {
        /// <summary>Chosen by the system.</summary>
        Unspecified = -1,
        /// <summary>Landscape.</summary>
        Landscape = 0,
        /// <summary>Portrait.</summary>
        Portrait = 1
    }

    /// <summary>Configuration changes an activity handles itself.</summary>
    [Flags]
    public enum ConfigChanges
    {
        /// <summary>Orientation.</summary>
        Orientation = 0x80,
        /// <summary>Screen size.</summary>
        ScreenSize = 0x400
    }

    /// <summary>The answer to a permission request.</summary>
    public enum Permission
    {
        /// <summary>Denied.</summary>
        Denied = -1,
        /// <summary>Granted.</summary>
        Granted = 0
    }
}

namespace Android.Runtime
{
    /// <summary>Marks a parameter that carries a generated enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Views
{
    /// <summary>
    /// The native view behind a Forms view.
    /// </summary>
    public class View
    {
        /// <summary>Gets or sets the text accessibility services read.</summary>
        public string ContentDescription { get; set; }
    }
}

namespace Java.IO
{
    /// <summary>
    /// A file or folder path.
    /// </summary>
    public class File
    {
        /// <summary>Creates a file object for the path.</summary>
        public File(string path)
        {
            AbsolutePath = Path.GetFullPath(path);
        }

        /// <summary>Gets the full path.</summary>
        public string AbsolutePath { get; }
    }
}

namespace Android.Content
{
    /// <summary>
    /// A request to start an activity; the host carries out a share (ActionSend) by printing it.
    /// </summary>
    public class Intent
    {
        /// <summary>The action that sends content to another app.</summary>
        public const string ActionSend = "android.intent.action.SEND";

        /// <summary>The action that lets the user choose the app.</summary>
        public const string ActionChooser = "android.intent.action.CHOOSER";

        /// <summary>The text sent.</summary>
        public const string ExtraText = "android.intent.extra.TEXT";

        /// <summary>The subject sent.</summary>
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        /// <summary>The file or address of the content sent.</summary>
        public const string ExtraStream = "android.intent.extra.STREAM";

        /// <summary>The intent a chooser wraps.</summary>
        public const string ExtraIntent = "android.intent.extra.INTENT";

        /// <summary>The chooser's title.</summary>
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly System.Collections.Generic.Dictionary<string, object> extras = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>Creates an intent for the action.</summary>
        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>Gets the action.</summary>
        public string Action { get; }

        /// <summary>Gets the MIME type of the content.</summary>
        public string Type { get; private set; }

        /// <summary>Sets the MIME type of the content.</summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        /// <summary>Adds a value.</summary>
        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        /// <summary>Adds a value.</summary>
        public Intent PutExtra(string name, Intent value)
        {
            extras[name] = value;
            return this;
        }

        /// <summary>Gets a value, or null.</summary>
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;

        internal Intent GetIntentExtra(string name) => extras.TryGetValue(name, out var value) ? value as Intent : null;

        /// <summary>Wraps the intent in one that lets the user choose the app.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }
    }
}

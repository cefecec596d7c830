// Stand-in for the Android API (Mono.Android), which can't be had here: only the members that the app's
// Android head calls. The console is the phone's screen: toasts and notifications are printed there, and
// Log writes to standard error as logcat would.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
        /// <summary>The app's files folder: the setting ANDROID_FILES_DIR, else a folder in the user's data.</summary>
        public string FilesDir =>
            Environment.GetEnvironmentVariable("ANDROID_FILES_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ConferenceSchedule", "files");

        public Res.Resources Resources { get; } = new Res.Resources();

        /// <summary>Makes the activity that the intent names and runs its OnCreate on the main thread, as
        /// Android does; returns once it has run.</summary>
        public void StartActivity(Intent intent) => MainThread.Run(() =>
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.OnCreate(null);
        });
    }

    public class Intent
    {
        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Type Component { get; }

        /// <summary>Null until an extra is put, as on Android.</summary>
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            Extras ??= new Bundle();
            Extras.PutString(name, value);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags) => this;
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
    }
}

namespace Android.App
{
    using Android.Content;

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }

    public class Service : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public global::Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ICollection<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
    }
}

namespace Android.OS
{
    using System.Collections.Concurrent;
    using System.Runtime.ExceptionServices;
    using System.Threading;

    /// <summary>The app's main (UI) thread: it runs what is posted to it in order, and its synchronization
    /// context brings the app's awaits back to it, as Android's main looper does.</summary>
    internal static class MainThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread thread = Start();

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Run(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
        }

        static Thread Start()
        {
            var main = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new Looper());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main " + e);
                    }
                }
            }) { IsBackground = true, Name = "main" };
            main.Start();
            return main;
        }

        class Looper : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => MainThread.Post(() => callback(state));

            public override void Send(SendOrPostCallback callback, object state) => Run(() => callback(state));
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string message) => Write("D", tag, message);

        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));

        public static int Info(string tag, string message) => Write("I", tag, message);

        public static int Error(string tag, string message) => Write("E", tag, message);

        static int Write(string priority, string tag, string message)
        {
            Console.Error.WriteLine($"{priority}/{tag}: {message}");
            return message.Length;
        }
    }
}

namespace Android.Widget
{
    using Android.Content;

    public enum ToastLength
    {
        Short,
        Long,
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Console.WriteLine($"Toast: {text}");
    }
}

namespace Java.IO
{
    /// <summary>A character stream, such as a database's long text.</summary>
    public class Reader
    {
        readonly TextReader source;

        public Reader(TextReader source)
        {
            this.source = source;
        }

        /// <summary>Reads up to count characters into the buffer from offset on; -1 at the end.</summary>
        public int Read(char[] buffer, int offset, int count)
        {
            var read = source.Read(buffer, offset, count);
            return read == 0 && count > 0 ? -1 : read;
        }

        public void Close() => source.Dispose();
    }
}

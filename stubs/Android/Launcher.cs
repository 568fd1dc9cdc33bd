// Stands in for Android starting and ending the app's process: Launcher creates the activity as
// Android would, on a new main-thread loop, and a later start first puts the static state of the
// app's own assemblies back as a new process would have it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    /// <summary>
    /// Starts, restarts and stops the app, one at a time.
    /// </summary>
    public static class Launcher
    {
        static Type activityType;
        static List<(FieldInfo Field, object Value)> statics;
        static Dictionary<Type, Type> renderers = new Dictionary<Type, Type>();

        /// <summary>The activity of the app that runs, or null.</summary>
        public static FormsAppCompatActivity Activity { get; private set; }

        /// <summary>
        /// Starts the app in a fresh process state: creates the activity, calls OnCreate with no
        /// saved state and then OnResume (which starts the application), on a new main-thread
        /// loop. A running app is stopped first. Exceptions of the start are thrown here.
        /// </summary>
        public static TActivity Start<TActivity>() where TActivity : FormsAppCompatActivity, new()
        {
            return (TActivity)Start(typeof(TActivity));
        }

        /// <summary>Stops the app and starts its activity again, as a new process.</summary>
        public static FormsAppCompatActivity Restart()
        {
            var type = activityType ?? throw new InvalidOperationException("nothing was started");
            Stop();
            return Start(type);
        }

        /// <summary>
        /// Ends the app as a killed process ends: its main-thread loop stops, pending work and
        /// timers are dropped, and nothing more of it runs.
        /// </summary>
        public static void Stop()
        {
            var loop = MainLoop.Current;
            if (loop == null)
            {
                return;
            }
            loop.Invoke(() =>
            {
                Screen.Detach();
                Application.ClearCurrent();
            });
            loop.Stop();
            MainLoop.Current = null;
            Activity = null;
        }

        static FormsAppCompatActivity Start(Type type)
        {
            Stop();
            activityType = type;
            var loop = new MainLoop();
            MainLoop.Current = loop;
            return loop.Invoke(() =>
            {
                Forms.Reset();
                ClearMessagingCenter();
                ClearDependencyService();
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAsync();
                }
                if (statics == null)
                {
                    Device.PlatformServices = new AndroidPlatformServices();
                    statics = TakeStatics(type.Assembly);
                }
                else
                {
                    ResetStatics();
                }
                renderers = AppAssemblies(type.Assembly).SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).ToDictionary(e => e.ElementType, e => e.RendererType);
                var activity = (FormsAppCompatActivity)System.Activator.CreateInstance(type);
                Activity = activity;
                activity.PerformCreate(null);
                activity.PerformResume();
                Screen.Refresh();
                return activity;
            });
        }

        /// <summary>
        /// Creates the renderer the app exports for the page's type (or a base type), if any, and
        /// hands it the page, as the platform does when a page is first shown.
        /// </summary>
        internal static void Render(Page page)
        {
            for (var t = page.GetType(); t != null; t = t.BaseType)
            {
                if (renderers.TryGetValue(t, out var renderer))
                {
                    ((PageRenderer)System.Activator.CreateInstance(renderer)).SetElement(page);
                    return;
                }
            }
        }

        /// <summary>
        /// The app's own assemblies: the activity's and those it references that are neither the
        /// framework nor a package (nor this host).
        /// </summary>
        static List<Assembly> AppAssemblies(Assembly main)
        {
            var found = new List<Assembly> { main };
            for (var i = 0; i < found.Count; i++)
            {
                foreach (var name in found[i].GetReferencedAssemblies())
                {
                    var n = name.Name;
                    if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("Xamarin") || n.StartsWith("Newtonsoft")
                        || n.StartsWith("SkiaSharp") || n == "netstandard" || n == "mscorlib" || n == typeof(Launcher).Assembly.GetName().Name
                        || found.Any(a => a.GetName().Name == n))
                    {
                        continue;
                    }
                    found.Add(Assembly.Load(name));
                }
            }
            return found;
        }

        /// <summary>
        /// Runs every static initialiser of the app's assemblies and keeps the values they give,
        /// to put back at the next start.
        /// </summary>
        static List<(FieldInfo, object)> TakeStatics(Assembly main)
        {
            var values = new List<(FieldInfo, object)>();
            foreach (var type in AppAssemblies(main).SelectMany(Types).Where(t => !t.ContainsGenericParameters))
            {
                try
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                }
                catch (TypeInitializationException)
                {
                    continue;
                }
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral)
                    {
                        values.Add((field, field.GetValue(null)));
                    }
                }
            }
            return values;
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Puts every static field back to its first value, and empties the collections among
        /// them (a read-only field keeps its collection, emptied).
        /// </summary>
        static void ResetStatics()
        {
            foreach (var (field, value) in statics)
            {
                if (!field.IsInitOnly)
                {
                    field.SetValue(null, value);
                }
                if (value is IEnumerable && !(value is Array) && !(value is string))
                {
                    value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
                }
            }
        }

        /// <summary>
        /// Forgets DependencyService's registrations and the instances it made, so that the
        /// next Get scans the assemblies again and makes new ones.
        /// </summary>
        static void ClearDependencyService()
        {
            foreach (var field in typeof(DependencyService).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                var value = field.GetValue(null);
                if (value is bool)
                {
                    field.SetValue(null, false);
                }
                else if (value is IDictionary dictionary)
                {
                    dictionary.Clear();
                }
                else if (value is IList list)
                {
                    list.Clear();
                }
            }
        }

        static void ClearMessagingCenter()
        {
            var center = MessagingCenter.Instance;
            var clear = center.GetType().GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            clear?.Invoke(clear.IsStatic ? null : center, null);
        }
    }
}

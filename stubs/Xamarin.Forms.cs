// Stand-in for Xamarin.Forms: Forms.Init, DependencyService over the app's [assembly: Dependency] lines,
// the main thread, and the Android activity that loads the shared App.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public class Application
    {
        public static Application Current { get; set; }
    }

    public static class Device
    {
        /// <summary>
        /// Runs the action at once on the calling thread, whereas Xamarin.Forms queues it to the UI
        /// thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
    }

    public static class Forms
    {
        internal static Assembly Assembly { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Assembly = activity.GetType().Assembly;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }

        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        // The single instance of the class that the app registers for T.
        public static T Get<T>() where T : class
        {
            var type = Forms.Assembly.GetCustomAttributes<DependencyAttribute>().Select(d => d.Implementor).FirstOrDefault(typeof(T).IsAssignableFrom);
            if (type == null)
                return null;
            lock (instances)
            {
                if (!instances.TryGetValue(type, out var instance))
                    instances[type] = instance = Activator.CreateInstance(type, true);
                return (T)instance;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            // Only stores and prints the app; the real method also builds and shows its pages.
            Application.Current = application;
            Console.WriteLine("loaded: " + application.GetType().Name);
        }
    }
}

// Stand-in for the Android device (Mono.Android): Android.App, the installed app and its activities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// The installed app, opened from its package folder as an APK lays it out: AndroidManifest.xml,
    /// assets/ and res/.
    /// </summary>
    public class Application : Context
    {
        /// <summary>
        /// The app is built from a package folder. The constructor reads AndroidManifest.xml for
        /// the package name, the application's meta-data and the first activity handling the MAIN
        /// action (null if none), and then wires a package manager, the assets folder and the res
        /// folder to it. StartActivity only prints and records the intent and launches nothing.
        /// </summary>
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private readonly string _packageName;
        private readonly PackageManager _packageManager;
        private readonly AssetManager _assets;
        private readonly Resources _resources;

        public Application(string packageFolder)
        {
            var manifest = XDocument.Load(Path.Combine(packageFolder, "AndroidManifest.xml")).Root;
            _packageName = (string)manifest.Attribute("package");
            var metaData = new Bundle();
            foreach (var item in manifest.Descendants("application").Elements("meta-data"))
                metaData.PutString((string)item.Attribute(AndroidNs + "name"), (string)item.Attribute(AndroidNs + "value"));
            MainActivityName = manifest.Descendants("activity")
                .Where(a => a.Descendants("action").Any(x => (string)x.Attribute(AndroidNs + "name") == "android.intent.action.MAIN"))
                .Select(a => (string)a.Attribute(AndroidNs + "name"))
                .FirstOrDefault();
            _packageManager = new PackageManager(new ApplicationInfo { PackageName = _packageName, MetaData = metaData });
            _assets = new AssetManager(Path.Combine(packageFolder, "assets"));
            _resources = new Resources(Path.Combine(packageFolder, "res"), _packageName);
        }

        /// <summary>
        /// The installed app; the device sets it when it opens the app.
        /// </summary>
        public static Context Context { get; set; }

        public string MainActivityName { get; }

        /// <summary>
        /// Every intent the app started, in order.
        /// </summary>
        public IList<Intent> StartedActivities { get; } = new List<Intent>();

        public override string PackageName => _packageName;
        public override PackageManager PackageManager => _packageManager;
        public override AssetManager Assets => _assets;
        public override Resources Resources => _resources;

        public override void StartActivity(Intent intent)
        {
            Console.WriteLine("StartActivity: " + intent);
            StartedActivities.Add(intent);
        }
    }

    /// <summary>
    /// The device runs the lifecycle through the Perform methods, as Android's Instrumentation does.
    /// </summary>
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }
}

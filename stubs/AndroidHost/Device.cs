// Stand-in for the Android device's launcher: it lays out the app's data folder, opens the packaged
// app (AndroidManifest.xml, assets/ and res/ beside this program), starts its main activity through
// the lifecycle and reads what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;

namespace AndroidHost
{
    public static class Device
    {
        public static FormsAppCompatActivity Launch(string dataFolder)
        {
            // The app's documents folder: on Linux .NET takes SpecialFolder.MyDocuments as
            // $HOME/Documents, and only once it exists.
            Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataFolder);

            var packageFolder = AppContext.BaseDirectory;
            var application = new Application(packageFolder);
            Application.Context = application;

            var activityType = FindActivity(packageFolder, application.MainActivityName);
            FormsAppCompatActivity activity = null;
            Looper.MainLooper.Send(_ =>
            {
                activity = (FormsAppCompatActivity)Activator.CreateInstance(activityType);
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            }, null);
            return activity;
        }

        /// <summary>
        /// The page title, its toolbar items and the visible texts of the page on screen.
        /// </summary>
        public static IList<string> ReadScreen(FormsAppCompatActivity activity)
        {
            var lines = new List<string>();
            Looper.MainLooper.Send(_ =>
            {
                var page = activity.CurrentPage;
                lines.Add("== " + page.Title + " ==");
                lines.AddRange(page.ToolbarItems.Select(item => "[" + item.Text + "]"));
                ReadTexts(page, lines);
            }, null);
            return lines;
        }

        private static void ReadTexts(Element element, IList<string> lines)
        {
            if (element is VisualElement visualElement && !visualElement.IsVisible)
                return;
            var text = element is Label label ? label.FormattedText?.ToString() ?? label.Text
                : element is Button button ? "[" + button.Text + "]"
                : null;
            if (!string.IsNullOrWhiteSpace(text))
                lines.Add(text.Trim());
            foreach (var child in ((IElementController)element).LogicalChildren)
                ReadTexts(child, lines);
        }

        /// <summary>
        /// The activity class that the manifest names, found by its [Activity] name in the app's
        /// assemblies.
        /// </summary>
        private static Type FindActivity(string packageFolder, string name)
        {
            foreach (var file in Directory.GetFiles(packageFolder, "*.dll"))
            {
                var assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                if (assembly.GetReferencedAssemblies().All(reference => reference.Name != "Mono.Android"))
                    continue;
                var type = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.Name == name);
                if (type != null)
                    return type;
            }
            throw new InvalidOperationException("The package has no activity " + name);
        }
    }
}

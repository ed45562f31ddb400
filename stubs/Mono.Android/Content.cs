// Stand-in for the Android device (Mono.Android): Android.Content, Android.Net and Android.Views.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// Every context of the stand-in device belongs to the one installed app, Application.Context.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        /// <summary>
        /// Every context forwards to Application.Context, which must be set before any member is
        /// read. The package manager knows only one package and throws NameNotFoundException for
        /// any other, whereas Android can look up every installed package. Uri keeps its text
        /// without parsing it.
        /// </summary>
        public virtual string PackageName => App.Application.Context.PackageName;
        public virtual PackageManager PackageManager => App.Application.Context.PackageManager;
        public virtual AssetManager Assets => App.Application.Context.Assets;
        public virtual Resources Resources => App.Application.Context.Resources;

        public virtual void StartActivity(Intent intent)
        {
            App.Application.Context.StartActivity(intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public override string ToString()
        {
            return $"Intent {{ act={Action} dat={Data} flg=0x{(int)Flags:x} }}";
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public OS.Bundle MetaData { get; set; }
    }

    /// <summary>
    /// Knows the one installed package; meta-data is given only when asked for.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        private readonly ApplicationInfo _info;

        public PackageManager(ApplicationInfo info)
        {
            _info = info;
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != _info.PackageName)
                throw new NameNotFoundException(packageName);
            var withMetaData = (flags & PackageInfoFlags.MetaData) != 0;
            return new ApplicationInfo { PackageName = packageName, MetaData = withMetaData ? _info.MetaData : null };
        }

        public ApplicationInfo GetApplicationInfo(string packageName, ApplicationInfoFlags flags)
        {
            return GetApplicationInfo(packageName, (PackageInfoFlags)flags.Value);
        }

        public sealed class ApplicationInfoFlags : Java.Lang.Object
        {
            private ApplicationInfoFlags(long value)
            {
                Value = value;
            }

            public long Value { get; }

            public static ApplicationInfoFlags Of(long value)
            {
                return new ApplicationInfoFlags(value);
            }
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The package's assets/ folder.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        private readonly string _folder;

        public AssetManager(string folder)
        {
            _folder = folder;
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(_folder, fileName));
        }
    }

    /// <summary>
    /// The package's res/ folder: ids are given to its files by type folder and name, as aapt does.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        private readonly string _folder;
        private readonly string _packageName;

        public Resources(string folder, string packageName)
        {
            _folder = folder;
            _packageName = packageName;
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var typeFolder = Path.Combine(_folder, defType);
            if (defPackage != _packageName || !Directory.Exists(typeFolder))
                return 0;
            var names = Directory.GetFiles(typeFolder).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList();
            var index = names.IndexOf(name);
            // Ids are 0x7f080000 plus the name's place among the type folder's file names in
            // ordinal order. With b.png and a.png in the folder, a gives 0x7f080000 and b gives
            // 0x7f080001, whatever the type; Android's ids come from the build and differ by type.
            return index < 0 ? 0 : 0x7f080000 + index;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return _text;
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Content.Context context)
        {
            Context = context;
        }

        public Content.Context Context { get; }
    }
}

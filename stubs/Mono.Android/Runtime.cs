// Stand-in for the Android device (Mono.Android): Android.Runtime and Android.OS.
using System.Collections.Generic;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On a phone this fixes up the resource ids of library projects; the stand-in's ids never
        /// change.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Tiramisu = 33,
        UpsideDownCake = 34
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string GetString(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }

        public void PutString(string key, string value)
        {
            _values[key] = value;
        }
    }
}

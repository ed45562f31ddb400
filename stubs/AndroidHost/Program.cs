// Stand-in for the Android device's launcher: the program behind `dotnet run --project stubs/AndroidHost`.
using System;
using System.IO;

namespace AndroidHost
{
    /// <summary>
    /// Starts TrainMemory on the stand-in device and prints its first screen; the app's data stays
    /// in the given folder (or the device's default one) between starts.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "trainmemory-device");
            var activity = Device.Launch(dataFolder);
            foreach (var line in Device.ReadScreen(activity))
                Console.WriteLine(line);
        }
    }
}

// Stand-in for Xamarin.Essentials' Android implementation: Platform, Connectivity and Share, with the
// type and member shapes that TrainMemory's compiled calls name.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }

    public enum NetworkAccess
    {
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>
        /// The stand-in device is always online.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// Every request shared, in order.
        /// </summary>
        public static IList<ShareTextRequest> Requests { get; } = new List<ShareTextRequest>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"Share: {request.Title} {request.Text} {request.Uri}");
            Requests.Add(request);
            return Task.CompletedTask;
        }
    }
}

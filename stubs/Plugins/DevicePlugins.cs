// Plain stand-ins for device and renderer plug-ins that no registry serves and that need a phone:
// ZXing.Mobile's camera scanner, Plugin.Share's share sheet and ImageCircle's circular image.
using System;
using System.Threading.Tasks;

namespace ZXing
{
    public class Result
    {
        public string Text { get; set; }
    }
}

namespace ZXing.Mobile
{
    /// <summary>There is no camera on the host: a scan ends with no result, as a cancelled scan does.</summary>
    public class MobileBarcodeScanner
    {
        public Task<Result> Scan() => Task.FromResult<Result>(null);
    }
}

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions { }
}

namespace Plugin.Share
{
    using Plugin.Share.Abstractions;

    /// <summary>There is no share sheet on the host: the message is written to the console.</summary>
    public class CrossShare
    {
        public static CrossShare Current { get; } = new CrossShare();

        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            Console.WriteLine("[share] " + message.Title + " | " + message.Text + " | " + message.Url);
            return Task.FromResult(true);
        }
    }
}

namespace ImageCircle.Forms.Plugin.Abstractions
{
    /// <summary>On a phone a renderer clips it to a circle; here it is a plain Image.</summary>
    public class CircleImage : Xamarin.Forms.Image { }
}

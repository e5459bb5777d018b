// Stands in for Android's push-notification service (Google Cloud Messaging): an app that registers with
// it is handed this device's registration token through a callback, later, on the main thread. There is
// no push server here; the token is made from the device ID, so one device always gets the same token.
using System;
using System.Security.Cryptography;
using System.Text;

namespace AndroidHost;

public static class PushService
{
    public static void Register(Android.Content.Context context, Action<string> acRegistered)
    {
        string varToken = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("gcm:" + Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId)))).ToLowerInvariant();
        MainLoop.Post(() => acRegistered(varToken));
    }
}

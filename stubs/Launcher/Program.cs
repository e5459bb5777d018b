// Stands in for Android starting the app: the launcher creates the app head's MainActivity on the main
// thread (OnCreate, as Android does) and the main loop runs until the app exits.
namespace AndroidHost
{
    public static class Program
    {
        public static int Main()
        {
            Launcher.Start(typeof(UNDI509XF.Droid.MainActivity));
            MainLoop.Run();
            return 0;
        }
    }
}

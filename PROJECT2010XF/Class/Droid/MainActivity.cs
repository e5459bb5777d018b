using System;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PROJECT2010XF.Class.Droid
{
    /// <summary>
    /// Base activity of an app head: starts Xamarin.Forms and loads the App the head creates.
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The activity last created, so the device code can read the app head's assembly.
        /// </summary>
        public static MainActivity Current { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            Current = this;
            base.OnCreate(bundle);
            Forms.Init(this, bundle);
            LoadApplication(FntCreateApplication());
        }

        /// <summary>
        /// Each app head returns its App with its own login page type.
        /// </summary>
        public virtual App FntCreateApplication()
        {
            throw new NotImplementedException("The app head must create its App.");
        }
    }
}

/*
 * A CancellationTokenSource that also carries a settable IsRunning flag. The socket read loop sets
 * the flag around each timed read, so its cancellation callback can tell a timeout from a cancel
 * that comes after the read has finished.
 */
using System;

namespace MeteorLibraryPL.Class
{
    public class clsCustomizeCTS : System.Threading.CancellationTokenSource
    {
        private bool blnIsRunning;

        public bool IsRunning
        {
            get
            {
                return blnIsRunning;
            }

            set
            {
                blnIsRunning = value;
            }
        }

        public clsCustomizeCTS() : base()
        {

        }

        public clsCustomizeCTS(int millisecondsDelay) : base(millisecondsDelay)
        {

        }

        public clsCustomizeCTS(TimeSpan delay) : base(delay)
        {

        }
    }
}

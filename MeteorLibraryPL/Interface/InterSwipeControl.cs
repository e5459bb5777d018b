/*
 * Swipe-gesture contract with four direction events and matching On methods. It holds separate
 * horizontal and vertical distance thresholds and the touch start point and start time, and it can
 * check whether a given direction has a handler.
 */
using System;
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibVariable;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    public interface InterSwipeControl
    {
        event EventHandler SwipeDown;
        event EventHandler SwipeUp;
        event EventHandler SwipeLeft;
        event EventHandler SwipeRight;
        int SwipeLeftRightDistance { get; set; }
        int SwipeUpDowntDistance { get; set; }
        void OnSwipeUp();
        void OnSwipeDown();
        void OnSwipeLeft();
        void OnSwipeRight();
        bool FntCheckSwipeEvent(EnmSwipeDirection enm);
        bool HaveSwipeEvent { get; }
        /// <summary>
        /// Declared as long, so large tick or millisecond counts fit.
        /// </summary>
        long StartSwipeTime { get; set; }
        Point PointStart { get; set; }
    }
}

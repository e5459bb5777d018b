using MeteorLibraryPL.Public;
using System;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    /// <summary>
    /// Interface for controls that handle click and touch outside events.
    /// </summary>
    public interface InterClickControl
    {
        /// <summary>
        /// Click event will be run after empty object was triggered or a control which is already raised the Clicked event.
        /// </summary>
        event ModLibVariable.ClickedEventHandler Clicked;

        /// <summary>
        /// Raise the Clicked event.
        /// </summary>
        /// <param name="intSameObject">How many same size click area object was run this event.E.g. Many controls just cover the size screen of the device, the emty object was only count by 1, but control was count by 1 too. If want to check what is the control that are triggered the event, compare each control actual coordinate with this event's PointStart and StartClickTime, success for matched.</param>
        void OnClicked(int intSameObject);

        /// <summary>
        /// Raise the TouchOutSide event.
        /// </summary>
        void OnTouchOutSide();

        /// <summary>
        /// Event of when the user control was touch another control, for custom control, by default ignore the empty object, and make sure the control's background color is not Xamarin.Form.Color.Transparent
        /// </summary>
        event EventHandler TouchOutSide;

        /// <summary>
        /// Indicate the class should accept or allow the user touched outside or not
        /// </summary>
        bool HaveTouchOutSideEvent { get; }

        /// <summary>
        /// Indicate the class should collect or not collect the click information
        /// </summary>
        bool HaveClickEvent { get; }

        /// <summary>
        /// The very first coordinate when the user first touch the page.
        /// </summary>
        Point PointStart { get; set; }

        /// <summary>
        /// TickCount when the user first touch the page.
        /// </summary>
        long StartClickTime { get; set; }
    }
}

using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Time picker that raises TimeChanged with the old and the new time, whether Time is set in
    /// code or picked (CustomizeXDateTimePicker joins it with its date picker).
    /// </summary>
    public class CustomizeXTimePicker : TimePicker
    {
        #region " Private Variable "
        private TimeSpan tsOldTime;
        private event EventHandler<TimeChangedEventArgs> EventTimeChanged;
        #endregion

        #region " Public Event "
        public event EventHandler<TimeChangedEventArgs> TimeChanged
        {
            add { EventTimeChanged += value; }
            remove { EventTimeChanged -= value; }
        }
        #endregion

        #region " Public Constructor "
        public CustomizeXTimePicker()
        {
            PropertyChanging += CustomizeXTimePicker_PropertyChanging;
            PropertyChanged += CustomizeXTimePicker_PropertyChanged;
        }
        #endregion

        #region " Private Method "
        private void CustomizeXTimePicker_PropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            // The time before the change is kept so the change event can report it.
            if (e.PropertyName == TimeProperty.PropertyName)
            {
                tsOldTime = Time;
            }
        }
        private void CustomizeXTimePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TimeProperty.PropertyName)
            {
                if (EventTimeChanged != null)
                {
                    EventTimeChanged(this, new TimeChangedEventArgs(tsOldTime, Time));
                }
            }
        }
        #endregion
    }

    public class TimeChangedEventArgs : EventArgs
    {
        public TimeSpan OldTime { get; }
        public TimeSpan NewTime { get; }

        public TimeChangedEventArgs(TimeSpan tsOld, TimeSpan tsNew)
        {
            OldTime = tsOld;
            NewTime = tsNew;
        }
    }
}

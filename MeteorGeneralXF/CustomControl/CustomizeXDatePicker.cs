/*
 * Date picker that shows dates as dd MMM yyyy and raises its own DateChanged for both code and
 * user changes. Code sets go through the Date setter, which raises the event directly. User picks
 * are caught in PropertyChanged, using the date captured when IsFocused last changed as the old
 * value. FocusPopUp is raised only by calling OnFocusPopUp.
 */
using System;

using MeteorLibraryPL.Public;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;

namespace MeteorGeneralXF.CustomControl
{
    public class CustomizeXDatePicker : Xamarin.Forms.DatePicker
    {
        /// <summary>
        /// Captured whenever IsFocused changes, and used as the old date for changes made in the
        /// picker.
        /// </summary>
        private DateTime dtOldScreen;
        /// <summary>
        /// True only while the setter assigns base.Date, so the PropertyChanged handler skips that
        /// change.
        /// </summary>
        private bool blnIsSettingDate;

        private event EventHandler<Xamarin.Forms.DateChangedEventArgs> EventDateChanged;
        private event EventHandler EventFocusPopUp;

        /// <summary>
        /// Parent must be a CustomizeXDateTimePicker or null, or the cast throws.
        /// </summary>
        public CustomizeXDateTimePicker DateParent => (CustomizeXDateTimePicker)Parent;
        public new DateTime Date
        {
            get { return base.Date; }
            set
            {
                // DateChanged fires on every assignment, even when the value equals the old date,
                // as in 1 Jan set to 1 Jan.
                var dtOld = base.Date;
                blnIsSettingDate = true;
                base.Date = value;
                blnIsSettingDate = false;
                if (EventDateChanged != null)
                {
                    EventDateChanged(this, new Xamarin.Forms.DateChangedEventArgs(dtOld, value));
                }
            }
        }
        public new event EventHandler<Xamarin.Forms.DateChangedEventArgs> DateChanged
        {
            add { EventDateChanged += value; }
            remove { EventDateChanged -= value; }
        }
        public event EventHandler FocusPopUp
        {
            add { EventFocusPopUp += value; }
            remove { EventFocusPopUp -= value; }
        }
        public void OnFocusPopUp()
        {
            if (EventFocusPopUp != null)
            {
                EventFocusPopUp(this, null);
            }
        }

        public CustomizeXDatePicker()
        {
            Format = "dd MMM yyyy";
            PropertyChanged += CustomizeXDatePicker_PropertyChanged;
        }
        private void CustomizeXDatePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Setting Date in code also raises this; the setter raises DateChanged itself, so it is
            // raised here only when the picker changes Date.
            if (e.PropertyName == DateProperty.PropertyName && !blnIsSettingDate)
            {
                if (EventDateChanged != null)
                {
                    EventDateChanged(this, new Xamarin.Forms.DateChangedEventArgs(dtOldScreen, Date));
                }
            }
            else if (e.PropertyName == "IsFocused")
            {
                // Runs on both gaining and losing focus, so the old date is the one showing when
                // the focus last changed.
                dtOldScreen = Date;
            }
        }
    }
}

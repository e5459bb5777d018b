/*
 * Combines a date picker and a time picker side by side in a horizontal stack and presents them as
 * one fillable form control whose value is a single DateTime. Setting DateTime or FillControlValue
 * splits the value between the two child pickers, and reading it rebuilds the value from both at
 * whole-second precision. A change in either child raises this control's DateChanged event with
 * the full old and new date-times. The control subscribes to that event itself to push its value
 * into repeater JSON data. Finishing a date selection moves focus to the time picker or on to the
 * next control.
 */
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    public class CustomizeXDateTimePicker : StackLayout, InterFillControl, InterBaseControl
    {
        private ModLibVariable.EnmThemeOption enmTheme;
        //日期和时间相关
        private bool blnShowDate = true;
        public bool ShowDate
        {
            get { return blnShowDate; }
            set
            {
                blnShowDate = value;
                // Hiding only removes the child picker; setting the property back to true does not
                // add it again, because children are added only in the constructor.
                if (value == false && Children.Contains(dtpDate))
                {
                    Children.Remove(dtpDate);
                }
            }
        }
        private bool blnShowTime = true;
        public bool ShowTime
        {
            get { return blnShowTime; }
            set
            {
                blnShowTime = value;
                if (value == false && Children.Contains(dtpTime))
                {
                    Children.Remove(dtpTime);
                }
            }
        }
        //数据库联动相关
        private string varDatabaseFieldName = "";
        public new CustomizeXDatePicker dtpDate { get; set; } = new CustomizeXDatePicker();
        public new CustomizeXTimePicker dtpTime { get; set; } = new CustomizeXTimePicker();
        private bool blnTabStop;
        private bool blnTabSkip;
        private int intTabIndex = -1;
        //组件属性相关
        public ModLibVariable.EnmThemeOption Theme
        {
            get { return enmTheme; }
            set
            {
                enmTheme = value;
                // The theme routine runs on every set, even when the value does not change.
                MeteorGeneralXF.Public.ModGenPub.SubSetTheme(this);
            }
        }
        public new bool IsEnabled
        {
            get { return base.IsEnabled; }
            set
            {
                // Both children are switched as well, so the two pickers never differ from the
                // container in enabled state.
                base.IsEnabled = value;
                dtpDate.IsEnabled = value;
                dtpTime.IsEnabled = value;
            }
        }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        //填充控件属性相关
        public new ModLibVariable.EnmOffLineCondition OffLineCondition { get; set; }
        public string OffLineDatabaseFieldName { get; set; } = "";
        public bool IsSQLiteField { get; set; } = true;
        public object FillControlValue
        {
            // The sortable "s" pattern gives a yyyy-MM-ddTHH:mm:ss string with no fraction or
            // offset.
            get { return DateTime.ToString("s"); }
            set
            {
                // A null value or a JSON null is ignored, so the shown date and time stay as they
                // were.
                if (value != null && !(value is JToken && ((JToken)value).Type == JTokenType.Null))
                {
                    if (value is JToken)
                    {
                        // A non-null JToken is expected to be a JValue that already holds a
                        // DateTime, because its Value is cast directly.
                        DateTime = (DateTime)((JValue)value).Value;
                    }
                    else if (value is string)
                    {
                        // Strings are parsed with the current culture's rules.
                        DateTime = DateTime.Parse(value.ToString());
                    }
                    else
                    {
                        // Any other type must be a boxed DateTime.
                        DateTime = (DateTime)value;
                    }
                }
            }
        }
        public string DatabaseFieldName
        {
            get { return varDatabaseFieldName; }
            set { varDatabaseFieldName = value; }
        }
        private ModLibVariable.EnmOnCompletedAction enmInvokeCompletedAction = ModLibVariable.EnmOnCompletedAction.Next;
        /// <summary>
        /// Captured when the control is created, and used by SubClearControl to reset the value.
        /// </summary>
        private DateTime dtDefaultDate = DateTime.Now;
        public DateTime DefaultDate
        {
            get { return dtDefaultDate; }
            set { dtDefaultDate = value; }
        }
        private event EventHandler EventDateSelectCompleted;
        private event EventHandler<DateChangedEventArgs> EventDateChanged;
        public DateTime DateTime
        {
            // Milliseconds are not carried over, so a value read back is truncated to the second.
            get { return new DateTime(dtpDate.Date.Year, dtpDate.Date.Month, dtpDate.Date.Day, dtpTime.Time.Hours, dtpTime.Time.Minutes, dtpTime.Time.Seconds); }
            set
            {
                dtpDate.Date = value.Date;
                // Only hour, minute and second are copied, so any fractional second in the
                // assigned value is dropped.
                dtpTime.Time = new TimeSpan(value.Hour, value.Minute, value.Second);
            }
        }
        //事件
        public event EventHandler DateSelectCompleted
        {
            add { EventDateSelectCompleted += value; }
            remove { EventDateSelectCompleted -= value; }
        }
        public bool TabSkip
        {
            get { return blnTabSkip; }
            set { blnTabSkip = value; }
        }
        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction
        {
            get
            {
                return enmInvokeCompletedAction;
            }
            set
            {
                enmInvokeCompletedAction = value;
            }
        }
        private int intFillControlSeat;
        [DefaultValue(0)]
        public int FillControlSeat
        {
            get
            {
                return intFillControlSeat;
            }
            set
            {
                intFillControlSeat = value;
            }
        }
        //初始化
        public CustomizeXDateTimePicker()
        {
            //事件
            dtpDate.DateChanged += DtpDate_DateChanged;
            dtpTime.TimeChanged += DtpTime_TimeChanged;
            //属性
            dtpDate.Date = new DateTime(1984, 5, 29);
            dtpTime.Time = new TimeSpan(0, 0, 0);
            Orientation = StackOrientation.Horizontal;
            Padding = 0;
            Spacing = 0;
            // Both flags are still at their default of true here, so both pickers are always added
            // at construction.
            if (ShowDate) Children.Add(dtpDate);
            if (ShowTime) Children.Add(dtpTime);
            // SizeChanged acts as a first-layout hook. If the date still holds the sentinel, it is
            // replaced with the current date and time.
            SizeChanged += CustomizeXDateTimePicker_SizeChanged;
            DateChanged += CustomizeXDateTimePicker_DateChanged;
            DateSelectCompleted += CustomizeXDateTimePicker_DateSelectCompleted;
        }

        public string DateFormat
        {
            get { return dtpDate.Format; }
            set { dtpDate.Format = value; }
        }

        private void CustomizeXDateTimePicker_DateSelectCompleted(object sender, EventArgs e)
        {
            // The time picker takes focus only when the date picker still has focus and the time
            // part is shown. Completion from the time picker, or in a date-only control, moves on
            // to the next control.
            if (dtpDate.IsFocused && ShowTime == true)
            {
                dtpTime.Focus();
            }
            else
            {
                SubSelectNextControl();
            }
        }

        private void CustomizeXDateTimePicker_DateChanged(object sender, DateChangedEventArgs e)
        {
            // Every combined change from either child is written back into the repeater's JSON
            // data.
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }

        private void CustomizeXDateTimePicker_SizeChanged(object sender, EventArgs e)
        {
            if (dtpDate.Date == new DateTime(1984, 5, 29))
            {
                dtpDate.Date = DateTime.Now;
            }
        }

        private void DtpTime_TimeChanged(object sender, TimeChangedEventArgs e)
        {
            // Pairs the unchanged current date with the old and new times, so listeners always
            // receive complete date-times.
            SubAfterDateTimeChanged(new DateTime(dtpDate.Date.Year, dtpDate.Date.Month, dtpDate.Date.Day, e.OldTime.Hours, e.OldTime.Minutes, e.OldTime.Seconds), new DateTime(dtpDate.Date.Year, dtpDate.Date.Month, dtpDate.Date.Day, e.NewTime.Hours, e.NewTime.Minutes, e.NewTime.Seconds));
        }

        private void DtpDate_DateChanged(object sender, DateChangedEventArgs e)
        {
            // Pairs the old and new dates with the unchanged current time.
            SubAfterDateTimeChanged(new DateTime(e.OldDate.Year, e.OldDate.Month, e.OldDate.Day, dtpTime.Time.Hours, dtpTime.Time.Minutes, dtpTime.Time.Seconds), new DateTime(e.NewDate.Year, e.NewDate.Month, e.NewDate.Day, dtpTime.Time.Hours, dtpTime.Time.Minutes, dtpTime.Time.Seconds));
        }
        
        private void SubAfterDateTimeChanged(DateTime dtOld, DateTime dtNew)
        {
            if (EventDateChanged != null)
            {
                EventDateChanged(this, new DateChangedEventArgs(dtOld, dtNew));
            }
        }
        public void SubClearControl()
        {
            // Goes through the FillControlValue setter and so through DateTime, which drops
            // milliseconds. By default this restores the control's creation time.
            FillControlValue = dtDefaultDate;
        }

        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }

        public void OnDateSelectCompleted()
        {
            if (EventDateSelectCompleted != null)
            {
                // Subscribers receive null instead of an EventArgs instance.
                EventDateSelectCompleted(this, null);
            }
        }

        public new bool Focus()
        {
            // Opens the date picker's popup before focusing the container itself.
            dtpDate.OnFocusPopUp();
            return base.Focus();
        }

        /// <summary>
        /// Reports the container's own focus and not that of its child pickers.
        /// </summary>
        bool InterFillControl.IsFocused => base.IsFocused;

        public event EventHandler<DateChangedEventArgs> DateChanged
        {
            add { EventDateChanged += value; }
            remove { EventDateChanged -= value; }
        }

        public bool TabStop { get => blnTabStop; set => blnTabStop = value; }
        /// <summary>
        /// Starts at -1.
        /// </summary>
        public int TabIndex { get => intTabIndex; set => intTabIndex = value; }
    }
}

/*
 * A Xamarin.Forms button that takes part in the library's form filling: its text is its field
 * value, and it carries the theme, tab order and database-field settings that every fill control
 * shares. The constructor subscribes to Clicked once. The handler calls whatever ActionOnClicked
 * holds at the moment of the click, so assigning a new action changes the behaviour without
 * subscribing again. Clearing writes "" through FillControlValue, and moving on is handed to
 * ModLibPublic.SubSelectNextControlInvoke.
 */
using System;
using System.ComponentModel;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Button that is a fill control (its value is its text) and runs ActionOnClicked when
    /// clicked, also when a completed field moves on to it.
    /// </summary>
    public class CustomizeXButton : Button, InterFillControl, InterBaseControl, InterButton, InterFontControl
    {
        #region " Private Variable "
        private ModLibVariable.EnmThemeOption enmTheme;
        /// <summary>
        /// Starts at -1, so a button whose TabIndex is never assigned reads -1.
        /// </summary>
        private int intTabIndex = -1;
        #endregion

        #region " Public Variable "
        public ModLibVariable.EnmThemeOption Theme
        {
            get
            {
                return enmTheme;
            }
            set
            {
                enmTheme = value;
                // Every assignment re-runs SubSetTheme on this button, even when the value is
                // unchanged.
                ModGenPub.SubSetTheme(this);
            }
        }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        public int TabIndex
        {
            get
            {
                return intTabIndex;
            }
            set
            {
                intTabIndex = value;
            }
        }
        /// <summary>
        /// Runs on every click; callers may add to it with +=.
        /// </summary>
        public Action<object, EventArgs> ActionOnClicked { get; set; }
        #endregion

        #region " InterFillControl "
        public bool TabSkip { get; set; }
        public bool TabStop { get; set; }
        public bool IsSQLiteField { get; set; } = true;
        [DefaultValue(0)]
        public int FillControlSeat { get; set; }
        public string DatabaseFieldName { get; set; } = "";
        public string OffLineDatabaseFieldName { get; set; } = "";
        public ModLibVariable.EnmOffLineCondition OffLineCondition { get; set; }
        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction { get; set; } = ModLibVariable.EnmOnCompletedAction.Next;
        /// <summary>
        /// The button's text; null is ignored.
        /// </summary>
        public object FillControlValue
        {
            get
            {
                // A null Text reads as "", so callers never get null from the value.
                return Text == null ? "" : Text;
            }
            set
            {
                if (value != null)
                {
                    Text = value.ToString();
                }
            }
        }
        public void SubClearControl()
        {
            // Goes through the setter, which takes "" because it is not null, so Text ends up
            // empty.
            FillControlValue = "";
        }
        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }
        #endregion

        #region " Public Constructor "
        public CustomizeXButton()
        {
            Clicked += CustomizeXButton_Clicked;
        }
        #endregion

        #region " Private Method "
        private void CustomizeXButton_Clicked(object sender, EventArgs e)
        {
            // With no action assigned, the null-conditional call makes a click do nothing. The
            // sender passed on is the one the platform gave, which is this button.
            ActionOnClicked?.Invoke(sender, e);
        }
        #endregion
    }
}

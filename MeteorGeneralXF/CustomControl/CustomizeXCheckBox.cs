/*
 * A Switch used as a true/false form field: FillControlValue reads IsToggled and writes it from a
 * bool, a string or a JSON token through Convert.ToBoolean. It skips both a plain null and a JSON
 * null. Each change of IsToggled, whether made by the user, by a fill or by SubClearControl,
 * raises Toggled. Its handler pushes the new state into the repeater JSON data through
 * ModLibPublic.SubUpdateRepeaterJsonData. Theme, tab order and field settings work as in the other
 * fill controls.
 */
using System;
using System.ComponentModel;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// On/off field; its value is IsToggled.
    /// </summary>
    public class CustomizeXCheckBox : Switch, InterFillControl, InterBaseControl
    {
        #region " Private Variable "
        private ModLibVariable.EnmThemeOption enmTheme;
        /// <summary>
        /// Starts at -1, so a switch whose TabIndex is never assigned reads -1.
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
        /// A bool, a JSON bool or "True"/"False"; null is ignored.
        /// </summary>
        public object FillControlValue
        {
            get
            {
                return IsToggled;
            }
            set
            {
                // A JSON null is a non-null JToken object, so it has to be screened on its own, or
                // Convert.ToBoolean would receive it. For strings, "true" and "false" are accepted
                // in any case; any other text throws FormatException.
                if (value != null && !(value is JToken && ((JToken)value).Type == JTokenType.Null))
                {
                    IsToggled = Convert.ToBoolean(value);
                }
            }
        }
        public void SubClearControl()
        {
            // If the switch was on, this change raises Toggled, so the cleared state also reaches
            // the repeater data.
            IsToggled = false;
        }
        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }
        #endregion

        #region " Public Constructor "
        public CustomizeXCheckBox()
        {
            Toggled += CustomizeXCheckBox_Toggled;
        }
        #endregion

        #region " Private Method "
        private void CustomizeXCheckBox_Toggled(object sender, ToggledEventArgs e)
        {
            // ---------- Update Repeater Json Data ---------
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }
        #endregion
    }
}

/*
 * A Picker bound to a JArray of row objects. Setting ItemSourceJSon rebuilds the displayed Items
 * from each row's DisplayMember and selects the default row. FillControlValue maps between
 * SelectedIndex and the ValueMember of the matching row. The array is kept as given, so row i of
 * jItemSource always pairs with item i of Items. Labels are read only while the rows are assigned,
 * but ValueMember is read on every access. Every selection change, including one caused by loading
 * rows or clearing, is pushed to the repeater JSON data by the SelectedIndexChanged handler.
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
    /// Drop-down list over JSON rows (as FntGenerateComboBoxSource builds them): each row shows
    /// its DisplayMember and holds its ValueMember. The row flagged blnIsDefault is selected when
    /// the rows are set, else the first row.
    /// </summary>
    public class CustomizeXComboBox : Picker, InterFillControl, InterBaseControl, InterComboBox
    {
        #region " Private Variable "
        private ModLibVariable.EnmThemeOption enmTheme;
        private int intTabIndex = -1;
        /// <summary>
        /// The rows exactly as last assigned, or null; its indexes line up with Items.
        /// </summary>
        private JArray jItemSource;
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
        /// <summary>
        /// These keys are read from each row. Set DisplayMember before assigning the rows, because
        /// changing it later does not relabel the items already shown.
        /// </summary>
        public string DisplayMember { get; set; } = "strDisplayMember";
        public string ValueMember { get; set; } = "lngValueMember";
        public float TextSize
        {
            // Narrows the picker's double FontSize to float for the font interface.
            get { return (float)FontSize; }
            set { FontSize = value; }
        }
        public JArray ItemSourceJSon
        {
            get
            {
                return jItemSource;
            }
            set
            {
                jItemSource = value;
                // Items are emptied before the null check, so assigning null leaves an empty list
                // with no rows behind it.
                Items.Clear();
                if (value == null)
                {
                    return;
                }
                // Defaults to the first row, or to -1 (no selection) for an empty array.
                int intDefault = value.Count > 0 ? 0 : -1;
                for (int i = 0; i < value.Count; i++)
                {
                    // A row without the display key still takes a slot, showing "", so the indexes
                    // stay aligned with the rows.
                    Items.Add(value[i][DisplayMember] == null ? "" : value[i][DisplayMember].ToString());
                    // Only a real JSON true counts; the string "true" or the number 1 does not.
                    // When several rows are flagged, the last one wins: with rows A, B (flagged)
                    // and C (flagged), intDefault ends at 2.
                    if (value[i]["blnIsDefault"] != null && value[i]["blnIsDefault"].Type == JTokenType.Boolean && (bool)value[i]["blnIsDefault"])
                    {
                        intDefault = i;
                    }
                }
                // If the index changes, SelectedIndexChanged fires, which updates the repeater
                // data.
                SelectedIndex = intDefault;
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
        /// The selected row's value, or -1 when no row is selected. Setting a value selects the
        /// row holding it (compared as text); a value no row holds leaves the selection as it is.
        /// </summary>
        public object FillControlValue
        {
            get
            {
                if (jItemSource == null || SelectedIndex < 0 || SelectedIndex >= jItemSource.Count)
                {
                    return -1;
                }
                JToken jValue = jItemSource[SelectedIndex][ValueMember];
                // A JSON value is unwrapped to its CLR value; for example, a JSON integer 5 comes
                // back as a long. Objects and arrays come back as tokens, and a row missing
                // ValueMember gives null.
                return jValue is JValue ? ((JValue)jValue).Value : jValue;
            }
            set
            {
                if (value == null || jItemSource == null)
                {
                    return;
                }
                // Starting from the current index is what keeps the selection unchanged when no
                // row matches.
                int intIndex = SelectedIndex;
                for (int i = 0; i < jItemSource.Count; i++)
                {
                    // Compared as text, so an int 5, a string "5" and a JSON 5 all match each
                    // other. With duplicate values, the first matching row wins.
                    if (jItemSource[i][ValueMember] != null && jItemSource[i][ValueMember].ToString() == value.ToString())
                    {
                        intIndex = i;
                        break;
                    }
                }
                SelectedIndex = intIndex;
            }
        }
        public void SubClearControl()
        {
            // After this, FillControlValue reads -1.
            SelectedIndex = -1;
        }
        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }
        #endregion

        #region " InterComboBox "
        public void SubFocusAndPopUp()
        {
            // Only Focus is called; nothing else is done to open the list.
            Focus();
        }
        #endregion

        #region " Public Constructor "
        public CustomizeXComboBox()
        {
            SelectedIndexChanged += CustomizeXComboBox_SelectedIndexChanged;
        }
        #endregion

        #region " Private Method "
        private void CustomizeXComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ---------- Update Repeater Json Data ---------
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }
        #endregion
    }
}

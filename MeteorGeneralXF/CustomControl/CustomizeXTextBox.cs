/*
 * Builds a horizontal StackLayout from an optional icon label, an inner CustomizeXTextBoxBase
 * entry and an optional clear button, then presents the entry as if the layout were the field. The
 * property wrappers read and write the entry directly. The entry's TextChanged, Focused, Unfocused
 * and Completed events are raised again through private delegates, so handlers see this box as
 * sender. A text change also shows or hides the clear button and updates the repeater JSON data.
 * Completion raises Completed and then calls the entry's SubInvokeFocusNext. FillControlValue and
 * SubClearControl are virtual, so a subclass can change how the text is read, written or cleared.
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
    /// Text field: an optional FontAwesome icon, the entry (CustomizeXTextBoxBase) and an
    /// optional clear button side by side. The Entry members callers use are passed on to the
    /// entry, and its events are raised with this box as sender.
    /// </summary>
    public class CustomizeXTextBox : StackLayout, InterFillControl, InterBaseControl, InterTextBox, InterFontControl
    {
        #region " Private Variable "
        private ModLibVariable.EnmThemeOption enmTheme;
        /// <summary>
        /// Starts at -1, so a box whose TabIndex is never assigned reads -1.
        /// </summary>
        private int intTabIndex = -1;
        /// <summary>
        /// Always created, but added to the layout only when the constructor gets an icon. Its
        /// fixed width of 25 keeps the entry's left edge the same for every icon.
        /// </summary>
        private CustomizeXLabel lblIcon = new CustomizeXLabel()
        {
            FontFamily = FontAwesome.FontFamily,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            WidthRequest = 25
        };
        /// <summary>
        /// FillAndExpand lets the entry take all the width the icon and the button leave.
        /// </summary>
        private CustomizeXTextBoxBase txtBase = new CustomizeXTextBoxBase()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
        /// <summary>
        /// TabSkip keeps tab order from landing on the button. It starts hidden and is added only
        /// when the constructor asks for it.
        /// </summary>
        private CustomizeXButton btnClear = new CustomizeXButton()
        {
            FontFamily = FontAwesome.FontFamily,
            Text = FontAwesome.FATimesCircle,
            BackgroundColor = Color.Transparent,
            VerticalOptions = LayoutOptions.Center,
            TabSkip = true,
            IsVisible = false
        };
        /// <summary>
        /// Fixed at construction; the text-change handler reads it to decide whether the button may
        /// appear.
        /// </summary>
        private bool blnShowClearButton;
        private event EventHandler<TextChangedEventArgs> EventTextChanged;
        private event EventHandler<FocusEventArgs> EventFocused, EventUnfocused;
        private event EventHandler EventCompleted;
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

        #region " Entry "
        public string Text
        {
            get { return txtBase.Text; }
            // A write that changes the text makes the entry raise TextChanged, so the clear
            // button, the TextChanged handlers and the repeater data all follow.
            set { txtBase.Text = value; }
        }
        public string Placeholder
        {
            get { return txtBase.Placeholder; }
            set { txtBase.Placeholder = value; }
        }
        public bool IsPassword
        {
            get { return txtBase.IsPassword; }
            set { txtBase.IsPassword = value; }
        }
        public Keyboard Keyboard
        {
            get { return txtBase.Keyboard; }
            set { txtBase.Keyboard = value; }
        }
        public TextAlignment HorizontalTextAlignment
        {
            get { return txtBase.HorizontalTextAlignment; }
            set { txtBase.HorizontalTextAlignment = value; }
        }
        public bool SelectAllWhenFocus
        {
            get { return txtBase.SelectAllWhenFocus; }
            set { txtBase.SelectAllWhenFocus = value; }
        }
        public int MaxLength
        {
            get { return txtBase.MaxLength; }
            set { txtBase.MaxLength = value; }
        }
        public Color TextColor
        {
            get { return txtBase.TextColor; }
            set { txtBase.TextColor = value; }
        }
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return txtBase.FontSize; }
            set { txtBase.FontSize = value; }
        }
        /// <summary>
        /// Declared with new: a caller holding this box as a View or VisualElement reaches only the
        /// base setter, and the entry and the clear button keep their own state.
        /// </summary>
        public new bool IsEnabled
        {
            get { return base.IsEnabled; }
            set
            {
                base.IsEnabled = value;
                txtBase.IsEnabled = value;
                btnClear.IsEnabled = value;
            }
        }
        /// <summary>
        /// Also hidden with new: focus queries and calls reach the entry only when made through a
        /// CustomizeXTextBox reference.
        /// </summary>
        public new bool IsFocused => txtBase.IsFocused;
        public new bool Focus()
        {
            return txtBase.Focus();
        }
        public new void Unfocus()
        {
            txtBase.Unfocus();
        }
        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add { EventTextChanged += value; }
            remove { EventTextChanged -= value; }
        }
        /// <summary>
        /// A handler attached through a View-typed reference goes to the layout's own event and
        /// never hears from the entry.
        /// </summary>
        public new event EventHandler<FocusEventArgs> Focused
        {
            add { EventFocused += value; }
            remove { EventFocused -= value; }
        }
        public new event EventHandler<FocusEventArgs> Unfocused
        {
            add { EventUnfocused += value; }
            remove { EventUnfocused -= value; }
        }
        public event EventHandler Completed
        {
            add { EventCompleted += value; }
            remove { EventCompleted -= value; }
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
        /// The text ("" when empty); null is ignored.
        /// </summary>
        public virtual object FillControlValue
        {
            get
            {
                // null text reads as "", so callers never get null.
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
        public virtual void SubClearControl()
        {
            // Goes through the virtual setter, so an override of FillControlValue also governs
            // clearing. The text change then hides the clear button.
            FillControlValue = "";
        }
        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }
        /// <summary>
        /// Called by the entry when it completes: focus moves on unless the box is set to do
        /// nothing on completion.
        /// </summary>
        public void SubOnFocusNext()
        {
            // Every setting other than Nothing moves focus on.
            if (InvokeCompletedAction != ModLibVariable.EnmOnCompletedAction.Nothing)
            {
                SubSelectNextControl();
            }
        }
        #endregion

        #region " Public Constructor "
        /// <summary>
        /// Defaults to no icon and no clear button.
        /// </summary>
        public CustomizeXTextBox() : this("", false)
        {
        }
        public CustomizeXTextBox(string varFAIcon, bool blnShowClearButton)
        {
            this.blnShowClearButton = blnShowClearButton;
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
            Padding = 0;
            // Added before the entry, so the icon sits at the left.
            if (!string.IsNullOrEmpty(varFAIcon))
            {
                lblIcon.Text = varFAIcon;
                Children.Add(lblIcon);
            }
            Children.Add(txtBase);
            if (blnShowClearButton)
            {
                Children.Add(btnClear);
                // The click handler is attached only when the button is in the layout.
                btnClear.Clicked += BtnClear_Clicked;
            }
            txtBase.TextChanged += TxtBase_TextChanged;
            // The lambdas replace the entry as sender with this box and pass the event arguments
            // on unchanged.
            txtBase.Focused += (s, e) => EventFocused?.Invoke(this, e);
            txtBase.Unfocused += (s, e) => EventUnfocused?.Invoke(this, e);
            txtBase.Completed += TxtBase_Completed;
        }
        #endregion

        #region " Private Method "
        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            // Clears through the virtual SubClearControl, so a subclass's clearing rule also
            // applies to the button.
            SubClearControl();
        }
        private void TxtBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear button shows only while there is text to clear.
            btnClear.IsVisible = blnShowClearButton && !string.IsNullOrEmpty(e.NewTextValue);
            // Raised after the button visibility is updated, so handlers see the button already in
            // its new state.
            EventTextChanged?.Invoke(this, e);
            // ---------- Update Repeater Json Data ---------
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }
        private void TxtBase_Completed(object sender, EventArgs e)
        {
            // Completed handlers run before SubInvokeFocusNext, so their work is done before focus
            // moves on.
            EventCompleted?.Invoke(this, e);
            txtBase.SubInvokeFocusNext();
        }
        #endregion
    }
}

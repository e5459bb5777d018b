/*
 * Custom Xamarin.Forms controls that implement the MeteorLibraryPL control interfaces: a wrapper
 * that marks a grid cell as selected with a check icon and a darker background, a settings bag for
 * grids, an icon-plus-text composite, a label that takes fill, click, progress and tab behaviour,
 * a loading overlay, a master-detail page, a message banner and a numeric text box. In the label,
 * values come in through FillControlValue, are formatted with BindFormat and written to Text. Each
 * change of Text raises the label's own TextChanged, which pushes the label into the repeater JSON
 * data. Setting Theme on any of these controls hands the control to ModGenPub.SubSetTheme to
 * restyle it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using AngleSharp;
using AngleSharp.Dom;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using static MeteorGeneralXF.Public.ModGenVariable;
using MeteorLibraryPL;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibVariable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Ties one grid cell panel to its owning grid so the cell can show selection, either as a
    /// check icon floating over its top-left corner or as a darker background, and can go back to
    /// its row colour when deselected.
    /// </summary>
    public class CustomizeXGridViewLayout
    {
        #region " Public Property "
        /// <summary>
        /// Owning grid; the check label is added to and removed from this grid's children, and its
        /// SelectedCheck, SelectedHighlight and alternate row colours decide how selection is
        /// drawn.
        /// </summary>
        private CustomizeXGridView dgvParent;
        public CustomizeXPanel Layout { get; set; }
        public View View { get; set; }
        /// <summary>
        /// Check icon shared by this cell only; it lives in the grid's children rather than inside
        /// the cell, so its position has to be kept in step with the cell by hand.
        /// </summary>
        private CustomizeXLabel lblCheck = new CustomizeXLabel()
        {
            HorizontalOptions = (LayoutOptions.Center),
            FontFamily = (FontAwesome.FontFamily),
            Text = (FontAwesome.FACheckCircle),
            TextColor = (MeteorColor.Success),
            BackgroundColor = (Color.Transparent),
            FontSize = (20),
            IsVisible = (true)
        };
        /// <summary>
        /// Zero-based row position used for the odd/even colour choice; left at -1 it counts as an
        /// even row, because (-1 + 1) % 2 is 0.
        /// </summary>
        public Int32 Index { get; set; } = -1;
        public Int32 ColumnIndex { get; set; } = -1;
        public Int32 CurrentRowNo { get; set; } = -1;
        /// <summary>
        /// Background captured at construction; it is the base for the darkened selected colour and
        /// the fallback when no alternate row colour applies.
        /// </summary>
        public Color OriginalColor { get; set; } = Color.Transparent;
        #endregion

        #region " Public Constructor "
        public CustomizeXGridViewLayout(CustomizeXGridView dgv, CustomizeXPanel ly, CustomizeXPanel view)
        {
            ly.BaseID = "pnlGridViewCell";
            Layout = ly;
            this.dgvParent = dgv;
            OriginalColor = ly.BackgroundColor;
            View = view;

            // Listens for layout moves of the cell so the floating check icon can follow it.
            Layout.PropertyChanged += Layout_PropertyChanged;
        }
        #endregion

        #region " Private Event "
        private void Layout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only vertical moves are tracked, e.g. when rows above are resized or the grid
            // scrolls its content; a horizontal move alone does not reposition the icon.
            if (e.PropertyName == "Y")
            {
                // Repositions only when the icon is showing, is attached to a parent and is not
                // already 3 units below the cell top, which avoids a layout pass on every Y
                // change.
                if (lblCheck.IsVisible && (lblCheck.Parent != null) && lblCheck.Y != Layout.Y + 3)
                {
                    // Keeps the icon's current width and height and only moves its origin to the
                    // cell's X and Y + 3.
                    AbsoluteLayout.SetLayoutBounds(lblCheck, new Rectangle(Layout.X, Layout.Y + 3, lblCheck.Width, lblCheck.Height));
                }
            }
        }
        #endregion

        #region " Public Method "
        /// <summary>
        /// Applies or removes selection; the check icon is handled when the grid has SelectedCheck
        /// on, the background when it has SelectedHighlight on, and both can apply to the same
        /// cell.
        /// </summary>
        public void SubSetSelect(bool blnIsSelected)
        {
            if (this.dgvParent != null && this.dgvParent.SelectedCheck)
            {
                if (blnIsSelected)
                {
                    // Places the icon at the cell's top-left corner, 3 units down, and RaiseChild
                    // puts it above the cell so it is not hidden behind the panel.
                    this.dgvParent.Children.Add(lblCheck, new Point(Layout.X, Layout.Y + 3));
                    this.dgvParent.RaiseChild(lblCheck);
                }
                else
                {
                    // Removes the icon only when the grid actually holds it, so deselecting a cell
                    // that was never selected does nothing here.
                    if (this.dgvParent.Children.IndexOf(lblCheck) != -1)
                    {
                        this.dgvParent.Children.Remove(lblCheck);
                    }
                }
            }
            if (this.dgvParent.SelectedHighlight)
            {
                if (blnIsSelected)
                {
                    // Darkens the original colour by keeping hue, saturation and alpha and taking
                    // 75% of the luminosity; a luminosity of 0.8 becomes 0.6.
                    Layout.BackgroundColor = Color.FromHsla(OriginalColor.Hue,
                        OriginalColor.Saturation, OriginalColor.Luminosity * 0.75, OriginalColor.A);
                }
                else if (this.dgvParent.AlternateEvenRowsColor != Color.Transparent && (Index + 1) % 2 == 0)
                {
                    Layout.BackgroundColor = dgvParent.AlternateEvenRowsColor;
                }
                else if (this.dgvParent.AlternateOddRowsColor != Color.Transparent && (Index + 1) % 2 == 1)
                {
                    Layout.BackgroundColor = dgvParent.AlternateOddRowsColor;
                }
                else if (Layout.BackgroundColor != OriginalColor)
                {
                    Layout.BackgroundColor = OriginalColor;
                }
            }
            // Recorded even when SelectedCheck is off; Layout_PropertyChanged reads this flag to
            // decide whether the icon needs moving.
            lblCheck.IsVisible = blnIsSelected;
        }
        /// <summary>
        /// Puts the check icon back on top after the cell panel was raised above it in the grid's
        /// child order.
        /// </summary>
        public void SubRaiseCheck()
        {
            if (this.dgvParent != null && this.dgvParent.SelectedCheck)
            {
                // Acts only when the icon is in the grid and sits before the cell in the children
                // list; if the cell itself is not a child its index is -1 and the test fails.
                if (this.dgvParent.Children.IndexOf(lblCheck) != -1 && this.dgvParent.Children.IndexOf(lblCheck) < this.dgvParent.Children.IndexOf(Layout))
                {
                    this.dgvParent.RaiseChild(lblCheck);
                }
            }
        }
        public override string ToString()
        {
            // Gives the panel Id and row index, e.g. "<Id>: [3]", for debugging output.
            return Layout.Id + ": [" + Index + "]";
        }

        #endregion

    }
    /// <summary>
    /// Named bag of grid options: row colours, theme, column count, spacing, padding, item template
    /// and expected width.
    /// </summary>
    public class CustomizeXGridViewSetting
    {
        #region " CustomizeXGridViewSetting "
        /// <summary>
        /// Identifies the setting; the constructor sets it from its only argument.
        /// </summary>
        public string Name { get; set; } = "";
        public Color AlternateOddRowsColor { get; set; } = Color.Transparent;
        public Color AlternateEvenRowsColor { get; set; } = Color.Transparent;
        public ModLibVariable.EnmThemeOption Theme { get; set; }
        public int MaxColumns { get; set; }
        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
        public Thickness GridPadding { get; set; } = new Thickness(0, 0, 0, 0);
        public DataTemplate ItemTemplate { get; set; }
        public double WidthExpect { get; set; }
        #endregion

        #region " Public Property "
        private List<CustomizeXButton> MenuButton { get; set; } = new List<CustomizeXButton>();
        #endregion

        #region " Public Constructor "

        public CustomizeXGridViewSetting(string varName)
        {
            this.Name = varName;
        }

        #endregion

    }
    /// <summary>
    /// Composite control that lays an icon button and a text label on top of each other in an
    /// absolute layout and forwards their properties, so callers treat the pair as one control.
    /// </summary>
    public class CustomizeXIconText : CustomizeXAbsoluteLayout
    {
        #region " Public Property "
        public string IconFontFamily
        {
            get
            {
                return btnIcon.FontFamily;
            }
            set
            {
                btnIcon.FontFamily = value;
            }
        }
        public ImageSource ImageSource
        {
            get
            {
                return btnIcon.ImageSource;
            }
            set
            {
                btnIcon.ImageSource = value;
            }
        }
        public string BindFormat
        {
            get
            {
                return lblIconText.BindFormat;
            }
            set
            {
                lblIconText.BindFormat = value;
            }
        }
        /// <summary>
        /// Hides the base IsEnabled so that disabling the composite also disables the icon button;
        /// code that holds the control through a base-class reference sets only the base value.
        /// </summary>
        public new bool IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                base.IsEnabled = value;
                btnIcon.IsEnabled = value;
            }
        }
        #endregion

        #region " Public Event "
        /// <summary>
        /// Subscribers are attached straight to the inner label's custom TextChanged, so they fire
        /// whenever the label's Text setter changes the text.
        /// </summary>
        public new event EventHandler<TextChangedEventArgs> TextChanged
        {
            add
            {
                lblIconText.TextChanged += value;
            }
            remove
            {
                lblIconText.TextChanged -= value;
            }
        }
        #endregion

        #region " Public Property "
        public string IconText
        {
            get
            {
                if (btnIcon.Text == null)
                {
                    return "";
                }
                return btnIcon.Text;
            }
            set
            {
                // Goes through the button's FillControlValue rather than Text, so the button's own
                // fill handling applies to the icon glyph.
                btnIcon.FillControlValue = value;
            }
        }
        public Color IconTextColor
        {
            get
            {
                return btnIcon.TextColor;
            }
            set
            {
                btnIcon.TextColor = value;
            }
        }
        public double IconFontSize
        {
            get
            {
                return btnIcon.FontSize;
            }
            set
            {
                btnIcon.FontSize = value;
            }
        }
        public string Text
        {
            get
            {
                if (lblIconText.Text == null)
                {
                    return "";
                }
                return lblIconText.Text;
            }
            set
            {
                // Goes through the label's FillControlValue, so a null is ignored and the label's
                // BindFormat is applied before the text is shown.
                lblIconText.FillControlValue = value;
            }
        }
        public Color TextBackgroundColor
        {
            get
            {
                return lblIconText.BackgroundColor;
            }
            set
            {
                lblIconText.BackgroundColor = value;
            }
        }
        public Action<object, EventArgs> ActionOnClicked
        {
            get
            {
                return btnIcon.ActionOnClicked;
            }
            set
            {
                btnIcon.ActionOnClicked = value;
            }
        }
        /// <summary>
        /// Caption drawn over the icon, centred, white and slightly transparent.
        /// </summary>
        private CustomizeXLabel lblIconText = new CustomizeXLabel()
        {
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = (Color.White),
            FontSize = (15),
            Opacity = 0.8,
        };
        /// <summary>
        /// Icon button using the FontAwesome font by default, so IconText is expected to be a glyph
        /// string.
        /// </summary>
        private CustomizeXButton btnIcon = new CustomizeXButton()
        {
            VerticalOptions = (LayoutOptions.Center),
            HorizontalOptions = (LayoutOptions.End),
            BackgroundColor = (Color.Transparent),
            FontFamily = (MeteorGeneralXF.Public.FontAwesome.FontFamily)
        };

        #endregion

        #region " Public Constructor "

        public CustomizeXIconText()
        {
            this.Children.Add(btnIcon);
            // Before the first layout pass Width and Height are -1, which AbsoluteLayout treats as
            // auto-size, so the button is placed at the origin at its natural size.
            AbsoluteLayout.SetLayoutBounds(btnIcon, new Rectangle(0, 0, btnIcon.Width, btnIcon.Height));

            // On iOS the label, which is added after the button and so lies on top of it, is made
            // input-transparent so taps pass through to the button; on Android the button is
            // marked to receive input.
            Device.OnPlatform(iOS: () =>
            {
                lblIconText.InputTransparent = true;
            }, Android: () =>
            {
                btnIcon.InputTransparent = false;
            });

            this.Children.Add(lblIconText);
            // The label shares the button's origin and is also auto-sized, so the caption overlaps
            // the icon.
            AbsoluteLayout.SetLayoutBounds(lblIconText, new Rectangle(0, 0, lblIconText.Width, lblIconText.Height));
        }

        #endregion

        #region " Public Method "
        /// <summary>
        /// Forwards to the button, which is the only part of the composite that takes part in tab
        /// navigation.
        /// </summary>
        public bool TabSkip
        {
            get
            {
                return btnIcon.TabSkip;
            }
            set
            {
                btnIcon.TabSkip = value;
            }
        }
        #endregion

    }
    /// <summary>
    /// Label that takes part in the library's form handling: it can be filled from a value with a
    /// format, cleared, clicked, shown as progress text, themed and placed in tab order.
    /// </summary>
    public class CustomizeXLabel : Label, InterFillControl, InterProgressControl, InterBaseControl, InterClickControl, InterFontControl
    {

        #region " CustomizeXLabel "
        /// <summary>
        /// Field name used for offline storage, separate from DatabaseFieldName.
        /// </summary>
        public string OffLineDatabaseFieldName { get; set; } = "";
        public bool IsSQLiteField { get; set; } = true;
        private string varDatabaseFieldName = "";
        /// <summary>
        /// Last raw value given to FillControlValue, as a string, before BindFormat is applied.
        /// </summary>
        private string varOriginalValue = "";
        /// <summary>
        /// Raw value held before the latest FillControlValue; it is passed as the old text in
        /// TextChanged.
        /// </summary>
        private string varOldText = "";
        private ModLibVariable.EnmThemeOption enmTheme;

        private string varBindFormat = "";
        private int intFillControlSeat;
        /// <summary>
        /// Start of a press, kept through PointStart for the library's click handling; (-1, -1)
        /// means no press has been recorded.
        /// </summary>
        private Point pStart = new Point(-1, -1);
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
                // Applies the theme right away each time the value is set, even when it is the
                // same theme.
                ModGenPub.SubSetTheme(this);
            }
        }
        public new Color TextColor
        {
            get
            {
                return base.TextColor;
            }
            set
            {
                // Skips the assignment when the colour is unchanged.
                if (value != base.TextColor)
                {
                    base.TextColor = value;
                }
            }
        }
        public ModLibVariable.EnmOffLineCondition OffLineCondition { get; set; }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        #endregion

        #region " InterTouchOutSideControl "
        /// <summary>
        /// Lets the library check whether anyone listens before it sends touch-outside
        /// notifications.
        /// </summary>
        public bool HaveTouchOutSideEvent
        {
            get
            {
                return TouchOutSideEvent != null;
            }
        }
        private event EventHandler TouchOutSideEvent;
        public event EventHandler TouchOutSide
        {
            add
            {
                // Each subscription also notifies ModLibPublic.SubOnCustomEventAdded, which is
                // told about this control once per handler added.
                TouchOutSideEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                TouchOutSideEvent -= value;
            }
        }
        public void OnTouchOutSide()
        {
            // Raised by library code when a touch lands outside this control; does nothing when
            // there are no handlers.
            if (TouchOutSideEvent != null)
                TouchOutSideEvent.Invoke(this, new EventArgs());
        }
        #endregion

        #region " InterFontControl "

        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public new double FontSize
        {
            get
            {
                return base.FontSize;
            }
            set
            {
                base.FontSize = value;
            }
        }
        public bool Underline { get; set; }
        public bool StrikeThrough { get; set; }
        #endregion

        #region " InterClickControl "
        /// <summary>
        /// Backing delegate for Clicked; kept private so HaveClickEvent and OnClicked can test and
        /// invoke it.
        /// </summary>
        private event ModLibVariable.ClickedEventHandler ClickedEvent;
        public bool HaveClickEvent
        {
            get
            {
                return ClickedEvent != null;
            }
        }
        public Point PointStart
        {
            get
            {
                return pStart;
            }

            set
            {
                pStart = value;
            }
        }
        #endregion

        #region " InterProgressControl "
        private event ModLibVariable.ProgressChangedEvenHandler EventProgressChanged;
        private event EventHandler<TextChangedEventArgs> EventTextChanged;
        #endregion

        #region " Interface "
        /// <summary>
        /// Labels start out of tab order: no tab stop, index -1 and skipped by next-control
        /// navigation.
        /// </summary>
        private bool blnTabStop = false;
        private int intTabIndex = -1;
        private bool blnTabSkip = true;
        private ModLibVariable.EnmOnCompletedAction enmInvokeCompletedAction;
        public bool TabStop
        {
            get
            {
                return blnTabStop;
            }
            set
            {
                blnTabStop = value;
            }
        }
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
        public bool TabSkip
        {
            get
            {
                return blnTabSkip;
            }
            set
            {
                blnTabSkip = value;
            }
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
        #endregion

        #region " Public Event "
        /// <summary>
        /// Hides the base member and keeps its own delegate, which SubRaiseProgressChanged invokes.
        /// </summary>
        public new event ModLibVariable.ProgressChangedEvenHandler ProgressChanged
        {
            add
            {
                EventProgressChanged += value;
            }
            remove
            {
                EventProgressChanged -= value;
            }
        }
        /// <summary>
        /// Custom event raised by the Text setter below, not by the base label.
        /// </summary>
        public new event EventHandler<TextChangedEventArgs> TextChanged
        {
            add
            {
                EventTextChanged += value;
            }
            remove
            {
                EventTextChanged -= value;
            }
        }
        public event ModLibVariable.ClickedEventHandler Clicked
        {
            add
            {
                // Like TouchOutSide, each added handler is also reported to
                // ModLibPublic.SubOnCustomEventAdded.
                ClickedEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                ClickedEvent -= value;
            }
        }
        #endregion

        #region " Public Property "
        /// <summary>
        /// Composite format applied to filled values, e.g. "{0:N2}"; an empty string means the
        /// value is shown with ToString.
        /// </summary>
        public string BindFormat
        {
            get
            {
                return varBindFormat;
            }
            set
            {
                varBindFormat = value;
            }
        }
        [DefaultValue(0)]
        public Int32 FillControlSeat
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
        /// <summary>
        /// The getter turns a null base text into an empty string, so callers can compare with ""
        /// without a null check.
        /// </summary>
        public new string Text
        {
            get
            {
                if (base.Text == null)
                {
                    return "";
                }
                return base.Text;
            }
            set
            {
                // TextChanged fires only when the text really changes, so assigning the same text
                // does not trigger a repeater JSON update.
                if (value != base.Text)
                {
                    base.Text = value;
                    if (EventTextChanged != null)
                    {
                        // The old text passed is the raw value before the latest FillControlValue,
                        // so after setting Text directly it may not match the text that was on
                        // screen.
                        EventTextChanged.Invoke(this, new TextChangedEventArgs(varOldText, value));
                    }
                }
            }
        }
        public string DatabaseFieldName
        {
            get
            {
                return varDatabaseFieldName;
            }
            set
            {
                varDatabaseFieldName = value;
            }
        }
        /// <summary>
        /// The getter returns the unformatted value; with BindFormat "{0:N2}" and a value of 3 the
        /// getter gives "3" while Text shows "3.00".
        /// </summary>
        public object FillControlValue
        {
            get
            {
                return varOriginalValue;
            }
            set
            {
                // A null value leaves the old value, the text and the old-text record untouched.
                if (value != null)
                {
                    // The order matters: the old value is saved before being overwritten, and both
                    // are set before the text is written, so TextChanged handlers see the updated
                    // FillControlValue.
                    varOldText = varOriginalValue;
                    varOriginalValue = value.ToString();
                    SubSetFillControlValue(value);
                }
            }
        }
        #endregion

        #region " Public Constructor "

        public CustomizeXLabel()
        {
            // The label subscribes to its own events, so progress updates become text and every
            // text change updates repeater JSON data.
            ProgressChanged += CustomizeXLabel_ProgressChanged;
            TextChanged += CustomizeXLabel_TextChanged;
        }

        #endregion

        #region " Public Method "
        /// <summary>
        /// Raises ProgressChanged with i as the percentage and cls as the user state; the
        /// constructor's own subscription is what turns this into text.
        /// </summary>
        public void SubRaiseProgressChanged(clsProgressState cls, int i)
        {
            EventProgressChanged(this, new ProgressChangedEventArgs(i, cls));
        }
        private void CustomizeXLabel_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is clsProgressState)
            {
                // Builds two lines of text from the user state; the "Percent" line shows the
                // state's Text, not the numeric percentage, and goes through FillControlValue so
                // BindFormat also applies.
                FillControlValue = "Action : " + e.UserState + "\n" + "Percent : " + ((clsProgressState)e.UserState).Text;
            }
        }
        public void SubClearControl()
        {
            // Clearing fills an empty string, so FillControlValue reads "" afterwards and, if
            // BindFormat is set, the format is applied to the empty string.
            FillControlValue = "";
        }
        /// <summary>
        /// Part of the fill-control contract; a label does nothing when asked to move focus on.
        /// </summary>
        public void SubSelectNextControl()
        {

        }
        /// <summary>
        /// Runs for every text change made through the Text setter, including fills and clears.
        /// </summary>
        private void CustomizeXLabel_TextChanged(object sender, TextChangedEventArgs e)
        {
            // ---------- Update Repeater Json Data ---------
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }
        #endregion

        #region " Private Method "
        private void SubSetFillControlValue(object value)
        {
            // An empty BindFormat shows the value's ToString; otherwise string.Format puts the
            // value into the format's first placeholder.
            this.Text = varBindFormat == "" ? value.ToString() : string.Format(this.BindFormat, value);
        }
        #endregion

        #region " InterClickControl "

        /// <summary>
        /// Called by the library's click handling; intSameObject is passed through unchanged in the
        /// ClickedEventArgs.
        /// </summary>
        public void OnClicked(int intSameObject)
        {
            if (this.ClickedEvent != null)
            {
                ClickedEvent.Invoke(this, new MeteorLibraryPL.Public.ClickedEventArgs(intSameObject));
            }

        }
        /// <summary>
        /// Time stamp of the press, set and read by the library's click handling to time the click.
        /// </summary>
        public Int64 StartClickTime { get; set; }

        /// <summary>
        /// Explicit interface members that map the fill-control contract onto the base Label's
        /// state and focus.
        /// </summary>
        bool InterFillControl.IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }

            set
            {
                base.IsEnabled = value;
            }
        }

        bool InterFillControl.IsFocused
        {
            get
            {
                return base.IsFocused;
            }
        }

        bool InterFillControl.Focus()
        {
            return base.Focus();
        }
        #endregion

    }
    /// <summary>
    /// Frame that carries a Url and a theme and fills the base control contract.
    /// </summary>
    public class CustomizeXLikeView : Frame, InterBaseControl
    {
        #region " Private Variable "

        private ModLibVariable.EnmThemeOption enmTheme;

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
                // Applies the theme at once on every assignment.
                ModGenPub.SubSetTheme(this);
            }
        }
        #endregion

        #region " Public Property "
        public string Url { get; set; }
        #endregion

        #region " Interface "
        public string BaseClass { get; set; }
        public string BaseID { get; set; }
        public int TabIndex { get; set; }
        #endregion

        #region " Public Constructor "

        /// <summary>
        /// The Url is only stored; nothing in this class reads it.
        /// </summary>
        public CustomizeXLikeView(string varUrl)
        {
            this.Url = varUrl;
        }

        #endregion

    }
    /// <summary>
    /// Loading panel with a spinning indicator and caption in the middle and a progress bar below.
    /// </summary>
    public class CustomizeXLoading : CustomizeXPanel
    {
        #region " Private Property "
        private int intLoadingPercent;
        #endregion

        #region " Public Property "

        public string Text
        {
            get
            {
                return lblText.Text;
            }
            set
            {
                lblText.Text = value;
            }
        }
        /// <summary>
        /// Takes a percentage from 0 to 100 and updates the bar only when the value changes; 45
        /// becomes a bar progress of 0.45.
        /// </summary>
        public int LoadingPercent
        {
            get
            {
                return intLoadingPercent;
            }
            set
            {
                if (intLoadingPercent != value)
                {
                    // Divides by 100.0 so the result is a double; whole-number division would give
                    // 0 for every value below 100.
                    SubSetLoadingBar(value / 100.0);
                    intLoadingPercent = value;
                }
            }
        }

        #endregion

        #region " CustomizeXLoading "
        /// <summary>
        /// Caption under the spinner, set through Text.
        /// </summary>
        private CustomizeXLabel lblText = new CustomizeXLabel()
        {
            FontSize = 16,
            TextColor = (Color.Black),
            HorizontalTextAlignment = TextAlignment.Center,
            HorizontalOptions = (LayoutOptions.Center),
            VerticalOptions = (LayoutOptions.Center),
            VerticalTextAlignment = TextAlignment.Center
        };
        private CustomizeXPanel pnlLoadingLabel = new CustomizeXPanel()
        {
            Orientation = (StackOrientation.Horizontal),
            HorizontalOptions = (LayoutOptions.FillAndExpand),
            VerticalOptions = LayoutOptions.FillAndExpand,
            Padding = (0),
            Spacing = (0)
        };
        private ProgressBar pbLoading = new ProgressBar()
        {
            Progress = (0),
            HorizontalOptions = (LayoutOptions.FillAndExpand)
        };
        private CustomizeXPanel pnlLoadingBarAndText = new CustomizeXPanel()
        {
            Orientation = (StackOrientation.Vertical),
            VerticalOptions = (LayoutOptions.Center),
            HorizontalOptions = (LayoutOptions.Center)
        };
        /// <summary>
        /// Starts spinning as soon as it is created and is not stopped in this class.
        /// </summary>
        private ActivityIndicator aiLoading = new ActivityIndicator()
        {
            IsRunning = (true),
        };
        #endregion

        #region " Public Constructor "
        public CustomizeXLoading()
        {
            this.VerticalOptions = (LayoutOptions.Fill);
            this.HorizontalOptions = (LayoutOptions.Fill);
            // The spinner comes before the caption, so the caption sits under the spinner in the
            // centred vertical panel.
            pnlLoadingBarAndText.Children.Add(aiLoading);
            pnlLoadingBarAndText.Children.Add(lblText);
            this.BackgroundColor = (Color.White);
            pnlLoadingLabel.Children.Add(pbLoading);
            // The centred spinner block is added first and the full-width progress bar row second.
            this.Children.Add(pnlLoadingBarAndText);
            this.Children.Add(pnlLoadingLabel);
        }
        #endregion

        #region " Private Method "
        private void SubSetLoadingBar(double dblProgress)
        {
            try
            {
                // A progress of exactly zero is raised to 0.01 so a thin piece of the bar is still
                // shown.
                if (dblProgress == 0.0)
                {
                    dblProgress = 0.01;
                }
                pbLoading.Progress = dblProgress;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
    /// <summary>
    /// Master-detail page that calls an optional AppearingAction each time the page appears and
    /// exposes IsPresented for the library's interface.
    /// </summary>
    public class CustomizeXMasterDetailPage : MasterDetailPage, InterMasterDetailPage
    {
        #region " Public variable "
        private Action<Object, EventArgs> acAppearring;
        public Action<Object, EventArgs> AppearingAction
        {
            get
            {
                return acAppearring;
            }
            set
            {
                acAppearring = value;
            }
        }
        #endregion

        #region " Public Constructor "

        public CustomizeXMasterDetailPage()
        {
            // Hooked once in the constructor, so the action is run on each Appearing of the page.
            this.Appearing += CustomizeXMasterDetailPage_Appearing;
        }
        #endregion

        #region " Private Even "
        private void CustomizeXMasterDetailPage_Appearing(object sender, EventArgs e)
        {
            // With no action set, appearing does nothing extra.
            if (AppearingAction != null)
            {
                AppearingAction(sender, e);
            }
        }

        /// <summary>
        /// Hides the base property only to pass straight through to it, so the interface sees the
        /// same value.
        /// </summary>
        public new bool IsPresented
        {
            get
            {
                return base.IsPresented;
            }
            set
            {
                base.IsPresented = value;
            }
        }
        #endregion

    }
    /// <summary>
    /// Menu item type with no behaviour of its own beyond MenuItem.
    /// </summary>
    public class CustomizeXMenuItem : MenuItem
    {
        #region " Public Constructor "

        public CustomizeXMenuItem()
        {
        }
        #endregion
    }
    /// <summary>
    /// Message banner with a bold subject, a message line and a close button, coloured by message
    /// type and raised above the page's other content when shown.
    /// </summary>
    public class CustomizeXMessage : CustomizeXPanel, InterMessageControl
    {
        #region " Private Variable "
        private CustomizeXLabel lblSubject;
        private CustomizeXLabel lblMessage;
        private CustomizeXButton btnClose;
        private CustomizeXContentPage pgMain;
        /// <summary>
        /// Background colours indexed by message type value: 0 ControlField, 1 Primary, 2 Info, 3
        /// Warning, 4 Danger, 5 Success.
        /// </summary>
        private ObservableCollection<Color> clrMsgType;

        /// <summary>
        /// Records whether the banner is meant to be showing; it is set when a message is set and
        /// cleared by the close button.
        /// </summary>
        private bool blnIsMessageShouldAppear = false;

        #endregion

        #region " Public Variable "
        public bool MessageShouldAppear
        {
            get
            {
                return blnIsMessageShouldAppear;
            }
        }
        #endregion

        #region " Public Constructor "

        public CustomizeXMessage()
        {
            this.BackgroundColor = (Color.Transparent);
            this.Orientation = (StackOrientation.Horizontal);
            // 15 units of padding on the left and right and 15 on the top and bottom.
            this.Padding = new Thickness(15, 15);

            lblSubject = new CustomizeXLabel()
            {
                Text = (""),
                TextColor = (Color.White),
                FontAttributes = FontAttributes.Bold
            };
            lblMessage = new CustomizeXLabel()
            {
                Text = (""),
                TextColor = (Color.White)
            };
            btnClose = new CustomizeXButton()
            {
                HorizontalOptions = (LayoutOptions.End),
                BackgroundColor = (Color.Transparent),
                FontFamily = (FontAwesome.FontFamily),
                Text = (FontAwesome.FATimes),
                TextColor = (Color.White),
                FontSize = (20),
                TabSkip = (true)
            };
            // Closing only hides the banner and clears the flag; the subject and message text are
            // kept for the next show.
            btnClose.Clicked += BtnClose_Clicked;

            clrMsgType = new ObservableCollection<Color>()
            {
                MeteorColor.ControlField,
                MeteorColor.Primary,
                MeteorColor.Info,
                MeteorColor.Warning,
                MeteorColor.Danger,
                MeteorColor.Success
            };

            // Subject and message are stacked in a panel that expands, which pushes the close
            // button to the right edge.
            this.Children.Add(new CustomizeXPanel()
            {
                Orientation = (StackOrientation.Vertical),
                HorizontalOptions = (LayoutOptions.FillAndExpand),
                Children =
                {
                        lblSubject,
                        lblMessage
                }
            });
            this.Children.Add(btnClose);
        }

        #endregion

        #region " Private Method "
        /// <summary>
        /// Shared by the close button and SubCloseMessage; neither sender nor event args are read,
        /// so a null argument is accepted.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            blnIsMessageShouldAppear = false;
        }
        #endregion

        #region " Public Method "
        public void SubCloseMessage()
        {
            // Closes through the same path as a button tap, so both ways leave the same state.
            BtnClose_Clicked(this.btnClose, null);
        }
        /// <summary>
        /// Fills and shows the banner; the message type is converted to an int and used as an index
        /// into the colour list, so only values 0 to 5 have a colour.
        /// </summary>
        public void SubSetMessage(string varSubject, string varMessage, ModLibVariable.EnmMessageType enmMsgType, bool blnScrollToControl)
        {
            // Looks up the main page for this control and stores it in pgMain through the ref
            // argument.
            ModGenPub.SubFindMainPage(ref this.pgMain, this);

            lblSubject.Text = varSubject;
            lblMessage.Text = varMessage;
            BackgroundColor = (clrMsgType[(Int32)enmMsgType]);

            // Set before the page layout is forced, so the flag is already true during that layout
            // pass.
            blnIsMessageShouldAppear = true;
            if (ModGenPub.ParentPage(this) != null)
            {
                // The page's MainLayout is cast to CustomizeXRelativeLayout; a layout of any other
                // type throws InvalidCastException here.
                CustomizeXRelativeLayout ly = (CustomizeXRelativeLayout)ModGenPub.ParentPage(this).MainLayout;

                // Forces a layout so the banner's place is worked out again, then raises it above
                // its siblings when it is a direct child of that layout.
                ly.ForceLayout();
                if (ly.Children.IndexOf(this) != -1)
                {
                    ly.RaiseChild(this);
                }
            }
            this.IsVisible = true;
        }
        /// <summary>
        /// Shows the banner with its current text and colour and brings it to the front without
        /// changing MessageShouldAppear.
        /// </summary>
        public void SubShowMessageBox()
        {
            this.IsVisible = true;
            if (ModGenPub.ParentPage(this) != null)
            {
                // The layout is forced and the banner raised only when both the parent page and
                // its MainLayout exist; the banner is made visible either way.
                if (ModGenPub.ParentPage(this).MainLayout != null)
                {
                    ((CustomizeXRelativeLayout)ModGenPub.ParentPage(this).MainLayout).ForceLayout();
                    ((CustomizeXRelativeLayout)ModGenPub.ParentPage(this).MainLayout).RaiseChild(this);
                }
            }
        }
        #endregion

    }
    /// <summary>
    /// Panel type kept for navigation bars, with no behaviour of its own.
    /// </summary>
    internal class CustomizeXNavigationBar : CustomizeXPanel
    {
        #region " Public Constructor "
        public CustomizeXNavigationBar()
        {
        }
        #endregion

    }
    /// <summary>
    /// Text box for numbers: it shows a numeric keyboard, rounds to DecimalPlaces, limits the value
    /// to Min and Max when focus leaves and formats the text with optional group separators.
    /// </summary>
    public class CustomizeXNumericUpDown : CustomizeXTextBox, InterBaseControl
    {

        #region " Public Property "
        /// <summary>
        /// Adds group separators to the formatted text, e.g. 1234 with no decimals shown as 1,234
        /// in a culture that groups with commas.
        /// </summary>
        public bool ShowThousandSeperators { get; set; } = false;
        /// <summary>
        /// When true, an empty box is filled with a formatted zero on leaving; when false, an empty
        /// box stays empty.
        /// </summary>
        public bool NullToZeroWhenLeave { get; set; }
        public int DecimalPlaces { get; set; } = 0;
        public new String Text
        {
            get
            {
                if (base.Text == null)
                {
                    // A null base text reads as "0", so a box that has never been set counts as
                    // holding zero.
                    return "0";
                }
                return base.Text;
            }

            set
            {
                base.Text = value;
            }
        }
        /// <summary>
        /// Parses Text with the current culture; text that does not parse gives 0, and grouped text
        /// such as "1,234" parses because double parsing allows group separators by default.
        /// </summary>
        public double NumericValue
        {
            get
            {
                double dblTemp = 0;
                double.TryParse(Text, out dblTemp);
                if (DecimalPlaces > 0)
                {
                    // Rounds to the set number of decimals with Math.Round's default
                    // midpoint-to-even rule; 2.345 with 2 places gives 2.34 or 2.35 depending on
                    // how the double is stored.
                    return Math.Round(dblTemp, DecimalPlaces);
                }
                else
                {
                    // With no decimals the value is rounded to a whole number, half to even, so
                    // 2.5 gives 2 and 3.5 gives 4.
                    return Math.Round(dblTemp);
                }
            }
        }
        public override object FillControlValue
        {
            get
            {
                // With no decimals the value is returned as an int cast from the rounded double;
                // otherwise the rounded double itself.
                if (DecimalPlaces == 0)
                {
                    return (int)NumericValue;
                }
                return NumericValue;
            }

            set
            {
                // The value is converted to a string and reformatted, so a fill of 1234.5 with two
                // decimals and separators shows 1,234.50.
                this.Text = SubFormat(value.ToString());
            }
        }
        /// <summary>
        /// The limits default to the full double range, so no clamping happens until they are set.
        /// </summary>
        public Double Min { get; set; } = Double.MinValue;
        public Double Max { get; set; } = Double.MaxValue;
        #endregion

        #region " Public Constructor "

        public CustomizeXNumericUpDown()
        {
            // Both constructors set the numeric keyboard and the leave handler, so range checks
            // and formatting run whichever constructor is used.
            Keyboard = Keyboard.Numeric;
            Unfocused += CustomizeXNumericUpDown_Unfocused;
        }
        public CustomizeXNumericUpDown(String varFAIcon, Boolean blnShowClearButton) : base(varFAIcon, blnShowClearButton)
        {
            Keyboard = Keyboard.Numeric;
            Unfocused += CustomizeXNumericUpDown_Unfocused;
        }
        #endregion

        #region " Public Method "

        public override void SubClearControl()
        {
            // Clearing fills a formatted zero rather than an empty string, e.g. 0.00 with two
            // decimal places.
            this.FillControlValue = 0;
        }
        #endregion

        #region " Private Method "
        private void CustomizeXNumericUpDown_Unfocused(object sender, FocusEventArgs e)
        {
            // Starts from the rounded value, so the limits are checked against the value after
            // rounding.
            var tempVal = NumericValue;

            // An empty box is left as it is unless NullToZeroWhenLeave is set, in which case it
            // becomes a formatted zero.
            if (NullToZeroWhenLeave || Text != "")
            {
                // Clamps into the range; with Min 0 and Max 100, typing 150 becomes 100 and typing
                // -5 becomes 0.
                if (NumericValue < Min)
                {
                    tempVal = Min;
                }
                else if (NumericValue > Max)
                {
                    tempVal = Max;
                }
                // The text is rewritten even when the value was already in range, so typed input
                // is normalised to the display format on each leave.
                this.Text = SubFormat(tempVal.ToString());
            }
        }
        /// <summary>
        /// Builds a custom numeric format from DecimalPlaces and ShowThousandSeperators; input that
        /// does not parse is formatted as 0.
        /// </summary>
        protected virtual String SubFormat(String varVal)
        {
            Double dblTemp = 0;
            // Parsing with the current culture lets grouped text produced by an earlier format be
            // read back.
            Double.TryParse(varVal, out dblTemp);
            if (DecimalPlaces > 0)
            {
                String varDicimalPlace = "";

                // Makes one "0" per decimal place, so DecimalPlaces 3 gives "000" and a fractional
                // part of exactly three digits.
                for (int i = 0; i < DecimalPlaces; i++)
                {
                    varDicimalPlace += "0";
                }
                // With separators, values of 10 or more use "0,0.<zeros>" and smaller ones,
                // negatives included, use ",0.<zeros>"; without separators it is "0.<zeros>", so
                // 3.14159 with two places shows 3.14.
                return dblTemp.ToString((ShowThousandSeperators == true ? (dblTemp >= 10 ? "0," : ",") : "") + "0." + varDicimalPlace);

            }
            else
            {
                if (ShowThousandSeperators == false)
                {
                    // No decimals and no separators: plain ToString, which keeps whatever fraction
                    // the parsed value has.
                    return dblTemp.ToString();
                }
                else
                {
                    // Values of 10 or more use the format "0,0" and smaller ones, negatives
                    // included, use ",0".
                    return dblTemp.ToString((dblTemp >= 10 ? "0" : "") + ",0");
                }
            }
        }
        #endregion
    }
}

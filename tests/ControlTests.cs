/*
 * Tests the control library on its own, without the running app. It covers building JSON from form
 * panels and filling panels back, label formats, numeric rounding, combo selection, banner
 * colours, dialogs, page tokens and theme variables. Work that needs the UI thread runs through
 * OnLoop. OnLoop starts Forms, registers a device that does nothing when none is registered, and
 * blocks until the main loop returns a result. Each test sets the shared state it depends on, such
 * as the current culture, the user info or the theme variables. The theme test puts the old values
 * back in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace Tests
{
    // The control library's field, banner, dialog and theme jobs the pages rest on.
    public class ControlTests
    {
        // Device calls the controls make (custom events) do nothing here unless the app's device is loaded.
        public class NoDevice : DispatchProxy
        {
            /// <summary>
            /// Value-type results get their default and everything else gets null. For example, a
            /// bool call returns false and a void or string call returns null.
            /// </summary>
            protected override object Invoke(MethodInfo m, object[] args) => m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
        }

        private static T OnLoop<T>(Func<T> fn)
        {
            // Forms has to be started before controls are built or used on the loop.
            Forms.Init(null, null);
            // The device is registered only once, and later calls find the one already there.
            if (DependencyService.Get<InterDevice>() == null)
                DependencyService.RegisterSingleton(DispatchProxy.Create<InterDevice, NoDevice>());
            MainLoop.EnsureStarted();
            // Result blocks the test thread until fn has run on the loop. An exception from fn
            // comes back wrapped in an AggregateException.
            return MainLoop.InvokeAsync(fn).Result;
        }

        [Fact]
        public async Task FormFieldsPostUnderNearestTableNameFillBackAndClear()
        {
            // The invariant culture fixes the number formats the expected values depend on.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var txtName = ModGenPub.FntBuildFormTextBox("Name", "varUserNm", "Ann");
            // 41.6 on a numeric box with no decimal places is posted as 42.
            var numAge = ModGenPub.FntBuildStandardControlField<CustomizeXNumericUpDown>(null, "intAge", 41.6);
            var chkDriver = ModGenPub.FntBuildStandardControlField<CustomizeXCheckBox>(null, "blnIsDriver", true);
            var cmbCountry = ModGenPub.FntBuildStandardControlField<CustomizeXComboBox>(null, "intCountry");
            // The default index 1 selects the row with value 20, which the posted JSON shows.
            cmbCountry.ItemSourceJSon = ModLibPublic.FntGenerateComboBoxSource(new List<string> { "MY", "SG" }, new List<object> { 10, 20 }, 1);
            // This box sits under the "Extra" panel, so it posts there. The unnamed text box
            // beside it has no field name and is left out of the JSON.
            var numStamp = new CustomizeXNumericUpDown { DatabaseFieldName = "intTimeStamp", FillControlValue = 7 };
            var pnlForm = new CustomizeXPanel
            {
                Children =
                {
                    ModGenPub.FntBuildGroupPanel("Info", ModGenPub.FntBuildGroupBodyPanel(new List<View> { txtName,
                        ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAUser, "Age", numAge), chkDriver, cmbCountry }), "InsertUpdate"),
                    new CustomizeXPanel { JsonPostDataTableName = "Extra", Children = { numStamp, new CustomizeXTextBox { FillControlValue = "unnamed" } } }
                }
            };

            var j = new JArray();
            // Fields post under the table name of their nearest panel with one, and the number 1
            // is added to that name: InsertUpdate1 and Extra1.
            ModLibPublic.SubBuildJson(ref j, 1, pnlForm);
            var expected = JArray.Parse("[{'InsertUpdate1':[{'varUserNm':'Ann','intAge':42,'blnIsDriver':true,'intCountry':20}]},{'Extra1':[{'intTimeStamp':7}]}]");
            Assert.True(JToken.DeepEquals(expected, j), j.ToString());

            var filled = new TaskCompletionSource<bool>();
            // SubFillControl finishes through its callback, which completes the task the test
            // awaits.
            OnLoop(() => { ModLibPublic.SubFillControl(JObject.Parse("{'varUserNm':'Bob','intAge':3,'blnIsDriver':false,'intCountry':10}"), null, () => filled.SetResult(true), pnlForm); return 0; });
            await filled.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // intCountry comes back as a long, 10L. The time stamp keeps 7 because the filled JSON
            // has no intTimeStamp field.
            Assert.Equal(("Bob", (object)3, (object)false, (object)10L, (object)7), (txtName.Text, numAge.FillControlValue, chkDriver.FillControlValue, cmbCountry.FillControlValue, numStamp.FillControlValue));

            // Clearing leaves the text empty, the numeric box showing "0", the check box off and
            // the combo with no row, which reads as -1.
            ModLibPublic.SubClearControls(pnlForm);
            Assert.Equal(("", "0", false, -1), (txtName.Text, numAge.Text, chkDriver.IsToggled, (int)cmbCountry.FillControlValue));
        }

        [Theory]
        [InlineData("", 3.5, "3.5")]
        [InlineData("{0:N2}", 3, "3.00")]
        [InlineData("Status : {0}", "Reject", "Status : Reject")]
        public void LabelShowsValueThroughBindFormat(string varFormat, object objValue, string varExpected)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Setting null after a value keeps the earlier value and text. For example, with
            // "{0:N2}" and 3 the label still shows "3.00", and its value reads "3".
            var lbl = new CustomizeXLabel { BindFormat = varFormat, FillControlValue = objValue };
            lbl.FillControlValue = null;
            Assert.Equal((varExpected, objValue.ToString()), (lbl.Text, (string)lbl.FillControlValue));
        }

        // Leaving the box rounds, clamps to Min/Max and formats the number.
        [Theory]
        [InlineData("1234.567", 2, true, 0.0, 5000.0, "1,234.57", 1234.57)]
        [InlineData("2.5", 0, false, 0.0, 10.0, "2", 2.0)]
        [InlineData("1500", 0, true, 0.0, 1000.0, "1,000", 1000.0)]
        [InlineData("7", 0, true, 0.0, 1000.0, "7", 7.0)]
        [InlineData("-3", 1, false, 0.0, 10.0, "0.0", 0.0)]
        [InlineData("abc", 0, false, 5.0, 10.0, "5", 5.0)]
        public void NumericUpDownRoundsClampsAndFormatsOnLeave(string varTyped, int intPlaces, bool blnThousand, double dblMin, double dblMax, string varShown, double dblValue)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The cases go as follows: 1500 is clamped to 1000 and shown as "1,000"; -3 is raised
            // to the minimum 0 and shown as "0.0" with one place; "abc" is not a number and falls
            // back to the minimum 5.
            var num = new CustomizeXNumericUpDown { DecimalPlaces = intPlaces, ShowThousandSeperators = blnThousand, Min = dblMin, Max = dblMax };
            num.Text = varTyped;
            // What the platform does when the entry gains and loses focus.
            var entry = num.Children.OfType<CustomizeXTextBoxBase>().Single();
            ((IVisualElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            ((IVisualElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            // The text is formatted only after the focus is lost, with the decimal places and the
            // thousand separators applied.
            Assert.Equal(varShown, num.Text);
            Assert.Equal(dblValue, Convert.ToDouble(num.FillControlValue));
            // A box with no decimal places holds an int, and any other box holds a double.
            Assert.IsType(intPlaces == 0 ? typeof(int) : typeof(double), num.FillControlValue);
        }

        [Theory]
        [InlineData("[{'strDisplayMember':'A','lngValueMember':1},{'strDisplayMember':'B','lngValueMember':2,'blnIsDefault':true},{'strDisplayMember':'C','lngValueMember':3}]", 2L)]
        [InlineData("[{'strDisplayMember':'A','lngValueMember':1,'blnIsDefault':false},{'strDisplayMember':'B','lngValueMember':2}]", 1L)]
        public void ComboBoxStartsOnDefaultRowAndSelectsByValue(string varRows, long lngStart)
        {
            // The row marked blnIsDefault becomes the start value, which is 2 here. When no row is
            // marked, the first row is chosen, which gives 1.
            var cmb = new CustomizeXComboBox { ItemSourceJSon = JArray.Parse(varRows) };
            Assert.Equal(lngStart, cmb.FillControlValue);
            Assert.Equal(new[] { "A", "B" }, cmb.Items.Take(2));
            // A JValue of 1 selects the row whose value is 1, which is index 0.
            cmb.FillControlValue = new JValue(1);
            Assert.Equal((0, 1L), (cmb.SelectedIndex, cmb.FillControlValue));
            // "9" matches no row, so the selection stays on 1.
            cmb.FillControlValue = "9";
            Assert.Equal(1L, cmb.FillControlValue);

            // DisplayMember and ValueMember name other fields, and string values work as well.
            var cmbGender = new CustomizeXComboBox { DisplayMember = "varDM", ValueMember = "varVM", ItemSourceJSon = JArray.Parse("[{'varDM':'Male','varVM':'M'},{'varDM':'Female','varVM':'F'}]") };
            cmbGender.FillControlValue = new JValue("F");
            Assert.Equal("F", (string)cmbGender.FillControlValue);
        }

        [Theory]
        [InlineData(EnmMessageType.Default)]
        [InlineData(EnmMessageType.Primary)]
        [InlineData(EnmMessageType.Info)]
        [InlineData(EnmMessageType.Warning)]
        [InlineData(EnmMessageType.Danger)]
        [InlineData(EnmMessageType.Success)]
        public void MessageBannerTakesTheColourOfItsType(EnmMessageType enmType)
        {
            // The enum value indexes this array, so the test relies on Default through Success
            // being 0 to 5 in this order. Default takes the ControlField colour.
            var clrExpected = new[] { ModGenVariable.MeteorColor.ControlField, ModGenVariable.MeteorColor.Primary, ModGenVariable.MeteorColor.Info,
                ModGenVariable.MeteorColor.Warning, ModGenVariable.MeteorColor.Danger, ModGenVariable.MeteorColor.Success }[(int)enmType];
            var msg = OnLoop(() =>
            {
                var pg = new CustomizeXContentPage { Content = new CustomizeXPanel() };
                pg.MessageControl.SubSetMessage("Subject", "Text", enmType, true);
                return (CustomizeXMessage)pg.MessageControl;
            });
            // The banner must be both visible and flagged to appear.
            Assert.True(msg.IsVisible && msg.MessageShouldAppear);
            Assert.Equal(clrExpected, msg.BackgroundColor);
        }

        [Fact]
        public void PageTakesAScrollViewAroundOneViewAsContent()
        {
            var sv = new CustomizeXScrollView { Content = new CustomizeXLabel() };
            var pg = OnLoop(() => new CustomizeXContentPage { Content = sv });
            // The scroll view becomes the page's content as it is, not wrapped in another view.
            Assert.Same(sv, pg.Content);
        }

        // A page back on screen after its token was cancelled hands its Appeared handlers a live one.
        [Fact]
        public void AppearedHandlersGetALiveTokenAfterTheOldOneWasCancelled()
        {
            var blnCancelled = OnLoop(() =>
            {
                var pg = new CustomizeXContentPage { Content = new CustomizeXPanel() };
                // Stays null if Appeared never fires, and Assert.False then fails as well.
                bool? bln = null;
                pg.Appeared += (s, e) => bln = pg.CancelToken.IsCancellationRequested;
                // OnDispose leaves the page's token cancelled before the page appears again.
                pg.OnDispose();
                ((IPageController)pg).SendAppearing();
                return bln;
            });
            Assert.False(blnCancelled);
        }

        [Fact]
        public async Task ControlsFilledWithANullFieldKeepTheirValue()
        {
            var dtp = new CustomizeXDateTimePicker { DatabaseFieldName = "dtWhen", FillControlValue = new DateTime(2024, 3, 5, 14, 7, 9) };
            var chk = new CustomizeXCheckBox { DatabaseFieldName = "blnIsDriver", IsToggled = true };
            var filled = new TaskCompletionSource<bool>();
            // Null fields are sent for both controls, and the fill must leave both values as they
            // were.
            OnLoop(() => { ModLibPublic.SubFillControl(JObject.Parse("{'dtWhen':null,'blnIsDriver':null}"), null, () => filled.SetResult(true), new CustomizeXPanel { Children = { dtp, chk } }); return 0; });
            await filled.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // The date reads back as an ISO-style string with seconds.
            Assert.Equal("2024-03-05T14:07:09", dtp.FillControlValue);
            Assert.True(chk.IsToggled);
        }

        // Dropping the push subscription while no user is signed in leaves nothing unhandled on the loop.
        [Fact]
        public void DeletingThePushSubscriptionWithNoUserDoesNotCrash()
        {
            // The last unhandled loop error before the call, compared by reference afterwards.
            var exBefore = OnLoop(() => MainLoop.LastError);
            OnLoop(() =>
            {
                var jUser = UserInfo;
                // The user info is set to null only for this call and put back in the same loop
                // step.
                UserInfo = null;
                ModGenPub.SubDeleteGCMSubscription(new CustomizeXContentPage());
                UserInfo = jUser;
                return 0;
            });
            Assert.Same(exBefore, OnLoop(() => MainLoop.LastError));
        }

        [Theory]
        [InlineData("Yes", "true")]
        [InlineData("No", "false")]
        public void DialogButtonRunsItsActionAndCloses(string varButton, string varExpected)
        {
            var lstRan = new List<string>();
            var pg = OnLoop(() =>
            {
                var p = new CustomizeXContentPage { Content = new CustomizeXPanel() };
                // The third action, "ignore", is never expected to run when Yes or No is pressed.
                p.SubShowDialog("Exit Confirm?", "Are you sure?", "Yes", "No", () => lstRan.Add("true"), () => lstRan.Add("false"), () => lstRan.Add("ignore"));
                return p;
            });
            Assert.True(pg.IsDialogOpen);
            var dlg = pg.MainLayout.Children.OfType<CustomizeXDialogContainer>().Single();
            var btn = dlg.FntFindControl<CustomizeXButton>().Cast<CustomizeXButton>().Single(b => b.Text == varButton);
            // The click runs on the loop, which also closes the dialog.
            OnLoop(() => { btn.SendClicked(); return 0; });
            Assert.Equal(new[] { varExpected }, lstRan);
            Assert.False(pg.IsDialogOpen);
            // Closing also removes the backdrop panel from the page layout.
            Assert.DoesNotContain(pg.MainLayout.Children, v => v is CustomizeXPanel && ((CustomizeXPanel)v).BaseID == "pnlBackDrop");
        }

        [Fact]
        public void ThemeRowsSetTheVariablesThatThemedControlsRead()
        {
            // These are saved first because the theme rows overwrite shared static values that
            // other tests read.
            var clrPrimary = ModGenVariable.MeteorColor.Primary;
            var thkTitle = ModGenVariable.MeteorPadding.GroupTitle;
            var dblSpacing = ModGenVariable.MeteorSpacing.GroupTitle;
            var dblSmall = ModGenVariable.MeteorFontSize.Small;
            try
            {
                const string ns = "MeteorGeneralXF.Public.ModGenVariable+";
                // Each row names a nested class of ModGenVariable, a member and a new value. The
                // last row names a class that does not exist, and Primary must still come out as
                // #3F51B5.
                ModLibPublic.SubSetThemeVariable(JArray.Parse("[{'varNmspace':'" + ns + "MeteorColor','varTCompNm':'Primary','intTCompTypeID':1,'varOverridedValue':'#3F51B5'}," +
                    "{'varNmspace':'" + ns + "MeteorPadding','varTCompNm':'GroupTitle','intTCompTypeID':3,'varOverridedValue':'1,2,3,4'}," +
                    "{'varNmspace':'" + ns + "MeteorSpacing','varTCompNm':'GroupTitle','intTCompTypeID':4,'varOverridedValue':'6'}," +
                    "{'varNmspace':'" + ns + "MeteorFontSize','varTCompNm':'Small','intTCompTypeID':2,'varOverridedValue':'9'}," +
                    "{'varNmspace':'No.Such.Class','varTCompNm':'Primary','intTCompTypeID':1,'varOverridedValue':'#000000'}]"));

                // Themed controls read the variables when their theme is set, so these controls
                // are built after the rows are applied.
                var btn = new CustomizeXButton { Theme = EnmThemeOption.PrimaryButton };
                var btnSmall = new CustomizeXButton { Theme = EnmThemeOption.SmallButton };
                var pnl = new CustomizeXPanel { Theme = EnmThemeOption.GroupTitlePanel };
                Assert.Equal((Color.FromHex("#3F51B5"), Color.White, 9.0), (btn.BackgroundColor, btn.TextColor, btnSmall.FontSize));
                // The group title panel takes the primary colour, the new padding and the new
                // spacing. Its border width of 2 comes from the theme itself.
                Assert.Equal((Color.FromHex("#3F51B5"), new Thickness(1, 2, 3, 4), 6.0, 2.0), (pnl.BackgroundColor, pnl.Padding, pnl.Spacing, pnl.BorderWidth));
            }
            finally
            {
                // The old values are put back even when an assertion fails.
                ModGenVariable.MeteorColor.Primary = clrPrimary;
                ModGenVariable.MeteorPadding.GroupTitle = thkTitle;
                ModGenVariable.MeteorSpacing.GroupTitle = dblSpacing;
                ModGenVariable.MeteorFontSize.Small = dblSmall;
            }
        }
    }
}

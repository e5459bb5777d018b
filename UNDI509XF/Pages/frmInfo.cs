/*
 * The page lets the signed-in user keep one ride request: whether they drive or ride as a
 * passenger, how many passengers they can take when driving, the departure date, country and
 * postcode, and the arrival postcode. The constructor builds the form once inside a scroll view.
 * Each time the page appears, and after each save, the user's stored request is loaded from the
 * server, and the first row is filled into the form. Saving posts the panel's fields to a server
 * save method and picks its mode by whether the hidden request number is still 0. The two role
 * buttons and a hidden checkbox keep each other in step, and the checkbox holds the stored driver
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MeteorGeneralXF;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using UNDI509XF.Public;
using Xamarin.Forms;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace UNDI509XF.Pages
{
    public class frmInfo : CustomizeXContentPage
    {
        public frmInfo()
        {
            // The title is set before the panel is built. Save and load later cast Content to
            // CustomizeXScrollView and its Content to CustomizeXPanel, so changing either wrapper
            // here breaks those casts.
            SubInitProperties();
            Content = new CustomizeXScrollView()
            {
                Content = FntGenerateMainPanel()
            };
        }

        protected virtual void SubInitProperties()
        {
            Title = "Infomation";
        }

        /// <summary>
        /// Builds every control, joins them with handlers that share their state, and returns the
        /// root panel. Its JsonPostDataTableName "InsertUpdate" is the same table name that the
        /// save and load calls pass.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            //Objects
            #region Defined Object
            CustomizeXButton btnDriver = new CustomizeXButton()
            {
                Text = "       Driver       ",
                BaseID = "btnDriver",
                TabSkip = true,
                Theme = EnmThemeOption.DefaultButton,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // The passenger button starts highlighted, which matches the checkbox starting off and
            // the capacity panel starting hidden.
            CustomizeXButton btnGuest = new CustomizeXButton()
            {
                Text = "   Passenger   ",
                BaseID = "btnGuest",
                TabSkip = true,
                Theme = EnmThemeOption.PrimaryButton,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // This hidden checkbox, not the buttons, holds the blnIsDriver value. The buttons only
            // switch it on or off and change their own themes.
            CustomizeXCheckBox chkIsDriver = new CustomizeXCheckBox() { DatabaseFieldName = "blnIsDriver", IsVisible = false };
            CustomizeXComboBox cboFromCountry = new CustomizeXComboBox() {  DatabaseFieldName = "intFromCountry", HorizontalOptions = LayoutOptions.FillAndExpand, BaseID = "intFromCountry", ItemSourceJSon = ModUndiVariable.CountryList, };
            // The picker starts with a fixed value. A loaded record replaces it.
            CustomizeXDateTimePicker dtpDepartDate = new CustomizeXDateTimePicker() { DatabaseFieldName = "dtDepartDate", ShowDate = true, ShowTime = false, FillControlValue = new DateTime(2018, 5, 8), BaseID = "dtDepartDate" };
            CustomizeXNumericUpDown txtTotalGuest = ModGenPub.FntBuildStandardControlField<CustomizeXNumericUpDown>(null, "intTotalGuest", "", "txtTotalGuest");
            txtTotalGuest.SelectAllWhenFocus = true;
            CustomizeXNumericUpDown txtFromPostCode = ModGenPub.FntBuildStandardControlField<CustomizeXNumericUpDown>(null, "intFromPostCode", "", "txtFromPostCode");
            txtFromPostCode.SelectAllWhenFocus = true;
            CustomizeXNumericUpDown txtToPostCode = ModGenPub.FntBuildStandardControlField<CustomizeXNumericUpDown>(null, "intToPostCode", "", "txtToPostCode");
            txtToPostCode.SelectAllWhenFocus = true;
            // The hidden request number is 0 until a loaded record fills it. The save handler
            // reads it to choose between its two modes.
            CustomizeXNumericUpDown txtAskNo = ModGenPub.FntBuildStandardControlField<CustomizeXNumericUpDown>(null, "intAskNo", "", "txtAskNo");
            txtAskNo.IsVisible = false;
            // Hidden, so the timestamp from a loaded record goes back to the server unchanged when
            // the panel is saved.
            CustomizeXNumericUpDown txtTimeStamp = ModGenPub.FntBuildStandardControlField<CustomizeXNumericUpDown>(null, "intTimeStamp", "", "txtTimeStamp");
            txtTimeStamp.IsVisible = false;
            CustomizeXButton btnSave = new CustomizeXButton() { Text = "Save", BaseID = "btnSave", BackgroundColor = ModGenPub.MeteorColor.Primary, TextColor = Color.White, TabSkip = true };

            CustomizeXPanel pnlIDRole = ModGenPub.FntBuildGroupPanel("I want to be", ModGenPub.FntBuildGroupBodyPanel(new List<View>() { btnDriver, btnGuest, chkIsDriver }, "", StackOrientation.Horizontal), "InsertUpdate");
            // The capacity group starts hidden because passenger is the starting role.
            CustomizeXPanel pnlCapacity = ModGenPub.FntBuildGroupPanel("Vehicle Capacity (Exlude yourself)", ModGenPub.FntBuildGroupBodyPanel(new List<View>() { ModGenPub.FntBuildGroupRowPanel(FontAwesome.FACalculator, "", txtTotalGuest) }, "")); pnlCapacity.IsVisible = false;

            CustomizeXPanel pnlDepart = ModGenPub.FntBuildGroupPanel("Departure Info", ModGenPub.FntBuildGroupBodyPanel(new List<View>() { ModGenPub.FntBuildGroupRowPanel(FontAwesome.FACalendar, "Date", dtpDepartDate, intLabelWidth: intLabelWidth) ,
            ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAGlobe, "From", cboFromCountry, intLabelWidth: intLabelWidth),ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAMapMarker, "PostCode", txtFromPostCode, intLabelWidth: intLabelWidth)}));
            CustomizeXPanel pnlArrive = ModGenPub.FntBuildGroupPanel("Arrival Info", ModGenPub.FntBuildGroupBodyPanel(new List<View>() { ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAMapMarker, "PostCode", txtToPostCode, intLabelWidth: intLabelWidth) }));
            #endregion

            //On Click
            #region Lambda Action
            btnDriver.Clicked += (a, b) =>
            {
                btnGuest.Theme = EnmThemeOption.DefaultButton;
                btnDriver.Theme = EnmThemeOption.PrimaryButton;
                // Switching the checkbox on is what gets driver stored when the panel is saved.
                chkIsDriver.IsToggled = true;
                pnlCapacity.IsVisible = true;
            };
            btnGuest.Clicked += (a, b) =>
            {
                btnGuest.Theme = EnmThemeOption.PrimaryButton;
                btnDriver.Theme = EnmThemeOption.DefaultButton;
                chkIsDriver.IsToggled = false;
                pnlCapacity.IsVisible = false;
                // Resetting capacity to 0 stops a passenger request from keeping the count that
                // was entered while driver was chosen.
                txtTotalGuest.FillControlValue = 0;
            };
            // Makes the buttons and the capacity panel follow the checkbox when it changes without
            // a button click, such as when a loaded record fills blnIsDriver.
            chkIsDriver.Toggled += (a, b) =>
            {
                if (chkIsDriver.IsToggled)
                {
                    btnGuest.Theme = EnmThemeOption.DefaultButton;
                    btnDriver.Theme = EnmThemeOption.PrimaryButton;
                    pnlCapacity.IsVisible = true;
                }
                else
                {
                    btnGuest.Theme = EnmThemeOption.PrimaryButton;
                    btnDriver.Theme = EnmThemeOption.DefaultButton;
                    pnlCapacity.IsVisible = false;
                    txtTotalGuest.FillControlValue = 0;
                }
            };

            btnSave.Clicked += BtnSave_Clicked;
            #endregion

            //Layout
            #region Add Control
            return new CustomizeXPanel()
            {
                JsonPostDataTableName = "InsertUpdate",
                Children =
                {
                    txtAskNo,txtTimeStamp,
                    pnlIDRole,pnlCapacity, pnlDepart,pnlArrive,
                    btnSave,
                }
            };
            #endregion
        }

        /// <summary>
        /// Saves the form, then reloads the stored request. Any exception is shown as a warning,
        /// and the button is always enabled again.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            CustomizeXButton btnSave = (CustomizeXButton)sender;
            try
            {
                // Read before the save button is disabled and before any await, so a save of a new
                // request and a save of a loaded one are told apart by whether this hidden field
                // is still 0.
                int intAskNo = Convert.ToInt32(((CustomizeXNumericUpDown)(((CustomizeXPanel)((CustomizeXScrollView)Content).Content).FntFindControlByID("txtAskNo"))).FillControlValue);
                // Disabling the button stops a second click from starting another save while this
                // one waits. The finally block enables it again, whether the save worked or
                // failed.
                btnSave.IsEnabled = false;
                // Posts the panel's fields to FntSave with the user's credentials and passes
                // intAskNo as the key field. The mode is 2 when intAskNo is 0 and 3 otherwise, so
                // a user with no stored request gets 2.
                ObservableCollection<JArray> arrResult = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", EnmRetrieveDataBehaviour.Online,
                    new ObservableCollection<string>() { null }, new ObservableCollection<string>() { "InsertUpdate" },
                    new ObservableCollection<string>() { "intAskNo" }, new ObservableCollection<string>() { null },
                    new ObservableCollection<string>() { "FntSave" }, new ObservableCollection<string>() { "UNDI509Class.clsAsk" },
                    new ObservableCollection<string>() { charUserID }, new ObservableCollection<string>() { charPassword },
                    new ObservableCollection<int>() { intAskNo == 0 ? 2 : 3 }, new ObservableCollection<string>() { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<int>() { 0 },
                    new ObservableCollection<Layout<View>[]> { new Layout<View>[] { (CustomizeXPanel)((CustomizeXScrollView)Content).Content } });
                // Reloading puts the server's request number and timestamp into the hidden fields,
                // so the next save sees a nonzero intAskNo and uses the other mode.
                await SubRetrieveData();
                MessageControl.SubSetMessage("Saved!", "Info update, System will match the suitable candidate and notice you once found(s)!", EnmMessageType.Info, true);
            }
            catch (Exception ex)
            {
                // The error text is shown and the page stays as the user left it.
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
            finally
            {
                btnSave.IsEnabled = true;
            }
        }

        /// <summary>
        /// Because this is async void, errors raised by the base call are not caught here.
        /// SubRetrieveData catches its own errors.
        /// </summary>
        public override async void OnAppeared()
        {
            base.OnAppeared();

            // Reloading on every appearance replaces any unsaved edits with the stored values.
            await SubRetrieveData();
        }

        private async Task SubRetrieveData()
        {
            try
            {
                // Asks SubSearchByUserIDSelect for the listed fields of the current user's
                // request. The field names match the DatabaseFieldName values set on the controls.
                ObservableCollection<JArray> arrResult = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", EnmRetrieveDataBehaviour.Online,
                new ObservableCollection<string>() { null }, new ObservableCollection<string>() { "InsertUpdate" },
                new ObservableCollection<string>() { "intAskNo,blnIsDriver,intFromCountry,intFromPostCode,intToPostCode,intTotalGuest,dtDepartDate,intTimeStamp" }, new ObservableCollection<string>() { null },
                new ObservableCollection<string>() { "SubSearchByUserIDSelect" }, new ObservableCollection<string>() { "UNDI509Class.clsAsk" },
                new ObservableCollection<string>() { charUserID }, new ObservableCollection<string>() { charPassword },
                new ObservableCollection<int>() { 0 }, new ObservableCollection<string>() { "" }, new ObservableCollection<int>() { 0 }, new ObservableCollection<int>() { 0 },
                new ObservableCollection<Layout<View>[]> { new Layout<View>[] { (CustomizeXPanel)((CustomizeXScrollView)Content).Content } });
                
                // With no rows, the controls keep what they already hold. For a new user, intAskNo
                // stays 0, so the first save uses the new-request mode.
                if (arrResult[0].Count > 0)
                {
                    // Only the first returned row is used, even if the server sends more than one.
                    ModLibPublic.SubFillControl((JObject)arrResult[0][0], null, null, ((CustomizeXScrollView)Content).Content);
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// One label width for every row in the departure and arrival groups. Being a static field,
        /// it is set before the constructor builds those rows.
        /// </summary>
        private static int intLabelWidth = 80;
    }
}

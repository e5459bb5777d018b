/*
 * Builds a user registration page as two tabs with hidden headers: a scrollable form, then a
 * success message. Register Now asks the user to confirm the entered email and name. On Yes,
 * SubBeforeSaveData passes the form panel to SubSaveData, which sends its fields through
 * ModLibPublic.FntGeneralRetrieveData and then switches to the message tab. The message tab's
 * login button passes the entered email and password to the login page held in ModProjectVariable
 * and closes this page. The field pnlContainer is shared state: FntGenerateInfoPanel fills it in
 * the constructor, and the save path reads its first child.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using PROJECT2010XF.Public;
using static MeteorGeneralXF.Public.ModGenPub;
using Xamarin.Forms;
using MeteorLibraryPL.Interface;
using static MeteorLibraryPL.Public.ModLibVariable;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;

namespace PROJECT2010XF.Pages
{
    public partial class frmUserLoginRegister : CustomizeXContentPage
    {
        #region "Parameter"

        #endregion

        #region "Control variable"
        /// <summary>
        /// Holds two children in a fixed order. Index 0 is the info panel whose fields are saved,
        /// and index 1 holds the Register Now button; the handlers read Children[0].
        /// </summary>
        private CustomizeXPanel pnlContainer = new CustomizeXPanel();
        #endregion

        #region "Sub & function"
        /// <summary>
        /// Constructor of the class in the form
        /// </summary>
        public frmUserLoginRegister()
        {
            // Runs before any control is built, so an override can set the title or other
            // properties first.
            SubInitProperties();
            // With the header hidden, the message tab is reached by SubSaveData calling
            // SubChangeTabTo.
            var tctMain = new CustomizeXTabControl()
            {
                IsShowTabHeader = false
            };

            // Wraps the long form in a scroll view so all fields stay reachable on small screens.
            tctMain.TabPages.Add(new CustomizeXTabPagesCollection(new CustomizeXScrollView()
            {
                Content = FntGenerateInfoPanel(),
            }, EnmTabControlSwipeBehaviour.All, "Registration"));

            // The message panel carries BaseID "pnlMessage", which is how SubSaveData finds it to
            // switch tabs.
            tctMain.TabPages.Add(new CustomizeXTabPagesCollection(FntGenerateMessagePanel(),EnmTabControlSwipeBehaviour.All, "Message", true));

            // SubBeforeSaveData and btnAutoLogin_Click cast Content back to the tab control. If
            // Content is replaced with anything else, those casts give null.
            this.Content = tctMain;
        }

        /// <summary>
        /// Passed as the class name in the save call, so a caller or subclass can point
        /// registration at another class.
        /// </summary>
        public string ClassNameEntry { get; set; } = "MeteorGeneral.clsMasUser";

        /// <summary>
        /// Initial properties for this class / Form
        /// </summary>
        protected virtual void SubInitProperties()
        {
            this.Title = "User Registration";

        }


        /// <summary>
        /// Children[0] of this panel is the info panel built by FntGenerateInfoPanel.
        /// </summary>
        public CustomizeXPanel PanelContainer { get { return pnlContainer; } }

        protected virtual async Task SubSaveData(CustomizeXTabControl tctMain, string varAdtnTable, Layout<View>[] pnlFill, ObservableCollection<InterListing[]> listingControl = null)
        {
            try
            {
                // Looked up by BaseID across the whole tab control, so the message tab can be
                // shown after the save completes.
                CustomizeXPanel pnlMessage = tctMain.FntFindControlByID("pnlMessage") as CustomizeXPanel;
              
                // Every list holds one element, so the call describes a single operation. It uses
                // table "InsertUpdate", which matches pnlInfo's JsonPostDataTableName, the routine
                // "SubForRegisterSave" and the class ClassNameEntry. It reads values from the
                // panels in pnlFill, and the option ClearRowsWhenInsert is set to true.
                var dtResult = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", EnmRetrieveDataBehaviour.Online, new ObservableCollection<string>() { null }, new ObservableCollection<string>() { "InsertUpdate" }, new ObservableCollection<string>() { null }, new ObservableCollection<string>() { varAdtnTable }, new ObservableCollection<string>() { "SubForRegisterSave" }, new ObservableCollection<string>() { ClassNameEntry }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null }, new ObservableCollection<int>() { 2 }, new ObservableCollection<string>() { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<int>() { 0 }, new ObservableCollection<Layout<View>[]> { pnlFill }, listingControl, new ObservableCollection<object[,]> { new object[,] { { "ClearRowsWhenInsert" }, { true } } });
                // Reached only when the call did not throw. On an exception the user stays on the
                // form and sees the warning instead.
                tctMain.SubChangeTabTo(pnlMessage);

            }
            catch (Exception ex)
            {
                // Exceptions are caught here and shown as a warning, so callers such as
                // SubBeforeSaveData never see a failed save.
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning);
            }

        }


        /// <summary>
        /// When register button clicked this function will run
        /// </summary>
        /// <param name="sender"> Button Register </param>
        /// <param name="e">Event Argument</param>
        protected virtual void btnRegisterNow_Click(object sender, EventArgs e)
        {
            var btnRegister = sender as CustomizeXButton;
            // Takes the info panel, which is index 0 of the container, to look up the fields shown
            // in the confirmation.
            var pnlFill = (CustomizeXPanel)PanelContainer.Children[0];

            try
            {
                // The button is disabled while a confirmed save runs, so extra clicks during that
                // time are ignored.
                if (btnRegister.IsEnabled == false)
                {
                    return;
                }

                // These values are read only for the confirmation text; the save reads the panel
                // again when it runs.
                CustomizeXTextBox txtEmail = (CustomizeXTextBox)pnlFill.FntFindControlByID("txtEmail");
                CustomizeXTextBox txtUserNm = (CustomizeXTextBox)pnlFill.FntFindControlByID("txtUserNm");

                // The async lambda is the dialog action that performs the save. The button is
                // disabled for its duration and re-enabled in finally, so it comes back even if
                // the save throws.
                SubShowDialog("Confirm?", $"Please confirm your information\nEmail :{txtEmail.FillControlValue}\nName :{txtUserNm.FillControlValue}", "Yes", "No", async () =>
                {
                    btnRegister.IsEnabled = false;
                    try
                    {
                        await SubBeforeSaveData();

                    }
                    catch (Exception ex)
                    {
                        MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning);
                    }

                    finally
                    {
                        btnRegister.IsEnabled = true;
                    }
                }, null, null);


            }
            catch (Exception ex)
            {
                // Covers only the lookups and opening the dialog. Errors inside the lambda happen
                // later and are handled by its own catch.
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning);
            }
        }
        /// <summary>
        /// Hook between confirmation and saving. By default it passes an empty additional table and
        /// only the info panel, and overrides can add checks or more panels.
        /// </summary>
        protected virtual async Task SubBeforeSaveData()
        {
            var tctMain = this.Content as CustomizeXTabControl;
            var pnlFill = PanelContainer.Children[0] as CustomizeXPanel;

            await SubSaveData(tctMain, "", new Layout<View>[] { pnlFill });
        }
        /// <summary>
        /// Auto login
        /// </summary>
        protected async virtual void btnAutoLogin_Click(object sender, EventArgs e)
        {
            ((CustomizeXButton)sender).IsEnabled = false;
            // The search runs over the whole tab control because the email and password boxes live
            // on the registration tab, not the message tab.
            var tctMain = this.Content as InterContainerControl;
            
            var txtEmail = tctMain.FntFindControlByID("txtEmail") as CustomizeXTextBox;
            var txtPassword = tctMain.FntFindControlByID("txtPassword") as CustomizeXTextBox;

            // Hands the credentials just registered to the shared login page and then pops this
            // page. The button is never re-enabled because the page is leaving.
            ModProjectVariable.frmLoginLoad.SubAutoLogin(txtEmail.FillControlValue, txtPassword.FillControlValue);

            await Navigation.PopAsync();
        }

        /// <summary>
        /// When link to Term and Condition clicked
        /// </summary>
        /// <param name="sender">Link to Term</param>
        /// <param name="e">Event Argument</param>
        protected async virtual void btnTerms_Click(object sender, EventArgs e)
        {
            // A new terms page is created on each click and pushed on the same navigation stack.
            Page frm = new frmTermsAndConditions();
            await Navigation.PushAsync(frm);
        }


        /// <summary>
        /// Sub for generate the control than use for the form
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateInfoPanel()
        {
            // DatabaseFieldName ties each control to a field in the saved data. BaseID is the key
            // that FntFindControlByID uses in the handlers.
            CustomizeXTextBox txtEmail = new CustomizeXTextBox()
            {
                Placeholder = "Email Address. e.g : youremail@domain.com",
                DatabaseFieldName = "charEmail",
                BaseID = "txtEmail"


            };

            // Kept in a local variable so it can sit in the Children list; btnAutoLogin_Click
            // finds it by BaseID "txtPassword".
            CustomizeXTextBox txtPassword = new CustomizeXTextBox()
            {
                DatabaseFieldName = "charPassword",
                IsPassword = true,
                BaseID = "txtPassword"


            };

            // Only this panel's controls are saved. The confirm-password box has no BaseID and is
            // sent only as charPasswordCfm. Gender shows Male or Female and saves M or F from the
            // inline JSON list. The terms checkbox starts false and is saved as blnIsReadRegTerm.
            CustomizeXPanel pnlInfo = new CustomizeXPanel()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                JsonPostDataTableName = "InsertUpdate",
                Padding = 20,
                Spacing = 5,
                BaseID = "pnlInfo",
                Children =
                {

                   new CustomizeXLabel()
                   {
                        Text = "Registration",
                        FontSize=18
                    },

                    new CustomizeXLabel()
                    {
                        Text = "Email",
                        BaseID="lblEmail",
                        FontSize=15

                    },

                    //Email

                    txtEmail,

                    new CustomizeXLabel()
                    {
                        Text = "Password",
                        FontSize=15
                    },

                    //Password

                    txtPassword,

                    new CustomizeXLabel()
                    {
                        Text = "Confirm Password",
                        FontSize=15
                    },

                    new CustomizeXTextBox()
                    {
                        Placeholder = "",
                        DatabaseFieldName = "charPasswordCfm",
                        IsPassword = true
                    },

                    new CustomizeXLabel()
                    {
                        Text = "Full Name",
                        FontSize=15,
                        BaseID="lblUserNm"
                    },

                    //UserNm

                   new CustomizeXTextBox()
                    {
                        Placeholder = "Full Name. e.g : John Master",
                        DatabaseFieldName = "varUserNm",
                        BaseID = "txtUserNm"


                    },

                    new  CustomizeXLabel()
                    {
                         BaseID = "lblGender",
                         Text="Gender",
                         FontSize=15
                    },

                   new CustomizeXComboBox()
                   {
                       BaseID = "cmbGender",
                       DatabaseFieldName = "charGender",
                       DisplayMember = "varDM",
                       ValueMember = "varVM",
                       ItemSourceJSon = JArray.Parse("[{\"varDM\":\"Male\",\"varVM\":\"M\"},{\"varDM\":\"Female\",\"varVM\":\"F\"}]")
                   },

                    new  CustomizeXLabel()
                    {
                         BaseID = "lblPhoneNo",
                         Text="Phone No",
                         FontSize=15
                    },

                   new CustomizeXTextBox()
                   {
                       BaseID = "txtPhoneNo",
                       Placeholder = "Contact No. e.g : 60123456789",
                       DatabaseFieldName = "charMobilePhone"

                   },


                   FntGenerateGroupRow(new CustomizeXButton() {
                        BackgroundColor = Color.Transparent, TextColor = Color.Black,
                        Text = "Term & Condition", FontSize = 14,TabSkip=true,
                        ActionOnClicked = btnTerms_Click, BaseID="btnTNC"
                    }, new CustomizeXCheckBox()
                    {
                        DatabaseFieldName = "blnIsReadRegTerm",
                        FillControlValue = false,
                        HorizontalOptions = LayoutOptions.End,
                        BaseID = "chkReadTerm"
                    })


                }
            };

            // Added first so that it is Children[0], where the register and save handlers expect
            // it.
            pnlContainer.Children.Add(pnlInfo);

            // The Register Now button sits in a separate panel, outside pnlInfo, so it is not
            // among the controls passed to the save.
            pnlContainer.Children.Add(new CustomizeXPanel()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = 20,
                Spacing = 10,
                Children =
                {                

                    new CustomizeXButton()
                    {
                        BackgroundColor = MeteorColor.Primary, TextColor = Color.White,
                        Text = "Register Now",
                        ActionOnClicked = btnRegisterNow_Click
                    }
                }

            });

            // Returns the field itself rather than a new panel. A second call would append two
            // more children to the same container.
            return pnlContainer;
        }


        /// <summary>
        /// Sub to generate success log in layout
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMessagePanel()
        {
            // The BaseID "pnlMessage" must match the lookup in SubSaveData, or that lookup returns
            // null.
            CustomizeXPanel pnlSuccessLogIn = new CustomizeXPanel()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = 30,
                Spacing = 10,
                BorderShadowColor = MeteorColor.GrayDark,
                BorderColor = MeteorColor.GrayLight,
                BackgroundColor = Color.White,
                BorderShadowWidth = 5,
                BorderRadius = 3,
                BorderWidth = 5,
                BaseID="pnlMessage",
                Children =
                {
                    new CustomizeXLabel()
                    {
                        Text = "You have successfully register!",
                        FontSize=20
                    },

                   
                    new CustomizeXButton()
                    {
                        BackgroundColor = MeteorColor.Primary, TextColor = Color.White,
                        Text = "Login now",
                        ActionOnClicked = btnAutoLogin_Click
                    }
                }

            };

            return pnlSuccessLogIn;
        }

        /// <summary>
        /// Changes the layout options of the views passed in, keeping the first at the start and
        /// pushing the second to the far end of one horizontal row.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateGroupRow(View ctrlView, View ctrlView1)
        {
            ctrlView.HorizontalOptions = LayoutOptions.Start;
            ctrlView.VerticalOptions = LayoutOptions.Center;

            ctrlView1.HorizontalOptions = LayoutOptions.EndAndExpand;
            ctrlView1.VerticalOptions = LayoutOptions.Center;

            // This local pnlContainer is a separate panel from the field of the same name; the
            // field is not touched here.
            CustomizeXPanel pnlContainer = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    ctrlView,
                    ctrlView1

                }
            };


            return pnlContainer;

        }
        #endregion

    }
}

/*
 * Shows a device registration screen built from two panels inside a tab control whose headers are
 * hidden, so the page moves between panels only through code. The first panel shows the device ID
 * and model, takes a phone number, and its button sends that panel to
 * ModLibPublic.FntGeneralRetrieveData as a single "FntSave" request. If that call returns without
 * throwing, the page switches to the second panel, which offers a demo login or an exit. The
 * constructor flag can open the second panel at once with different text, skipping registration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Public;
using PROJECT2010XF.Public;

namespace PROJECT2010XF.Pages
{
	/// <summary>
	/// The constructor builds both panels and registers them as tab pages; the click handlers below
	/// then drive which panel is visible.
	/// </summary>
	public class frmRegisterDevice : CustomizeXContentPage
	{
        //----------------------------------------------

		// Tab page
		CustomizeXTabControl tctMain;

		// Info Page
		CustomizeXPanel pnlInfo;


		// Message page
		CustomizeXPanel pnlMessage;

        //============================================================================================

        /// <summary>
		/// Initialize the class.
		/// </summary>

		public frmRegisterDevice(Boolean blnShowNotActivedMessage = false)
		{
            Title = "User Registration";

            // The tab control is the page's whole content, and both panels live in it as tab
            // pages.
            tctMain = new CustomizeXTabControl();
            // With headers hidden and swiping set to None when the pages are added, the user
            // cannot pick a panel; only SubChangeTabTo calls in this class change it.
            tctMain.IsShowTabHeader = false;

            // Each field that should reach the server carries a DatabaseFieldName, and the panel's
            // JsonPostDataTableName matches the "InsertUpdate" name in the request below. The two
            // device labels are filled once, when the page is built. The phone number text box has
            // no preset value, so it holds only what the user types.
            pnlInfo = new CustomizeXPanel() 
            { 
                VerticalOptions = LayoutOptions.CenterAndExpand,
                JsonPostDataTableName = "InsertUpdate",
                Padding = new Thickness(30), 
                Spacing = 10, 
                Children = 
                {
                    new CustomizeXLabel() { Text = "Please provide a phone number for activation.", Theme = ModLibVariable.EnmThemeOption.ControlField },

                    new CustomizeXPanel() { 
                        Spacing = 5,
                        Children = 
                        {
                            new CustomizeXLabel() { Text = "Device ID", Theme = ModLibVariable.EnmThemeOption.ControlLabel, FontSize = 14 },
                            new CustomizeXLabel() { FillControlValue = ModLibPublic.FntRetrieveDeviceID(), DatabaseFieldName = "varDeviceID", Theme = ModLibVariable.EnmThemeOption.ControlField },
                        }
                    },

                    new CustomizeXPanel() { 
                        Spacing = 5, 
                        Children = 
                        {
                            new CustomizeXLabel() { Text = "Device Model", Theme = ModLibVariable.EnmThemeOption.ControlLabel, FontSize = 14 },
                            new CustomizeXLabel() { FillControlValue = ModLibPublic.FntRetrieveDeviceMode(), DatabaseFieldName = "varDeviceModel", Theme = ModLibVariable.EnmThemeOption.ControlField},
                        }
                    },

                    new CustomizeXTextBox() 
					{
                        HorizontalTextAlignment = TextAlignment.Center,
                        Placeholder = "Phone No. e.g : 60123456789", 
                        DatabaseFieldName = "varContactNo",
                        FontSize = 20,
					},

                    new CustomizeXButton()
                    {
                        Theme = ModLibVariable.EnmThemeOption.SuccessButton,
                        Text = "Register Now",
                        ActionOnClicked = btnRegisterNow_Click,
                    },
                }
            };


            // The message panel has no database field names; it only shows text and the two exit
            // buttons. Its first child must stay the label, because the constructor changes that
            // label by index.
            pnlMessage = new CustomizeXPanel() {
                VerticalOptions=LayoutOptions.CenterAndExpand,
                Padding = new Thickness(30), 
                Spacing = 10, 
                Children = {
                    new CustomizeXLabel() { Text = "Please contact Orbitware to complete the activation process.\n\nContact: +000 5550 0100", Theme = ModLibVariable.EnmThemeOption.ControlField},

					new CustomizeXPanel
					{ 
                        Spacing = Device.OS == TargetPlatform.iOS ? 5 : 0,
						Orientation = StackOrientation.Horizontal,

                        Children = {
                            new CustomizeXButton { HorizontalOptions=LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.SuccessButton, Text = "Demo Login", ActionOnClicked = btnDemo_Click },
                            new CustomizeXButton { HorizontalOptions=LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.DangerButton, Text = "Exit Now", ActionOnClicked = btnExit_Click },
						},
					},
                },
            };

            // Registration is added first and Message second; when the flag is false, the page
            // starts on the registration panel.
            ModLibPublic.AddRange(tctMain.TabPages, new CustomizeXTabPagesCollection[] {
                    new CustomizeXTabPagesCollection(pnlInfo, ModLibVariable.EnmTabControlSwipeBehaviour.None, "Registration", true),
                    new CustomizeXTabPagesCollection(pnlMessage, ModLibVariable.EnmTabControlSwipeBehaviour.None, "Message", true),
            });

            // Add the main tab items for the content view			
            Content = tctMain;


            // Passing true is for a device that is already registered but not yet active. The user
            // then sees the message panel with the inactive text instead of the phone form.
            if (blnShowNotActivedMessage == true)
            {
                // Change to inactive in the client's server message
                (pnlMessage.Children[0] as CustomizeXLabel).Text = "Your device was already registered in Orbitware's Server!\n\nPlease contact Orbitware to activate your device.\n\nContact: +000 5550 0100";

                // This runs after both tab pages are added, because SubChangeTabTo looks the panel
                // up among the tab pages.
                tctMain.SubChangeTabTo(pnlMessage);
            }
        }

        //========================================================================================

        private async void btnRegisterNow_Click(object sender, EventArgs e)
        {
            // The button stays disabled while the request runs, so repeated taps cannot send a
            // second save. The finally block enables it again on both success and error.
            try
            {
                (sender as CustomizeXButton).IsEnabled = false;

                // These arguments are positional, and every collection holds exactly one entry, so
                // together they describe one request. If a request is added, an entry must be
                // added to every collection in the same position, or the lists will no longer line
                // up.
                var  lstReturnJson = await ModLibPublic.FntGeneralRetrieveData(this,
                                                                    CancelToken,
                                                                    ModLibVariable.GalrelioServiceUrl,
                                                                    ModLibVariable.EnmRetrieveDataBehaviour.Online,
                                                                    new ObservableCollection<String> { null },
                                                                    new ObservableCollection<String> { "InsertUpdate" },
                                                                    new ObservableCollection<String> { null },
                                                                    new ObservableCollection<String> { null },
                                                                    new ObservableCollection<String> { "FntSave" },
                                                                    new ObservableCollection<String> { "MeteorLibrary.clsDeviceLicense" },
                                                                    new ObservableCollection<String> { null },
                                                                    new ObservableCollection<String> { null },
                                                                    new ObservableCollection<int> { 2 },
                                                                    new ObservableCollection<String> { null },
                                                                    new ObservableCollection<int> { 0 },
                                                                    new ObservableCollection<int> { 0 },
                                                                    new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnlInfo } }
                                                                );

                // This line runs only if the awaited call did not throw, so an error leaves the
                // user on the form and keeps what they typed.
                tctMain.SubChangeTabTo(pnlMessage);
			}
			catch (Exception ex)
			{
                // Any exception, from the network or the server, appears as a warning message and
                // does not crash the handler.
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
			}
			finally
			{
                (sender as CustomizeXButton).IsEnabled = true;
			}
        }

		private void btnExit_Click(object sender, EventArgs e)
		{
			// Exit is offered from the message panel because a device that is not activated cannot
			// go any further.
			ModLibPublic.SubExitApplication();
		}

		private void btnDemo_Click(object sender, EventArgs e)
		{
            // Demo login goes through the shared login page held in ModProjectVariable, which uses
            // the given literal values.
            ModProjectVariable.frmLoginLoad.SubDemoLogin("Mobile", "13579");
		}
	}
}

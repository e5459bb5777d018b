/*
 * Builds an email and password panel for a page supplied by the caller and changes the user's
 * password through a service call. FntGenerateControl must run before any save, because it stores
 * the page in cpgUserEmailPassword, and SubSavePassword uses that page's cancel token and message
 * control. It returns one outer panel holding a read-only view and a hidden edit view. The button
 * lambdas pass that outer panel to the click handlers, which find both views and the text boxes by
 * ID. Save shows the read-only view again and calls SubSavePassword only when the current password
 * matches the stored one and both new entries agree. SubSavePassword posts the change, deletes the
 * stored Login row and replaces the main page with the login page.
 */
using System;
using System.Collections.Generic;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using System.Collections.ObjectModel;
using MeteorLibraryPL.Interface;
using PROJECT2010XF.Public;
using Xamarin.Forms;

namespace PROJECT2010XF.Pages
{
	public class frmUserEmailPassword
	{
		/// <summary>
		/// Holds a placeholder page until FntGenerateControl replaces it with the caller's page;
		/// SubSavePassword reads its CancelToken and MessageControl.
		/// </summary>
		CustomizeXContentPage cpgUserEmailPassword = new CustomizeXContentPage();

		public frmUserEmailPassword ()
		{
		}

		//EVENTS

		protected virtual void BtnEdit_Clicked(Object sender, EventArgs e, CustomizeXPanel pnl)
		{
			//textbox
			{
				//pnlCurrEmail
				CustomizeXPanel pnlCurrEmail = pnl.FntFindControlByID ("pnlCurrEmail") as CustomizeXPanel;

				//pnlNewEmail
				CustomizeXPanel pnlNewEmail = pnl.FntFindControlByID ("pnlNewEmail") as CustomizeXPanel;

				// Edit only swaps visibility: the read-only panel hides and the edit panel shows,
				// and the text boxes keep whatever they already hold.
				pnlCurrEmail.IsVisible = false;
				pnlNewEmail.IsVisible = true;
			}
		}

		protected virtual void BtnCancel_Clicked(Object sender, EventArgs e, CustomizeXPanel pnl)
		{
			//textbox
			{
				//pnlCurrEmail
				CustomizeXPanel pnlCurrEmail = pnl.FntFindControlByID ("pnlCurrEmail") as CustomizeXPanel;

				//pnlNewEmail
				CustomizeXPanel pnlNewEmail = pnl.FntFindControlByID ("pnlNewEmail") as CustomizeXPanel;

				// Cancel restores the read-only view without clearing the text boxes, so anything
				// typed before cancelling is still there when Edit is pressed again.
				pnlCurrEmail.IsVisible = true;
				pnlNewEmail.IsVisible = false;
			}
		}

		protected virtual void BtnSave_Clicked(Object sender, EventArgs e, CustomizeXPanel pnl)
		{
			//pnlCurrEmail
			CustomizeXPanel pnlCurrEmail = pnl.FntFindControlByID ("pnlCurrEmail") as CustomizeXPanel;

			//pnlNewEmail
			CustomizeXPanel pnlNewEmail = pnl.FntFindControlByID ("pnlNewEmail") as CustomizeXPanel;

			// The view returns to read-only before the check below, so a mismatched entry closes
			// the edit panel without saving and without any message from this method.
			pnlCurrEmail.IsVisible = true;
			pnlNewEmail.IsVisible = false;
				
			//pnlCurrPassword 
			CustomizeXTextBox txtCurrPassword = pnl.FntFindControlByID ("txtCurrPassword") as CustomizeXTextBox;
			CustomizeXTextBox txtNewPassword = pnl.FntFindControlByID ("txtNewPassword") as CustomizeXTextBox;
			CustomizeXTextBox txtRepeatPassword = pnl.FntFindControlByID ("txtRepeatPassword") as CustomizeXTextBox;

			// Both tests use plain string equality. With a stored password "abc", entering current
			// "abc", new "p1" and repeat "p1" saves; a repeat of "p2" or a current entry of "abd"
			// skips the save.
			if(txtCurrPassword.Text == ModLibVariable.charPassword && txtNewPassword.Text == txtRepeatPassword.Text)
			{
				//SubSavePassword
				SubSavePassword(pnl, "SubForUserPasswordUpdate", "MeteorGeneral.clsMasUser");
			}
		} 

		//FUNC

			public virtual async void SubSavePassword(CustomizeXPanel pnl, string varFunction, string varClass)
			{
				// The post string joins the user ID, the new password and True with commas; for
				// example, user 12 with password p1 gives "12,p1,True". pnlTransact carries the
				// same two values under intUserID and charPassword. If the call throws, the catch
				// reports it and the Login row and the main page stay as they were.
				try{
					//txt
					CustomizeXTextBox txtNewPassword = pnl.FntFindControlByID ("txtNewPassword") as CustomizeXTextBox;

					//pnlTransact 
					CustomizeXPanel pnlTransact = new CustomizeXPanel{

						JsonPostDataTableName = "SearchProperty",

						Children = {

							new CustomizeXLabel {DatabaseFieldName = "intUserID", FillControlValue = ModLibVariable.UserInfo[0]["intUserID"] + String.Empty},
							new CustomizeXLabel {DatabaseFieldName = "charPassword", FillControlValue = txtNewPassword.Text},
						}
					};

					//FCOData
					ObservableCollection<JArray> FCOData = await ModLibPublic.FntGeneralRetrieveData (cpgUserEmailPassword, cpgUserEmailPassword.CancelToken, String.Empty, ModLibVariable.EnmRetrieveDataBehaviour.Online,
						new ObservableCollection<string>{ModLibVariable.UserInfo[0]["intUserID"] + String.Empty + "," + txtNewPassword.Text + ",True"}, 
						new ObservableCollection<string>{"SearchProperty"}, 
						new ObservableCollection<string>{null}, 
						new ObservableCollection<string>{null}, 
						new ObservableCollection<string>{varFunction}, 
						new ObservableCollection<string>{varClass}, 
						new ObservableCollection<string>{null}, 
						new ObservableCollection<string>{null}, 
						new ObservableCollection<int>{3}, 
						new ObservableCollection<string>{null}, 
						new ObservableCollection<int>{0}, 
						new ObservableCollection<int>{0}, 
						new ObservableCollection<Layout<View>[]>{new Layout<View>[] {pnlTransact}},
						new ObservableCollection<InterListing[]>(){
							null
						}
					);

					// After the server call, the saved "Login" row is deleted and the app
					// returns to the login page, so the user signs in again with the new password.
					ModLibVariable.SQLiteDatabase.SubProcessData (ModLibVariable.EnmQueryType.DELETE, "Login");

					// Replacing MainPage drops the current navigation stack and shows the login
					// page instance held by ModProjectVariable inside a new NavigationPage.
					Application.Current.MainPage = new NavigationPage (ModProjectVariable.frmLoginLoad);
				}
				catch (Exception ex) {
					cpgUserEmailPassword.MessageControl.SubSetMessage ("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
				}
			}

			//GEN

			public virtual CustomizeXPanel FntGenerateControl(CustomizeXContentPage cpg)
			{
				//Global
				cpgUserEmailPassword = cpg;

				//Email 
				CustomizeXTextBox txtEmail = ModGenPub.FntBuildFormTextBox("Email Address", "varEmail", ModLibVariable.charUserID, FontAwesome.FAEnvelope, "txtEmail", false);
				// The read-only field and the two new-password fields are prefilled with the stored
				// password; the current password is left empty for the user to type. The edit fields
				// are masked below.
				CustomizeXTextBox txtPassword = ModGenPub.FntBuildFormTextBox("Password", "varPassword", ModLibVariable.charPassword, FontAwesome.FAKey, "txtPassword", false);

				// These IDs are the ones BtnSave_Clicked and SubSavePassword look up with
				// FntFindControlByID, so renaming one breaks those lookups.
				CustomizeXTextBox txtCurrPassword = ModGenPub.FntBuildFormTextBox("Current Password", "varCurrPassword", String.Empty, FontAwesome.FAKey, "txtCurrPassword", true);
				CustomizeXTextBox txtNewPassword = ModGenPub.FntBuildFormTextBox("New Password", "varNewPassword", ModLibVariable.charPassword, FontAwesome.FAKey, "txtNewPassword", true);
				CustomizeXTextBox txtRepeatPassword = ModGenPub.FntBuildFormTextBox("Re-Enter New Password", "varRepeatPassword", ModLibVariable.charPassword, FontAwesome.FAKey, "txtRepeatPassword", true);

				//CustomizeXButton Button Como + id/name
				CustomizeXButton btnEdit = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null, String.Empty, "Edit", "btnEdit");
				CustomizeXButton btnCancel = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null, String.Empty, "Cancel", "btnCancel");
				CustomizeXButton btnSave = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null, String.Empty, "Save", "btnSave");

				//General Form
				CustomizeXPanel pnlCurrEmail = ModGenPub.FntBuildGroupPanel("Email & Password", ModGenPub.FntBuildGroupBodyPanel
					(
						new List<View>{

							ModGenPub.FntBuildFormGroup("Email", new List<View>{ txtEmail}),

							ModGenPub.FntBuildFormGroup("Password", new List<View>{txtPassword}),

							btnEdit
						},
						"",StackOrientation.Vertical
					), null, "pnlCurrEmail");

				//CustomizeXPanel 
				CustomizeXPanel pnlNewEmail = ModGenPub.FntBuildGroupPanel("Edit Email & Password", ModGenPub.FntBuildGroupBodyPanel
					(
						new List<View>{
							ModGenPub.FntBuildFormGroup("Current Password", new List<View>{txtCurrPassword}),

							ModGenPub.FntBuildFormGroup("New Password", new List<View>{txtNewPassword, txtRepeatPassword}),

							new CustomizeXPanel{
								Orientation = StackOrientation.Horizontal,
								VerticalOptions = LayoutOptions.End,
								Children = {
									btnCancel, btnSave
								}
							}
						},
						"",StackOrientation.Vertical
					), null, "pnlNewEmail");

				//pnlUserEmailPassword 
				CustomizeXPanel pnlfrmEmailPassword = new CustomizeXPanel {
					BaseID = "pnlfrmEmailPassword",
					Children = {
						pnlCurrEmail,
						pnlNewEmail
					}
				};

				//frmEmailPassword Area
				{
					// The read-only view's boxes are disabled so they only display the stored
					// values; only the edit view's boxes accept input.
					txtEmail.IsEnabled = false;
					txtPassword.IsEnabled = false;

					txtPassword.IsPassword = true;

					txtCurrPassword.IsPassword = true;

					txtNewPassword.IsPassword = true;

					txtRepeatPassword.IsPassword = true;

					btnEdit.VerticalOptions = LayoutOptions.End;
					btnCancel.HorizontalOptions = LayoutOptions.FillAndExpand;
					btnSave.HorizontalOptions = LayoutOptions.FillAndExpand;
					btnEdit.TabSkip = true;
					btnCancel.TabSkip = true;
					btnSave.TabSkip = true;
							
					btnEdit.Theme = ModLibVariable.EnmThemeOption.SuccessButton;
					btnCancel.Theme = ModLibVariable.EnmThemeOption.DangerButton;
					btnSave.Theme = ModLibVariable.EnmThemeOption.DefaultButton;
							
					//pnlNewEmail
					pnlNewEmail.IsVisible = false;

					//demo
					btnEdit.IsEnabled = ModLibVariable.charUserID != "demo@demo.com";
					// Edit, Save and Cancel are enabled only when the stored user ID differs from
					// one fixed account value; the check runs once when the panel is built, so a
					// later change to charUserID does not update them.
					btnSave.IsEnabled = ModLibVariable.charUserID != "demo@demo.com";
					btnCancel.IsEnabled = ModLibVariable.charUserID != "demo@demo.com";
								
					//lambda
					btnEdit.Clicked += (sender,e) => {

						// Each lambda captures pnlfrmEmailPassword, the outer panel, so every
						// handler can reach both views and all text boxes no matter which button
						// raised the event.
						BtnEdit_Clicked(sender, e, pnlfrmEmailPassword);
					};
							
					//lambda
					btnSave.Clicked += (sender,e) => {

						BtnSave_Clicked(sender, e, pnlfrmEmailPassword);
					};
							
					//lambda
					btnCancel.Clicked += (sender,e) => {

						BtnCancel_Clicked(sender, e, pnlfrmEmailPassword);
					};
				}
				
				//Return CustomizeXPanel
				return pnlfrmEmailPassword;
			}
}}

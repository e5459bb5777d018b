/*
 * Shows a read-only company profile as a column of caption–colon–value rows whose value controls
 * are keyed by DatabaseFieldName. The constructor builds the rows through the nested panel class.
 * OnAppearing then loads the state and country item lists and requests one company record, which
 * is handed to SubFillControl with varLayout as the container. State and country arrive as IDs
 * held by hidden combo boxes, and their selection handlers copy the matching display name into
 * visible labels. Tapping the email, website, phone or address value opens a URI on the device,
 * and failures appear as danger messages on the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Public;
using MeteorGeneralXF.Public;
using PROJECT2010XF.Public;


namespace PROJECT2010XF.Pages
{
    class frmCompanyProfile : CustomizeXContentPage
    {
        CustomizeXPanel pnlCompanyPro = new CustomizeXPanel();
        /// <summary>
        /// Root panel holding the profile rows; it is also the container passed to SubFillControl,
        /// so the record reaches the row controls through it.
        /// </summary>
        CustomizeXPanel varLayout;
        /// <summary>
        /// Hidden and disabled, so it only carries the state ID; CmbStateNm_SelectedIndexChanged
        /// turns that ID into the text of lblStateName.
        /// </summary>
        CustomizeXComboBox cmbStateNm = new CustomizeXComboBox() { IsVisible = false, IsEnabled = false, WidthRequest = 120 };
        CustomizeXComboBox cmbCountryNm = new CustomizeXComboBox() { IsVisible = false, IsEnabled = false, WidthRequest = 120 };
        /// <summary>
        /// Visible text of the State row; in this class it is set only by
        /// CmbStateNm_SelectedIndexChanged.
        /// </summary>
        CustomizeXLabel lblStateName = new CustomizeXLabel() { HorizontalOptions = LayoutOptions.EndAndExpand, Theme = ModLibVariable.EnmThemeOption.ControlField };
        CustomizeXLabel lblCountryName = new CustomizeXLabel() { HorizontalOptions = LayoutOptions.EndAndExpand, Theme = ModLibVariable.EnmThemeOption.ControlField };

        public frmCompanyProfile()
        {
            AutoLoad();
        }

        private void AutoLoad()
        {
            // The combo boxes and name labels are page fields handed to the nested panel, so the
            // page's handlers update the same instances the panel displays.
            varLayout = new CustomizeXPanel { Children = { new pnlCompanyProfileAddress(cmbStateNm, cmbCountryNm, lblStateName, lblCountryName) } };
            CancelTaskWhenDisappearing = false;
            // The scroll view lets the twelve rows scroll when they are taller than the screen.
            Content = new CustomizeXScrollView { Content = varLayout };
        }

        /// <summary>
        /// Adds one horizontal row per caption: a bold caption, a colon and a value control tied to
        /// a record field, with tap handlers on some value labels.
        /// </summary>
        private class pnlCompanyProfileAddress : CustomizeXPanel
        {
            public pnlCompanyProfileAddress(CustomizeXComboBox cmbStateNm, CustomizeXComboBox cmbCountryNm, CustomizeXLabel lblStateName, CustomizeXLabel lblCountryName)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                Theme = ModLibVariable.EnmThemeOption.GroupBodyPanel;
                // The arrays are parallel: index i pairs a caption with its record field, e.g.
                // index 8 pairs "State" with intStateID, so both must keep the same order and
                // strFieldName needs at least as many entries.
                string[] strLabelName = { "Reg No.", "GSTID", "Database", "Phone", "Fax", "Address", "Post Code", "City", "State", "Country", "Email", "Website" };
                string[] strFieldName = { "charRegistrationNo", "varTax", "charDataBaseNm", "varOfficePhone", "varOfficeFax", "varAddr", "charPostCode", "varCity", "intStateID", "intCountryID", "varOfficeEmail", "varWebsite" };

                for (int i = 0; i < strLabelName.Length; i++)
                {
                    var varFieldLayout = new List<View>();
                    varFieldLayout.Add(new CustomizeXLabel { HorizontalOptions = LayoutOptions.StartAndExpand, Text = strLabelName[i], FontAttributes = FontAttributes.Bold, MinimumWidthRequest = 80, WidthRequest = 80, Theme = ModLibVariable.EnmThemeOption.ControlLabel });
                    varFieldLayout.Add(new CustomizeXLabel { HorizontalOptions = LayoutOptions.Center, Theme = ModLibVariable.EnmThemeOption.ControlLabel, Text = ":" });
                    // State and Country are matched by caption text; their field name goes on the
                    // hidden combo box, and the name label sits beside it as the visible value.
                    if (strLabelName[i] == "State")
                    {
                        cmbStateNm.DatabaseFieldName = strFieldName[i];
                        varFieldLayout.AddRange(new List<View> { lblStateName, cmbStateNm });
                    }
                    else if (strLabelName[i] == "Country")
                    {
                        cmbCountryNm.DatabaseFieldName = strFieldName[i];
                        varFieldLayout.AddRange(new List<View> { lblCountryName, cmbCountryNm });
                    }
                    else
                    {
                        var varLbl = new CustomizeXLabel { HorizontalOptions = LayoutOptions.EndAndExpand, DatabaseFieldName = strFieldName[i], Theme = ModLibVariable.EnmThemeOption.ControlField, WidthRequest = 250 };
                        // Tap handlers are chosen by field name; other fields such as varTax or
                        // varCity get none.
                        if (varLbl.DatabaseFieldName == "varOfficeEmail")
                        {
                            varLbl.Clicked += LblOfficeEmail_Clicked;
                        }
                        else if (varLbl.DatabaseFieldName == "varWebsite")
                        {
                            varLbl.Clicked += LblWebsite_Clicked;
                        }
                        else if (varLbl.DatabaseFieldName == "varOfficePhone")
                        {
                            varLbl.Clicked += LblOfficePhone_Clicked;
                        }
                        else if (varLbl.DatabaseFieldName == "varAddr")
                        {
                            varLbl.Clicked += LblAddress_Clicked;
                        }

                        varFieldLayout.Add(varLbl);
                    }

                    // Each row is its own horizontal panel; this local varLayout is separate from
                    // the page's varLayout field.
                    var varLayout = new CustomizeXPanel { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 5 };
                    varLayout.Children.AddRange(varFieldLayout);
                    Children.Add(varLayout);

                }
            }


            private void LblWebsite_Clicked(object sender, MeteorLibraryPL.Public.ClickedEventArgs e)
            {
                try
                {
                    // The label text must be an absolute URI; text without a scheme makes the Uri
                    // constructor throw UriFormatException, which the catch reports.
                    Device.OpenUri(new Uri((sender as CustomizeXLabel).Text));
                }
                catch (Exception ex)
                {
                    // The nested panel has no reference to its page, so ParentContentPage looks up
                    // the containing page to reach its message control.
                    ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
                }
            }

            private void LblAddress_Clicked(object sender, MeteorLibraryPL.Public.ClickedEventArgs e)
            {
                try
                {
                    // The tapped text is ignored; the fixed maps link from ModProjectVariable is
                    // opened.
                    Device.OpenUri(new Uri(ModProjectVariable.varMapsDirectionLink));
                }
                catch (Exception ex)
                {
                    ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
                }
            }

            private void LblOfficePhone_Clicked(object sender, MeteorLibraryPL.Public.ClickedEventArgs e)
            {
                try
                {
                    // The displayed number is prefixed with the tel scheme, e.g. 0312345678
                    // becomes tel:0312345678.
                    Device.OpenUri(new Uri("tel:" + (sender as CustomizeXLabel).Text));
                }
                catch (Exception ex)
                {
                    ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
                }
            }

            private void LblOfficeEmail_Clicked(object sender, MeteorLibraryPL.Public.ClickedEventArgs e)
            {
                try
                {
                    string strText = (sender as CustomizeXLabel).Text;
                    // E.g. name@host becomes mailto:name@host?subject=Question, which opens a
                    // message with that subject.
                    Device.OpenUri(new Uri("mailto:" + strText + "?subject=Question"));
                }
                catch (Exception ex)
                {
                    ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
                }
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The handlers are attached before any data arrives, so selection changes raised
                // while the record is filled also update the name labels.
                cmbStateNm.SelectedIndexChanged += CmbStateNm_SelectedIndexChanged;
                cmbCountryNm.SelectedIndexChanged += CmbCountryNm_SelectedIndexChanged;
                // The two lists are awaited in turn and both finish before SubRetrieveData starts,
                // so the combo boxes hold items before the record's IDs are filled in.
                var varStateData = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_StateTbl", "", "");
                // Only the first element of the returned result is used as the item list.
                cmbStateNm.ItemSourceJSon = varStateData[0];
                var varCountryData = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_CountryTbl", "", "");
                cmbCountryNm.ItemSourceJSon = varCountryData[0];
                // Not awaited: it runs on after this method returns, and its own try/catch reports
                // its failures.
                SubRetrieveData();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
            }
        }

        private void CmbCountryNm_SelectedIndexChanged(object sender, EventArgs e)
        {
            var varCmb = sender as CustomizeXComboBox;

            // A FillControlValue of -1 is treated as no selection, and the label keeps its
            // previous text.
            if (varCmb.FillControlValue.ToString() != "-1")
            {
                // Every item is scanned and values are compared as strings, e.g. FillControlValue
                // 5 matches an item whose lngValueMember is "5"; if several items match, the last
                // one wins.
                for (int i = 0; i < varCmb.ItemSourceJSon.Count; i++)
                {
                    if (varCmb.ItemSourceJSon[i]["lngValueMember"].ToString() == varCmb.FillControlValue.ToString())
                    {
                        lblCountryName.Text = varCmb.ItemSourceJSon[i]["strDisplayMember"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as the country handler, writing the display name to lblStateName.
        /// </summary>
        private void CmbStateNm_SelectedIndexChanged(object sender, EventArgs e)
        {
            var varCmb = sender as CustomizeXComboBox;

            if (varCmb.FillControlValue.ToString() != "-1")
            {
                for (int i = 0; i < varCmb.ItemSourceJSon.Count; i++)
                {
                    if (varCmb.ItemSourceJSon[i]["lngValueMember"].ToString() == varCmb.FillControlValue.ToString())
                    {
                        lblStateName.Text = varCmb.ItemSourceJSon[i]["strDisplayMember"].ToString();
                    }
                }
            }
        }

        private async void SubRetrieveData()
        {
            try
            {
                // Each one-element collection supplies the argument for a single request, which
                // names SubSearchByIDSelect and MeteorLibrary.clsCom in online mode.
                var varSelectedData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online,
                    new ObservableCollection<string> { "0" }, new ObservableCollection<string> { "InsertUpdate" }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null },
                    new ObservableCollection<string> { "SubSearchByIDSelect" }, new ObservableCollection<string> { "MeteorLibrary.clsCom" }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null },
                    new ObservableCollection<int> { 0 }, new ObservableCollection<string> { null }, new ObservableCollection<int> { 0 }, new ObservableCollection<int> { 0 },
                    new ObservableCollection<Layout<View>[]> { null }, null, null, null);
                // The first row of the first result set is taken as the company record; if the
                // result is empty, this indexing throws and the catch shows the message.
                ModLibPublic.SubFillControl(varSelectedData[0][0] as JObject, null, null, varLayout);
                // The page title becomes the company name from the same record.
                Title = varSelectedData[0][0]["varCompanyNm"].ToString();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
            }
        }
    }
}

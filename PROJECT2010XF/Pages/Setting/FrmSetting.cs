using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace PROJECT2010XF.Pages.Setting
{
    /// <summary>
    /// Settings page: the language and theme chosen here are saved as the local "Setting" row,
    /// which ModLibVariable.DefaultLanguage (intLanguageID) and ModGenPub.SubLoadTheme (intThemeID)
    /// read.
    /// </summary>
    public class FrmSetting : CustomizeXContentPage
    {
        private CustomizeXComboBox cmbLanguage = new CustomizeXComboBox() { DatabaseFieldName = "intLanguageID", BaseID = "cmbLanguage" };
        private CustomizeXComboBox cmbTheme = new CustomizeXComboBox() { DatabaseFieldName = "intThemeID", BaseID = "cmbTheme" };
        private CustomizeXButton btnSave = new CustomizeXButton() { Text = "Save", BaseID = "btnSave", TabSkip = true };

        public FrmSetting()
        {
            Title = "Settings";
            btnSave.Clicked += BtnSave_Clicked;
            Content = new CustomizeXScrollView
            {
                Content = new CustomizeXPanel
                {
                    Children =
                    {
                        ModGenPub.FntBuildGroupPanel("Settings", ModGenPub.FntBuildGroupBodyPanel(new List<View>()
                        {
                            ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAGlobe, "Language", cmbLanguage, "", "FontAwesome", 80),
                            ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAGears, "Theme", cmbTheme, "", "FontAwesome", 80)
                        })),
                        btnSave
                    }
                }
            };
        }

        /// <summary>
        /// Lists the languages of the general info and the themes kept offline, and selects the
        /// saved ones.
        /// </summary>
        public override void OnAppeared()
        {
            base.OnAppeared();
            try
            {
                var lstLanguageNm = new List<string>();
                var lstLanguageID = new List<object>();
                foreach (var jLanguage in ModLibVariable.Language ?? new JArray())
                {
                    lstLanguageNm.Add((string)jLanguage["varLanguageNm"] ?? jLanguage["intLanguageID"].ToString());
                    lstLanguageID.Add((int)jLanguage["intLanguageID"]);
                }
                cmbLanguage.ItemSourceJSon = ModLibPublic.FntGenerateComboBoxSource(lstLanguageNm, lstLanguageID);

                var lstThemeNm = new List<string>();
                var lstThemeID = new List<object>();
                var intThemeID = 0;
                foreach (var item in ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "OfflineData", null,
                    new ObservableCollection<string>() { "varOfflineNm" }, new ObservableCollection<object>() { "MeteorGeneral.clsTheme.SubSearchSelect" }))
                {
                    var jTheme = JObject.Parse(item.varJsonData);
                    lstThemeNm.Add((string)jTheme["varThemeNm"] ?? jTheme["intThemeID"].ToString());
                    lstThemeID.Add((int)jTheme["intThemeID"]);
                    if (jTheme["blnIsDefault"] != null && (bool)jTheme["blnIsDefault"])
                    {
                        intThemeID = (int)jTheme["intThemeID"];
                    }
                }
                cmbTheme.ItemSourceJSon = ModLibPublic.FntGenerateComboBoxSource(lstThemeNm, lstThemeID);

                var lstSetting = ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "Setting", null);
                if (lstSetting.Count > 0 && JObject.Parse(lstSetting[0].varJsonData)["intThemeID"] != null)
                {
                    intThemeID = (int)JObject.Parse(lstSetting[0].varJsonData)["intThemeID"];
                }
                cmbTheme.FillControlValue = intThemeID;
                if (ModLibVariable.Language != null)
                {
                    cmbLanguage.FillControlValue = (int)ModLibVariable.DefaultLanguage;
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Replaces the "Setting" row with the chosen language and theme, then applies the theme.
        /// </summary>
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                var jSetting = new JObject
                {
                    ["intLanguageID"] = Convert.ToInt32(cmbLanguage.FillControlValue ?? 0),
                    ["intThemeID"] = Convert.ToInt32(cmbTheme.FillControlValue ?? 0)
                };
                ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.DELETE, "Setting", null);
                ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.INSERT, "Setting", jSetting.ToString());
                ModGenPub.SubLoadTheme();
                ModGenPub.SubResetTheme(this);
                MessageControl.SubSetMessage("Saved!", "Settings saved.", EnmMessageType.Success, true);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }
    }
}

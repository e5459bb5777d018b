/*
 * Builds a scrollable page of sample form layouts from shared panel builders. The constructor
 * first calls the virtual title setter, then the virtual panel builder, and wraps the returned
 * panel in a scroll view as the page content. The builder stacks three group panels in one outer
 * panel: read-only info rows with fixed sample values, form groups and icon rows for user details,
 * and icon rows for settings. Subclasses change the page by overriding either virtual method.
 */
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PROJECT2010XF.Pages
{
    /// <summary>
    /// Demo page of sample form layouts; subclasses can override the title and the panel builder.
    /// </summary>
    public class frmDemo : CustomizeXContentPage
    {
        /// <summary>
        /// Both virtual calls run inside the base constructor, before a subclass constructor body,
        /// so overrides must not rely on state that body sets.
        /// </summary>
        public frmDemo()
        {
            // Runs before the content is built, so an overriding SubInitProperties sets properties
            // ahead of the content.
            SubInitProperties();
            // The builder's returned panel becomes the page's only content, placed in a scroll
            // view so all groups can be scrolled as one column.
            Content = new CustomizeXScrollView { Content = FntGenerateMainPanel() };
        }

        protected virtual void SubInitProperties()
        {
            // An override that does not call this base method leaves the title unset unless it
            // sets its own.
            Title = "Demo";
        }

        /// <summary>
        /// Builds three group panels: read-only info, form groups with text boxes, and icon rows
        /// with different caption widths.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            CustomizeXPanel varPanel;

            // Info rows take a field name and a fixed sample value, so they show text without any
            // data being retrieved.
            var varDemoCBPanel = ModGenPub.FntBuildGroupPanel("Demo Personal Info",
            ModGenPub.FntBuildGroupBodyPanel(new List<View>() {
                    ModGenPub.FntBuildInfoLabelsAndFields("Full Name",80,"varFullNm","Jane Doe","","","","",""),
                    ModGenPub.FntBuildInfoLabelsAndFields("E-mail",80,"varEmail","jane.doe@mail.example","","","","",""),
                    ModGenPub.FntBuildInfoLabelsAndFields("I/C No.",80,"varIC","123456789012","","","","","")
                },"",StackOrientation.Vertical),null,null,null);
            // Month and year fields are placed side by side to form one date-of-birth row.
            CustomizeXTextBox varMthField = ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>("Month", "", null, "");
            CustomizeXTextBox varYrField = ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>("Year", "", null, "");

            CustomizeXPanel varDateOfBirthPanel = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
            };

            varDateOfBirthPanel.Children.Add(varMthField);
            varDateOfBirthPanel.Children.Add(varYrField);


            // The date-of-birth panel goes into a group row as one control, so both text boxes
            // share the single "Date of Birth" caption.
            var varDemoDetailPanel = ModGenPub.FntBuildGroupPanel("Demo User Details",
             ModGenPub.FntBuildGroupBodyPanel(new List<View>() {
                    ModGenPub.FntBuildFormGroup("Name", new List<View>() {
                        ModGenPub.FntBuildFormTextBox("First Name","varFirstNm","Jane",FontAwesome.FAUser,"",true),
                        ModGenPub.FntBuildFormTextBox("Last Name","varLastNm","Doe",FontAwesome.FAUser,"",true)
                    },"","",""),
                    ModGenPub.FntBuildFormGroup("Address", new List<View>(){
                        ModGenPub.FntBuildFormTextBox("Address Line 1","charAddr1","Some Address information",FontAwesome.FAHome,"",true),
                        ModGenPub.FntBuildFormTextBox("Address Line 2","charAddr2",null,FontAwesome.FAHome,"",true),
                        ModGenPub.FntBuildFormTextBox("Address Line 3","charAddr3",null,FontAwesome.FAHome,"",true)
                    },"","",""),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FA500px,"Date of Birth",varDateOfBirthPanel,"","FontAwesome",120),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FA500px,"Checkbox",ModGenPub.FntBuildStandardControlField<CustomizeXCheckBox>(null,"blnIsDefault",null,"chkIsDefault"),"","FontAwesome",120),
                },"",StackOrientation.Vertical),null,null,null);

            // A width of -1 is passed here where the rows above use 120, so these rows get
            // different caption sizing.
            var varDemoUserSettingPanel = ModGenPub.FntBuildGroupPanel("Demo User Setting",
                ModGenPub.FntBuildGroupBodyPanel(new List<View>() {
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAUser,"I Dunno",ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>(null,"varNth",null,""),"","FontAwesome",-1),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAHome,"Nth",ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>(null,"varNth",null,""),"","FontAwesome",-1),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAAmazon,"Button",ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null,"varBtn","Button","btnBtn"),"","FontAwesome",-1),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FA500px,"Checkbox",ModGenPub.FntBuildStandardControlField<CustomizeXCheckBox>(null,"blnIsDefault",null,"chkIsDefault"),"","FontAwesome",-1),
                },"",StackOrientation.Vertical),null,null,null);

            // The groups appear in the order they are listed here: info first, then details, then
            // settings.
            varPanel = new CustomizeXPanel
            {
                Children =
                {
                    varDemoCBPanel,varDemoDetailPanel,varDemoUserSettingPanel
                }
            };

            // A new panel is built on every call, so an override can call the base method and add,
            // remove or reorder its children.
            return varPanel;
        }
    }
}

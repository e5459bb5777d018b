using System.Collections.Generic;
using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Public;

namespace PROJECT2010XF.Pages
{
    /// <summary>
    /// About page: the application's version and the device it runs on.
    /// </summary>
    public class frmAboutUs : CustomizeXContentPage
    {
        public frmAboutUs()
        {
            Title = "About";
            Content = new CustomizeXScrollView
            {
                Content = new CustomizeXPanel
                {
                    Children =
                    {
                        ModGenPub.FntBuildGroupPanel("About", ModGenPub.FntBuildGroupBodyPanel(new List<View>()
                        {
                            ModGenPub.FntBuildInfoLabelsAndFields("Version", 80, "varMobileVersion", ModLibPublic.FntRetrieveApplicationVersion()),
                            ModGenPub.FntBuildInfoLabelsAndFields("Device ID", 80, "varDeviceID", ModLibPublic.FntRetrieveDeviceID()),
                            ModGenPub.FntBuildInfoLabelsAndFields("Model", 80, "varDeviceModel", ModLibPublic.FntRetrieveDeviceMode())
                        }))
                    }
                }
            };
        }
    }
}

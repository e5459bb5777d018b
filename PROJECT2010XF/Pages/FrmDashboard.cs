/*
 * Builds a dashboard page whose only content is a padded panel holding a half-transparent logo,
 * centred in the available space; no data is loaded and no events are wired.
 */
using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;

namespace PROJECT2010XF.Pages
{
    public class FrmDashboard : CustomizeXContentPage
    {
        public FrmDashboard()
        {
            Title = "Dashboard";
            CustomizeXPanel varPanel = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 15,
                Spacing = 5,
                Children =
                {
                    new CustomizeXPictureBox
                    {
                        // FromFile looks up the image by file name in each platform's bundled
                        // resources, so logo_200.png must ship with every platform project.
                        Source=ImageSource.FromFile("logo_200.png"),
                        Opacity=0.5,
                        HorizontalOptions=LayoutOptions.CenterAndExpand,
                        VerticalOptions=LayoutOptions.CenterAndExpand,
                    }
                }
            };
            Content = varPanel;
        }
    }
}

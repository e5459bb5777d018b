/*
 * Holds the grid that serves as the chat list and defines how each message row is drawn. The
 * constructor stores the parent page and builds the grid once. Every row binds varMessage,
 * dtCreatedDate, varCode and blnIsHost, and restyles itself whenever its name label's text
 * changes.
 */
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Public;
using Xamarin.Forms;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace UNDI509XF.UserControl.Undi
{
    public class CustomizeChatControl : CustomizeXCustomControl
    {
        /// <summary>
        /// Assigned only in the constructor, so callers such as frmChatRoom always reach the same
        /// grid instance.
        /// </summary>
        public CustomizeXGridView Repeater 
        {
            get;
        } = null;
        private CustomizeXContentPage ParentPage 
        {
            get;
        } = null;
        public CustomizeChatControl(CustomizeXContentPage prt)
        {
            ParentPage = prt;
            // Built after ParentPage is set, so an override of FntGenerateRepeater can already
            // read it.
            Repeater = FntGenerateRepeater();
        }
        public virtual CustomizeXGridView FntGenerateRepeater()
        {
            return new CustomizeXGridView(new CustomizeXGridViewSetting[]
            {
                new CustomizeXGridViewSetting("Default")
                {
                    // One column makes each message fill the width. Both alternate colors are
                    // equal, so rows are not striped, and FntGenerateViewCell is called once per
                    // row.
                    MaxColumns = 1,
                    ItemTemplate = new DataTemplate(() => FntGenerateViewCell()),
                    AlternateOddRowsColor = ModGenPub.MeteorColor.PrimaryLightFade,
                    AlternateEvenRowsColor = ModGenPub.MeteorColor.PrimaryLightFade,
                },
            })
            {
                // Default page size; a page may change it before the first load, as frmChatRoom
                // does with 10.
                PagePerCount = 30,
                SelectedCheck = false,
            };
        }
        public virtual CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXLabel lblName = new CustomizeXLabel()
            {
                FontSize = 16,
                TextColor = Color.Black,
                DatabaseFieldName = "varCode",
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            // Shows only the time of the message, so 14:05 on any day looks the same.
            CustomizeXLabel lblTrxDate = new CustomizeXLabel()
            {
                FontSize = 18,
                TextColor = Color.Black,
                DatabaseFieldName = "dtCreatedDate",
                BindFormat = "{0:HH:mm}",
                MinimumWidthRequest=160,
            };
            CustomizeXLabel lblTitle = new CustomizeXLabel()
            {
                FontSize = 15,
                TextColor = Color.Black,
                DatabaseFieldName = "varMessage",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            // Never shown; it only carries blnIsHost so the TextChanged handler can choose the row
            // style.
            CustomizeXCheckBox chkIsHost = new CustomizeXCheckBox()
            {
                DatabaseFieldName = "blnIsHost",
                IsVisible = false,
            };

            lblName.HorizontalOptions = LayoutOptions.End;
            lblTrxDate.HorizontalOptions = LayoutOptions.StartAndExpand;

            CustomizeXPanel pnlContainer = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BorderWidth = 1,
                BorderColor = Color.Black,
                Padding = new Thickness(5, 5),
                Children =
                {
                    lblTitle,
                    new CustomizeXPanel
                    {
                        Padding = new Thickness(15, 15),
                        Spacing = 5,
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Children =
                        {
                            chkIsHost,
                            lblTrxDate,
                            lblName,
                        },
                    },
                },
            };

            // When the bound name is "Opponent", its text swaps with the time label. For example,
            // "Opponent"/"14:05" becomes "14:05"/"Opponent". The swap raises TextChanged again
            // with "14:05", which is neither "You" nor "Opponent", so no second swap happens.
            lblName.TextChanged += (a, b) =>
            {
                if (lblName.Text != "You")
                {
                    if (lblName.Text == "Opponent")
                    {
                        string varTemp = lblName.Text;

                        lblName.Text = lblTrxDate.Text;
                        lblTrxDate.Text = varTemp;
                    }
                }
                // Host rows are white with the message right-aligned. Other rows use the faded
                // primary color with the message left-aligned.
                if (chkIsHost.IsToggled)
                {
                    pnlContainer.BackgroundColor = Color.White;
                    lblTitle.HorizontalTextAlignment = TextAlignment.End;
                }
                else
                {
                    pnlContainer.BackgroundColor = ModGenPub.MeteorColor.PrimaryLightFade;
                    lblTitle.HorizontalTextAlignment = TextAlignment.Start;
                }
            };
            return pnlContainer;
        }
    }
}

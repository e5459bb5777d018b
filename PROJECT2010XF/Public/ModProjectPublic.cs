/*
 * Static helpers used across the project. SubInitialGlobalVariable fills the platform-specific
 * links in ModProjectVariable. The other methods each build and return a new standard layout from
 * the library's custom controls: a titled group panel, a bound text box, an icon-and-controls row,
 * or a themed tab control. The builders keep no reference to what they return; callers place the
 * results on their pages.
 */
using System;
using Xamarin.Forms;

using PROJECT2010XF.Pages;

using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;

using MeteorLibraryPL.Public;

using Newtonsoft.Json.Linq;

using System.Collections.Generic;
using System.Net;

namespace PROJECT2010XF.Public
{
    public static class ModProjectPublic
    {
        #region  Standard Text constant
        #endregion

        #region Global Method
        /// <summary>
        /// Must run before anything reads the link fields in ModProjectVariable; until then they
        /// keep their declared defaults, and varEmailAppInstallName stays null.
        /// </summary>
        public static void SubInitialGlobalVariable()
        {
            /* Get App Install Name */
            String latLong = "0.000000, 0.000000";

            // for google map
            String mapURL = String.Format("geo:0,0?q={0}", WebUtility.UrlEncode(latLong));

            // for apple map
            String appleMap = String.Format("http://maps.apple.com/?q={0}", WebUtility.UrlEncode(latLong));


            // Device.OnPlatform takes its values in the order iOS, Android, Windows Phone. Here
            // iOS gets a URL scheme, Android a package name and Windows Phone an empty string.
            ModProjectVariable.varFBAppInstallName = Device.OnPlatform(
                "fb://page/YOUR_FACEBOOK_PAGE_ID"
                , "com.facebook.katana"
                , "");

            // One array per platform, so a platform can list several candidates; Android lists two
            // package names.
            ModProjectVariable.varEmailAppInstallName = Device.OnPlatform(
                 new String[] { "mailto:support@company.example?subject=Question" }
                 ,new String[] { "com.google.android.gm", "com.android.email" } // android
                 , new String[] {} // windows phone
                );


            // for google mapp , apple map
            ModProjectVariable.varMapsDirectionLink = Device.OnPlatform<string>(appleMap, mapURL, "");


        }

        /// <summary>
        /// The outer panel holds a title bar above a content panel with spacing 10. varBaseID and
        /// varJsonPostDataTableName are set only on the outer panel, and lstContent is added in
        /// list order.
        /// </summary>
        public static CustomizeXPanel FntGenerateGroupPanel(string varTitle, IList<View> lstContent
            , string varBaseID = "", string varJsonPostDataTableName = "")
        {
            CustomizeXLabel lblTitle = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start
                , VerticalOptions= LayoutOptions.Center
                , Text = varTitle
                , FontSize = 15
            };

            CustomizeXPanel pnlTitleBar = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal
                , Children =
                {
                    lblTitle
                }
            };

            CustomizeXPanel pnlContentWithMargin = new CustomizeXPanel()
            {
                Spacing = 10
            };

            pnlContentWithMargin.Children.AddRange(lstContent);

            CustomizeXPanel pnlGroup =  new CustomizeXPanel()
            {
                Theme = ModLibVariable.EnmThemeOption.GroupBodyPanel
                ,JsonPostDataTableName = varJsonPostDataTableName
                ,BaseID = varBaseID
                , Children = 
                {
                    pnlTitleBar
                    , pnlContentWithMargin
                }
            };

            return pnlGroup;
        }


        /// <summary>
        /// The icon and true go to the constructor; placeholder, field name and BaseID are set
        /// through the initializer.
        /// </summary>
        public static CustomizeXTextBox FntGenerateStandardTextBox(string varIcon, string varPlaceholder
            , string varDB, string varBaseID = "")
        {
            return new CustomizeXTextBox(varIcon, true)
            {
                Placeholder = varPlaceholder
                ,DatabaseFieldName = varDB
                , BaseID = varBaseID
            };
        }

        /// <summary>
        /// Builds one row: an optional 25-wide icon label followed by a horizontal panel holding
        /// the given controls.
        /// </summary>
        public static CustomizeXPanel FntGenerateStandardField(string varIcon, IList<View> lstCtrl)
        {
            CustomizeXLabel lblLogo = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start
                , VerticalOptions = LayoutOptions.Center
                , HorizontalTextAlignment = TextAlignment.Center
                , TextColor = ModGenPub.MeteorColor.GrayDark
                , FontFamily = FontAwesome.FontFamily
                , WidthRequest = 25
                , FontSize = 20
                , Text = varIcon
            };

            CustomizeXPanel pnlContent = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
                , VerticalOptions = LayoutOptions.Center
                , Orientation = StackOrientation.Horizontal
            };

            // This changes the caller's own views: every control's VerticalOptions is overwritten
            // to Center.
            foreach (View ctrl in lstCtrl)
            {
                ctrl.VerticalOptions = LayoutOptions.Center;
            }

            pnlContent.Children.AddRange(lstCtrl);

            CustomizeXPanel pnlField = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal
                
            };

            // The label is only added for a non-empty icon; with a null or empty icon the row
            // holds just the content panel.
            if (varIcon != "" && varIcon != null)
            {
                pnlField.Children.Add(lblLogo);
            }

            pnlField.Children.Add(pnlContent);

            // Spacing is 5 on iOS and 0 on Android. Other platforms keep whatever spacing the
            // panels start with.
            Device.OnPlatform(iOS: () =>
                {
                    pnlContent.Spacing = 5;
                    pnlField.Spacing = 5;
                },Android:()=>
                {
                    pnlContent.Spacing = 0;
                    pnlField.Spacing = 0;
                }
                );

            return pnlField;
        }

        public static CustomizeXTabControl FntGenerateStandardTabControl(IList<CustomizeXTabPagesCollection> lstTabPages
            , string varBaseID = "")
        {
            // The header uses the primary colour with white text, and the selected tab button uses
            // the darker primary. Pages are added afterwards in list order.
            CustomizeXTabControl tcContent = new CustomizeXTabControl()
                {
                    BaseID = varBaseID
                    , Theme = ModLibVariable.EnmThemeOption.Tab
                    , TabHeaderButtonSelectedBackgroundColor = ModGenPub.MeteorColor.PrimaryDark
                    , TabHeaderBackgroundColor = ModGenPub.MeteorColor.Primary
                    , TabHeaderButtonBackgroundColor = Color.Transparent
                    , TabHeaderButtonSelectedTextColor = Color.White
                    , TabHeaderButtonTextColor = Color.White
                    , TabBodyBackgroundColor = Color.White
                    , IsShowTabHeader = true
                };

            tcContent.TabPages.AddRange(lstTabPages);

            return tcContent;
        }
        #endregion
    }
}

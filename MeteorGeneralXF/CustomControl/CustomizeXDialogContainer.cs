/*
 * Builds a dialog panel with a header row holding a title and a close glyph, followed by either a
 * caller-supplied view or a generated body of content and optional true and false buttons. Every
 * constructor ends in SubNewExtra, which applies theme and layout, hooks the outside-touch
 * handler, and then adds the header and the body. Three optional actions are stored per instance
 * and read only when a button is clicked, the close glyph is pressed or the user touches outside
 * the panel. Each of those paths runs its action and then SubCloseDialog, which re-enables the
 * parent page's main screen and removes the panel from that page's main layout.
 */
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibVariable;
using System;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Dialog panel with a title header and a close button, built on the page's main layout; the
    /// true, false and ignore actions run before it closes.
    /// </summary>
    public class CustomizeXDialogContainer : CustomizeXPanel, InterDialogContainer
    {
        /// <summary>
        /// These may be null; each handler invokes its action with a null check, so a missing
        /// action still lets the dialog close.
        /// </summary>
        private Action acTrue;
        private Action acFalse;
        private Action acIgnore;

        /// <summary>
        /// This constructor leaves all three actions null, so the close glyph and an outside touch
        /// only close the dialog, and the supplied view gets no generated buttons.
        /// </summary>
        public CustomizeXDialogContainer(View vDialog, string varTitle)
        {
            SubNewExtra(vDialog, varTitle);
        }

        public CustomizeXDialogContainer(string varTitle, string varContentText, string varTrueButtonText = null, string varFalseButtonText = null, Action acTrue = null, Action acFalse = null, Action acIgnore = null)
        {
            this.acTrue = acTrue;
            this.acFalse = acFalse;
            this.acIgnore = acIgnore;
            SubNewExtra(FntGenerateDefaultContent(varContentText, varTrueButtonText, varFalseButtonText), varTitle);
        }

        public CustomizeXDialogContainer(CustomizeXPanel pnlContent, string varTitle, string varTrueButtonText = null, string varFalseButtonText = null, Action acTrue = null, Action acFalse = null, Action acIgnore = null)
        {
            this.acTrue = acTrue;
            this.acFalse = acFalse;
            this.acIgnore = acIgnore;
            SubNewExtra(FntGenerateDefaultContent(pnlContent, varTrueButtonText, varFalseButtonText), varTitle);
        }

        /// <summary>
        /// The header is added before the body, so it is the first child. Calling this again on the
        /// same instance adds a second header and body.
        /// </summary>
        public void SubNewExtra(View vDialog, string varTitle)
        {
            // Each call also adds another TouchOutSide subscription, so the ignore action would
            // run once for each call made.
            SubInitProperties();
            Children.Add(FntGenerateHeader(varTitle));
            Children.Add(vDialog);
        }

        public virtual void SubCloseDialog()
        {
            // A dialog that was never attached is left alone; once attached, the parent page must
            // be a CustomizeXContentPage or the cast yields null and the call throws.
            if (Parent != null)
            {
                (ModLibPublic.ParentContentPage(this) as CustomizeXContentPage).SubEnableMainScreen();
                (ModLibPublic.ParentContentPage(this) as CustomizeXContentPage).MainLayout.Children.Remove(this);
            }
        }

        protected virtual void SubInitProperties()
        {
            Theme = EnmThemeOption.Page;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // A touch outside the panel counts as dismissal and runs the ignore action.
            TouchOutSide += CustomizeXDialogContainer_TouchOutSide;
        }

        protected virtual void BtnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The close button runs the false action, the same as the false button.
                acFalse?.Invoke();
                SubCloseDialog();
            }
            catch (Exception ex)
            {
                // When the action or the close step throws, the message is shown as a danger
                // message titled "Warning", and SubCloseDialog is skipped if the action threw, so
                // the dialog stays open for another try.
                ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true);
            }
        }

        protected virtual void BtnFalse_Clicked(object sender, EventArgs e)
        {
            try
            {
                acFalse?.Invoke();
                SubCloseDialog();
            }
            catch (Exception ex)
            {
                ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true);
            }
        }

        protected virtual void BtnTrue_Clicked(object sender, EventArgs e)
        {
            try
            {
                acTrue?.Invoke();
                SubCloseDialog();
            }
            catch (Exception ex)
            {
                ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true);
            }
        }

        protected virtual void CustomizeXDialogContainer_TouchOutSide(object sender, EventArgs e)
        {
            // This path has no try block, so an exception from the ignore action reaches the
            // caller and the dialog does not close.
            acIgnore?.Invoke();
            SubCloseDialog();
        }

        /// <summary>
        /// The supplied content is placed above the button row. When both texts are given, the true
        /// button comes first and the false button second, and both fill the row equally.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateDefaultContent(CustomizeXPanel pnlContent, string varTrueButtonText = null, string varFalseButtonText = null)
        {
            CustomizeXPanel pnlBtns = new CustomizeXPanel
            {
                Theme = EnmThemeOption.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            // A button is created only when its text is given; with both texts null the dialog has
            // no buttons and closes only through the header or an outside touch.
            if (varTrueButtonText != null)
            {
                // The true button uses the ControlField theme, while the false button uses
                // DangerButton, so the two choices look different.
                CustomizeXButton btnTrue = new CustomizeXButton
                {
                    Theme = EnmThemeOption.ControlField,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Text = varTrueButtonText
                };
                pnlBtns.Children.Add(btnTrue);
                btnTrue.Clicked += BtnTrue_Clicked;
            }
            if (varFalseButtonText != null)
            {
                CustomizeXButton btnFalse = new CustomizeXButton
                {
                    Text = varFalseButtonText,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Theme = EnmThemeOption.DangerButton,
                };
                pnlBtns.Children.Add(btnFalse);
                btnFalse.Clicked += BtnFalse_Clicked;
            }
            // The wrapping block uses the Page theme, while the content and button panels above
            // use None, so the block supplies the dialog body's background.
            CustomizeXPanel pnlBlock = new CustomizeXPanel { Theme = EnmThemeOption.Page };
            pnlBlock.Children.Add(pnlContent);
            pnlBlock.Children.Add(pnlBtns);
            return pnlBlock;
        }

        /// <summary>
        /// Wraps plain text in a centered label inside an unthemed panel, then hands it to the
        /// panel overload, so both overloads produce the same layout.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateDefaultContent(string varContentText, string varTrueButtonText = null, string varFalseButtonText = null)
        {
            CustomizeXPanel pnlContent = new CustomizeXPanel { Theme = EnmThemeOption.None };
            pnlContent.Children.Add(new CustomizeXLabel { HorizontalTextAlignment = TextAlignment.Center, Text = varContentText });
            return FntGenerateDefaultContent(pnlContent, varTrueButtonText, varFalseButtonText);
        }

        protected virtual CustomizeXPanel FntGenerateHeader(string varTitle)
        {
            // The glyph text comes from the FontAwesome font family set on the button. The fixed
            // height of 35 sets how tall the header row is.
            CustomizeXButton btnClose = new CustomizeXButton
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                FontFamily = MeteorGeneralXF.Public.FontAwesome.FontFamily,
                Text = MeteorGeneralXF.Public.FontAwesome.FATimes,
                TextColor = Color.White,
                HeightRequest = 35,
                TabSkip = true,
                FontSize = 14,
            };
            // The title is assigned through FillControlValue rather than set as plain text.
            CustomizeXLabel lblTitle = new CustomizeXLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FillControlValue = varTitle,
                Theme = EnmThemeOption.Title
            };
            // The glyph shares BtnClose_Clicked, so pressing it has the same effect as the false
            // button, even when no false button exists.
            btnClose.Clicked += BtnClose_Clicked;
            CustomizeXPanel pnlHeader = new CustomizeXPanel
            {
                Theme = EnmThemeOption.GroupTitlePanel,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };
            pnlHeader.Children.Add(lblTitle);
            pnlHeader.Children.Add(btnClose);
            return pnlHeader;
        }
    }
}

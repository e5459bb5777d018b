/*
 * Shows a given URL in a web view inside a panel that becomes the page content. The constructor
 * stores the URL and title and then builds the view. Loading first shows a placeholder image, then
 * sets the real source after a short delay, and any exception is shown as a warning message.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using MeteorGeneralXF.CustomControl;

namespace PROJECT2010XF.Pages
{
    public class frmWebView : CustomizeXContentPage
    {
        CustomizeXPanel pnlContainer;
        public CustomizeXWebView WebView { get; }

        string Url { get; }

        public frmWebView(string varUrl, string varTitle)
        {
            this.pnlContainer = new CustomizeXPanel() { BaseID = "pnlContainer" };
            this.WebView = new CustomizeXWebView() { VerticalOptions = LayoutOptions.FillAndExpand };
            this.Url = "";

            this.Url = varUrl;
            this.Title = varTitle;
            // Runs after Url is assigned, because SubGenerateView reads Url when it sets the web
            // view's source.
            this.SubInitProperties();
        }
        protected virtual void SubInitProperties()
        {
            this.SubGenerateView();

            this.pnlContainer.Children.Add(this.WebView);
            this.Content = pnlContainer;
        }
        /// <summary>
        /// Because this is async void, the constructor does not wait for it: the handlers and
        /// placeholder are set at once, and the URL about 250 ms later.
        /// </summary>
        public virtual async void SubGenerateView()
        {
            try
            {
                this.WebView.Navigating += this.WbView_Navigating;
                this.WebView.Navigated += this.WbView_Navigated;

                this.WebView.FillControlValue = "<html><body><img src=\"loading.png\" /></body></html>";
                // Keeps the placeholder on screen for about 250 ms before the real page replaces
                // it.
                await Task.Delay(250);
                this.WebView.Source = this.Url;

            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, MeteorLibraryPL.Public.ModLibVariable.EnmMessageType.Warning, true);
            }
        }
        void WbView_Navigated(object sender, WebNavigatedEventArgs e)
        {

        }
        void WbView_Navigating(object sender, WebNavigatingEventArgs e)
        {

        }
    }
}

using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Web view whose FillControlValue is the HTML it shows; a page to load is still set through
    /// Source.
    /// </summary>
    public class CustomizeXWebView : WebView
    {
        #region " Public Property "
        /// <summary>
        /// Reads back the HTML last filled, or "" when a page was loaded through Source instead.
        /// </summary>
        public object FillControlValue
        {
            get
            {
                if (Source is HtmlWebViewSource)
                {
                    return ((HtmlWebViewSource)Source).Html;
                }
                return "";
            }
            set
            {
                // Null is ignored, so the view keeps what it shows.
                if (value != null)
                {
                    Source = new HtmlWebViewSource() { Html = value.ToString() };
                }
            }
        }
        #endregion

        #region " Public Constructor "
        public CustomizeXWebView()
        {
        }
        #endregion
    }
}

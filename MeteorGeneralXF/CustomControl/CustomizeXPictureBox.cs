using MeteorLibraryPL.CustomObject;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Image with the sizing and caching settings that ModLibPublic.SubReSizePictureBoxByUrl reads
    /// and fills for a picture loaded by URL.
    /// </summary>
    public class CustomizeXPictureBox : Image, InterPictureBox
    {
        #region " InterPictureBox "
        public bool ReSize { get; set; }
        public bool CacheEnabled { get; set; } = true;
        /// <summary>
        /// (0, 0) until the picture's own size has been read from its URL.
        /// </summary>
        public Size UriImageOriginialSize { get; set; } = new Size(0, 0);
        public ModLibVariable.EnmMeasurement ResizeMeasurement { get; set; }
        /// <summary>
        /// 0 means the device's screen size is used.
        /// </summary>
        public double OverrideResizeMeasurement { get; set; }
        public CustomizeXHttpClient SizeRequestClient { get; } = new CustomizeXHttpClient();
        #endregion

        #region " Public Constructor "
        public CustomizeXPictureBox()
        {
        }
        #endregion
    }
}

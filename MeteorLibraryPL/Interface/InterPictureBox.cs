/*
 * Image control contract: requested size, optional resizing by a chosen measurement with an
 * override value, caching, the original size of an image loaded from a URI, and the HTTP client
 * used for the size request.
 */
using static MeteorLibraryPL.Public.ModLibVariable;
using Xamarin.Forms;
using MeteorLibraryPL.CustomObject;

namespace MeteorLibraryPL.Interface
{
    public interface InterPictureBox
    {

        double HeightRequest { get; set; }
        double WidthRequest { get; set; }

        bool ReSize { get; set; }

        bool CacheEnabled { get; set; }

        Size UriImageOriginialSize { get; set; }

        EnmMeasurement ResizeMeasurement { get; set; }
        double OverrideResizeMeasurement { get; set; }

        CustomizeXHttpClient SizeRequestClient { get; }
    }
}

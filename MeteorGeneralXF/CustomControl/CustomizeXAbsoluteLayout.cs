using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Absolute layout that the library's layered controls (CustomizeXIconText) are built on.
    /// </summary>
    public class CustomizeXAbsoluteLayout : AbsoluteLayout
    {
        #region " Public Constructor "
        public CustomizeXAbsoluteLayout()
        {
        }
        #endregion
    }
}

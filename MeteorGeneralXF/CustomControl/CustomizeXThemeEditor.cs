namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Panel a page shows over its content (CustomizeXContentPage.ThemeEditor), kept hidden until
    /// it is asked for.
    /// </summary>
    public class CustomizeXThemeEditor : CustomizeXPanel
    {
        #region " Public Property "
        /// <summary>
        /// The page's main layout that holds this editor.
        /// </summary>
        public CustomizeXRelativeLayout ParentContainer { get; set; }
        #endregion

        #region " Public Constructor "
        public CustomizeXThemeEditor()
        {
        }
        #endregion
    }
}

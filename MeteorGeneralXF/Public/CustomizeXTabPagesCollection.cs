using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Interface;
using Xamarin.Forms;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace MeteorGeneralXF.Public
{
    /// <summary>
    /// One page of a CustomizeXTabControl: its view, its title, how it reacts to swipes, and the
    /// header button (titled with the page title) that the tab control puts in its header.
    /// </summary>
    public class CustomizeXTabPagesCollection : InterTabPagesCollection
    {
        #region " InterTabPagesCollection "
        public EnmTabControlSwipeBehaviour SwipeBehaviour { get; }
        public View View { get; }
        public string Title { get; }
        public InterButton TabHeaderButton { get; }
        #endregion

        #region " Public Constructor "
        /// <param name="blnShowTabHeaderButton">False hides this page's button in the header.</param>
        public CustomizeXTabPagesCollection(View vPage, EnmTabControlSwipeBehaviour enmSwipeBehaviour, string varTitle, bool blnShowTabHeaderButton = true)
        {
            View = vPage;
            SwipeBehaviour = enmSwipeBehaviour;
            Title = varTitle;
            // Header buttons are left out of the form's focus order, so completing a field never
            // clicks one.
            TabHeaderButton = new CustomizeXButton()
            {
                Text = varTitle,
                TabSkip = true,
                IsVisible = blnShowTabHeaderButton
            };
        }
        #endregion
    }
}

/*
 * Tab control contracts: one exposes the header bounds, and the other describes each tab page by
 * its view, title, header button and swipe behaviour.
 */
using static MeteorLibraryPL.Public.ModLibVariable;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    public interface InterTabControl
    {
        Rectangle HeaderBounds { get; }
    }

	#region TabControlCollection
	public interface InterTabPagesCollection
	{
	    EnmTabControlSwipeBehaviour SwipeBehaviour { get; }
        View View { get; }
        string Title { get; }
        InterButton TabHeaderButton { get; }
	}
	#endregion

}

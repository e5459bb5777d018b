/*
 * SubRaiseProgressChanged takes a progress-state object and an integer for the ProgressChanged
 * event.
 */
using static MeteorLibraryPL.Public.ModLibVariable;

namespace MeteorLibraryPL.Interface
{
    public interface InterProgressControl
    {
        event ProgressChangedEvenHandler ProgressChanged;
        void SubRaiseProgressChanged(Class.clsProgressState cls,int i);
    }
}

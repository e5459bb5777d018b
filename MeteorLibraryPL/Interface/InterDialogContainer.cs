/*
 * Contract for a dialog host that can close its dialog.
 */
namespace MeteorLibraryPL.Interface
{
    public interface InterDialogContainer
    {
        void SubCloseDialog();
    }
}

/*
 * Shows a typed message with a subject and body, or closes it; scrolling to the control is on by
 * default.
 */
using static MeteorLibraryPL.Public.ModLibVariable;

namespace MeteorLibraryPL.Interface
{
    public interface InterMessageControl
    {
        void SubSetMessage(string varSubject, string varMessage, EnmMessageType enmMsgType, bool blnScrollToControl = true);
        void SubCloseMessage();
    }
}

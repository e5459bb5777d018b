using System;

namespace MeteorLibraryPL.Class
{
    /// <summary>
    /// Unchangeable snapshot of the progress text and whether work is still running.
    /// </summary>
    public class clsProgressState
    {
        #region publicMember

        public string Text
        {
            get
            {
                return varText;
            }
        }

        public bool InProgress
        {
            get
            {
                return IsInProgress;
            }
        }

        #endregion publicMember

        #region privateMember

        private string varText = "";
        private bool IsInProgress;

        #endregion privateMember

        /// <summary>
        /// Initialize a Progress Information class object
        /// </summary>
        /// <param name="varText">Text to be show while in progress.</param>
        /// <param name="IsInProgress">In progress or not; a state given only its text is in progress.</param>
        public clsProgressState(string varText, bool IsInProgress = true)
        {
            this.varText = varText;
            this.IsInProgress = IsInProgress;
        }
    }
}

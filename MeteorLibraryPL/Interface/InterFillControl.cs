/*
 * Describes an input control that a form can fill, clear and step through. It carries a value,
 * field names for online and offline storage, an offline condition, tab flags, a seat number and
 * an action to run on completion.
 */
using static MeteorLibraryPL.Public.ModLibVariable;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    public interface InterFillControl
    {
        /// <summary>
        /// Field names the login page reads and posts.
        /// </summary>
        enum EnmDatabseFieldName
        {
            charUserID,
            charPassword,
            charEmail,
            varWSUrl,
            varDeviceID,
            varMobileVersion
        }

        bool TabSkip { get; set; }

        bool TabStop { get; set; }

        bool IsEnabled { get; set; }

        bool IsSQLiteField { get; set; }

        bool IsFocused { get; }

        int FillControlSeat { get; set; }

        /// <summary>
        /// Typed as object, so a single contract can carry text, numbers or any other kind of
        /// value.
        /// </summary>
        object FillControlValue { get; set; }

        string DatabaseFieldName { get; set; }

        string OffLineDatabaseFieldName { get; set; }

        /// <summary>
        /// Pairs with OffLineDatabaseFieldName above.
        /// </summary>
        EnmOffLineCondition OffLineCondition { get; set; }

        EnmOnCompletedAction InvokeCompletedAction { get; set; }

        Element Parent { get; set; }

        void SubClearControl();
        void SubSelectNextControl();
        bool Focus();
    }
}

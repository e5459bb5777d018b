using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    /// <summary>
    /// Interface for Xamarin.Forms layout class.
    /// </summary>
    public interface InterContainerControl
    {
        /// <summary>
        /// Name for the table that is using this method to insert data.
        /// </summary>
        string JsonPostDataTableName { get; set; }

        /// <summary>
        /// Find next control.
        /// </summary>
        /// <param name="ctrl">Current base control on the page.</param>
        /// <param name="blnVisibleOnly">True is to filter to only visible control.</param>
        /// <returns></returns>
        View FntFindNextControl(View ctrl, bool blnVisibleOnly = false);

        /// <summary>
        /// Find <see cref="View"/> in this parent <see cref="View"/> by its database field name.
        /// </summary>
        /// <param name="varDatabaseFieldName">The value to be find.</param>
        View FntFindMeteorControl(string varDatabaseFieldName);

        /// <summary>
        /// Find <see cref="View"/> in this parent <see cref="View"/> by its base id.
        /// </summary>
        /// <param name="varBaseID">The value to be find.</param>
        View FntFindControlByID(string varBaseID);

        /// <summary>
        /// Find <see cref="View"/> in this parent <see cref="View"/> by its base class.
        /// </summary>
        /// <param name="varBaseClass">The value to be find.</param>
        ObservableCollection<View> FntFindControlByClass(string varBaseClass);

        /// <summary>
        /// Find <see cref="View"/> in this parent <see cref="View"/>.
        /// </summary>
        /// <typeparam name="T">Class's within this class are going to find.</typeparam>
        ObservableCollection<View> FntFindControl<T>();

        /// <summary>
        /// Find all <see cref="View"/> that is focus able and their TabIndex > 0 in this parent <see cref="View"/>.
        /// </summary>
        ObservableCollection<View> FntFindFocusableControl();

        /// <summary>
        /// Find the next focusable control in this parent <see cref="View"/>.
        /// </summary>
        /// <param name="vwTarget">The control that finding the next control after it.</param>
        View FntFindNextFocusableControl(View vwTarget);

        /// <summary>
        /// Collection to hold all the <see cref="Xamarin.Forms.View"/> class contains in this parent <see cref="Xamarin.Forms.View"/>
        /// </summary>
        IList<View> Children { get; }

        /// <summary>
        /// Indicate can tab cut down to children <see cref="Xamarin.Forms.View"/>
        /// </summary>
        bool TabCutDown { get; set; }
    }
}

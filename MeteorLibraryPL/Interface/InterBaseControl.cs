using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using MeteorLibraryPL.Public;

namespace MeteorLibraryPL.Interface
{
    /// <summary>
    /// Interface for base control classes.
    /// </summary>
    public interface InterBaseControl
    {
        /// <summary>
        /// BaseID of this control.
        /// </summary>
        string BaseID
        {
            // Identifier used to look up this control with FntFindControlByID.
            get;
            set;
        }

        /// <summary>
        /// Contains one or multiple classes:
        /// E.g.
        /// Single Class: "form-control"
        /// Multiple Class: "form-control select2 my-class"
        /// Just separate each class with space.
        /// </summary>
        string BaseClass
        {
            get;
            set;
        }

        /// <summary>
        /// Auto control's keyboard focus index.
        /// </summary>
        int TabIndex
        {
            // Controls with a TabIndex above 0 take part in focus order.
            get;
            set;
        }

        /// <summary>
        /// Chooses the theme styling applied to this control.
        /// </summary>
        ModLibVariable.EnmThemeOption Theme
        {
            get;
            set;
        }

    }
}

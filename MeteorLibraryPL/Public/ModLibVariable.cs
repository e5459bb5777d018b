/*
 * Holds library-wide static state: login credentials, service base addresses, JSON arrays from the
 * server for user info, access rights, languages and reference data, and one shared clsDatabase
 * created on first use. Several properties derive values from that state. IsAdmin and UserID read
 * the first UserInfo entry, and ServiceUrl and GalrelioServiceUrl append a fixed service path to a
 * base. DefaultLanguage prefers a stored Setting record over the Language array. The enumerations,
 * delegate types and EventArgs classes give controls, the database layer and the socket client
 * shared names for options and event data.
 */
using MeteorLibraryPL.Class;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace MeteorLibraryPL.Public
{
    /// <summary>
    /// This modules stored all the public variables applies to the whole library.
    /// </summary>
    public static class ModLibVariable
    {
        public const string SENT_TOKEN_TO_SERVER = "sentTokenToServer";
        public const string REGISTRATION_COMPLETE = "registrationComplete";

        public static string GCMSenderID { get; set; }

        /// <summary>
        /// Backing field for SQLiteDatabase; it stays null until the first read.
        /// </summary>
        private static clsDatabase database = null;

        /// <summary>
        /// Store the current user login ID.
        /// </summary>
        public static string charUserID = "";

        /// <summary>
        /// Store the current user current password for login.
        /// </summary>
        public static string charPassword = "";

        /// <summary>
        /// Base address that the ServiceUrl setter stores and its getter extends.
        /// </summary>
        public static string varServiceUrl = "";

        public static string varServerUrl = "";

        /// <summary>
        /// Stored all userInfo. It was returned once the user login to the application.
        /// </summary>
        public static JArray UserInfo { get; set; }

        /// <summary>
        /// Store the current's user access right.
        /// </summary>
        public static JArray UserAccessRight { get; set; }

        /// <summary>
        /// Store the translation for the language refine on user interface.
        /// </summary>
        public static JArray Language { get; set; }

        /// <summary>
        /// Use for the data combobox control.
        /// </summary>
        public static JArray RefControl { get; set; }

        /// <summary>
        /// Store the language active id, for the application.
        /// </summary>
        public static long intLanguageID = 0;

        #region Structure

        /// <summary>
        /// Method selection for data list.
        /// </summary>
        public enum EnmDataGridSelectMethod
        {
            Single,
            Multiple,
            None
        }

        public enum EnmLoginMethod
        {
            UserID,
            Email
        }

        /// <summary>
        /// Page alert message type.
        /// </summary>
        public enum EnmMessageType
        {
            Default,
            Primary,
            Info,
            Warning,
            Danger,
            Success
        }

        /// <summary>
        /// Measure the control when enabled enmAutoResize.
        /// </summary>
        public enum EnmMeasurement
        {
            Width,
            Height,
            Both
        }

        /// <summary>
        /// Sending control data when the user are during at online/offline.
        /// </summary>
        public enum EnmOffLineCondition
        {
            /// <summary>
            /// clsDatabase.FntRetrieveConditionQuery turns these into joining words before each
            /// LIKE test. And gives AND, OrStart gives "AND (", and Or gives OR. OrEnd gives OR and
            /// also closes the group with ")". NA gives no joining word at all.
            /// </summary>
            And,
            OrStart,
            Or,
            OrEnd,
            NA
        }

        /// <summary>
        /// On Completed action.
        /// </summary>
        public enum EnmOnCompletedAction
        {
            /// <summary>
            /// Nothing
            /// </summary>
            Nothing,

            /// <summary>
            /// Automatically jump to next page.
            /// </summary>
            Auto,

            /// <summary>
            /// Automatically shift to next field.
            /// </summary>
            Next,

            /// <summary>
            /// User manual click on the submit button.
            /// </summary>
            ButtonClick
        }

        public enum EnmOverScrollDirection
        {
            Top,
            Bottom,
            None
        }

        /// <summary>
        /// Query sql type.
        /// </summary>
        public enum EnmQueryType
        {
            /// <summary>
            /// clsDatabase.FntGenerateQuery builds one statement per member. SELECT, UPDATE, COUNT
            /// and DELETE add the condition tests, SELECT can also add paging, and COUNT returns
            /// its count under the column name varJsonData.
            /// </summary>
            SELECT,
            INSERT,
            UPDATE,
            DELETE,
            COUNT
        }

        /// <summary>
        /// Retrieve page online / Offline data.
        /// </summary>
        public enum EnmRetrieveDataBehaviour
        {
            Online,
            Offline,
            OnlineStoreOffLine,
            TryOffline
        }

        public enum EnmThemeComponentsType
        {
            /// <summary>
            /// Numbered explicitly from 1, so the default value 0 of this type is not a named
            /// member.
            /// </summary>
            Color = 1,
            FontSize = 2,
            Padding = 3,
            Spacing = 4
        }

        /// <summary>
        /// Control theme option.
        /// </summary>
        public enum EnmThemeOption
        {
            None,
            PrimaryTitle,
            GroupTitlePanel,
            GroupTitleLabel,
            GroupBodyPanel,
            ControlIcon,
            ControlLabel,
            ControlField,
            Page,
            DefaultButton,
            PrimaryButton,
            PrimaryInvertButton,
            WarningButton,
            InfoButton,
            SuccessButton,
            DangerButton,
            DisabledButton,
            SmallButton,
            NormalButton,
            LargeButton,
            MenuGroupPanel,
            MenuGroupLabel,
            MenuItemPanel,
            MenuItemIcon,
            MenuItemLabel,
            Tab,
            Repeater,
            RepeaterHeaderPanel,
            RepeaterHeaderText,
            RepeaterItems,
            SearchPanel,
            FadePanel,
            Title,
            Subtitle,

        }

        public enum EnmScreenOrientation
        {
            Portrait,
            Landscape
        }

        public enum EnmTabControlSwipeBehaviour
        {
            LeftRight,
            UpDown,
            All,
            None
        }

        public enum EnmSwipeDirection
        {
            None,
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Names the login page posts to the web service: table, function and return names.
        /// </summary>
        public enum EnmWebMethodName
        {
            SearchProperty
        }

        public enum EnmDatabaseStoreProcedure
        {
            InsertUpdate,
            SubByDeviceIDSelect,
            Adm_CompanyWebServiceTbl
        }

        public enum EnmUserLoginFunctionName
        {
            SubUserByIDAndPasswordSelect,
            SubForEmailPwdLoginSelect
        }

        public enum EnmGeneralFunctionName
        {
            SubSearchSelect
        }

        public enum EnmMapQueryReturnField
        {
            ReturnValue
        }

        /// <summary>
        /// Field names of the company code, used by name only.
        /// </summary>
        public enum Company_CodeCollection
        {
            intCompanyCode
        }
        #endregion Structure

        /// <summary>
        /// True only when UserInfo is set and its first entry's charStatus equals Z exactly; a null
        /// UserInfo gives false. When UserInfo is set it must have at least one entry, because
        /// index 0 is read directly.
        /// </summary>
        public static bool IsAdmin
        {
            get
            {
                if (UserInfo != null && (string)UserInfo[0]["charStatus"] == "Z")
                {
                    return true;
                }
                return false;
            }
        }

        public static int UserID
        {
            get
            {
                if (UserInfo != null)
                {
                    // Casts the first entry's intUserID to int, and returns 0 when UserInfo is
                    // null. clsDatabase parses the same field from its text for intCreatedBy.
                    return (int)UserInfo[0]["intUserID"];
                }
                return 0;
            }
        }

        public static string AdUnitID { get; set; } = "";

        /// <summary>
        /// Retrieve the webservice url.
        /// </summary>
        public static string ServiceUrl
        {
            get
            {
                // Appends the service path to the stored base on every read. A base B gives B
                // followed by /Service.svc/web/FntRetrieveServiceData.
                return varServiceUrl + "/Service.svc/web/FntRetrieveServiceData";
            }

            set
            {
                // The setter stores the value unchanged, so reading back returns the longer
                // address rather than what was written.
                varServiceUrl = value;
            }
        }

        /// <summary>
        /// Modify the default language for the application.
        /// </summary>
        public static long DefaultLanguage
        {
            get
            {
                // Each read queries the Setting records through SQLiteDatabase and also writes the
                // result into intLanguageID. With no records, Language must already be loaded,
                // because it is read without a null check. For entries with ids 1 and 2 where only
                // 2 has blnIsDefault True, the result is 2.
                var lstJ_Result = SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "Setting", null);

                if (lstJ_Result.Count == 0)
                {
                    // Default language is End-User's laguage,
                    // Cant find anything's from SQLite
                    for (int i = 0; i < Language.Count; i++)
                    {
                        // The loop does not stop at a match, so with several default entries the
                        // last one wins. With none, intLanguageID keeps its earlier value.
                        if (Language[i]["blnIsDefault"].ToString() == "True")
                        {
                            intLanguageID = (int)Language[i]["intLanguageID"];
                        }
                    }
                }
                else if (lstJ_Result.Count > 0)
                {
                    // Only the first Setting record is read, and its JSON must carry
                    // intLanguageID.
                    var j_Temp = JObject.Parse(lstJ_Result[0].varJsonData);
                    intLanguageID = (int)j_Temp["intLanguageID"];
                }
                return intLanguageID;
            }
            set
            {
                //Not in use.
            }
        }

        #region fileExchange region

        /// <summary>
        /// Base that GalrelioServiceUrl checks and extends; it ends with a slash, so the appended
        /// paths start without one, unlike ServiceUrl.
        /// </summary>
        public static string varGalrelioServiceUrl = "http://service.example/";

        public static string GalrelioServiceUrl
        {
            get
            {
                // Every read checks the service with ModLibPublic.FntIsInternetAvailable, passing
                // 5000, before returning the method address.
                if(ModLibPublic.FntIsInternetAvailable(varGalrelioServiceUrl + "Service.svc", 5000))
                {
                    return varGalrelioServiceUrl + "Service.svc/web/FntRetrieveServiceData";
                }
                // When the check fails, callers get an exception instead of an address.
                throw new Exception(varGalrelioServiceUrl + " cannot be connect, your connection might un-stable or the web service is not available!");
            }
        }

        #endregion fileExchange region

        public static clsDatabase SQLiteDatabase
        {
            get
            {
                // Created on the first read, and later reads return the same instance. Its
                // constructor gets the connection and makes sure the table exists.
                if(database == null)
                {
                    database = new clsDatabase();
                }
                return database;
            }
        }

        public static string NotificationClassName { get; set; } = "";

        /// <summary>
        /// Each delegate pairs a sender with one of the EventArgs classes below.
        /// </summary>
        public delegate void BeforeSizeChangedEventHandler(object sender, BeforeSizeChangedEventArgs e);
        public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);
        public delegate void OverScrollEventHandler(object sender, OverScrollEventArgs e);
        public delegate void ProgressChangedEvenHandler(object sender, ProgressChangedEventArgs e);
        public delegate void RepeaterInitialEventHandler(object sender, RepeaterInitialEventArgs e);
        public delegate void ScannerTextEventHandler(object sender, ScannerTextEventArgs e);
        public delegate void ScreenOrientationChangedEventHandler(object sender, ScreenOrientationChangedEventArgs e);
        public delegate void ShownEvenHandler(object sender, ShownEventArgs e);
        public delegate void SocketDataReceivedEventHandler(object sender, SocketDataReceivedEventArgs e);
        public delegate void TabPageChangedEvenHandler(object sender, TabPageChangedEventArgs e);
        public delegate void VisibleChangedEvenHandler(object sender, VisibleChangedEventArgs e);
    }

    /// <summary>
    /// Carries the width and height given at construction; both are read-only afterwards.
    /// </summary>
    public class BeforeSizeChangedEventArgs : EventArgs
    {
        public double NextWidth { get; }
        public double NextHeight { get; }

        public BeforeSizeChangedEventArgs(double dblWidth, double dblHeight)
        {
            NextWidth = dblWidth;
            NextHeight = dblHeight;
        }
    }

    /// <summary>
    /// Pairs an over-scroll count with its direction; both are read-only after construction.
    /// </summary>
    public class OverScrollEventArgs : EventArgs
    {
        public int OverScrollTime { get; }
        public ModLibVariable.EnmOverScrollDirection Direction { get; }

        public OverScrollEventArgs(int intOverScrollTime, ModLibVariable.EnmOverScrollDirection enmDirection)
        {
            OverScrollTime = intOverScrollTime;
            Direction = enmDirection;
        }
    }

    /// <summary>
    /// Carries a single count fixed at construction.
    /// </summary>
    public class ClickedEventArgs : EventArgs
    {
        public int SameClickAreaObjectCount { get; }

        public ClickedEventArgs(int intSameClickAreaObjectCount)
        {
            SameClickAreaObjectCount = intSameClickAreaObjectCount;
        }
    }

    /// <summary>
    /// Exposes the visibility passed in through a read-only property over a private field.
    /// </summary>
    public class VisibleChangedEventArgs : EventArgs
    {
        private bool blnIsVisible;

        public bool IsVisible
        {
            get
            {
                return blnIsVisible;
            }
        }

        public VisibleChangedEventArgs(bool IsVisible)
        {
            this.blnIsVisible = IsVisible;
        }
    }

    /// <summary>
    /// Carries a read-only count passed at construction.
    /// </summary>
    public class ShownEventArgs : EventArgs
    {
        private int intShowHowManyTimes;

        public int ShowHowManyTimes
        {
            get
            {
                return intShowHowManyTimes;
            }
        }

        public ShownEventArgs(int intShowHowManyTimes)
        {
            this.intShowHowManyTimes = intShowHowManyTimes;
        }
    }

    /// <summary>
    /// Wraps one EnmScreenOrientation value, Portrait or Landscape, fixed at construction.
    /// </summary>
    public class ScreenOrientationChangedEventArgs : EventArgs
    {
        private ModLibVariable.EnmScreenOrientation soScreenOrientation;

        public ModLibVariable.EnmScreenOrientation ScreenOrientation
        {
            get
            {
                return soScreenOrientation;
            }
        }

        public ScreenOrientationChangedEventArgs(ModLibVariable.EnmScreenOrientation enmPass)
        {
            this.soScreenOrientation = enmPass;
        }
    }

    /// <summary>
    /// Hands handlers the JObject given at construction. The same reference is returned, so changes
    /// made to it are seen by the code that created it.
    /// </summary>
    public class RepeaterInitialEventArgs : EventArgs
    {
        private JObject j;

        public JObject ObjectData
        {
            get
            {
                return j;
            }
        }

        public RepeaterInitialEventArgs(JObject jPass)
        {
            j = jPass;
        }
    }

    /// <summary>
    /// Unlike most argument classes here, Text has a public setter, so it can be replaced after
    /// construction.
    /// </summary>
    public class ScannerTextEventArgs : EventArgs
    {
        public string Text { get; set; }

        public ScannerTextEventArgs(string varText)
        {
            Text = varText;
        }
    }

    /// <summary>
    /// CustomizeXSocket fills Data with the pieces of one received text split on character 3, with
    /// empty pieces removed.
    /// </summary>
    public class SocketDataReceivedEventArgs : EventArgs
    {
        public string[] Data { get; set; }

        public SocketDataReceivedEventArgs(string[] varData)
        {
            Data = varData;
        }
    }

    /// <summary>
    /// The constructor takes the previous collection first and the current one second.
    /// </summary>
    public class TabPageChangedEventArgs : EventArgs
    {
        private Interface.InterTabPagesCollection tbcPrev;
        private Interface.InterTabPagesCollection tbcCurr;

        public Interface.InterTabPagesCollection PreviousTabPageCollection
        {
            get
            {
                return tbcPrev;
            }
        }

        public Interface.InterTabPagesCollection CurrentTabPageCollection
        {
            get
            {
                return tbcCurr;
            }
        }

        public TabPageChangedEventArgs(Interface.InterTabPagesCollection tp, Interface.InterTabPagesCollection tc)
        {
            tbcPrev = tp;
            tbcCurr = tc;
        }
    }
}

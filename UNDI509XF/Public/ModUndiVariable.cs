/*
 * App-wide static state shared across pages: a country list, and a flag the root page reads to
 * pick its default screen.
 */
using Newtonsoft.Json.Linq;

namespace UNDI509XF.Public
{
    static public class ModUndiVariable
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        static JArray _jasCountryList;
        static public JArray CountryList {
            get { return ModUndiVariable._jasCountryList; }
            set { ModUndiVariable._jasCountryList = value; }
        }

        /// <summary>
        /// Starts false, so the root page opens the info page until something sets it.
        /// </summary>
        static private bool _blnIsAskRecordExists = false;
        static public bool IsAskRecordExists {
            get { return ModUndiVariable._blnIsAskRecordExists; }
            set { ModUndiVariable._blnIsAskRecordExists = value; }
        }
    }
}

/*
 * Static helper library for a Xamarin.Forms app built on custom control interfaces: it walks
 * control trees to order keyboard navigation, fills, clears and enables bound controls from JSON,
 * and builds JSON request envelopes. FntGeneralRetrieveData ties much of it together.
 * FntBuildJsonData turns parallel per-request collections plus the values of bound controls into a
 * "WSData" array. That array is posted to the service and the named result tables are read back.
 * Depending on the mode, it can first read, or afterwards write, an SQLite offline cache. Shared
 * static state is limited to the navigation lock flag and the reset event and Random used for
 * random strings. Navigation assumes TabIndex values were assigned as positions in the page's
 * flattened view list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using ZXing.Mobile;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace MeteorLibraryPL.Public
{
    /// <summary>
    /// Static class, so the `this` methods below act as extension methods on enumerables, lists and
    /// Xamarin.Forms elements wherever this namespace is imported.
    /// </summary>
    static public class ModLibPublic
    {
        /// <summary>
        /// True while SubSelectNextControlInvoke is moving focus; any call that arrives meanwhile
        /// returns without acting. It is shared by every page, and every exit path of that method
        /// sets it back to false.
        /// </summary>
        static bool blnIsSelectNextControlInvokeLock = false;
        /// <summary>
        /// Used only by FntRandomString. It is reset there and nothing in this class sets it, so
        /// WaitOne(1) always times out after about one millisecond.
        /// </summary>
        static ManualResetEvent evt = new ManualResetEvent(false);
        /// <summary>
        /// One Random instance reused by every FntRandomString call, so successive strings continue
        /// a single pseudo-random sequence.
        /// </summary>
        static Random rndRandomString = new Random();
        /// <summary>
        /// Focuses the first visible, enabled InterFillControl in the container's subtree that is
        /// not a button and does not have TabSkip set. Visiting is depth-first in the same order
        /// SubRetrieveAllViewInner lists views, so "first" means earliest in that order. If nothing
        /// qualifies, focus is left unchanged.
        /// </summary>
        static public void SubFocusFirstControl(InterPage p, InterContainerControl ctrlContainer)
        {
            List<View> vAllView = new List<View>();
            // Flattening has a side effect: every base-control child in the subtree gets its
            // TabIndex renumbered to its position in this new list.
            SubRetrieveAllViewInner(ctrlContainer, ref vAllView);

            foreach (var e in vAllView)
            {
                // The first match wins and the method returns at once. A control hidden only
                // through a hidden ancestor can still be chosen, because only the control's own
                // IsVisible is checked here.
                if (e is InterFillControl && !(e is InterButton) && e.IsVisible && e.IsEnabled && (e as InterFillControl).TabSkip == false)
                {
                    (e as InterFillControl).Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// This and the following one-line wrappers resolve the platform implementation of
        /// InterDevice through DependencyService and forward to it.
        /// </summary>
        static public void SubStartListenShownEvent(VisualElement pg)
        {
            DependencyService.Get<InterDevice>().SubSetShowEventListener(pg);
        }

        static public void SubForceUnFocus()
        {
            DependencyService.Get<InterDevice>().ForceUnFocus();
        }

        static public void SubOnCustomEventAdded(VisualElement v)
        {
            DependencyService.Get<InterDevice>().CustomEventAdded(v);
        }

        /// <summary>
        /// Awaits the platform playback call and passes acAfterPlay through unchanged; when that
        /// action runs is decided by the platform implementation.
        /// </summary>
        static public async Task SubPlayAudio(string varAudioUrl, Action acAfterPlay)
        {
            await DependencyService.Get<InterDevice>().PlayAudioFile(varAudioUrl, acAfterPlay);
        }

        /// <summary>
        /// Each JSON item names a type (varNmspace), one of its properties (varTCompNm), a
        /// component kind (intTCompTypeID) and a value string (varOverridedValue). The value is
        /// parsed according to the kind and assigned to that property as a static value, because
        /// SetValue is given a null target. Items whose type or property cannot be found are
        /// skipped without error.
        /// </summary>
        static public void SubSetThemeVariable(JArray jThemeData)
        {
            try
            {
                // The assembly is loaded once before the loop. If it cannot be loaded, the catch
                // rethrows and no theme value is applied.
                Assembly libMeteorLibrary = Assembly.Load(new AssemblyName("MeteorGeneralXF"));

                foreach (JObject jItem in jThemeData)
                {
                    // Assembly.GetType returns null for an unknown type name, which makes the item
                    // a silent no-op.
                    Type varClassType = libMeteorLibrary.GetType((string)jItem["varNmspace"]);

                    if (varClassType != null)
                    {
                        // GetDeclaredProperty only sees properties declared on that exact type, so
                        // a property inherited from a base type is not found and the item is
                        // skipped.
                        PropertyInfo varPropInfo = varClassType.GetTypeInfo().GetDeclaredProperty((string)jItem["varTCompNm"]);

                        if (varPropInfo != null)
                        {
                            // The integer is cast straight to the enum. A value that matches none
                            // of the cases below passes through the switch and changes nothing.
                            EnmThemeComponentsType enComp = (EnmThemeComponentsType)(int)jItem["intTCompTypeID"];
                            switch (enComp)
                            {
                                case EnmThemeComponentsType.Color:
                                    // The value must be a hex colour string such as "#FF0000" or
                                    // "#80FF0000".
                                    varPropInfo.SetValue(null, Color.FromHex((string)jItem["varOverridedValue"]));

                                    break;
                                case EnmThemeComponentsType.FontSize:
                                case EnmThemeComponentsType.Spacing:
                                    // Font sizes and spacings share one path: the token is
                                    // converted to a double and stored as is.
                                    varPropInfo.SetValue(null, Convert.ToDouble(jItem["varOverridedValue"]));

                                    break;
                                case EnmThemeComponentsType.Padding:
                                    {
                                        var v = ((string)jItem["varOverridedValue"]).Split(',').Select(m => Convert.ToDouble(m)).ToList();
                                        varPropInfo.SetValue(null, new Thickness(v[0], v[1], v[2], v[3]));

                                        break;
                                    }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the action on each element in enumeration order, enumerating the source once. On a
        /// List&lt;T&gt; the instance method List&lt;T&gt;.ForEach takes precedence over this
        /// extension.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T element in source)
                action(element);
        }

        /// <summary>
        /// Appends each element of data to source in order. Where the target type has its own
        /// instance AddRange, such as List&lt;T&gt;, that method is chosen instead of this one.
        /// </summary>
        public static void AddRange<T>(this IList<T> source, IList<T> data)
        {
            foreach (T element in data)
                source.Add(element);
        }
        /// <summary>
        /// Retrieve starting from parent control, retrieve all the possible view (tree structure) into flat array called vAllView
        /// </summary>
        /// <param name="vCheck">Control to be checked</param>
        /// <param name="vAllView">List to be added to, passed by ref so that multiple retrieves can share the same list</param>
        public static void SubRetrieveAllViewInner(InterContainerControl vCheck, ref List<View> vAllView)
        {

            // The root joins the list only if it is a base control and not already present. This
            // matters in the recursive calls below: a child container that was just added as a
            // child is found here and not added a second time.
            if (vCheck is View && vCheck is InterBaseControl && vAllView.IndexOf(vCheck as View) < 0)
            {
                vAllView.Add(vCheck as View);
            }

            if (vCheck.Children != null)
            {
                List<View> vChildren = new List<View>();

                // A listing's SortedChildren, when present, sets the tab order of its rows; any
                // other container uses the order of its Children.
                if (vCheck is InterListing && ((InterListing)vCheck).SortedChildren != null)
                    vChildren = ((InterListing)vCheck).SortedChildren;
                else
                    vChildren = vCheck.Children.ToList();

                foreach (var item in vChildren)
                {
                    if (item is InterBaseControl)
                    {
                        // Each base-control child is appended and given its position as TabIndex.
                        // If the root itself was added at index 0, the first child gets TabIndex
                        // 1, the second 2, and so on. Unlike the root, children are added without
                        // a duplicate check.
                        vAllView.Add(item);
                        (item as InterBaseControl).TabIndex = vAllView.Count - 1;

                    }

                    // Recursing right after adding a child makes the list pre-order: a container
                    // comes first, then its whole subtree, then its next sibling. That is why a
                    // forward scan by TabIndex walks the page in visual nesting order.
                    if (item is InterContainerControl)
                        SubRetrieveAllViewInner((InterContainerControl)item, ref vAllView);
                }
            }
        }

        /// <summary>
        /// async void, so callers cannot await it and exceptions never escape; the catch below
        /// absorbs them. It moves input from ctrl to the next eligible control after ctrl's
        /// TabIndex in the page's AllViews list. A button is activated rather than focused.
        /// </summary>
        public static async void SubSelectNextControlInvoke(Element ctrl)
        {
            try
            {
                // The method proceeds only when no other call holds the lock, ctrl sits on an
                // InterPage, ctrl is both a fill control and a base control, and its TabStop is
                // false.
                if (!blnIsSelectNextControlInvokeLock && ctrl.ParentContentPage() != null && ctrl is InterFillControl && ctrl is InterBaseControl && (ctrl as InterFillControl).TabStop == false)
                {


                    // The lock is taken before the first await, so a call made while the scroll
                    // below is still running sees true and returns at once.
                    blnIsSelectNextControlInvokeLock = true;
                    List<View> vAll = ctrl.ParentContentPage().AllViews;
                    InterFillControl ctrlFill = (InterFillControl)ctrl;
                    InterBaseControl ctrlBase = (InterBaseControl)ctrl;

                    // A TabIndex of -1 means the control was never indexed. The last control in
                    // the list has nothing after it. In both cases the method just releases the
                    // lock. There is no wrap-around to the start.
                    if (ctrlBase.TabIndex != -1 && ctrlBase.TabIndex + 1 <= vAll.Count - 1)
                    {
                        for (int i = ctrlBase.TabIndex + 1; i <= vAll.Count - 1; i++)
                        {
                            if (vAll[i].IsEnabled && vAll[i].IsVisible)
                            {
                                // A TabCutDown container is skipped itself, but the scan continues
                                // at the next index. Because the list is pre-order, that next
                                // index may be one of its own children, so its children are still
                                // considered.
                                if (vAll[i] is InterContainerControl && (vAll[i] as InterContainerControl).TabCutDown == true)
                                {
                                    continue;
                                }

                                // A target must have no hidden ancestor (checked by
                                // FntHaveParentHide), must be a fill control, must not have
                                // TabSkip set, and must have an InvokeCompletedAction other than
                                // Nothing. Controls that fail any test are passed over.
                                if (!vAll[i].FntHaveParentHide() && vAll[i] is InterFillControl && (vAll[i] as InterFillControl).TabSkip == false && (vAll[i] as InterFillControl).InvokeCompletedAction != EnmOnCompletedAction.Nothing)
                                {
                                    if (vAll[i] is InterButton)
                                    {
                                        // A button target is pressed, not focused: the keyboard
                                        // focus is dropped, then the delegate stored in Button's
                                        // private Clicked field is invoked with null event args.
                                        // If that field holds null, Invoke throws and the catch
                                        // below releases the lock.
                                        DependencyService.Get<InterDevice>().ForceUnFocus();
                                        ((EventHandler)vAll[i].FntRetrievePrivateField(typeof(Button), "Clicked")).Invoke(vAll[i], null);
                                    }
                                    else
                                    {
                                        // Only targets that are not text boxes force the current
                                        // focus off first; a text box simply takes focus from the
                                        // current control.
                                        if ((!(vAll[i] is InterTextBox)))
                                            DependencyService.Get<InterDevice>().ForceUnFocus();

                                        // Both branches do the same two steps in opposite order:
                                        // on Android the target is focused and then scrolled to
                                        // within its grid view; on other platforms it is scrolled
                                        // first and focused after.
                                        if (Device.OS == TargetPlatform.Android)
                                        {
                                            ((InterFillControl)vAll[i]).Focus();
                                            if (vAll[i].ParentGridView() != null)
                                                await vAll[i].ParentGridView().SubScrollToTop(vAll[i]);
                                        }
                                        else
                                        {
                                            if (vAll[i].ParentGridView() != null)
                                                await vAll[i].ParentGridView().SubScrollToTop(vAll[i]);

                                            ((InterFillControl)vAll[i]).Focus();
                                        }
                                    }

                                    // Only the first eligible control is handled. The lock is
                                    // released before returning so later calls are not blocked.
                                    blnIsSelectNextControlInvokeLock = false;
                                    return;
                                }

                            }
                        }
                    }

                    blnIsSelectNextControlInvokeLock = false;
                }
            }
            catch (Exception)
            {
                // Any failure, including a null Clicked delegate or a scroll error, only releases
                // the lock. The exception is swallowed and focus stays wherever it ended up.
                blnIsSelectNextControlInvokeLock = false;
            }
        }

        /// <summary>
        /// Walks from eCheck itself up the Parent chain. It returns the first non-empty
        /// JsonPostDataTableName found on an InterContainerControl, or "" when no ancestor has one.
        /// </summary>
        static private string FntRetrieveNearestParentWithJsonPostDataTableName(Element eCheck)
        {
            Element eCurrent = eCheck;

            do
            {
                if (eCurrent is InterContainerControl)
                    if (((InterContainerControl)eCurrent).JsonPostDataTableName != "") return ((InterContainerControl)eCurrent).JsonPostDataTableName;

                eCurrent = eCurrent.Parent;

            } while (eCurrent != null);

            return "";
        }

        /// <summary>
        /// Collects values from bound controls into JArrayPass, grouped by table. A control counts
        /// when it has a DatabaseFieldName, a non-null value and no enclosing listing. Its table is
        /// the JsonPostDataTableName of its nearest named container. Example at index 0: Qty=3 and
        /// Price=1.5 inside container "Order" give [{"Order":[{"Qty":3,"Price":1.5}]}]. A group
        /// already present in JArrayPass is extended rather than duplicated.
        /// </summary>
        static public void SubBuildJson(ref JArray JArrayPass, int intSearchIndex, params Layout<View>[] arrControl)
        {
            string varParentContainerNm = "";
            foreach (var layout in arrControl)
            {
                // Every layout passed in must really be a StackLayout; any other Layout<View>
                // makes this cast throw.
                StackLayout root = (StackLayout)layout;

                if (root is InterContainerControl)
                {
                    foreach (InterFillControl ctrlVar in ((InterContainerControl)root).FntFindControl<InterFillControl>())
                    {
                        // Controls inside a listing are left out here; listing rows are added by
                        // the InterListing overload of SubBuildJson instead.
                        if (ctrlVar.DatabaseFieldName != "" && ctrlVar.FillControlValue != null && (ctrlVar as Element).ParentGridView() == null)
                        {
                            varParentContainerNm = FntRetrieveNearestParentWithJsonPostDataTableName((Element)ctrlVar);

                            if (varParentContainerNm != "")
                            {
                                // The index suffix keeps several requests in one envelope apart.
                                // Table "Order" at index 2 becomes "Order2"; index 0 adds nothing.
                                // The same rule names "Params" and "ClassProperty".
                                varParentContainerNm += intSearchIndex > 0 ? intSearchIndex.ToString() : "";

                                JObject jObjData;

                                // "$.." is a recursive-descent JSONPath, so a group with this name
                                // is found anywhere inside JArrayPass. [0] takes the first object
                                // of that group's array, which is the one object this method
                                // creates per group.
                                if (JArrayPass.SelectToken("$.." + varParentContainerNm) != null)
                                {
                                    jObjData = (JObject)JArrayPass.SelectToken("$.." + varParentContainerNm)[0];

                                    // A field already present is overwritten, so two controls
                                    // bound to the same field leave the value of the one visited
                                    // last.
                                    if (jObjData.SelectToken("$.." + ctrlVar.DatabaseFieldName) == null)
                                    {
                                        // The serialize and deserialize round-trip turns any CLR
                                        // value, such as a number, string, DateTime or nested
                                        // object, into the matching JToken before it is stored.
                                        jObjData.Add(ctrlVar.DatabaseFieldName, JsonConvert.DeserializeObject<JToken>(JsonConvert.SerializeObject(ctrlVar.FillControlValue)));
                                    }
                                    else
                                    {
                                        jObjData[ctrlVar.DatabaseFieldName] = JsonConvert.DeserializeObject<JToken>(JsonConvert.SerializeObject(ctrlVar.FillControlValue));
                                    }
                                }
                                else
                                {
                                    // New group shape: an object holding one property named after
                                    // the table, whose value is an array with a single row object.
                                    JObject jObj = new JObject();
                                    jObjData = new JObject();
                                    JArray jArr = new JArray();
                                    jObjData.Add(ctrlVar.DatabaseFieldName, JsonConvert.DeserializeObject<JToken>(JsonConvert.SerializeObject(ctrlVar.FillControlValue)));
                                    jArr.Add(jObjData);
                                    jObj.Add(varParentContainerNm, jArr);

                                    JArrayPass.Add(jObj);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces one 4x1 object array per filter: [0,0] table name, [1,0]
        /// OffLineDatabaseFieldName, [2,0] current value, [3,0] OffLineCondition.
        /// FntGeneralRetrieveOfflineData reads the entries by these fixed indices. Unlike
        /// SubBuildJson, the table name comes from each root container's own JsonPostDataTableName,
        /// not from the nearest named ancestor of each control.
        /// </summary>
        static public List<object[,]> FntOffLineFilterData(int intSearchIndex, params Layout<View>[] arrControl)
        {
            string varParentContainerNm = "";
            List<object[,]> trOffLineFilterData = new List<object[,]>();
            foreach (var layout in arrControl)
            {
                StackLayout root = (StackLayout)layout;

                if (root is InterContainerControl)
                {

                    ObservableCollection<View> arrFillControl = ((InterContainerControl)root).FntFindControl<InterFillControl>();
                    // The index suffix is appended before the emptiness check, in the same "name +
                    // index" form that FntGeneralRetrieveOfflineData compares against.
                    varParentContainerNm = ((InterContainerControl)root).JsonPostDataTableName + (intSearchIndex > 0 ? intSearchIndex.ToString() : "");

                    if (varParentContainerNm != "")
                    {
                        foreach (InterFillControl ctrlVar in arrFillControl)
                        {
                            // Only controls that have an offline field name and a non-null value
                            // become filters. An empty control therefore narrows nothing.
                            if (ctrlVar.OffLineDatabaseFieldName != "" && ctrlVar.FillControlValue != null)
                            {
                                // The initializer { {a}, {b}, {c}, {d} } makes 4 rows and 1
                                // column, which is why readers use indexes [n, 0].
                                trOffLineFilterData.Add(new object[,] { { varParentContainerNm }, { ctrlVar.OffLineDatabaseFieldName }, { ctrlVar.FillControlValue } , { ctrlVar.OffLineCondition } });
                            }
                        }
                    }
                }
            }
            return trOffLineFilterData;
        }

        /// <summary>
        /// Adds one group per listing: the listing's ItemSourceJSon rows keyed by its
        /// JsonPostDataTableName plus the index suffix. Listings with no item source are skipped.
        /// </summary>
        static public void SubBuildJson(ref JArray JArrayPass, int intSearchIndex, params InterListing[] arrControl)
        {
            foreach (var itemVar in arrControl)
            {
                if (itemVar.ItemSourceJSon != null)
                {
                    JObject jObj = new JObject();
                    JArray jarrayVar = itemVar.ItemSourceJSon;
                    string varParentContainerNm = "";

                    JObject jObjData = new JObject();

                    varParentContainerNm = itemVar.JsonPostDataTableName + (intSearchIndex > 0 ? intSearchIndex.ToString() : "");

                    if (jObjData.Count > 0) jarrayVar.Add(jObjData);
                    // A listing whose item array is empty adds no property, so no empty group
                    // reaches JArrayPass.
                    if (jarrayVar.Count > 0) jObj.Add(varParentContainerNm, jarrayVar);
                    if (jObj.Count > 0) JArrayPass.Add(jObj);
                }
            }
        }

        /// <summary>
        /// Writes the current control values back into properties that already exist in JObjPass,
        /// recursing through nested containers. A fill control with an empty DatabaseFieldName is
        /// not recursed into even if it is also a container, because the fill-control test comes
        /// first.
        /// </summary>
        static public void SubUpdateJson(JObject JObjPass, params View[] arrControl)
        {
            foreach (View c in arrControl)
            {
                if (c is InterContainerControl)
                {
                    foreach (View ctrl in ((InterContainerControl)c).Children)
                    {
                        if (ctrl is InterFillControl && ((InterFillControl)ctrl).DatabaseFieldName != "")
                        {
                            SubUpdateJTokeValue(ref JObjPass, ((InterFillControl)ctrl).DatabaseFieldName, ((InterFillControl)ctrl).FillControlValue);
                        }
                        else if (ctrl is InterContainerControl)
                        {
                            SubUpdateJson(JObjPass, ctrl);
                        }
                    }
                }
                else if (c is InterFillControl && c is InterFillControl && ((InterFillControl)c).DatabaseFieldName != "")
                {
                    SubUpdateJTokeValue(ref JObjPass, ((InterFillControl)c).DatabaseFieldName, ((InterFillControl)c).FillControlValue);
                }
            }
        }

        /// <summary>
        /// Keeps the JSON type of the existing property and converts the new value to it. For
        /// example, "Qty": 2 (Integer) with control value "5" is stored as the integer 5.
        /// Properties missing from jObj are never added. A value that cannot be converted, such as
        /// "abc" for an Integer, throws a FormatException to the caller. A null value becomes ""
        /// for strings and 0 or false for Integer, Float and Boolean.
        /// </summary>
        static void SubUpdateJTokeValue(ref JObject jObj, string varDataBaseFieldNm, object objValue)
        {
            JToken jTokenOri = jObj[varDataBaseFieldNm];

            if (jTokenOri != null)
            {
                switch (jTokenOri.Type)
                {
                    case JTokenType.String:
                        jObj[varDataBaseFieldNm] = Convert.ToString(objValue);
                        break;
                    case JTokenType.Integer:
                        jObj[varDataBaseFieldNm] = Convert.ToInt64(objValue);
                        break;
                    case JTokenType.Float:
                        jObj[varDataBaseFieldNm] = Convert.ToDouble(objValue);
                        break;
                    case JTokenType.Boolean:
                        jObj[varDataBaseFieldNm] = Convert.ToBoolean(objValue);
                        break;
                    case JTokenType.Date:
                        jObj[varDataBaseFieldNm] = Convert.ToDateTime(objValue);
                        break;
                    default:
                        // Other token types, such as objects, arrays and nulls, are replaced with
                        // the value's own JSON form instead of being converted.
                        jObj[varDataBaseFieldNm] = JsonConvert.DeserializeObject<JToken>(JsonConvert.SerializeObject(objValue));
                        break;
                }
            }
        }

        /// <summary>
        /// Appends two entries to JArrayPass. "Params{n}" is an array of {objValue, intTypeID} rows
        /// in a fixed order: each function input, the return table, the return columns, each
        /// additional table, then the function name. "ClassProperty{n}" is a single object holding
        /// the caller's extra properties first, then the seven standard ones.
        /// </summary>
        static public void SubGenerateStandardJsonEntry(ref JArray JArrayPass, int intSearchIndex, string varParamsFunctionInputEntryComma, string varParamsReturnTableNameEntry
            , string varParamsReturnColumnsEntryComma, string varParamsAdtnTableEntryComma, string varParamsFunctionNameEntry
            , string varClassPropertyClassNameEntry, string varClassPropertyLoginUserIDEntry, string varClassPropertyLoginUserPasswordEntry
            , int intClassPropertyDocStatusNowEntry, string varClassPropertySearchKeyEntry, int intClassPropertyCurrentPageNo
            , int intClassPropertyCountPerPage, object[,] objClassPropertyOthers)
        {
            // Sizing trace: inputs "a,b", no additional tables and columns "x,y" give i = 1 + 2 +
            // 0 + 1 = 4. The array gets i + 1 = 5 slots: a, b, table, columns, function name. The
            // starting 1 counts the return table, and the +1 counts the function name.
            int i = 1;
            string[] varInputEntry = varParamsFunctionInputEntryComma == null ? null : varParamsFunctionInputEntryComma.Split(',');
            i += varInputEntry == null ? 0 : varInputEntry.Length;

            string[] varAdtnTableEntry = varParamsAdtnTableEntryComma == null ? null : varParamsAdtnTableEntryComma.Split(',');
            i += varAdtnTableEntry == null ? 0 : varAdtnTableEntry.Length;

            i += varParamsReturnColumnsEntryComma == null ? 0 : 1;

            DictionaryEntry[][] objEntry = new DictionaryEntry[i + 1][];


            i = 0;
            if (varInputEntry != null)
            {
                foreach (string v in varInputEntry)
                {
                    // Inputs are split on commas first, and then each part has its backslashes
                    // turned into commas. A single input can therefore carry commas: "x\y" is sent
                    // as the one value "x,y".
                    objEntry[i] = FntParamsFunctionInputEntry(v.Replace("\\", ","));
                    i++;
                }
            }

            objEntry[i] = FntParamsReturnTableNameEntry(varParamsReturnTableNameEntry);
            i++;

            if (varParamsReturnColumnsEntryComma != null)
            {
                // Return columns are written before the additional tables, even though the sizing
                // above counts them after; only the total count matters there.
                objEntry[i] = FntParamsReturnColumnsEntry(varParamsReturnColumnsEntryComma);
                i++;
            }

            if (varAdtnTableEntry != null)
            {
                foreach (string v in varAdtnTableEntry)
                {
                    objEntry[i] = FntParamsAdtnTableEntry(v);
                    i++;
                }
            }

            objEntry[i] = FntParamsFunctionNameEntry(varParamsFunctionNameEntry);
            i++;

            JArrayPass.Add(FntBuildJson("Params" + (intSearchIndex > 0 ? intSearchIndex.ToString() : ""), objEntry));

            // objEntry is reused for the class-property object: resized to one slot and filled
            // with the seven standard entries.
            Array.Resize(ref objEntry, 1);
            objEntry[0] = FntClassPropertyAllEntry(varClassPropertyClassNameEntry, varClassPropertyLoginUserIDEntry
                    , varClassPropertyLoginUserPasswordEntry, intClassPropertyDocStatusNowEntry
                    , varClassPropertySearchKeyEntry, intClassPropertyCurrentPageNo
                    , intClassPropertyCountPerPage);

            DictionaryEntry[][] objEntryWithOthers = new DictionaryEntry[1][];
            // objClassPropertyOthers is a 2-row array: row 0 holds the keys and row 1 the values,
            // one column per extra. For example {{"A","B"},{1,2}} adds A:1 and B:2 ahead of
            // PropClassName. A null or 0x0 array adds nothing.
            int varOthersLength = objClassPropertyOthers == null ? 0 : objClassPropertyOthers.GetLength(1);
            objEntryWithOthers[0] = new DictionaryEntry[objEntry[0].Length + varOthersLength];

            if (objClassPropertyOthers != null && objClassPropertyOthers.Length > 0)
            {
                for (int u = 0; u <= varOthersLength - 1; u++)
                {
                    objEntryWithOthers[0][u] = new DictionaryEntry(objClassPropertyOthers[0, u], objClassPropertyOthers[1, u]);
                }
            }

            // Copies the standard entries in after the extras. An extra reusing a standard name,
            // such as PropClassName, makes JObject.Add in FntBuildJson throw on the duplicate key.
            for (int u = varOthersLength; u <= objEntryWithOthers[0].Length - 1; u++)
            {
                objEntryWithOthers[0][u] = objEntry[0][u - varOthersLength];
            }

            JArrayPass.Add(FntBuildJson("ClassProperty" + (intSearchIndex > 0 ? intSearchIndex.ToString() : ""), objEntryWithOthers));
        }

        /// <summary>
        /// async void, so callers cannot wait for the fill. It collects bound controls under
        /// arrControl, then fills them from jData. On iOS the fill runs synchronously on the
        /// calling thread. Elsewhere a task posts the fill to the main thread, and awaiting that
        /// task only waits for the posting, so the fill may finish after this method returns.
        /// Exceptions thrown inside the posted fill never reach this try.
        /// </summary>
        static public async void SubFillControl(JObject jData, Action AcBeforeFillAllControl, Action AcAfterFillAllControl, params View[] arrControl)
        {
            List<View> vList = new List<View>();
            try
            {
                // The same list instance is filled through ref and also returned.
                vList = (SubRetrieveFillableControl(ref vList, arrControl));
                if (Device.OS == TargetPlatform.iOS)
                {
                    SubFillControlInner(jData, vList, AcBeforeFillAllControl, AcAfterFillAllControl);
                    return;
                }

                await Task.Factory.StartNew(() =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            SubFillControlInner(jData, vList, AcBeforeFillAllControl, AcAfterFillAllControl);
                            return;
                        });
                    return;
                }
                );
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the optional before action, fills the controls, then runs the optional after
        /// action, all on the current thread. A control whose field is missing from jData keeps its
        /// value. A present field is assigned as the raw JToken, so converting it is left to each
        /// control's FillControlValue setter.
        /// </summary>
        static void SubFillControlInner(JObject jData, List<View> vList, Action AcBeforeFillAllControl, Action AcAfterFillAllControl)
        {
            if (AcBeforeFillAllControl != null) AcBeforeFillAllControl.Invoke();

            foreach (var item in vList)
            {
                if (jData[((InterFillControl)item).DatabaseFieldName] != null)
                {
                    ((InterFillControl)item).FillControlValue = jData[((InterFillControl)item).DatabaseFieldName];
                }
            }

            if (AcAfterFillAllControl != null) AcAfterFillAllControl.Invoke();

        }

        /// <summary>
        /// When the element sits inside a listing, it is passed to that listing's SubUpdateItem
        /// with the fixed arguments 0 and false. Elements outside a listing are ignored.
        /// </summary>
        static public void SubUpdateRepeaterJsonData(Element eCheck)
        {
            InterListing pgCheck = eCheck.ParentGridView();

            if (pgCheck != null)
                pgCheck.SubUpdateItem(0, false, (View)eCheck);
        }

        /// <summary>
        /// Clears only bound controls, meaning those with a non-empty DatabaseFieldName, found
        /// under the given containers.
        /// </summary>
        static public void SubClearControls(params View[] arrControl)
        {
            List<View> vList = new List<View>();
            vList = SubRetrieveFillableControl(ref vList, arrControl);
            SubClearControls(vList);
        }

        /// <summary>
        /// Every item must be an InterFillControl, or the cast throws.
        /// </summary>
        static public void SubClearControls(List<View> vList)
        {
            foreach (var item in vList)
            {
                ((InterFillControl)item).SubClearControl();
            }
        }

        /// <summary>
        /// Unlike SubClearControls, this collects every fill control, bound or not, so unbound
        /// inputs are enabled or disabled too.
        /// </summary>
        static public void SubEnabledControls(bool blnIsEnabled, params View[] arrControl)
        {
            List<View> vList = new List<View>();
            vList = SubRetrieveAllInterFillControl(ref vList, arrControl);
            SubEnabledControls(blnIsEnabled, vList);
        }

        static public void SubEnabledControls(bool blnIsEnabled, List<View> vList)
        {
            foreach (var item in vList)
            {
                ((InterFillControl)item).IsEnabled = blnIsEnabled;
            }
        }

        /// <summary>
        /// Returns true when the element itself or any VisualElement ancestor has IsVisible false.
        /// The walk stops at the first parent that is not a VisualElement. It keeps climbing after
        /// a hit, which does not change the result.
        /// </summary>
        public static bool FntHaveParentHide(this VisualElement e)
        {
            bool blnResult = false;
            VisualElement eChk = e;
            while (eChk != null)
            {
                if (eChk.IsVisible == false)
                {
                    blnResult = true;
                }

                if (eChk.Parent is VisualElement)
                    eChk = (VisualElement)eChk.Parent;
                else
                    eChk = null;
            }

            return blnResult;
        }

        /// <summary>
        /// Retrieve the device screen width
        /// </summary>
        static public int FntDeviceWidth()
        {
            return DependencyService.Get<InterDevice>().ScreenWidth();
        }

        /// <summary>
        /// Counterpart of FntDeviceWidth, read from the same platform service.
        /// </summary>
        static public int FntDeviceHeight()
        {
            return DependencyService.Get<InterDevice>().ScreenHeight();
        }

        /// <summary>
        /// Finds the image's pixel size once per picture box, caching it in UriImageOriginialSize,
        /// where (0,0) means unknown, and then sizes the box. The first try downloads only a byte
        /// range and parses the dimensions from it. Any failure other than cancellation or
        /// WebException triggers one retry that downloads the whole image.
        /// </summary>
        static public async void SubReSizePictureBoxByUrl(UriImageSource isUri, InterPictureBox picList, bool blnDownloadFullSize = false)
        {
            try
            {
                //Cache provide faster reload
                isUri.CachingEnabled = picList.CacheEnabled;

                if (picList.UriImageOriginialSize == new Size(0, 0))
                {
                    // The picture box owns one reusable client. Pending sends are cancelled first,
                    // so an earlier size request for the same box ends in TaskCanceledException
                    // and is ignored below. The old request is then disposed and replaced.
                    picList.SizeRequestClient.CancelPendingRequests();
                    picList.SizeRequestClient.Request.Dispose();
                    picList.SizeRequestClient.Request = new HttpRequestMessage();
                    picList.SizeRequestClient.Request.RequestUri = isUri.Uri;
                    picList.SizeRequestClient.Request.Method = HttpMethod.Get;

                    if (blnDownloadFullSize == false)
                        picList.SizeRequestClient.Request.Headers.Range = new RangeHeaderValue(0, 255);

                    var response = await picList.SizeRequestClient.SendAsync(picList.SizeRequestClient.Request, HttpCompletionOption.ResponseContentRead);

                    if (response.IsSuccessStatusCode)
                    {
                        var stream = await response.Content.ReadAsStreamAsync();

                        // If the dimensions cannot be parsed from the partial bytes and this
                        // throws, the general catch below retries with a full download.
                        var origSize = clsPictureDimension.GetDimensions(stream);
                        picList.UriImageOriginialSize = new Size(origSize.Width, origSize.Height);
                    }
                }

                // Runs both after a fresh lookup and on later calls where the size was already
                // cached. It is skipped when the lookup failed, leaving the box unsized.
                if (picList.UriImageOriginialSize != new Size(0, 0))
                    SubResizePictureBoxByUrlInner(picList, picList.UriImageOriginialSize);
            }
            catch (TaskCanceledException)
            {
                //task cancelled, sub supposedly will get called again
            }
            catch (WebException)
            {
                //unable to access, skip
            }
            catch (Exception)
            {
                // The retry passes true, so it can happen only once; a failure during the full
                // download is swallowed.
                if (blnDownloadFullSize == false)
                    SubReSizePictureBoxByUrl(isUri, picList, true);
            }
        }

        /// <summary>
        /// Unlike the Fnt*Find* helpers below, the search starts at the element's parent, so an
        /// InterTabControl never finds itself.
        /// </summary>
        public static InterTabControl ParentTab(this Element v)
        {
            var elem = v.Parent;

            if (elem != null)
            {
                do
                {
                    if (elem is InterTabControl)
                        return (InterTabControl)elem;
                    else
                        elem = elem.Parent;

                } while (elem != null);
            }
            return null;
        }
        /// <summary>
        /// Turns the original pixel size into Width and Height requests. With ReSize on, the image
        /// is scaled, keeping its aspect ratio, so that the chosen measurement matches the screen
        /// or override length. Smaller images are scaled up as well. Example for Width mode:
        /// 1080x720 on a 360-wide screen gives quotient 3 and a result of 360x240; 180x120 gives
        /// quotient 0.5 and also 360x240. With ReSize off, the original size is applied unchanged.
        /// </summary>
        private static void SubResizePictureBoxByUrlInner(InterPictureBox picList, Size szPic)
        {
            if (picList.ReSize == true)
            {
                // A non-zero OverrideResizeMeasurement replaces both the screen width and the
                // screen height with the same length.
                var intScreenWidth = picList.OverrideResizeMeasurement == 0 ? FntDeviceWidth() : picList.OverrideResizeMeasurement;
                var intScreenHeight = picList.OverrideResizeMeasurement == 0 ? FntDeviceHeight() : picList.OverrideResizeMeasurement;
                if (picList.ResizeMeasurement == EnmMeasurement.Width)
                {
                    if (szPic.Width != intScreenWidth)
                    {
                        var intQuotent = szPic.Width / intScreenWidth;
                        szPic.Width = szPic.Width / intQuotent;
                        szPic.Height = szPic.Height / intQuotent;
                    }
                }
                else if (picList.ResizeMeasurement == EnmMeasurement.Height)
                {
                    if (szPic.Height != intScreenHeight)
                    {
                        var intQuotent = szPic.Height / intScreenHeight;
                        szPic.Width = szPic.Width / intQuotent;
                        szPic.Height = szPic.Height / intQuotent;
                    }
                }
                else
                {
                    //Need to process Landscape size, if width is 500, height 100, screen is 300, 400 by default use the one that greater.
                    double pQuotent, lQuotent;
                    // In fit mode the two quotients are paired according to screen orientation,
                    // and the larger one is used. Trace for a 400x300 screen and a 500x100 image:
                    // pQuotent = 100/400 = 0.25 and lQuotent = 500/300 ≈ 1.667, so dividing by
                    // 1.667 gives 300x60. A 300x400 screen gives the same two quotients and so the
                    // same 300x60.
                    if (intScreenWidth > intScreenHeight)
                    {
                        pQuotent = szPic.Height / intScreenWidth;
                        lQuotent = szPic.Width / intScreenHeight;
                    }
                    else
                    {
                        pQuotent = szPic.Height / intScreenHeight;
                        lQuotent = szPic.Width / intScreenWidth;
                    }


                    if (lQuotent >= pQuotent)
                    {
                        szPic.Width = szPic.Width / lQuotent;
                        szPic.Height = szPic.Height / lQuotent;
                    }
                    else
                    {
                        szPic.Width = szPic.Width / pQuotent;
                        szPic.Height = szPic.Height / pQuotent;
                    }
                }
            }

            // The requests are assigned only when they differ from the current values.
            if (picList.HeightRequest != szPic.Height)
            {
                picList.HeightRequest = szPic.Height;
            }

            if (picList.WidthRequest != szPic.Width)
            {
                picList.WidthRequest = szPic.Width;
            }
        }

        /// <summary>
        /// Pairs images and picture boxes by index, so picList needs at least as many entries as
        /// isUri or the indexing throws. Each call is async void and is not awaited, so all lookups
        /// start together and finish in any order.
        /// </summary>
        static public void SubReSizePictureBoxByUrl(ObservableCollection<UriImageSource> isUri, List<InterPictureBox> picList, int intScreenWidth)
        {
            try
            {
                for (int i = 0; i <= isUri.Count - 1; i++)
                {
                    SubReSizePictureBoxByUrl(isUri[i], picList[i]);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        static public void SubExitApplication()
        {
            DependencyService.Get<InterDevice>().ExitApplication();
        }

        static public void SubFocusExtraAction(View v)
        {
            DependencyService.Get<InterDevice>().FocusExtraAction(v);
        }

        static public bool FntFingerInScreen()
        {
            return DependencyService.Get<InterDevice>().FingerInScreen;
        }

        /// <summary>
        /// Builds a combo source with one object per display string, paired with the value at the
        /// same index; jArray.Count is the current index. objVal shorter than objDisp throws.
        /// Example: ["A","B"], [1,2], default index 1 gives
        /// [{"strDisplayMember":"A","lngValueMember":1,"blnIsDefault":false},{"strDisplayMember":"B","lngValueMember":2,"blnIsDefault":true}].
        /// </summary>
        static public JArray FntGenerateComboBoxSource(List<string> objDisp, List<object> objVal, int intDefaultIndex = -1, string varDisplayNm = "strDisplayMember", string varValueNm = "lngValueMember")
        {
            try
            {
                JArray jArray = new JArray();

                foreach (string item in objDisp)
                {
                    JObject jObj = new JObject();
                    jObj[varDisplayNm] = item;
                    // The dynamic cast makes the implicit conversion to JToken be chosen from the
                    // runtime type of each value. A value type with no such conversion fails at
                    // runtime.
                    jObj[varValueNm] = (dynamic)objVal[jArray.Count];

                    // With the default index -1, blnIsDefault is left out entirely. Otherwise
                    // every item gets it, true only at that index; the else belongs to the inner
                    // if.
                    if (intDefaultIndex != -1)
                        if (jArray.Count == intDefaultIndex)
                            jObj["blnIsDefault"] = true;
                        else
                            jObj["blnIsDefault"] = false;

                    jArray.Add(jObj);
                }

                return jArray;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rounds up toward positive infinity at the given number of decimal places. 1.231 with 2
        /// digits gives 123.1, ceiling 124, result 1.24. -1.239 gives -123.9, ceiling -123, result
        /// -1.23.
        /// </summary>
        static public decimal FntCeilingAfterPoint(decimal number, int digitsAfterPoint)
        {
            return Math.Ceiling(number * (decimal)Math.Pow(10, digitsAfterPoint)) / (decimal)Math.Pow(10, digitsAfterPoint);
        }

        static public string FntRetrieveApplicationVersion()
        {
            return DependencyService.Get<InterDevice>().ApplicationVersion();
        }

        /// <summary>
        /// True only when all four channels are zero. A colour with zero alpha but any non-zero RGB
        /// channel returns false.
        /// </summary>
        static public bool FntIsTransparentColor(Color clrThis)
        {
            if (clrThis.A == 0 && clrThis.R == 0 && clrThis.G == 0 && clrThis.B == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Opens the ZXing camera scanner and returns the decoded text. A null result, as when the
        /// scan is dismissed, returns "".
        /// </summary>
        static public async Task<string> FntCallCameraBarCodeScanner()
        {
            var scanner = new MobileBarcodeScanner();

            var result = await scanner.Scan();
            if (result != null)
                return result.Text;
            return "";
        }

        /// <summary>
        /// Deep copy by a JSON round-trip with Json.NET. Only members the serializer writes are
        /// copied, so anything it skips keeps its default in the copy.
        /// PreserveReferencesHandling.Objects writes $id and $ref markers, so shared references and
        /// cycles are rebuilt in the copy. A null source returns default(T).
        /// </summary>
        static public T Clone<T>(this T source)
        {
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(
               JsonConvert.SerializeObject(source,
                   Formatting.None,
                   new JsonSerializerSettings
                   {
                       Formatting = Formatting.Indented,
                       ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                       PreserveReferencesHandling = PreserveReferencesHandling.Objects//By pass recursion problem
                   }));
        }

        /// <summary>
        /// Builds a string of `length` characters drawn uniformly from uppercase letters and
        /// digits. Each call first blocks for about one millisecond on evt. A length of 0 gives "";
        /// a negative length makes Enumerable.Repeat throw.
        /// </summary>
        static public string FntRandomString(int length)
        {
            evt.Reset();
            evt.WaitOne(1);
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
              .Select(s => s[rndRandomString.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Shape: {varRootName: [row, row, ...]}, with one row object per inner DictionaryEntry
        /// array. Example: root "Params1" with one row objValue "X" and intTypeID "2" gives
        /// {"Params1":[{"objValue":"X","intTypeID":"2"}]}. A repeated key within one row throws on
        /// JObject.Add. Each value goes through a JSON round-trip to become a JToken.
        /// </summary>
        static public JObject FntBuildJson(string varRootName, DictionaryEntry[][] deData)
        {
            JObject jObj = new JObject();
            JArray jArrayBase = new JArray();

            foreach (var d in deData)
            {
                JObject jObjBase = new JObject();

                foreach (var e in d)
                {
                    jObjBase.Add(e.Key.ToString(), JsonConvert.DeserializeObject<JToken>(JsonConvert.SerializeObject(e.Value)));
                }

                jArrayBase.Add(jObjBase);
            }

            jObj.Add(varRootName, jArrayBase);

            return jObj;
        }

        /// <summary>
        /// Makes a one-request call in Online mode. The single input string is comma-joined because
        /// SubGenerateStandardJsonEntry splits it on commas into separate inputs. Example: true,
        /// "Cust", filter "Active=1", the rest empty gives "True,Cust,1 = 1 AND Active=1,,,,". The
        /// additional fields use backslashes internally, which become commas again per input and in
        /// the return-column list. The "1 = 1" prefix lets an optional " AND ..." filter be
        /// appended either way.
        /// </summary>
        static public Task<ObservableCollection<JArray>> FntRetrieveComboBoxSource(string varServiceUrl, InterProgressControl ctrlProgress, clsCustomizeCTS ctsCancel
            , bool blnIsCache , string varDataSourceTable, string varDataSourceFilter = "" , string varDataSourceAddtionalFields = ""
            , string varDataSourceExtraRow = "", string varDataSourceDisplayMember = "", string varDataSourceValueMember = ""
            )
        {
            return FntGeneralRetrieveData(ctrlProgress,ctsCancel,varServiceUrl
                ,EnmRetrieveDataBehaviour.Online
             , new ObservableCollection<string>() { blnIsCache.ToString() + "," + varDataSourceTable + ",1 = 1"
                        + (varDataSourceFilter == "" ? varDataSourceFilter : " AND " + varDataSourceFilter)
                        + "," + varDataSourceAddtionalFields + "," + varDataSourceExtraRow
       + "," + varDataSourceDisplayMember + "," + varDataSourceValueMember }
              , new ObservableCollection<string>() { "InsertUpdate" }
              , new ObservableCollection<string>() { "lngValueMember,strDisplayMember" + (varDataSourceAddtionalFields == "" ? "" : "," + varDataSourceAddtionalFields.Replace("\\", ","))} 
              , new ObservableCollection<string>() { null}
              , new ObservableCollection<string>() { "SubRetrieveDataSource" }
              , new ObservableCollection<string>() { "MeteorLibrary.clsComboBoxSource" }
              , new ObservableCollection<string>() { null}
              , new ObservableCollection<string>() { null}
              , new ObservableCollection<int>() { 0}
              , new ObservableCollection<string>() { null}
              , new ObservableCollection<int>() { 0 }
              , new ObservableCollection<int>() { 0 }
              , null, null, null, null
             );
        }

        /// <summary>
        /// All parallel collections are indexed by request number and need at least as many entries
        /// as varParamsFunctionInputEntryComma, which sets the request count. The result holds one
        /// JArray per request in the same order. Offline and TryOffline reads index arrControl[i],
        /// so those modes need arrControl with an entry per request.
        /// </summary>
        static public async Task<ObservableCollection<JArray>> FntGeneralRetrieveData(InterProgressControl ctrlProgress, clsCustomizeCTS ctsCancel, string varOverrideServiceUrl, EnmRetrieveDataBehaviour enmRDB, ObservableCollection<string> varParamsFunctionInputEntryComma, ObservableCollection<string> varParamsReturnTableNameEntry
            , ObservableCollection<string> varParamsReturnColumnsEntryComma, ObservableCollection<string> varParamsAdtnTableEntryComma, ObservableCollection<string> varParamsFunctionNameEntry
            , ObservableCollection<string> varClassPropertyClassNameEntry, ObservableCollection<string> varClassPropertyLoginUserIDEntry, ObservableCollection<string> varClassPropertyLoginUserPasswordEntry
            , ObservableCollection<int> intClassPropertyDocStatusNowEntry, ObservableCollection<string> varClassPropertySearchKeyEntry, ObservableCollection<int> intClassPropertyCurrentPageNo
            , ObservableCollection<int> intClassPropertyCountPerPage, ObservableCollection<Layout<View>[]> arrControl = null, ObservableCollection<InterListing[]> listingControl = null, ObservableCollection<object[,]> objClassPropertyOthers = null, ObservableCollection<string> varPrimaryKeys = null)
        {
            ObservableCollection<JArray> ocOnlineData = new ObservableCollection<JArray>();

            try
            {
                JObject jobjFilter = FntBuildJsonData(varParamsFunctionInputEntryComma, varParamsReturnTableNameEntry, varParamsReturnColumnsEntryComma
                    , varParamsAdtnTableEntryComma, varParamsFunctionNameEntry
                    , varClassPropertyClassNameEntry, varClassPropertyLoginUserIDEntry, varClassPropertyLoginUserPasswordEntry
                    , intClassPropertyDocStatusNowEntry, varClassPropertySearchKeyEntry, intClassPropertyCurrentPageNo, intClassPropertyCountPerPage
                    , arrControl, listingControl, objClassPropertyOthers);

                // For modes other than Online and OnlineStoreOffLine, the cache is read first.
                // Offline always returns the cached result, even when it is empty. Any other such
                // mode returns the cache only when the first request found rows, and otherwise
                // falls through to the online call.
                if (enmRDB != EnmRetrieveDataBehaviour.Online && enmRDB != EnmRetrieveDataBehaviour.OnlineStoreOffLine)
                {
                    ObservableCollection<JArray> ocOffLineData;
                    ocOffLineData = FntGeneralRetrieveOfflineData(jobjFilter, arrControl, varParamsReturnTableNameEntry, varClassPropertyClassNameEntry, varParamsFunctionNameEntry, intClassPropertyCurrentPageNo, intClassPropertyCountPerPage);

                    if (enmRDB == EnmRetrieveDataBehaviour.Offline)
                        return ocOffLineData;
                    else if (ocOffLineData.Count > 0 && ocOffLineData[0].Count > 0)
                        return ocOffLineData;
                }

                // IsRunning is set only once the online path starts; the finally block clears it
                // on every exit.
                using (var client = new HttpClient())
                {
                    ctsCancel.IsRunning = true;

                    var request = new HttpRequestMessage();
                    request.Content = new StringContent(jobjFilter.ToString(), Encoding.UTF8, "application/json");
                    // A null or empty override falls back to ModLibVariable.ServiceUrl.
                    request.RequestUri = new Uri(varOverrideServiceUrl == "" || varOverrideServiceUrl == null ? ModLibVariable.ServiceUrl : varOverrideServiceUrl);
                    request.Method = HttpMethod.Post;
                    client.Timeout = new TimeSpan(0, 0, 30);

                    if (ctrlProgress != null)
                    {
                        ctrlProgress.SubRaiseProgressChanged(new clsProgressState("Connecting to server"), 0);
                    }

                    // ResponseHeadersRead returns once headers arrive, so the body can be read in
                    // chunks with progress and cancellation checks rather than buffered whole.
                    var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ctsCancel.Token);
                    if (response.IsSuccessStatusCode)
                    {
                        // When Content-Length is absent, total is -1. The percentage computed
                        // below then comes out negative.
                        var total = response.Content.Headers.ContentLength.HasValue ? response.Content.Headers.ContentLength.Value : -1L;
                        string varJSonData = "";
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            var byteBuff = new byte[200 * 1024];
                            // One Decoder instance is kept across chunks. Its internal state lets
                            // a multi-byte UTF-8 character split between two reads decode
                            // correctly instead of turning into replacement characters.
                            var dcdUTF8 = UTF8Encoding.UTF8.GetDecoder();
                            var arrChar = new char[UTF8Encoding.UTF8.GetMaxCharCount(byteBuff.Length)];
                            var isMoreToRead = true;
                            var intTotalRead = 0;

                            do
                            {
                                // Cancellation is checked before every read, so a cancel takes
                                // effect between chunks.
                                ctsCancel.Token.ThrowIfCancellationRequested();
                                var read = await stream.ReadAsync(byteBuff, 0, byteBuff.Length);
                                if (read == 0)
                                {
                                    isMoreToRead = false;
                                }
                                else
                                {
                                    var data = new byte[read];
                                    byteBuff.ToList().CopyTo(0, data, 0, read);
                                    intTotalRead = intTotalRead + read;

                                    varJSonData = varJSonData + new string(arrChar, 0, dcdUTF8.GetChars(data, 0, data.Length, arrChar, 0));

                                    if (ctrlProgress != null)
                                    {
                                        ctrlProgress.SubRaiseProgressChanged(new clsProgressState("Reading Data"), Convert.ToInt32((intTotalRead * 1.0 / (total * 1.0)) * 100));
                                    }
                                }
                            }
                            while (isMoreToRead);
                        }

                        // The body is a JSON string literal whose content is itself JSON.
                        // Deserializing yields that inner text, which is then parsed into an
                        // object.
                        var jObjWSData = JObject.Parse((string)JsonConvert.DeserializeObject(varJSonData));

                        for (int i = 0; i <= varParamsFunctionInputEntryComma.Count - 1; i++)
                        {
                            // Each request's table is read from "Result" under its return table
                            // name plus index suffix; request 1 with table "Cust" reads "Cust1". A
                            // missing key adds null for that request.
                            ocOnlineData.Add((JArray)jObjWSData["Result"][varParamsReturnTableNameEntry[i] + (i > 0 ? i.ToString() : "")]);
                        }
                    }
                    else
                    {
                        // On a non-success status, the body is decoded the same way and thrown as
                        // the exception message. .Result blocks until the body is read.
                        throw new Exception((string)JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result.ToString()));
                    }

                    // TryOffline and OnlineStoreOffLine both write the freshly fetched rows to the
                    // cache before returning them.
                    if (enmRDB == EnmRetrieveDataBehaviour.TryOffline || enmRDB == EnmRetrieveDataBehaviour.OnlineStoreOffLine)
                    {
                        SubSaveOfflineData(varPrimaryKeys, ocOnlineData, varClassPropertyClassNameEntry, varParamsFunctionNameEntry, intClassPropertyCurrentPageNo);
                    }
                    
                    return ocOnlineData;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Progress always ends with "Done" at 100, whether the call succeeded, failed or
                // was cancelled.
                if (ctrlProgress != null)
                {
                    ctrlProgress.SubRaiseProgressChanged(new clsProgressState("Done", false), 100);
                }

                ctsCancel.IsRunning = false;
            }
        }

        /// <summary>
        /// For each result set that has a primary-key name and at least one row, the cache is
        /// refreshed in two statements. One DELETE removes cached rows with the same class.function
        /// name and the same key value as any incoming row. One multi-row INSERT then stores the
        /// incoming rows. varPrimaryKey needs an entry for every result set; a null entry skips
        /// that set.
        /// </summary>
        private static void SubSaveOfflineData(ObservableCollection<string> varPrimaryKey, ObservableCollection<JArray> ocOnlineData, ObservableCollection<string> varClassPropertyClassNameEntry, ObservableCollection<string> varParamsFunctionNameEntry, ObservableCollection<int> intClassPropertyCurrentPageNo)
        {
            for (int i = 0; i < ocOnlineData.Count; i++)
            {
                if (varPrimaryKey[i] != null && ocOnlineData[i] != null && ocOnlineData[i].Count > 0)
                {
                    string varOfflineNm = varClassPropertyClassNameEntry[i] + "." + varParamsFunctionNameEntry[i];
                    int intPageNo = intClassPropertyCurrentPageNo[i];

                    ObservableCollection<string> varColNms = new ObservableCollection<string>() { "varOfflineNm" };
                    ObservableCollection<object> varColValues = new ObservableCollection<object>() { varOfflineNm };
                    ObservableCollection<EnmOffLineCondition> enmCondition = new ObservableCollection<EnmOffLineCondition>() { EnmOffLineCondition.NA };

                    // Starting with "(1 = 0" lets each row append " OR (...)" without a first-item
                    // special case. With two rows the tail reads "AND (1 = 0  OR (c1) OR (c2) )".
                    string varDelQry = "DELETE FROM clsGeneralDBModel WHERE charType = 'OfflineData' AND (1 = 0 ";//only delete the offline data with same function and pkey and value
                    string varInsQry = "INSERT INTO clsGeneralDBModel ( [varJsonData], [intCreatedBy], [charType]) VALUES ";

                    List<object> vDelValue = new List<object>();
                    List<object> vInsValue = new List<object>();


                    foreach (var jObj in ocOnlineData[i])
                    {
                        // Every row must carry the key property with a scalar value. Otherwise the
                        // key lookup returns a null value and the dereference below throws.
                        KeyValuePair<string, JToken> pkeyNameValue = FntGetPrimaryKey(jObj as JObject, varPrimaryKey[i]);

                        // The base one-column lists are cloned per row, so each delete condition
                        // holds only the offline name plus that row's own key.
                        ObservableCollection<string> varColNmsDel = Clone(varColNms);
                        ObservableCollection<object> varColValuesDel = Clone(varColValues);

                        varColNmsDel.Add(pkeyNameValue.Key);
                        varColValuesDel.Add((pkeyNameValue.Value as JValue).Value);
                        enmCondition.Add(EnmOffLineCondition.And);

                        // The returned Key is used as SQL text and the Value items as its
                        // parameter values. Both are appended in row order so placeholders and
                        // values stay aligned.
                        var trDelRes = SQLiteDatabase.FntGenerateQuery(EnmQueryType.DELETE, "OfflineData", null, varColNmsDel, varColValuesDel, enmCondition, 0, 0, true);

                        varDelQry += " OR (" + trDelRes.Key + ")";
                        vDelValue.AddRange(trDelRes.Value);

                        JObject jObjVar = (JObject)(jObj as JObject).DeepClone();
                        jObjVar.Add("varOfflineNm", varOfflineNm);
                        // Stored rows are tagged with varOfflineNm for lookup. Their
                        // intRecordCount is reset to 0 because FntGeneralRetrieveOfflineData fills
                        // in the real total when reading.
                        jObjVar["intRecordCount"] = 0;

                        var trQueryRes = SQLiteDatabase.FntGenerateQuery(EnmQueryType.INSERT, "OfflineData", jObjVar.ToString(), null, null, null, 0, 0, true);

                        varInsQry += trQueryRes.Key + ",";
                        vInsValue.AddRange(trQueryRes.Value);
                    }

                    varDelQry += " )";
                    // Removes the trailing comma left after the last VALUES group.
                    varInsQry = varInsQry.Substring(0, varInsQry.Length - 1);

                    // The delete runs before the insert, so re-fetched rows replace their cached
                    // copies instead of being stored twice.
                    SQLiteDatabase.SubRunStaticQuery(new KeyValuePair<string, object[]>(varDelQry, vDelValue.ToArray()));
                    SQLiteDatabase.SubRunStaticQuery(new KeyValuePair<string, object[]>(varInsQry, vInsValue.ToArray()));
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the property name. Returns a pair with null key and null
        /// value when the row has no such property.
        /// </summary>
        private static KeyValuePair<string, JToken> FntGetPrimaryKey(JObject jItem, string varPrimaryKey)
        {
            foreach (var item in jItem)
            {
                if(item.Key == varPrimaryKey)
                {
                    return item;
                }
            }
            return new KeyValuePair<string, JToken>(null, null);
        }

        /// <summary>
        /// Removes every cached row for this class.function name, whatever its key or page.
        /// </summary>
        public static void SubDeleteOfflineData(string varClassPropertyClassNameEntry, string varParamsFunctionNameEntry)
        {
            string varOfflineNm = varClassPropertyClassNameEntry + "." + varParamsFunctionNameEntry;
            
            ObservableCollection<object> varColValues = new ObservableCollection<object>() { varOfflineNm };

            SQLiteDatabase.SubProcessData(EnmQueryType.DELETE, "OfflineData", null
                , new ObservableCollection<string>() { "varOfflineNm" }, varColValues, new ObservableCollection<EnmOffLineCondition>() { EnmOffLineCondition.And }, 0, 0);
        }

        /// <summary>
        /// For each request, selects one page of cached rows matching the class.function name plus
        /// any filters from bound controls in arrControl[i]. It returns them as parsed JSON, with
        /// the first row's intRecordCount replaced by the total matching count.
        /// </summary>
        private static ObservableCollection<JArray> FntGeneralRetrieveOfflineData(JObject jobjFilter, ObservableCollection<Layout<View>[]> arrControl, ObservableCollection<string> varParamsReturnTableNameEntry
            , ObservableCollection<string> varClassPropertyClassNameEntry, ObservableCollection<string> varParamsFunctionNameEntry
            , ObservableCollection<int> intClassPropertyCurrentPageNo, ObservableCollection<int> intClassPropertyCountPerPage)
        {
            ObservableCollection<JArray> ocOffLineData = new ObservableCollection<JArray>();

            for (int i = 0; i < varClassPropertyClassNameEntry.Count; i++)
            {
                string varOfflineNm = varClassPropertyClassNameEntry[i] + "." + varParamsFunctionNameEntry[i];
                int intPageNo = intClassPropertyCurrentPageNo[i];
                int intCountPerPage = intClassPropertyCountPerPage[i];
                Layout<View>[] lsView = arrControl[i];

                ObservableCollection<string> varColNms = new ObservableCollection<string>() { "varOfflineNm" };
                ObservableCollection<object> varColValues = new ObservableCollection<object>() { varOfflineNm };
                ObservableCollection<EnmOffLineCondition> enmCondition = new ObservableCollection<EnmOffLineCondition>() { EnmOffLineCondition.And };

                // The request index is passed as the suffix, so filter table names carry the same
                // suffix as the comparison below; controls for other tables are ignored.
                foreach (var item in FntOffLineFilterData(i, arrControl[i]))
                {
                    if ((string)item[0, 0] == varParamsReturnTableNameEntry[i] + (i > 0 ? i.ToString() : ""))
                    {
                        varColNms.Add((string)item[1, 0]);
                        // Integral, decimal and double values are passed as they are. Every other
                        // type, including float and DateTime, is wrapped in percent signs as text.
                        string varDataType = item[2, 0].GetType().FullName;
                        if (varDataType == "System.Int16" || varDataType == "System.Int32" || varDataType == "System.Int64" || varDataType == "System.Decimal" || varDataType == "System.Double")
                        {
                            varColValues.Add(item[2, 0]);
                        }
                        else
                        {
                            varColValues.Add("%" + item[2, 0] + "%");
                        }

                        enmCondition.Add((EnmOffLineCondition)item[3,0]);
                    }
                }


                // The page query and the count query use the same columns, values and conditions.
                // The count query has no paging and returns its number in the first row's
                // varJsonData.
                var lstResult = SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, "OfflineData", null
                    , varColNms, varColValues, enmCondition, intPageNo, intCountPerPage);

                var varTotalRecordAvailable = SQLiteDatabase.SubProcessData(EnmQueryType.COUNT, "OfflineData", null
                    , varColNms, varColValues, enmCondition, 0, 0)[0].varJsonData;

                JArray jArrayResult = new JArray();

                foreach (var item in lstResult)
                {
                    jArrayResult.Add(JObject.Parse(item.varJsonData));
                }

                if (lstResult.Count > 0)
                {
                    // Only the first row carries the total, which lets a caller page through
                    // cached data. Nothing is written when no rows match.
                    var dVar = jArrayResult[0]["intRecordCount"] as JValue;
                    dVar.Value = varTotalRecordAvailable;
                }

                ocOffLineData.Add(jArrayResult);
            }
            return ocOffLineData;
        }

        /// <summary>
        /// Builds {"WSData":[...]} with every request's entries in one array: Params,
        /// ClassProperty, then the control groups and listing groups, each suffixed by index except
        /// request 0. Two requests give Params, ClassProperty, groups, Params1, ClassProperty1,
        /// groups1. A null objClassPropertyOthers becomes an empty 0x0 array per request.
        /// </summary>
        public static JObject FntBuildJsonData(ObservableCollection<string> varParamsFunctionInputEntryComma, ObservableCollection<string> varParamsReturnTableNameEntry, ObservableCollection<string> varParamsReturnColumnsEntryComma
            , ObservableCollection<string> varParamsAdtnTableEntryComma, ObservableCollection<string> varParamsFunctionNameEntry
            , ObservableCollection<string> varClassPropertyClassNameEntry, ObservableCollection<string> varClassPropertyLoginUserIDEntry, ObservableCollection<string> varClassPropertyLoginUserPasswordEntry
            , ObservableCollection<int> intClassPropertyDocStatusNowEntry, ObservableCollection<string> varClassPropertySearchKeyEntry, ObservableCollection<int> intClassPropertyCurrentPageNo
            , ObservableCollection<int> intClassPropertyCountPerPage
            , ObservableCollection<Layout<View>[]> arrControl, ObservableCollection<InterListing[]> listingControl, ObservableCollection<object[,]> objClassPropertyOthers)
        {
            JObject jReturn = new JObject();
            JArray jArray = new JArray();
            for (int i = 0; i <= varParamsFunctionInputEntryComma.Count - 1; i++)
            {
                SubGenerateStandardJsonEntry(ref jArray, i, varParamsFunctionInputEntryComma[i], varParamsReturnTableNameEntry[i], varParamsReturnColumnsEntryComma[i]
                    , varParamsAdtnTableEntryComma[i], varParamsFunctionNameEntry[i]
                    , varClassPropertyClassNameEntry[i], varClassPropertyLoginUserIDEntry[i], varClassPropertyLoginUserPasswordEntry[i], intClassPropertyDocStatusNowEntry[i]
                    , varClassPropertySearchKeyEntry[i], intClassPropertyCurrentPageNo[i], intClassPropertyCountPerPage[i], objClassPropertyOthers == null ? new object[0, 0] : objClassPropertyOthers[i]);

                if (arrControl != null && arrControl[i] != null)
                    SubBuildJson(ref jArray, i, arrControl[i]);

                if (listingControl != null && listingControl[i] != null)
                    SubBuildJson(ref jArray, i, listingControl[i]);
            }

            jReturn.Add("WSData", jArray);
            return jReturn;
        }

        /// <summary>
        /// The seven standard class properties in fixed order. Null login ID, password and search
        /// key are sent as ""; a null class name is left null.
        /// </summary>
        static private DictionaryEntry[] FntClassPropertyAllEntry(string varClassName, string varLoginUserID, string varLoginUserPassword, int intStatusID, string varSearchKey, int intCurrentPageNo, int intCountPerPage)
        {
            return new DictionaryEntry[] { new DictionaryEntry("PropClassName", varClassName)
                , new DictionaryEntry("PropcharLoginUserID", varLoginUserID == null ? "" : varLoginUserID)
                , new DictionaryEntry("PropcharLoginUserPassword",varLoginUserPassword == null?"":varLoginUserPassword)
                , new DictionaryEntry("PropintDocStatusNow", intStatusID)
                , new DictionaryEntry("PropvarSearchKey", varSearchKey == null ? "" : varSearchKey)
                , new DictionaryEntry("PropintCurrentPageNo", intCurrentPageNo)
                , new DictionaryEntry("PropintCountPerPage", intCountPerPage)};
        }

        /// <summary>
        /// The five Params row builders differ only in intTypeID: "1" for function input, "2" for
        /// return table, "3" for return columns, "4" for additional table and "5" for function
        /// name.
        /// </summary>
        static private DictionaryEntry[] FntParamsFunctionInputEntry(string varValue)
        {
            return new DictionaryEntry[] { new DictionaryEntry("objValue", varValue), new DictionaryEntry("intTypeID", "1") };
        }
        static private DictionaryEntry[] FntParamsReturnTableNameEntry(string varTableNm)
        {
            return new DictionaryEntry[] { new DictionaryEntry("objValue", varTableNm), new DictionaryEntry("intTypeID", "2") };
        }
        static private DictionaryEntry[] FntParamsReturnColumnsEntry(string varColsWithComma)
        {
            return new DictionaryEntry[] { new DictionaryEntry("objValue", varColsWithComma), new DictionaryEntry("intTypeID", "3") };
        }
        static private DictionaryEntry[] FntParamsAdtnTableEntry(string varAdtnTableName)
        {
            return new DictionaryEntry[] { new DictionaryEntry("objValue", varAdtnTableName), new DictionaryEntry("intTypeID", "4") };
        }
        static private DictionaryEntry[] FntParamsFunctionNameEntry(string varFunctionName)
        {
            return new DictionaryEntry[] { new DictionaryEntry("objValue", varFunctionName), new DictionaryEntry("intTypeID", "5") };
        }

        /// <summary>
        /// Blocking GET with a timeout in milliseconds. It returns true only for a 2xx reply; a
        /// timeout, network error or any other status gives false.
        /// </summary>
        static public bool FntIsInternetAvailable(string varCheckUrl, int intTimeOut)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromMilliseconds(intTimeOut);

                    using (var response = client.GetAsync(varCheckUrl).Result)
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region "Binding Control Related"

        /// <summary>
        /// get all interFillControl with a database field name under interContainerControl
        /// </summary>
        /// <param name="arrControl">its similar to paramarray, can define a group of object each having diffrent length</param>
        /// <param name="vList">output container</param>
        static private List<View> SubRetrieveFillableControl(ref List<View> vList, params View[] arrControl)
        {
            // Only roots that are containers are searched, and only fill controls with a non-empty
            // DatabaseFieldName are collected. A fill control's own children are never searched.
            foreach (var c in arrControl)
            {
                if (c is InterContainerControl)
                {
                    foreach (var ctrl in ((InterContainerControl)c).Children)
                    {
                        if (ctrl is InterFillControl)
                        {
                            if (((InterFillControl)ctrl).DatabaseFieldName != "")
                                vList.Add(ctrl);
                        }
                        else if (ctrl is InterContainerControl)
                        {
                            SubRetrieveFillableControl(ref vList, ctrl);
                        }
                    }
                }
            }
            return vList;
        }


        static private List<View> SubRetrieveAllInterFillControl(ref List<View> vList, params View[] arrControl)
        {
            // Same walk as SubRetrieveFillableControl without the DatabaseFieldName filter, so
            // unbound fill controls are included.
            foreach (var c in arrControl)
            {
                if (c is InterContainerControl)
                {
                    foreach (var ctrl in ((InterContainerControl)c).Children)
                    {
                        if (ctrl is InterFillControl)
                        {
                            vList.Add(ctrl);
                        }
                        else if (ctrl is InterContainerControl)
                        {
                            SubRetrieveAllInterFillControl(ref vList, ctrl);
                        }
                    }
                }
            }
            return vList;
        }
        #endregion

        /// <summary>
        /// UserAccessRight and IsAdmin are the shared values from ModLibVariable. With no rights
        /// loaded, or for an admin, every key is allowed. Otherwise the key is looked up with a
        /// JSONPath filter on varKeys; a missing entry denies, and a found entry returns its
        /// blnHaveAR.
        /// </summary>
        public static bool FntCanAccessRight(string varKeys)
        {
            if (UserAccessRight == null || IsAdmin == true)
                return true;        

            var tResult = UserAccessRight.SelectToken("[?(@.varKeys == '" + varKeys + "')]");

            if (tResult != null)
            {
                return (bool)tResult["blnHaveAR"];
            }

            return false;
        }

        /// <summary>
        /// Looks up varKeys in the shared RefControl array the same way and returns varValue as
        /// text. It returns "" when RefControl is null or has no entry for the key.
        /// </summary>
        public static string FntRetrieveRefControlValue(string varKeys)
        {
            if (RefControl != null)
            {
                var tResult = RefControl.SelectToken("[?(@.varKeys == '" + varKeys + "')]");

                if (tResult != null)
                {
                    return tResult["varValue"].ToString();
                }
            }

            return "";
        }

        /// <summary>
        /// The assembly name is the text before the first dot: "MeteorLibrary.clsComboBoxSource"
        /// loads "MeteorLibrary", then that full type name is looked up and built with its
        /// parameterless constructor. An unknown type makes CreateInstance throw.
        /// </summary>
        static public object FntCreateDynamicInstance(string varClassName)
        {
            try
            {
                return Activator.CreateInstance(Assembly.Load(new AssemblyName(varClassName.Split(Convert.ToChar("."))[0])).GetType(varClassName));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Counts a gesture as a click when there was no movement at all, even if it took longer
        /// than lngTimeUsedCheck. With movement, both offsets must stay below lngDistanceCheck and
        /// the time must not exceed the limit. With a distance limit of 10, offsets (3,4) are a
        /// click and (12,0) are not.
        /// </summary>
        public static bool FntRetrieveIsClickDistance(Point ps, Point pe,  float lngDistanceCheck, long lngTimeUsed , long lngTimeUsedCheck)
        {
            float varY = (float)(pe.Y - ps.Y);
            float varX = (float)(pe.X - ps.X);

            if (varX != 0 || varY != 0)
            if (Math.Abs(varX) >= lngDistanceCheck || Math.Abs(varY) >= lngDistanceCheck || lngTimeUsed > lngTimeUsedCheck)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The dominant axis decides the direction; equal offsets count as vertical. The move must
        /// exceed that axis's distance on the control, and the absolute lngTimeUsed must not exceed
        /// intTimeDiffComparision. Positive X is Right and positive Y is Down. Example: offset
        /// (-150, 20) with a left-right distance of 100 gives Left.
        /// </summary>
        public static EnmSwipeDirection FntRetrieveSwipeDirection(InterSwipeControl ctrl,Point ps, Point pe, long lngTimeUsed)
        {
            var enSDir = EnmSwipeDirection.None;
            int intTimeDiffComparision = 2000000;
            float varY = (float)(pe.Y - ps.Y);
            float varX = (float)(pe.X - ps.X);

            if (Math.Abs(varX) > Math.Abs(varY))
            {
                if (Math.Abs(varX) > ctrl.SwipeLeftRightDistance && Math.Abs(lngTimeUsed) <= intTimeDiffComparision)
                {
                    if (varX > 0)
                    {
                        enSDir = EnmSwipeDirection.Right;
                    }
                    else
                    {
                        enSDir = EnmSwipeDirection.Left;
                    }
                }
            }
            else
            {
                if (Math.Abs(varY) > ctrl.SwipeUpDowntDistance && Math.Abs(lngTimeUsed) <= intTimeDiffComparision)
                {
                    if (varY > 0)
                    {
                        enSDir = EnmSwipeDirection.Down;
                    }
                    else
                    {
                        enSDir = EnmSwipeDirection.Up;
                    }
                }
            }

            return enSDir;
        }

        #region "Parent Searching Function"
        /// <summary>
        /// The search includes eCheck itself, so a listing passed in returns itself.
        /// </summary>
        static public InterListing FntFindParentGridView(Element eCheck)
        {
            Element eCurrent = eCheck;
            do
            {
                if (eCurrent is InterListing)
                    return (InterListing)eCurrent;

                eCurrent = eCurrent.Parent;
            } while (eCurrent != null);

            return null;
        }

        static public View ParentTemplateCell(this Element v)
        {
            return FntFindParentTemplateCell(v);
        }

        /// <summary>
        /// Returns the element, itself or an ancestor, whose direct parent is a listing, i.e. the
        /// listing's row cell containing eCheck. It returns null outside any listing.
        /// </summary>
        static public View FntFindParentTemplateCell(Element eCheck)
        {
            Element eCurrent = eCheck;
            do
            {
                if (eCurrent.Parent is InterListing)
                    return (View)eCurrent;

                eCurrent = eCurrent.Parent;
            } while (eCurrent != null);

            return null;
        }
        #endregion

        /// <summary>
        /// Retrieve private field object using reflections
        /// </summary>
        /// <param name="eCheck">Element to be inspected</param>
        /// <param name="varPropertyName">Private property name to compare</param>
        static public object FntRetrievePrivateProperty(object eCheck, Type tCheck, string varPropertyName)
        {
            foreach (PropertyInfo item in tCheck.GetRuntimeProperties())
            {
                if (item.Name == varPropertyName)
                {
                    return item.GetValue(eCheck);
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup for fields. SubSelectNextControlInvoke uses it with Button and "Clicked" to
        /// fetch the delegate behind that event. A null return means either no such field or a
        /// field whose value is null.
        /// </summary>
        static public object FntRetrievePrivateField(this object eCheck, Type tCheck, string varFieldName)
        {
            foreach (FieldInfo item in tCheck.GetRuntimeFields())
            {
                if (item.Name == varFieldName)
                {
                    return item.GetValue(eCheck);
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the name and parameter count only and invokes the first match, so overloads with
        /// the same count resolve to whichever GetRuntimeMethods lists first. Returns null when
        /// nothing matches, or for a void method.
        /// </summary>
        static public object FntRetrievePrivateMethod(object eCheck, Type tCheck, string varMethodName, object[] objParameter)
        {
            foreach (MethodInfo item in tCheck.GetRuntimeMethods())
            {
                if (item.Name == varMethodName && item.GetParameters().Length == objParameter.Length)
                {


                    return item.Invoke(eCheck, objParameter);
                }
            }
            return null;
        }

        #region "Find Dialog Control"
        static public InterDialogContainer ParentDialog(this Element v)
        {
            return FntFindParentDialog(v);
        }
        /// <summary>
        /// Like the other Fnt*Find* helpers, the search starts at eCheck itself and climbs Parent
        /// until a match or the root.
        /// </summary>
        static public InterDialogContainer FntFindParentDialog(Element eCheck)
        {
            Element eCurrent = eCheck;
            do
            {
                if (eCurrent is InterDialogContainer)
                    return (InterDialogContainer)eCurrent;

                eCurrent = eCurrent.Parent;
            } while (eCurrent != null);

            return null;
        }
        #endregion

        #region "Find Content Page Control"

        static public InterPage ParentContentPage(this Element v)
        {
            return FntFindParentContentPage(v);
        }

        /// <summary>
        /// ParentContentPage relies on this. SubSelectNextControlInvoke needs a non-null page
        /// before reading its AllViews.
        /// </summary>
        static public InterPage FntFindParentContentPage(Element eCheck)
        {
            Element eCurrent = eCheck;
            do
            {
                if (eCurrent is InterPage)
                    return (InterPage)eCurrent;

                eCurrent = eCurrent.Parent;
            } while (eCurrent != null);

            return null;
        }
        #endregion

        #region "Find Grid View Control"
        static public InterListing ParentGridView(this Element v)
        {
            return FntFindParentGridView(v);
        }

        #endregion

        #region "Find Master Detail Page Control"

        static public InterMasterDetailPage ParentMasterDetailPage(this Element v)
        {
            return FntFindParentMasterDetailPage(v);
        }

        /// <summary>
        /// Same upward walk, stopping at the first InterMasterDetailPage.
        /// </summary>
        static public InterMasterDetailPage FntFindParentMasterDetailPage(Element eCheck)
        {
            Element eCurrent = eCheck;
            do
            {
                if (eCurrent is InterMasterDetailPage)
                    return (InterMasterDetailPage)eCurrent;

                eCurrent = eCurrent.Parent;
            } while (eCurrent != null);

            return null;
        }
        #endregion

        /// <summary>
        /// Device identifier and model are both read from the platform InterDevice service.
        /// </summary>
        static public string FntRetrieveDeviceID()
        {
            return DependencyService.Get<InterDevice>().DeviceID;
        }

        static public string FntRetrieveDeviceMode()
        {
            return DependencyService.Get<InterDevice>().DeviceModel;
        }

        /// <summary>
        /// Returns the date of strDateTime as MM/dd/yyyy, or the next day's date when its time is
        /// at or after a cutoff. The cutoff is 03:00 when blndoubleAt0300 is true and 06:00
        /// otherwise. The cutoff is taken on today's date, not on strDateTime's date. Example with
        /// the flag on: today at 04:00 gives tomorrow's date, and today at 02:00 gives today's.
        /// strDateTime is parsed with the current culture.
        /// </summary>
        static public string FntIndianDatetime(string strDateTimeFormat, string strDateTime, bool blndoubleAt0300)
        {
            string strAns;


            if (blndoubleAt0300)
            {
                if (Convert.ToDateTime(strDateTime) < Convert.ToDateTime(DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " 03:00:00", CultureInfo.InvariantCulture))
                {
                    strAns = Convert.ToDateTime(strDateTime).ToString("MM/dd/yyyy");
                }
                else
                {
                    strAns = Convert.ToDateTime(strDateTime).AddDays(1).ToString("MM/dd/yyyy");
                }
            }
            else
            {
                if (Convert.ToDateTime(strDateTime) < Convert.ToDateTime(DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " 06:00:00", CultureInfo.InvariantCulture))
                {
                    strAns = Convert.ToDateTime(strDateTime).ToString("MM/dd/yyyy");
                }
                else
                {
                    strAns = Convert.ToDateTime(strDateTime).AddDays(1).ToString("MM/dd/yyyy");
                }
            }
            return strAns;
        }

    }
}

/*
 * Shows terms and conditions in a web view whose HTML comes from two chained service calls. The
 * constructor creates the panel and the web view. SubInitProperties then sets the title, starts
 * SubGenerateData, places the web view in the panel and makes the panel the page content.
 * SubGenerateData is async void, so SubInitProperties carries on once SubGenerateData reaches its
 * first await. The HTML arrives later and is written into the web view that is already in place. A
 * failure in either call is reported through MessageControl as a danger message.
 */
using System;
using Xamarin.Forms;
using MeteorLibraryPL.Public;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace PROJECT2010XF.Pages
{
	public class frmTermsAndConditions : CustomizeXContentPage
	{
		private CustomizeXPanel pnlTermsAndConditions;
		private CustomizeXWebView wbTandC;
			

		public frmTermsAndConditions ()
		{
			//Page 
			{
				//Div
				{
					pnlTermsAndConditions = new CustomizeXPanel () { BaseID = "pnlTermsAndConditions" };
				}

				{
					wbTandC = new CustomizeXWebView () { VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = 2000, WidthRequest = 5000 };
				}
			}

			// Runs after both controls exist, because SubInitProperties adds wbTandC to
			// pnlTermsAndConditions; as a virtual method called from the constructor, a subclass
			// override runs before that subclass's own constructor body.
			SubInitProperties ();
		}
			
		protected virtual void SubInitProperties(){

			//Page 
			{
				//Page 
				{
					this.Title = "Terms and Conditions";
				}

				SubGenerateData ();

				//Div 
				{
					//Array 
					{
						//Control 
						{
							pnlTermsAndConditions.Children.Add (wbTandC);
						}		
					}
				}

				this.Content = pnlTermsAndConditions;
			}
		}

		public virtual async void SubGenerateData()
		{
			try{
				//Retrieve Object ID to Edit
				{
					string varServiceUrl = ModLibVariable.ServiceUrl;
					ModLibVariable.EnmRetrieveDataBehaviour enmRetrieveDataBehaviour = ModLibVariable.EnmRetrieveDataBehaviour.Online;

					// Each argument to FntGeneralRetrieveData is a one-element collection; this
					// first call sends empty credentials and names SubSearchSelect and
					// MeteorGeneral.clsMasCtrl as function and class.
					ObservableCollection<string> varStandardPostStringArray = new ObservableCollection<string>(){"true"}; 
					ObservableCollection<string> varTableNameArray = new ObservableCollection<string>(){"SearchProperty"}; 
					// A single comma-joined string naming the two columns that the loop below
					// reads from each returned row.
					ObservableCollection<string> varTableCoumnArray = new ObservableCollection<string>(){"varKeys,varValue"}; 

					ObservableCollection<string> varAdtnTable = new ObservableCollection<string> (){null};
					ObservableCollection<string> varFunction = new ObservableCollection<string>(){"SubSearchSelect"}; 
					ObservableCollection<string> varClassArray = new ObservableCollection<string>(){"MeteorGeneral.clsMasCtrl"}; 
					ObservableCollection<string> varUserID = new ObservableCollection<string>(){""}; 
					ObservableCollection<string> varPassword = new ObservableCollection<string>(){""}; 
					ObservableCollection<int> varDocStatusNow = new ObservableCollection<int>(){0}; 
					ObservableCollection<string> varSearchKey = new ObservableCollection<string>(){"intTNCForMobileID"}; 
					ObservableCollection<int> varCurrentPageNo = new ObservableCollection<int>(){0}; 
					ObservableCollection<int> varCountPerPage = new ObservableCollection<int>(){0}; 
					ObservableCollection<Layout<View>[]> FunctionControlPanel = new ObservableCollection<Layout<View>[]> () {null};

					ObservableCollection<JArray> FCOData = await ModLibPublic.FntGeneralRetrieveData (
						null, 
						CancelToken, 
						varServiceUrl, 
						enmRetrieveDataBehaviour, 
						varStandardPostStringArray, 
						varTableNameArray, 
						varTableCoumnArray, 
						varAdtnTable,
						varFunction, 
						varClassArray, 
						varUserID, 
						varPassword,
						varDocStatusNow,
						varSearchKey, 
						varCurrentPageNo,
						varCountPerPage,
						FunctionControlPanel);

					string varId = String.Empty;

					// Scans the first result array for the row whose varKeys is intTNCForMobileID
					// and keeps its varValue; if several rows match, the last one wins, and if
					// none match, varId stays empty. For rows
					// [{varKeys:a,varValue:1},{varKeys:intTNCForMobileID,varValue:7}], varId
					// becomes "7".
					for (int i = 0; i <= FCOData [0].Count - 1; i++) 
					{
						if (FCOData [0] [i] ["varKeys"].ToString() == "intTNCForMobileID") 
						{
							varId = FCOData [0] [i] ["varValue"].ToString();
						}
					}
						
					// Carries the found id into the second call: a SearchProperty panel holding
					// one numeric field, intCMSCntID, filled with varId.
					CustomizeXPanel pnlEdit = new CustomizeXPanel{
						Children = {
							new CustomizeXPanel{
								JsonPostDataTableName = "SearchProperty",
								Children = {
									new CustomizeXNumericUpDown {
										DatabaseFieldName = "intCMSCntID",

										FillControlValue = varId
									}
								}
							}
						}
					};

					// This call passes the page itself, an empty service URL and the stored user
					// credentials, and hands pnlEdit in as the control panel argument.
					ObservableCollection<JArray> FCOData1 = await ModLibPublic.FntGeneralRetrieveData (
						this, 
						CancelToken, 
						"", 
						enmRetrieveDataBehaviour, 
						new ObservableCollection<string>(){"%,%,false"}, 
						varTableNameArray, 
						new ObservableCollection<string>(){null}, 
						new ObservableCollection<string>(){null}, 
						new ObservableCollection<string>(){"SubForGenerateHTMLSelect"}, 
						new ObservableCollection<string>(){"MeteorGeneral.clsCMSContent"},
						new ObservableCollection<string>(){ModLibVariable.charUserID}, 
						new ObservableCollection<string>(){ModLibVariable.charPassword},
						new ObservableCollection<int>(){0},
						new ObservableCollection<string>(){""},
						new ObservableCollection<int>(){0},
						new ObservableCollection<int>(){0},
						new ObservableCollection<Layout<View>[]>() {new Layout<View>[] {pnlEdit}});

					// Only the first row of the first result is read; if that result has no rows,
					// the indexer throws and the catch below shows the message instead of updating
					// the web view.
					wbTandC.FillControlValue = FCOData1 [0] [0] ["varCMSContentDetailsHTML"].ToString();
				}
			}catch (Exception ex) {
				MessageControl.SubSetMessage ("Warning", ex.Message, ModLibVariable.EnmMessageType.Danger);
			}
		}
	}
}

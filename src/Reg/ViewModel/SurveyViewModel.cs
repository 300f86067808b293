/*
 * Backs a survey dialog. It fills six option lists with fixed ID/text pairs, each headed by a
 * placeholder with ID "0". It holds the selected ID for each list plus two version flags, all set
 * by the view. SurveyCommand runs SubmitSurvey, which checks that industry, version, source and
 * employee count are answered; if any is missing it colors the window's labels, otherwise it marks
 * the survey submitted, posts the answers and closes the window. Posting builds an XML response by
 * looking each selected ID back up in its list, writes some answers to a native global cache, and
 * sends the XML by HTTP POST, logging failures instead of throwing.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using InProductRegistration;
using Reg.Windows;
using DataSyncUtils;
using System.Windows.Media;
using ManagedCommon.Utils.Tracing;

using System.Runtime.InteropServices;

namespace Reg.ViewModel
{
    /// <summary>
    /// The property setters store values without raising change notifications, so values changed
    /// here after the view has bound are not pushed back to the view.
    /// </summary>
    public class SurveyViewModel : ViewModelBase
    {
        
        #region Private Members
        /// <summary>
        /// Each selected ID starts null and is set to the placeholder "0" in InitializeData.
        /// ValidateData, HighLightFields and SendWebRequest call Equals on them, so they must be
        /// non-null by the time the survey is submitted.
        /// </summary>
        private string selectedIndustryID = null;
        private string selectedQBSourceID = null;
        private string selectedNoOfPayrollEmployeesID = null;
        private string selectedCCAcceptedOptionsID = null;
        private string selectedPayrollServiceSoftwareOptionsID = null;
        private string selectedPrintChecksOptionsID = null;
        /// <summary>
        /// The yes/no version question is held as two flags. Validation treats both being false as
        /// unanswered, while SendWebRequest reads only IsQBFirstVersion, so any state without it is
        /// reported as No.
        /// </summary>
        private bool isQBFirstVersion = false;
        private bool isNotQBFirstVersion = false;
        #endregion

        /// <summary>
        /// Native export that stores a named value in a global cache, with both strings marshalled
        /// as ANSI (LPStr). SendWebRequest writes survey answers under XSELL.* names through it.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern void SetValueGlobalCache([MarshalAs(UnmanagedType.LPStr)]string ndvName, [MarshalAs(UnmanagedType.LPStr)]string value);


        #region Public Member Collections
        public ObservableCollection<Industry> Industries { get; private set; }
        public ObservableCollection<QBSource> QBSources { get; private set; }
        public ObservableCollection<EmployeesOnPayroll> NoOfPayrollEmployees { get; private set; }
        public ObservableCollection<CCAcceptedOption> CCAcceptedOptions { get; private set; }
        public ObservableCollection<PayrollServiceSoftwareOption> PayrollServiceSoftwareOptions { get; private set; }
        public ObservableCollection<PrintChecksOption> PrintChecksOptions { get; private set; }
        /// <summary>
        /// Becomes true only after validation passes and before the request is sent, so it stays
        /// true even when the post fails and is only logged.
        /// </summary>
        public bool IsSurveySubmitted { get; private set; }   
        #endregion

        #region Public Properties
		
		public bool IsQBFirstVersion
        {
            get { return isQBFirstVersion; }
            set { isQBFirstVersion = value; }
        }


		public bool IsNotQBFirstVersion
        {
            get { return isNotQBFirstVersion; }
            set { isNotQBFirstVersion = value; }
        }

        

        public string SelectedIndustryID
        {
            get { return selectedIndustryID; }
            set { selectedIndustryID = value; }
        }

        public string SelectedQBSourceID
        {
            get { return selectedQBSourceID; }
            set { selectedQBSourceID = value; }
        }

        public string SelectedNoOfPayrollEmployeesID
        {
            get { return selectedNoOfPayrollEmployeesID; }
            set { selectedNoOfPayrollEmployeesID = value; }
        }

        public string SelectedCCAcceptedOptionsID
        {
            get { return selectedCCAcceptedOptionsID; }
            set { selectedCCAcceptedOptionsID = value; }
        }

        public string SelectedPayrollServiceSoftwareOptionsID
        {
            get { return selectedPayrollServiceSoftwareOptionsID; }
            set { selectedPayrollServiceSoftwareOptionsID = value; }
        }

        public string SelectedPrintChecksOptionsID
        {
            get { return selectedPrintChecksOptionsID; }
            set { selectedPrintChecksOptionsID = value; }
        }

        /// <summary>
        /// The view has to pass the SurveyWindow as the command parameter, because SubmitSurvey and
        /// HighLightFields cast the parameter to that type.
        /// </summary>
        public Command SurveyCommand { get; private set; }
        #endregion
        #region Constructor
        public SurveyViewModel()
        {
            InitializeData();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Each list is created, filled, and then has its selection set to "0", which is the first
        /// entry every Fill method adds. As a result each dropdown starts on "- Select One -" and
        /// validation fails until the required ones are changed.
        /// </summary>
        private void InitializeData()
        {
            Industries = new ObservableCollection<Industry>();
            FillIndustries();
            SelectedIndustryID = "0";

            QBSources = new ObservableCollection<QBSource>();
            FillQBSources();
            SelectedQBSourceID = "0";

            NoOfPayrollEmployees = new ObservableCollection<EmployeesOnPayroll>();
            FillNoOfEmp();
            SelectedNoOfPayrollEmployeesID = "0";

            CCAcceptedOptions = new ObservableCollection<CCAcceptedOption>();
            FillCCAcceptedOptions();
            SelectedCCAcceptedOptionsID = "0";

            PayrollServiceSoftwareOptions = new ObservableCollection<PayrollServiceSoftwareOption>();
            FillPayrollServiceSoftwareOptions();
            SelectedPayrollServiceSoftwareOptionsID = "0";

            PrintChecksOptions = new ObservableCollection<PrintChecksOption>();
            FillPrintChecksOptions();
            SelectedPrintChecksOptionsID = "0";

            // The command is created last, after every collection exists, so a submit can never
            // reach a null list.
            SurveyCommand = new Command(this.SubmitSurvey, true);

        }

        /// <summary>
        /// If par is not a SurveyWindow the cast throws, and the catch below logs the error and
        /// leaves the window open. If validation fails, HighLightFields marks the missing answers
        /// and the window also stays open.
        /// </summary>
        private void  SubmitSurvey(object par)
        {
            try
            {
                if (ValidateData())
                {
                    // This is set before sending. SendWebRequest swallows its own network errors,
                    // so the window closes even when the post did not reach the server.
                    IsSurveySubmitted = true;
                    SendWebRequest();
                    SurveyWindow currentWindow = (SurveyWindow)par;
                    currentWindow.Close();
                }
                else
                { HighLightFields(par); }
            }
            catch (Exception e)
            {
                // Only the message is logged and nothing is rethrown, so a failure here leaves the
                // dialog open and IsSurveySubmitted at whatever value it had already reached.
                TraceMessage.Error("Ex: " + e.Message);
            }

        }

        /// <summary>
        /// Repeats ValidateData's four checks one at a time, painting each required label red when
        /// it is unanswered and black otherwise, so a field fixed since the last attempt is
        /// cleared. Example: an industry chosen but neither version flag set gives a black industry
        /// label and a red version label.
        /// </summary>
        private void HighLightFields(Object window)
        {
            SurveyWindow surveyWindow = (SurveyWindow)window;
            BrushConverter bc = new BrushConverter();
            if (SelectedIndustryID.Equals("0"))
            {
                surveyWindow.RequiredIndustryLabel.Foreground = (Brush)bc.ConvertFrom("Red");
            }
            else
            { surveyWindow.RequiredIndustryLabel.Foreground = (Brush)bc.ConvertFrom("Black"); }

            if (!IsQBFirstVersion && !IsNotQBFirstVersion)
            {
                surveyWindow.RequiredQBVersionLabel.Foreground = (Brush)bc.ConvertFrom("Red");
            }
            else
            { surveyWindow.RequiredQBVersionLabel.Foreground = (Brush)bc.ConvertFrom("Black"); }

            if (SelectedQBSourceID.Equals("0"))
            {
                surveyWindow.QuickBooksSourceRequiredLabel.Foreground = (Brush)bc.ConvertFrom("Red");
            }
            else
            { surveyWindow.QuickBooksSourceRequiredLabel.Foreground = (Brush)bc.ConvertFrom("Black"); }

            if (SelectedNoOfPayrollEmployeesID.Equals("0"))
            {
                surveyWindow.EmployeesNumberRequiredLabel.Foreground = (Brush)bc.ConvertFrom("Red");
            }
            else
            { surveyWindow.EmployeesNumberRequiredLabel.Foreground = (Brush)bc.ConvertFrom("Black"); }

            // The general required indicator turns red on every failed attempt and nothing here
            // sets it back to black.
            surveyWindow.RequiredIndicatorLabel.Foreground = (Brush)bc.ConvertFrom("Red"); 
        }
        /// <summary>
        /// This is an optional question: SendWebRequest posts it and writes its cache value only
        /// when an ID other than "0" is selected. The same applies to the two lists that follow.
        /// </summary>
        private void FillCCAcceptedOptions()
        {
            CCAcceptedOptions.Add(new CCAcceptedOption("0", "- Select One -"));
            CCAcceptedOptions.Add(new CCAcceptedOption("100361", "Yes"));
            CCAcceptedOptions.Add(new CCAcceptedOption("100362", "No"));
            CCAcceptedOptions.Add(new CCAcceptedOption("100363", "No, but want to"));  
        }
        private void FillPayrollServiceSoftwareOptions()
        {
            PayrollServiceSoftwareOptions.Add(new PayrollServiceSoftwareOption("0", "- Select One -"));
            PayrollServiceSoftwareOptions.Add(new PayrollServiceSoftwareOption("100367", "Yes"));
            PayrollServiceSoftwareOptions.Add(new PayrollServiceSoftwareOption("100368", "No"));
            PayrollServiceSoftwareOptions.Add(new PayrollServiceSoftwareOption("100369", "No, but want to"));
        }

        private void FillPrintChecksOptions()
        {
            PrintChecksOptions.Add(new PrintChecksOption("0", "- Select One -"));
            PrintChecksOptions.Add(new PrintChecksOption("100364", "Yes"));
            PrintChecksOptions.Add(new PrintChecksOption("100365", "No"));
            PrintChecksOptions.Add(new PrintChecksOption("100366", "No, but want to"));
        }
        /// <summary>
        /// Each ID is posted verbatim as answerId and each name as answerText, so editing either
        /// changes what is sent. The insertion order is the order the dropdown shows.
        /// </summary>
        private void FillIndustries()
        {
            Industries.Add(new Industry("0", "- Select One -"));
            Industries.Add(new Industry("100307", "Accounting or Bookkeeping"));
            Industries.Add(new Industry("100308", "Advertising or Public Relations"));
            Industries.Add(new Industry("100309", "Agriculture, Ranching, or Farming"));
            Industries.Add(new Industry("100310", "Art, Writing, or Photography"));
            Industries.Add(new Industry("100311", "Automotive Sales and Repair"));
            Industries.Add(new Industry("100312", "Church or Religious Organization"));
            Industries.Add(new Industry("100313", "Construction General Contractor"));
            Industries.Add(new Industry("100314", "Construction Trades (Plumber, Electrician, HVAC, etc)"));
            Industries.Add(new Industry("100315", "Design, Architecture, or Engineering"));
            Industries.Add(new Industry("100316", "Financial Services other than Accounting or Bookkeeping"));
            Industries.Add(new Industry("100317", "Hair Salon, Beauty Salon, or Barber Shop"));
            Industries.Add(new Industry("100318", "Information Technology (Computers, Software)"));
            Industries.Add(new Industry("100319", "Insurance Agency or Broker"));
            Industries.Add(new Industry("100320", "Lawn Care or Landscaping"));
            Industries.Add(new Industry("100321", "Legal Services"));
            Industries.Add(new Industry("100322", "Lodging (Hotel, Motel)"));
            Industries.Add(new Industry("100323", "Manufacturer Representative or Agent"));
            Industries.Add(new Industry("100324", "Manufacturing"));
            Industries.Add(new Industry("100325", "Medical, Dental, or Health Service"));
            Industries.Add(new Industry("100326", "Non-Profit"));
            Industries.Add(new Industry("100327", "Professional Consulting"));
            Industries.Add(new Industry("100328", "Property Management or Home Association"));
            Industries.Add(new Industry("100329", "Real Estate Brokerage or Developer"));
            Industries.Add(new Industry("100330", "Rental"));
            Industries.Add(new Industry("100331", "Repair and Maintenance"));
            Industries.Add(new Industry("100332", "Restaurant, Caterer, or Bar"));
            Industries.Add(new Industry("100333", "Retail Shop or Online Commerce"));
            Industries.Add(new Industry("100334", "Sales: Independent Agent"));
            Industries.Add(new Industry("100335", "Transportation, Trucking, or Delivery"));
            Industries.Add(new Industry("100336", "Wholesale Distribution and Sales"));
            Industries.Add(new Industry("100337", "General Product-based Business"));
            Industries.Add(new Industry("100338", "General Service-based Business"));
            Industries.Add(new Industry("100339", "Other"));
        }

        /// <summary>
        /// The Source text is what gets posted as answerText for this question.
        /// </summary>
        private void FillQBSources()
        {
            QBSources.Add(new QBSource("0", "- Select One -"));
            QBSources.Add(new QBSource("100370", "Ordered by phone (through Intuit or QuickBooks)"));
            QBSources.Add(new QBSource("100371", "Online from QuickBooks.com or Intuit.com"));
            QBSources.Add(new QBSource("100372", "Office supply store or website (Staples, Office Depot, etc.)"));
            QBSources.Add(new QBSource("100373", "Warehouse club or website (Costco, Sam's, etc.)"));
            QBSources.Add(new QBSource("100374", "Computer Electronics store or website (Best Buy, etc.)"));
            QBSources.Add(new QBSource("100375", "Mass Merchant store or website (Wal*Mart, Target, etc.)"));
            QBSources.Add(new QBSource("100376", "Online retailer other than QuickBooks (Amazon.com)"));
            QBSources.Add(new QBSource("100377", "From a computer manufacturer (HP, Dell, etc.)"));
            QBSources.Add(new QBSource("100378", "An accountant, bookkeeper or Pro Advisor"));
            QBSources.Add(new QBSource("100379", "A Solution Provider, VAR or IT Consultant"));
        }


        
        /// <summary>
        /// The NoOfEmployees text, such as "6-10", is posted as answerText and not as a number.
        /// </summary>
        private void FillNoOfEmp()
        {
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("0", "- Select One -"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100352", "1"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100353", "2"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100354", "3"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100355", "4"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100356", "5"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100357", "6-10"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100358", "11-20"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100359", "21-50"));
            NoOfPayrollEmployees.Add(new EmployeesOnPayroll("100360", "More than 50"));

        }
        /// <summary>
        /// Builds the response XML by string concatenation in a fixed entry order and then posts
        /// it. The required questions always get an Entry element, which is left empty when the
        /// selected ID is not found in its list. The three optional questions are left out entirely
        /// while they remain on "0".
        /// </summary>
        private void SendWebRequest()
        {
            string surveyURLInProductPage = "https://surveys.example/survey-ws/api/v3/surveys/SURVEY_ID/responses";         
            string myLicenseNumber =String.Empty;
            StringBuilder builder = new StringBuilder();
            
            string orgLicenseNumber = QBInformation.GetLicenseKey();
            string orgProductID = QBInformation.GetProductId();

            // Dashes are removed from both values. Their concatenation becomes the participant ID,
            // and each part is also sent on its own in the last two entries. Example: key "12-34"
            // and product "5-6" give participant "123456", with "1234" and "56" sent separately.
            string licenseNumber = orgLicenseNumber.Replace("-", "");
            string licenseProduct = orgProductID.Replace("-", "");
            myLicenseNumber = licenseNumber + licenseProduct;
            


            
            // Opens the Response root and the Entries list. Both are closed only after every entry
            // has been appended at the end of the method.
            builder.AppendFormat("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Response xmlns=\"https://surveys.example/xsd/survey\"><surveyId>SURVEY_ID</surveyId><locale>en</locale><applicationId>APPLICATION_ID</applicationId><completed>true</completed><participantId>{0}</participantId><Entries>", myLicenseNumber);
            builder.Append("<Entry><questionId>100075</questionId>");
            // On a failed lookup (null) only the questionId is written, which leaves the entry
            // without an answer.
            Industry selectedIndustry = GetIndustryByID(SelectedIndustryID);
            if (selectedIndustry != null)
            {
                builder.AppendFormat("<answerText>{0}</answerText><answerId>{1}</answerId>", selectedIndustry.Name, selectedIndustry.ID);
            }
            builder.Append("</Entry>");

            // Both the cached value and the posted answer depend only on IsQBFirstVersion.
            // IsNotQBFirstVersion is not read here, because validation has already required one of
            // the two flags to be set.
            if (IsQBFirstVersion)
            {
                SetValueGlobalCache("XSELL.SURVEYNEWUSER", "Yes");
                builder.Append("<Entry><questionId>100076</questionId><answerText>Yes</answerText><answerId>100340</answerId></Entry>");
            }
            else
            {
                SetValueGlobalCache("XSELL.SURVEYNEWUSER", "No");
                builder.Append("<Entry><questionId>100076</questionId><answerText>No</answerText><answerId>100341</answerId></Entry>");
            }
            builder.Append("<Entry><questionId>100082</questionId>");
            QBSource selectedQBSource = GetQBSourceByID(SelectedQBSourceID);
            if (selectedQBSource != null)
            {
                builder.AppendFormat("<answerText>{0}</answerText><answerId>{1}</answerId>", selectedQBSource.Source, selectedQBSource.ID);
            }
            builder.Append("</Entry>");

            builder.Append("<Entry><questionId>100078</questionId>");
            EmployeesOnPayroll fulltimeEmployeesOnPayroll = GetFullTimePartimeEmployeesOnPayroll(SelectedNoOfPayrollEmployeesID);
            if (fulltimeEmployeesOnPayroll != null)
            {
                builder.AppendFormat("<answerText>{0}</answerText><answerId>{1}</answerId>", fulltimeEmployeesOnPayroll.NoOfEmployees, fulltimeEmployeesOnPayroll.ID);
            }

            builder.Append("</Entry>");

            // When the selection is the placeholder "0", both the entry and the XSELL cache write
            // are skipped.
            if (!SelectedCCAcceptedOptionsID.Equals("0"))
            {
                builder.Append("<Entry><questionId>100079</questionId>");
                CCAcceptedOption ccacceptedOption = GetCCAcceptedOption(SelectedCCAcceptedOptionsID);
                if (ccacceptedOption != null)
                {
                    builder.AppendFormat("<answerText>{0}</answerText><answerId>{1}</answerId>", ccacceptedOption.Option, ccacceptedOption.ID);
                    // The cache receives the display text, such as "No, but want to", not the
                    // answer ID. The same holds for the print-checks and payroll-service answers
                    // below.
                    SetValueGlobalCache("XSELL.SURVEYCREDITCARDS", ccacceptedOption.Option);
                }
                builder.Append("</Entry>");
            }


            if (!SelectedPrintChecksOptionsID.Equals("0"))
            {
                builder.Append("<Entry><questionId>100080</questionId>");
                PrintChecksOption printChecksOption = GetPrintChecksOption(SelectedPrintChecksOptionsID);
                if (printChecksOption != null)
                {
                    builder.AppendFormat("<answerText>{0}</answerText><answerId>{1}</answerId>", printChecksOption.Option, printChecksOption.ID);
                    SetValueGlobalCache("XSELL.SURVEYPRINTCHECKS", printChecksOption.Option);
                }
                builder.Append("</Entry>");
            }

            if (!SelectedPayrollServiceSoftwareOptionsID.Equals("0"))
            {
                builder.Append("<Entry><questionId>100081</questionId>");
                PayrollServiceSoftwareOption payrollServiceSoftwareOption = GetPayrollServiceSoftwareOption(SelectedPayrollServiceSoftwareOptionsID);
                if (payrollServiceSoftwareOption != null)
                {
                    builder.AppendFormat("<answerText>{0}</answerText><answerId>{1}</answerId>", payrollServiceSoftwareOption.Option, payrollServiceSoftwareOption.ID);
                    SetValueGlobalCache("XSELL.SURVEYPAYROLLSERVICE", payrollServiceSoftwareOption.Option);
                }
                builder.Append("</Entry>");
            }

            // The license parts are sent as free-text answers with no answerId.
            builder.Append("<Entry><questionId>100091</questionId>");
            builder.AppendFormat("<answerText>{0}</answerText>", licenseNumber);
            builder.Append("</Entry>");

            builder.Append("<Entry><questionId>100092</questionId>");
            builder.AppendFormat("<answerText>{0}</answerText>", licenseProduct);
            builder.Append("</Entry>");
            
            builder.Append("</Entries></Response>");

            // Any error while sending is logged and swallowed, so SubmitSurvey still goes on to
            // close the window.
            try
            {
                
                var request = (HttpWebRequest) WebRequest.Create(surveyURLInProductPage);
                request.KeepAlive = false;
                // The request uses HTTP/1.0 without keep-alive. Encoding.ASCII turns any non-ASCII
                // character in the answer text into '?', and ContentLength is set from the encoded
                // byte count, so the declared length matches the body.
                request.ProtocolVersion = HttpVersion.Version10;
                request.Method = "POST";
                byte[] postBytes = Encoding.ASCII.GetBytes(builder.ToString());
                request.ContentType = "application/xml";
                request.ContentLength = postBytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(postBytes, 0, postBytes.Length);
                requestStream.Close();
                // The response is closed without being read. A non-success status comes out of
                // GetResponse as a WebException and is only logged.
                request.GetResponse().Close();
            }
            catch (WebException e)
            {
                TraceMessage.Error("Ex: " + e.Message);
            }
            catch (Exception e)
            {
                TraceMessage.Error("Ex: " + e.Message);
            }

        }

        /// <summary>
        /// Copies the collection into a List and returns the first item whose ID equals id by
        /// string comparison, or null if there is none. The five lookups below work the same way on
        /// their own lists.
        /// </summary>
        private Industry GetIndustryByID(string id)
        {
            return Industries.ToList().Find(x => x.ID == id);
        }

        private PayrollServiceSoftwareOption GetPayrollServiceSoftwareOption(string id)
        {
            return PayrollServiceSoftwareOptions.ToList().Find(x => x.ID == id);
        }

        private PrintChecksOption GetPrintChecksOption(string id)
        {
            return PrintChecksOptions.ToList().Find(x => x.ID == id);
        }

        private CCAcceptedOption GetCCAcceptedOption(string id)
        {
            return CCAcceptedOptions.ToList().Find(x => x.ID == id);
        }
        private QBSource GetQBSourceByID(string id)
        {
            return QBSources.ToList().Find(x => x.ID == id);
        }
        private EmployeesOnPayroll GetFullTimePartimeEmployeesOnPayroll(string id)
        {

            return NoOfPayrollEmployees.ToList().Find(x => x.ID == id);

        }
        /// <summary>
        /// Requires industry, one of the two version flags, source and employee count; the other
        /// three questions are optional. It calls Equals on the selected IDs, so they must not be
        /// null.
        /// </summary>
        private bool ValidateData()
        {

            if (SelectedIndustryID.Equals("0") || ((!IsQBFirstVersion && !IsNotQBFirstVersion)) || SelectedQBSourceID.Equals("0") || SelectedNoOfPayrollEmployeesID.Equals("0"))
            { return false; }
            return true;
        }
        #endregion
    }
}

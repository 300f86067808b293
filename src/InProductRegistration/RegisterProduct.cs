using ManagedCommon.Utils.Tracing;
using ManagedCommon.Utils;
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using OAuth;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;
using Reg.Windows;
using Reg.ViewModel;
 
namespace InProductRegistration
{
    public static class RegisterProduct
    {        
        /// <summary>
        /// The returned int becomes part of the registry subkey in GetRegistryValue, so every
        /// registry override lookup depends on this native call succeeding.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetQBVersion")]
        public static extern int GetQBVersion();
        /// <summary>
        /// Milliseconds, as HttpWebRequest.Timeout expects, so each GET, POST and request-stream
        /// open gets five seconds before a WebException.
        /// </summary>
        static int INT_TIMEOUT = 5000;
        //URL to make the call to Authenticate API
        static string AUTH_URL = @"https://registration.example/api/v4.5/authenticated/AuthenticatedRegistrationService.asmx";
        //URL to make the call to Unauthenticate API
        static string UNAUTH_URL = @"https://registration.example/api/v4.5/unauthenticated/AuthenticatedRegistrationService.asmx";
        //URL to get the OAuth data
        static string OAUTH_URL = @"https://oauth.example/oauth/v1/create_consumer?appToken=YOUR_APP_TOKEN";
        /// <summary>
        /// Only these URIs must match the reply. The prefixes they are bound to in ParseResponse
        /// are local names used in the XPath query.
        /// </summary>
        static String SOAP_NAMESPACE = "http://schemas.xmlsoap.org/soap/envelope/";
        static string UNIREG_NAMESPACE = @"http://unireg.spc.intuit.com/";
        /// <summary>
        /// Sent as the SOAPAction header on every POST, whichever endpoint SendRequest chose.
        /// </summary>
        static string SOAPACTION = @"http://unireg.spc.intuit.com/GetLicenseInfo";
        /// <summary>
        /// {0} receives the dash-free license key and {1} the dash-free product id; the spaces
        /// around each placeholder stay in the body, so each value reaches the server with one
        /// space on either side.
        /// </summary>
        static string GETLICENSEINFOSTRING = @"<?xml version=""1.0"" encoding=""utf-8""?><soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/""><soap:Body><GetLicenseInfo xmlns=""http://unireg.spc.intuit.com/""><licenseNum> {0} </licenseNum><productEoc> {1} </productEoc></GetLicenseInfo></soap:Body></soap:Envelope>";
 
        /// <summary>
        /// Extracts the OAuth params from url using web request
        /// </summary>
        /// <param name="consumerKey"></param>
        /// <param name="consumerKeySecret"></param>
        private static void GetConsumerDetails(ref string consumerKey, ref string consumerKeySecret)
        {
            // Fills the two ref strings in place; on any failure they keep the caller's values
            // (empty strings from GetLicenseInfo), which GetLicenseInfo then rejects.
            TraceMessage.Debug("Inside GetConsumerDetails method");

            try
            {
                //Key present in update registration
                string oAuthUrl = GetRegistryValue("IppOAuth");

                // An override from the registry replaces the static field itself, so later calls
                // in the same process keep using it even if the registry entry is removed.
                if (!string.IsNullOrEmpty(oAuthUrl))
                {
                    OAUTH_URL = oAuthUrl;
                }

                // The cast holds for http and https URLs; a registry override with another scheme
                // makes WebRequest.Create return a different type, and the InvalidCastException
                // lands in the general catch.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(OAUTH_URL);
                httpWebRequest.Method = "GET";
                httpWebRequest.Timeout = INT_TIMEOUT;
                httpWebRequest.ContentLength = 0;

                string responseString = string.Empty;

                // The nested using blocks release the response and its stream even if ReadToEnd
                // throws.
                using (WebResponse webResponse = httpWebRequest.GetResponse())
                {
                    using (var streamReader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        responseString = streamReader.ReadToEnd();
                    }
                }

                // The body is read as key=value pairs, e.g.
                // "oauth_consumer_key=abc&oauth_consumer_secret=xyz" yields abc and xyz; a missing
                // name yields null, which the IsNullOrEmpty check in GetLicenseInfo catches.
                System.Collections.Specialized.NameValueCollection qscoll = System.Web.HttpUtility.ParseQueryString(responseString);
                consumerKey = qscoll["oauth_consumer_key"];
                consumerKeySecret = qscoll["oauth_consumer_secret"];
            }
            catch (System.Net.WebException webEx)
            {
                // Response is null when no HTTP reply arrived (timeout, DNS or connection
                // failure), so the message text is logged instead of a status description.
                HttpWebResponse response = webEx.Response as HttpWebResponse;
                TraceMessage.Error("GetConsumerDetails method Exception: " + (response != null ? response.StatusDescription : webEx.Message));
            }
            catch (System.Exception e)
            {
                TraceMessage.Error("Ex: " + e.Message);
            }

        }
 
        /// <summary>
        /// Gets the value of the given key from the registration registry key
        /// </summary>
        /// <param name="registryKey"></param>
        /// <returns></returns>
        static private string GetRegistryValue(string registryKey)
        {            
            // Trailing backslash matters: the version number is appended directly after it.
            string registryPath = @"SOFTWARE\Intuit\QuickBooksRegistration\";
            // e.g. a return of 27 gives the subkey ending in "\27.0\"; the lookup is repeated on
            // every call, with no caching.
            int qbVersion = GetQBVersion();
            registryPath = registryPath + qbVersion;
            registryPath = registryPath + @".0\";
            // OpenSubKey opens read-only and returns null when the subkey is absent, which is
            // treated the same as a missing value.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(registryPath);
            if(key == null)
            {
                return null;
            }
            // A value stored as a non-string kind (such as a DWORD) makes this cast throw; both
            // callers run it inside a try block.
            string registryValue = (string)key.GetValue(registryKey);
            // Empty is folded into null so callers need only one IsNullOrEmpty check to fall back
            // to the built-in URL.
            if (string.IsNullOrEmpty(registryValue))
            {
                return null;
            }
            return registryValue;
        }

        /// <summary>
        /// Sends webrequest to service unit and returns the response got from the server
        /// </summary>
        /// <param name="consumerKey"></param>
        /// <param name="consumerKeySecret"></param>
        /// <param name="accessKey"></param>
        /// <param name="accessKeySecret"></param>
        /// <returns></returns>
        private static string SendRequest(string consumerKey, string consumerKeySecret, string accessKey, string accessKeySecret)
        {
            // Stays empty on every failure path; GetLicenseInfo and GetAuthenticatedLicenseInfo
            // both treat an empty return as a failed call.
            string responseString = string.Empty;
            try
            {
                string rawLicenseKey = DataSyncUtils.QBInformation.GetLicenseKey();
                string rawProductEOC = DataSyncUtils.QBInformation.GetProductId();
                // Dashes are stripped before insertion into the SOAP body, e.g. "12-34" becomes
                // "1234"; a null key from GetLicenseInfo would throw here and end in the general
                // catch.
                string licensekey = rawLicenseKey.Replace("-", "");
                string productEOC = rawProductEOC.Replace("-", "");

                // create instance of OAuthBase class
                OAuth.OAuthBase oauth = new OAuth.OAuthBase();
                string normRequestParam = string.Empty;
                string normUrl = string.Empty;
                string unireg_version = string.Empty;
                string qb_version = string.Empty;
                string oauthSignature = string.Empty;
                string nonce = string.Empty;
                string timestamp = string.Empty;
                string authorizationHeader;
                // The nonce and timestamp are generated once and reused in both the signature and
                // the header, because the server recomputes the signature from the header values.
                nonce = oauth.GenerateNonce();
                timestamp = oauth.GenerateTimeStamp();
                string accessToken = null;
                string accessTokenSecret = null;

                bool isAuthenticated = false;
                string url = string.Empty;

                // All four values must be present to sign with a token; otherwise accessToken and
                // accessTokenSecret stay null and only the consumer pair signs the request.
                // GetLicenseInfo passes empty access values and so always takes the else branch.
                if (!string.IsNullOrEmpty(consumerKey) && !string.IsNullOrEmpty(consumerKeySecret)
                    && !string.IsNullOrEmpty(accessKey) && !string.IsNullOrEmpty(accessKeySecret))
                {
                    isAuthenticated = true;
                    accessToken = accessKey;
                    accessTokenSecret = accessKeySecret;

                    // Each path has its own override entry, AuthRegEnv or UnAuthRegEnv; unlike
                    // OAUTH_URL, the static AUTH_URL and UNAUTH_URL fields are left unchanged.
                    string authRegRegistryUrl = GetRegistryValue("AuthRegEnv");

                    if (!string.IsNullOrEmpty(authRegRegistryUrl))
                    {
                        url = authRegRegistryUrl;
                    }
                    else
                    {
                        url = AUTH_URL;
                    }                                 
                }
                else
                {
                    string unAuthRegRegistryUrl = GetRegistryValue("UnAuthRegEnv");

                    if (!string.IsNullOrEmpty(unAuthRegRegistryUrl))
                    {
                        url = unAuthRegRegistryUrl;
                    }
                    else
                    {
                        url = UNAUTH_URL;
                    }
                }

                // generate authorization string
                oauthSignature = oauth.GenerateSignature(new Uri(url), consumerKey, consumerKeySecret, accessToken, accessTokenSecret, "POST", timestamp, nonce, OAuth.OAuthBase.SignatureTypes.HMACSHA1, unireg_version, qb_version, string.Empty, out normUrl, out normRequestParam);
                StringBuilder authHeaderString = new StringBuilder();
                authHeaderString.AppendFormat(@"oauth_consumer_key=""{0}"",", consumerKey);
                authHeaderString.AppendFormat(@"oauth_nonce=""{0}"",", nonce);
                authHeaderString.AppendFormat(@"oauth_timestamp=""{0}"",", timestamp);
                // Must name the same algorithm as SignatureTypes.HMACSHA1 used in
                // GenerateSignature.
                authHeaderString.AppendFormat(@"oauth_signature_method=""{0}"",", "HMAC-SHA1");
                authHeaderString.AppendFormat(@"oauth_version=""{0}"",", "1.0");

                if (isAuthenticated)
                {
                    // Added only on the authenticated path, matching the token that took part in
                    // the signature; the unauthenticated header carries no oauth_token.
                    authHeaderString.AppendFormat(@"oauth_token=""{0}"",", accessKey);
                }
                // Signature is URL-encoded and appended last without a trailing comma, giving e.g.
                // OAuth oauth_consumer_key="k",oauth_nonce="n",...,oauth_signature="s".
                authHeaderString.AppendFormat(@"oauth_signature=""{0}""", oauth.UrlEncode(oauthSignature));

                authorizationHeader = "OAuth " + authHeaderString.ToString();

                string requestXml = string.Format(GETLICENSEINFOSTRING, licensekey, productEOC);

                var encoding = new UTF8Encoding();
                // GetBytes emits no byte-order mark, so the body is exactly the UTF-8 of the
                // formatted envelope.
                var postData = encoding.GetBytes(requestXml);
                // Prepare web request...

                WebRequest myRequest = WebRequest.Create(url);
                myRequest.Method = "POST";
                myRequest.ContentType = "text/xml; charset=utf-8";
                myRequest.Timeout = INT_TIMEOUT;
                // Byte count, not character count, so non-ASCII characters in the key or product
                // id still give a correct length.
                myRequest.ContentLength = postData.Length;
                myRequest.Headers.Add( HttpRequestHeader.Authorization, authorizationHeader );
                myRequest.Headers.Add("SOAPAction", SOAPACTION);

                // Exactly ContentLength bytes must be written, and the stream is closed before
                // GetResponse so the body is complete when the reply is requested.
                Stream newStream = myRequest.GetRequestStream(); // Send the data.
                newStream.Write(postData, 0, postData.Length);
                newStream.Close();

                // GetResponse throws WebException for non-success statuses, so a SOAP fault
                // returned with an error status ends in the catch and the method returns an empty
                // string rather than the fault XML.
                WebResponse myResponse = myRequest.GetResponse();
                Stream stream = myResponse.GetResponseStream();
                StreamReader sr = new StreamReader(stream);
                responseString = sr.ReadToEnd();
            }
            catch (WebException webEx)
            {
                TraceMessage.Error("Webex: " + webEx.Message);
            }
            catch (Exception e)
            {
                TraceMessage.Error("Ex: " + e.Message);
            }
            TraceMessage.Debug("Inside ParseResponse");
            return responseString;
        }
 
        /// <summary>
        /// Parses the response and check if license number and product Eoc are associated, activation count < max activation count
        /// Returns false if there are any exceptions occurred in this method or if customeraccountnumber is not associated or 
        /// invalid activation count or reached maximum activatio count
        /// </summary>
        /// <param name="responseString"></param>
        /// <returns></returns>
        private static bool ParseResponse(string responseString, ref string can, ref string activationCount, ref string maxActivationCount)
        {
            // Only the catch blocks change this flag; each validation failure below returns false
            // directly. The ref outputs may already hold parsed values when false is returned.
            bool isSuccessCode = true;
            try
            {
                //Parse the response here..
                //Only if the response is success it proceeds to Survey..
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver, DTDs and external entities referenced by the reply are not
                // fetched while loading.
                xmlDoc.XmlResolver = null;
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
                nsMgr.AddNamespace("soapenv", SOAP_NAMESPACE);
                nsMgr.AddNamespace("multi", UNIREG_NAMESPACE);

                // An empty or malformed reply throws XmlException here, which the general catch
                // turns into false.
                xmlDoc.LoadXml(responseString);
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("//multi:GetLicenseInfoResponse", nsMgr);
                // The response element's text is itself an XML document, so it is parsed a second
                // time; if no such element exists, the indexer yields null and the resulting
                // NullReferenceException ends in the catch.
                XDocument licenseInfoDocument = XDocument.Parse(xmlNodeList[0].InnerText);

                string statusCode = string.Empty;
                string customerAccountIDType = string.Empty;
                // Walks every node regardless of nesting, matching element names
                // case-insensitively; if a name occurs twice, the later value wins.
                XmlReader xmlReader = licenseInfoDocument.CreateReader();
                while (xmlReader.Read())
                {
                    XmlNodeType nType = xmlReader.NodeType;

                    if (nType == XmlNodeType.Element)
                    {
                        if(xmlReader.Name.ToLower() == "code")
                        {                            
                            // Moves onto the element's text child; after this Read the reader sits
                            // on a text node whose Name is empty, so none of the following name
                            // checks in the same pass can match.
                            xmlReader.Read();
                            // If the element has no text and the next node has no value, the field
                            // becomes empty, and the numeric checks below then fail.
                            statusCode = xmlReader.HasValue ? xmlReader.Value : string.Empty;
                        }

                        if (xmlReader.Name.ToLower() == "activationcount")
                        {                            
                            xmlReader.Read();
                            activationCount = xmlReader.HasValue ? xmlReader.Value : string.Empty;
                        }

                        if (xmlReader.Name.ToLower() == "customeraccountnum")
                        {
                            xmlReader.Read();
                            can = xmlReader.HasValue ? xmlReader.Value : string.Empty;
                        }

                        if (xmlReader.Name.ToLower() == "customeraccountidtype")
                        {
                            xmlReader.Read();
                            customerAccountIDType = xmlReader.HasValue ? xmlReader.Value : string.Empty;
                        }

                        if (xmlReader.Name.ToLower() == "activationmaxcount")
                        {
                            xmlReader.Read();
                            maxActivationCount = xmlReader.HasValue ? xmlReader.Value : string.Empty;
                        }
                    }
                }

                // "0" means success; an absent code leaves an empty string, and Convert.ToInt32
                // throws FormatException on it, so the catch returns false.
                if (Convert.ToInt32(statusCode) != 0)
                {
                    TraceMessage.Error("Failed with Status code" + statusCode);
                    return false;
                }
                // Passes only when an account number is present and the id type equals
                // "customeraccountnumber" in any case; every other type, including "none", is
                // rejected.
                if (string.IsNullOrEmpty(can) || string.IsNullOrEmpty(customerAccountIDType) 
                    || customerAccountIDType.ToLower().Equals("none") || !customerAccountIDType.ToLower().Equals("customeraccountnumber"))
                {
                    TraceMessage.Error("License is not associated");
                    return false;
                }
                // A non-numeric count throws here and becomes false via the catch, so callers can
                // convert activationCount after a true result.
                if (string.IsNullOrEmpty(activationCount) || (Convert.ToInt32(activationCount) < 0))
                {
                    TraceMessage.Error("Invalid activation count");
                    return false;
                }                
                // e.g. count 3 with max 3 fails, while count 2 with max 3 passes; an empty max
                // throws FormatException and ends as false.
                if (Convert.ToInt32(activationCount) >= Convert.ToInt32(maxActivationCount))
                {
                    TraceMessage.Error("Reached maximum activation count");
                    return false;
                }
            }
            catch (System.Net.WebException webEx)
            {
                TraceMessage.Error("Webex: " + webEx.Message);
                isSuccessCode = false;
            }
            catch (System.Exception e)
            {
                TraceMessage.Error("Ex: " + e.Message);
                isSuccessCode = false;
            }
            return isSuccessCode;
        }

        /// <summary>
        /// Builds a command string with the dash-free license key appended, e.g. key "12-34" gives
        /// "qbw:HSActivateProductSilently?licenseNumber=1234", and returns ExecQBCommand's result
        /// as the activation outcome.
        /// </summary>
        private static bool ActivateQB()
        {
            string rawLicenseKey = DataSyncUtils.QBInformation.GetLicenseKey();
            string licensekey = rawLicenseKey.Replace("-", "");
            bool ret = false;
            ProxyToQb proxyToQB = new ProxyToQb();
            if (proxyToQB != null)
            {
                string commandText = "qbw:HSActivateProductSilently?licenseNumber=";
                commandText = commandText + licensekey;
                ret = proxyToQB.ExecQBCommand(commandText);
            }
            return ret;
        }
        
        /// <summary>
        /// Unauthenticated path, returning 1 or 0: it fetches consumer credentials, sends an
        /// unsigned-token request, then acts on the activation count.
        /// </summary>
        static private int GetLicenseInfo()
        {
            string consumerKey = string.Empty;
            string consumerKeySecret = string.Empty;
            int ret = 0;
            try
            {
                GetConsumerDetails(ref consumerKey, ref consumerKeySecret);

                //Now make the license request
                if (string.IsNullOrEmpty(consumerKey) || string.IsNullOrEmpty(consumerKeySecret))
                {
                    TraceMessage.Error("Failed to get consumerKey or consumerKeySecret during unauthenticated call");
                    // Stops before any license request when either credential is missing, leaving
                    // the wait cursor for ActivateProduct to reset.
                    return 0;
                }

                string responseString = SendRequest(consumerKey, consumerKeySecret, string.Empty, string.Empty);
                if (string.IsNullOrEmpty(responseString))
                {
                    TraceMessage.Error("Failed while sending and getting response during unauthenticated call");
                    return 0;
                }

                TraceMessage.Info("User got the response");
                string activationCount = string.Empty;
                string maxActivationCount = string.Empty;
                string can = string.Empty;
                bool isSuccess = ParseResponse(responseString, ref can, ref activationCount, ref maxActivationCount);
                // The cursor is reset before any window can open; ActivateProduct then finds it is
                // no longer the wait cursor and leaves it alone.
                Cursor.Current = Cursors.Default;
                if (!isSuccess)
                {
                    TraceMessage.Error("Failed to parse the response during unauthenticated call");
                    return 0;
                }

                //Handle activation count
                if (Convert.ToInt32(activationCount) == 0)
                {
                    //First time activation
                    //NAG
                    NAG nagWindow = new NAG();
                    // Execute is called before BeginRegistration is read, so the flag reflects the
                    // user's choice in the NAG window.
                    nagWindow.Execute();
                    if (nagWindow.BeginRegistration)
                    {
                        TraceMessage.Info("Launch NAG for survey");
                        //Now launch survey
                        SurveyWindow surveyWindow = new SurveyWindow();
                        surveyWindow.Execute();
                        // The survey result is read from the window's DataContext; a context of
                        // another type counts as not submitted.
                        SurveyViewModel surveyViewmodel = surveyWindow.DataContext as SurveyViewModel;
                        if (surveyViewmodel != null && surveyViewmodel.IsSurveySubmitted)
                        {
                            //Now call QBSilentActivation API........                           
                            if(ActivateQB())
                            {
                                //success
                                TraceMessage.Info("Successfully Activated, State is logged in with Activation count" + activationCount);
                            }
                        }
                    }
                    // For a first activation, 1 is returned whether or not the user began
                    // registration, submitted the survey or ActivateQB succeeded.
                    ret = 1;
                }
                else if (Convert.ToInt32(activationCount) == 1)
                {
                    //Call QBSilent activation only
                    if(ActivateQB())
                    {
                        // With one prior activation, 1 is returned only when the silent activation
                        // succeeds.
                        ret = 1;
                        TraceMessage.Info("Successfully Activated, State is logged in with Activation count" + activationCount);
                    }
                }
                else if (Convert.ToInt32(activationCount) > 1 && Convert.ToInt32(activationCount) < Convert.ToInt32(maxActivationCount))
                {
                    // ParseResponse already rejected counts at or above the maximum, so this
                    // branch covers every count from 2 up; it only logs, e.g. count 2 with max 5
                    // returns 0 on this path.
                    TraceMessage.Info("unauthorized with activation count " + activationCount);
                }

           }
           catch (System.Net.WebException webEx)
            {
                TraceMessage.Error("Webex: " + webEx.Message);
            }
            catch (System.Exception e)
            {
                TraceMessage.Error("Ex: " + e.Message);
            }
            TraceMessage.Debug("Inside GetLicenseInfo");
            return ret;
        }
 
        /// <summary>
        /// Sends and parses the response...
        /// </summary>
        /// <param name="consumerKey"></param>
        /// <param name="consumerKeySecret"></param>
        /// <param name="accessToken"></param>
        /// <param name="accessTokenSecret"></param>
        /// <returns></returns>
        static private int GetAuthenticatedLicenseInfo(string consumerKey, string consumerKeySecret, string accessToken, string accessTokenSecret)
        {
            // Same flow as GetLicenseInfo except that the caller supplies the token pair, and
            // counts above 1 can still activate.
            int ret = 0;
            try
            {
                //Now make the license request
                string responseString = SendRequest(consumerKey, consumerKeySecret, accessToken, accessTokenSecret);
                if (string.IsNullOrEmpty(responseString))
                {
                    TraceMessage.Error("Failed while sending and getting response during authenticated call");
                    // Any failure inside SendRequest shows up here only as an empty string, since
                    // SendRequest logs and swallows its exceptions.
                    return 0;
                }
                TraceMessage.Info("User got the response");
                string activationCount = string.Empty;
                string maxActivationCount = string.Empty;
                string can = string.Empty;
                bool isSuccess = ParseResponse(responseString, ref can, ref activationCount, ref maxActivationCount);
                // Reset before the NAG or survey windows can appear, as in GetLicenseInfo.
                Cursor.Current = Cursors.Default;

                if (!isSuccess)
                {
                    TraceMessage.Error("Failed to parse the response during authenticated call");
                    return 0;
                }

                            

                //Handle activation count
                if (Convert.ToInt32(activationCount) == 0)
                {
                    //First time activation
                    //NAG
                    NAG nagWindow = new NAG();
                    // Execute runs before BeginRegistration is read, so the flag reflects what the
                    // user chose in the NAG window.
                    nagWindow.Execute();
                    if (nagWindow.BeginRegistration)
                    {
                        TraceMessage.Info("Launch NAG for survey");
                        //Now launch survey
                        SurveyWindow surveyWindow = new SurveyWindow();
                        surveyWindow.Execute();
                        SurveyViewModel surveyViewmodel = surveyWindow.DataContext as SurveyViewModel;
                        if (surveyViewmodel != null && surveyViewmodel.IsSurveySubmitted)
                        {
                            //Now call QBSilentActivation API........                           
                            if (ActivateQB())
                            {
                                //success
                                TraceMessage.Info("Successfully Activated, State is logged in with Activation count" + activationCount);
                            }
                        }
                    }
                    // 1 for a first activation regardless of the user's choices or whether
                    // ActivateQB succeeded.
                    ret = 1;
                }
                else if (Convert.ToInt32(activationCount) == 1)
                {
                    //Call QBSilent activation only
                    if (ActivateQB())
                    {
                        // One prior activation: 1 only when the silent activation returns true.
                        ret = 1;
                        TraceMessage.Info("Successfully Activated, State is logged in with Activation count" + activationCount);
                    }
                }
                else if (Convert.ToInt32(activationCount) > 1 && Convert.ToInt32(activationCount) < Convert.ToInt32(maxActivationCount))
                {
                    // ParseResponse guarantees can is non-empty, so ToLower cannot throw; e.g.
                    // count 3 with max 5 and can "12345" activates, while can "Unauthorized"
                    // returns 0.
                    if (can.ToLower().Equals("unauthorized"))
                    {
                        TraceMessage.Info("unauthorized with activation count " + activationCount);
                    }
                    else
                    {
                        //Call QBSilent activation only
                        if (ActivateQB())
                        {
                            // 1 only after a successful silent activation on this path.
                            ret = 1;
                            TraceMessage.Info("Successfully Activated, State is logged in with Activation count" + activationCount);
                        }
                    }
                }
            }
            catch (System.Net.WebException webEx)
            {
                TraceMessage.Error("Webex: " + webEx.Message);
            }
            catch (System.Exception e)
            {
                TraceMessage.Error("Ex: " + e.Message);
            }
            TraceMessage.Debug("Inside GetAuthenticatedLicenseInfo method");
            return ret;
        }
 
        /// <summary>
        /// Makes the authenticated or unauthenticated license call and returns the activation result
        /// </summary>
        private static int GetActivationResponse()
        {
            // Stays 0 for incomplete tokens or any exception; otherwise it carries the value
            // returned by the chosen path.
            int ret = 0;
            try
            {
                // A null result selects the unauthenticated path; a non-null result must hold all
                // four values or no request is sent at all.
                Intuit.IntuitSyncManager.SyncManagerServiceCommonTypes.OAuthCredentials oauthCredentials = SetUp.QIM.QBIdentityManager.Instance.GetOauthTokens();
                if (oauthCredentials == null)
                {
                    //Complete QB is not opened from appsnav
                    TraceMessage.Info("UnAtuhenticated call");
                    ret = GetLicenseInfo();
                }
                else
                {                    
                    if (string.IsNullOrEmpty(oauthCredentials.ConsumerKey) || string.IsNullOrEmpty(oauthCredentials.ConsumerKeySecret) ||
                    string.IsNullOrEmpty(oauthCredentials.AccessKey) || string.IsNullOrEmpty(oauthCredentials.AccessKeySecret))
                    {
                        TraceMessage.Error("All details are not available to make Authenticated Call");
                        // Partial credentials do not fall back to the unauthenticated call; the
                        // method returns 0 straight away.
                        return ret;
                            
                    }
                    ret = GetAuthenticatedLicenseInfo(oauthCredentials.ConsumerKey, oauthCredentials.ConsumerKeySecret, oauthCredentials.AccessKey, oauthCredentials.AccessKeySecret);
                    TraceMessage.Info("Authenticated call");
                }
            }
            catch(Exception e)
            {
                TraceMessage.Error("Ex: " + e.Message);
            }
            TraceMessage.Debug("Inside GetActivationResponse");
            return ret;
        }
        /// <summary>
        /// Check if supports logged in, if so check logged in state else provide NAG after survey
        /// </summary>
        /// <returns></returns>
        public static int ActivateProduct()
        {
            //Flag to tell whether product is activated or not
            int ret = 0;
            // The wait cursor is set before any network call so it shows during the registry reads
            // and the HTTP requests.
            Cursor.Current = Cursors.WaitCursor;
            ret = GetActivationResponse();
            // Reset only when the cursor is still the wait cursor; the inner methods reset it
            // themselves once a reply has been parsed, but not on earlier failures.
            if (Cursor.Current == Cursors.WaitCursor)
            {
                Cursor.Current = Cursors.Default;
            }
            TraceMessage.Debug("Inside ActivateProduct");
            return ret;
        }
    }
}

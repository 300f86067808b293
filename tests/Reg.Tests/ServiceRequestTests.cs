/*
 * Drives private network methods of RegisterProduct and SurveyViewModel by reflection against the
 * shared listener fixture, checking what each sends and how it handles the answer. xUnit builds
 * one ServiceListenerFixture for the whole class and passes it to each test's constructor. The
 * class also serves as a WebRequest factory, so the survey post reaches the listener. The licence
 * and product numbers come from environment variables, which are process-wide, so each test sets
 * the values it needs.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using InProductRegistration;
using Reg.ViewModel;
using Xunit;

namespace Reg.Tests
{
    public class ServiceRequestTests : IClassFixture<ServiceListenerFixture>, IWebRequestCreate
    {
        private readonly ServiceListenerFixture service;

        public ServiceRequestTests(ServiceListenerFixture service)
        {
            this.service = service;
            // The fixture outlives each test, so the path recorded by an earlier test is cleared
            // before this one runs.
            service.RequestPath = null;
        }

        public WebRequest Create(Uri uri)
        {
            // The requested URI is ignored, so every request created through this factory goes to
            // the listener's /survey path.
            return WebRequest.Create(service.Address + "survey");
        }

        private static object Call(string method, object[] args)
        {
            return typeof(RegisterProduct).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void ConsumerDetailsComeFromTheOAuthServiceAndStayEmptyOnAnError()
        {
            service.Status = HttpStatusCode.OK;
            service.Answer = "oauth_consumer_key=key1&oauth_consumer_secret=secret1";
            // The two empty strings receive the consumer key and secret parsed from the
            // form-encoded Answer.
            object[] args = { string.Empty, string.Empty };
            Call("GetConsumerDetails", args);
            Assert.Equal("/oauth", service.RequestPath);
            Assert.Equal("key1", args[0]);
            Assert.Equal("secret1", args[1]);

            // A 500 reply has to leave both values empty, and the method must not throw, because
            // Invoke would surface any exception.
            service.Status = HttpStatusCode.InternalServerError;
            args = new object[] { string.Empty, string.Empty };
            Call("GetConsumerDetails", args);
            Assert.Equal(string.Empty, args[0]);
            Assert.Equal(string.Empty, args[1]);
        }

        [Fact]
        public void LicenceRequestIsSignedAndGoesToTheServiceThatMatchesTheTokens()
        {
            Environment.SetEnvironmentVariable("QB_LICENSE_KEY", "1234-5678-9012-345");
            Environment.SetEnvironmentVariable("QB_PRODUCT_ID", "123-456");
            service.Status = HttpStatusCode.OK;
            service.Answer = "licence reply";

            Assert.Equal("licence reply", Call("SendRequest", new object[] { "consumer", "consumerSecret", "token", "tokenSecret" }));
            Assert.Equal("/auth", service.RequestPath);
            // The expected body shows the dashes removed from both environment values, with each
            // number wrapped in spaces.
            Assert.Contains("<licenseNum> 123456789012345 </licenseNum><productEoc> 123456 </productEoc>", service.RequestBody);
            Assert.Equal("http://unireg.spc.intuit.com/GetLicenseInfo", service.RequestHeaders["SOAPAction"]);
            string authorization = service.RequestHeaders["Authorization"];
            Assert.StartsWith("OAuth ", authorization);
            Assert.Contains("oauth_consumer_key=\"consumer\"", authorization);
            Assert.Contains("oauth_token=\"token\"", authorization);
            Assert.Matches("oauth_signature=\"[^\"]+\"", authorization);

            // With an empty token and token secret, the request goes to the unauthenticated
            // address and the header carries no oauth_token.
            Call("SendRequest", new object[] { "consumer", "consumerSecret", string.Empty, string.Empty });
            Assert.Equal("/unauth", service.RequestPath);
            Assert.DoesNotContain("oauth_token", service.RequestHeaders["Authorization"]);
        }

        [Fact]
        public void SurveyIsPostedAndTheSurveyServiceErrorIsTraced()
        {
            // Requests whose URI begins with this prefix are created by this class's Create, and
            // the registration stays for the rest of the process.
            WebRequest.RegisterPrefix("https://surveys.example/", this);
            Environment.SetEnvironmentVariable("QB_LICENSE_KEY", "1234-5678-9012-345");
            Environment.SetEnvironmentVariable("QB_PRODUCT_ID", "123-456");
            service.Status = HttpStatusCode.InternalServerError;
            SurveyViewModel survey = new SurveyViewModel();
            survey.SelectedIndustryID = "100307";
            survey.IsQBFirstVersion = true;
            survey.SelectedQBSourceID = "100370";
            survey.SelectedNoOfPayrollEmployeesID = "100352";
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // TraceMessage writes to the console, so the console is swapped for a StringWriter to
            // capture the traced error, and finally restores it even if Invoke throws.
            Console.SetOut(output);
            try
            {
                typeof(SurveyViewModel).GetMethod("SendWebRequest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(survey, null);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal("/survey", service.RequestPath);
            Assert.Contains("<answerText>Accounting or Bookkeeping</answerText><answerId>100307</answerId>", service.RequestBody);
            // The listener answers 500, so the expected trace is the WebException message preceded
            // by "Ex: ".
            Assert.Contains("Error: Ex: The remote server returned an error: (500)", output.ToString());
        }
    }
}

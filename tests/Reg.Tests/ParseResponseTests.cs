/*
 * Tests the private static RegisterProduct.ParseResponse against SOAP replies built by hand. Reply
 * wraps a LicenseInfo document inside GetLicenseInfoResult. Parse reaches the private method by
 * reflection and copies its three out values back from the argument array. The single test shows
 * which reply fields decide whether a licence is accepted.
 */
using System;
using System.Reflection;
using InProductRegistration;
using Xunit;

namespace Reg.Tests
{
    public class ParseResponseTests
    {
        private static string Reply(string code, string idType, string count, string maxCount)
        {
            string result = "<LicenseInfo><Status><Code>" + code + "</Code></Status>"
                + "<CustomerAccountIDType>" + idType + "</CustomerAccountIDType><CustomerAccountNum>123456789</CustomerAccountNum>"
                + "<ActivationCount>" + count + "</ActivationCount><ActivationMaxCount>" + maxCount + "</ActivationMaxCount></LicenseInfo>";
            // SecurityElement.Escape turns the inner XML into escaped text, so the parser receives
            // it as the text content of GetLicenseInfoResult rather than as child elements.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<GetLicenseInfoResponse xmlns=\"http://unireg.spc.intuit.com/\"><GetLicenseInfoResult>"
                + System.Security.SecurityElement.Escape(result)
                + "</GetLicenseInfoResult></GetLicenseInfoResponse></soap:Body></soap:Envelope>";
        }

        private static bool Parse(string reply, out string can, out string count, out string maxCount)
        {
            object[] args = { reply, string.Empty, string.Empty, string.Empty };
            // Invoke writes out parameters back into args, which is why the reply and three
            // placeholders share one array and are read back by index.
            bool accepted = (bool)typeof(RegisterProduct).GetMethod("ParseResponse", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            can = (string)args[1];
            count = (string)args[2];
            maxCount = (string)args[3];
            return accepted;
        }

        [Fact]
        public void AcceptsOnlyAnAssociatedLicenceBelowItsActivationLimit()
        {
            string can, count, maxCount;
            Assert.True(Parse(Reply("0", "CustomerAccountNumber", "1", "3"), out can, out count, out maxCount));
            Assert.Equal("123456789", can);
            Assert.Equal("1", count);
            Assert.Equal("3", maxCount);

            // Each rejection changes one field of the accepted reply: a nonzero status code, an ID
            // type other than CustomerAccountNumber, a count that has reached the maximum (3 of
            // 3), and then a body that is not XML at all.
            Assert.False(Parse(Reply("7", "CustomerAccountNumber", "1", "3"), out can, out count, out maxCount));
            Assert.False(Parse(Reply("0", "None", "1", "3"), out can, out count, out maxCount));
            Assert.False(Parse(Reply("0", "CustomerAccountNumber", "3", "3"), out can, out count, out maxCount));
            Assert.False(Parse("Service Unavailable", out can, out count, out maxCount));
        }
    }
}

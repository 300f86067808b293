/*
 * Checks the private SurveyViewModel.ValidateData through reflection. Answered fills exactly the
 * four answers that this test treats as required, and the test then reverts them one at a time.
 */
using System.Reflection;
using Reg.ViewModel;
using Xunit;

namespace Reg.Tests
{
    public class SurveyValidationTests
    {
        private static bool Validate(SurveyViewModel survey)
        {
            return (bool)typeof(SurveyViewModel).GetMethod("ValidateData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(survey, null);
        }

        private static SurveyViewModel Answered()
        {
            SurveyViewModel survey = new SurveyViewModel();
            survey.SelectedIndustryID = "100307";
            survey.IsQBFirstVersion = true;
            survey.SelectedQBSourceID = "100370";
            survey.SelectedNoOfPayrollEmployeesID = "100352";
            return survey;
        }

        [Fact]
        public void RegisterNeedsTheFourRequiredAnswers()
        {
            // A fresh model fails, and so does a model with any one of the four reverted. An ID of
            // "0" counts as unanswered, and IsQBFirstVersion set to false with IsNotQBFirstVersion
            // unset answers neither version choice.
            Assert.False(Validate(new SurveyViewModel()));

            SurveyViewModel survey = Answered();
            survey.SelectedIndustryID = "0";
            Assert.False(Validate(survey));
            survey = Answered();
            survey.IsQBFirstVersion = false;
            Assert.False(Validate(survey));
            survey = Answered();
            survey.SelectedQBSourceID = "0";
            Assert.False(Validate(survey));
            survey = Answered();
            survey.SelectedNoOfPayrollEmployeesID = "0";
            Assert.False(Validate(survey));

            Assert.True(Validate(Answered()));
            // The other answer to the version question also passes when its three follow-up
            // choices are filled in.
            survey = Answered();
            survey.IsQBFirstVersion = false;
            survey.IsNotQBFirstVersion = true;
            survey.SelectedCCAcceptedOptionsID = "100361";
            survey.SelectedPrintChecksOptionsID = "100365";
            survey.SelectedPayrollServiceSoftwareOptionsID = "100369";
            Assert.True(Validate(survey));
        }
    }
}

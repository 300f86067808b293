/*
 * Immutable pair of an ID and a NoOfEmployees value, both kept as strings and stored by the
 * constructor without checks.
 */
namespace InProductRegistration
{
    public class EmployeesOnPayroll
    {
        #region Constructor
        public EmployeesOnPayroll(string id, string noOfEmployees)
        {
            ID = id;
            NoOfEmployees = noOfEmployees;
        }
        #endregion

        #region Public Properties
        public string ID { get; private set; }
        public string NoOfEmployees { get; private set; }
        #endregion
    }
}

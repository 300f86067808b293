/*
 * Pairs an ID string with an Option string; the constructor stores both unchecked, and the private
 * setters keep them fixed.
 */
namespace InProductRegistration
{
    public class PrintChecksOption
    {
        #region Constructor
        public PrintChecksOption(string id, string option)
        {
            ID = id;
            Option = option;
        }
        #endregion

        #region Public Properties
        public string ID { get; private set; }
        public string Option { get; private set; }
        #endregion
    }
}

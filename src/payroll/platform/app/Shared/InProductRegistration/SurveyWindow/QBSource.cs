/*
 * Holds an ID and a Source string, assigned once in the constructor and read-only to all other
 * code.
 */
namespace InProductRegistration
{
    public class QBSource
    {
        #region Constructor
        public QBSource(string id, string source)
        {
            ID = id;
            Source = source;
        }
        #endregion

        #region Public Properties
        public string ID { get; private set; }
        public string Source { get; private set; }
        #endregion
    }
}

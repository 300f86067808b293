/*
 * Immutable ID and Name pair; the constructor stores both strings as given, and they cannot change
 * afterward.
 */
namespace InProductRegistration
{
    public class Industry
    {
        #region Constructor
        public Industry(string id, string name)
        {
            ID = id;
            Name = name;
        }
        #endregion

        #region Public Properties
        public string ID { get; private set; }
        public string Name { get; private set; }
        #endregion
    }
}

/*
 * Event data for Command's Executing event; a handler sets Cancel to true to stop the command
 * running.
 */
namespace InProductRegistration
{
    public class CancelCommandEventArgs : CommandEventArgs
    {
        #region Constructor
        public CancelCommandEventArgs(object parameter)
            : base(parameter)
        {
        }
        #endregion

        #region Public Properties
        public bool Cancel { get; set; }
        #endregion
    }
}

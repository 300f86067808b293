/*
 * Carries the parameter given to Command.Execute to event handlers; the constructor sets it and it
 * is read-only afterward.
 */
using System;

namespace InProductRegistration
{
    public class CommandEventArgs : EventArgs
    {
        #region Constructor
        public CommandEventArgs(object parameter)
        {
            Parameter = parameter;
        }
        #endregion

        #region Public Properties
        public object Parameter { get; private set; }
        #endregion
    }
}

// Stand-in for QuickBooks' ManagedCommon.Utils.ProxyToQb, through which QuickBooks runs a qbw: command
// (silent activation, a help page). Here the command is printed and taken as done.
using System;

namespace ManagedCommon.Utils
{
    public class ProxyToQb
    {
        #region Public Methods
        public bool ExecQBCommand(string command)
        {
            Console.WriteLine("ExecQBCommand: " + command);
            return true;
        }
        #endregion
    }
}

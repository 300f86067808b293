// Stand-in for QuickBooks' ManagedCommon.Utils.Tracing.TraceMessage: writes the level and the message to the console.
using System;

namespace ManagedCommon.Utils.Tracing
{
    public static class TraceMessage
    {
        #region Public Methods
        public static void Debug(string message)
        {
            Console.WriteLine("Debug: " + message);
        }

        public static void Info(string message)
        {
            Console.WriteLine("Info: " + message);
        }

        public static void Error(string message)
        {
            Console.WriteLine("Error: " + message);
        }
        #endregion
    }
}

// Stand-in for the program's logging library (Privenex.Util.Log), which can't be had here.
// Only the members the library calls; every entry goes to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace Privenex.Util.Log
{
    public static class Logger
    {
        public static void Fatal(string mensaje)
        {
            Trace.TraceError("FATAL " + mensaje);
        }

        public static void Fatal(string mensaje, Exception ex)
        {
            Trace.TraceError("FATAL " + mensaje + ": " + ex);
        }

        public static void Error(string mensaje, Exception ex)
        {
            Trace.TraceError("ERROR " + mensaje + ": " + ex);
        }
    }

    public class MyLog
    {
        private static readonly MyLog log = new MyLog();

        public static MyLog getLog()
        {
            return log;
        }

        public void Debug(string mensaje)
        {
            Trace.WriteLine("DEBUG " + mensaje);
        }
    }
}

using System;
using TalmeRia.App.Common;

namespace SpecDroid.Utils
{
    /// <summary>
    /// The app's logger for the shared library: writes each message to the console (the device log).
    /// </summary>
    public class DroidLogger : ILogger
    {
        public static DroidLogger Instance { get; } = new DroidLogger();

        public void Info(string message)
        {
            Console.WriteLine("INFO: " + message);
        }

        public void Warn(string message)
        {
            Console.WriteLine("WARN: " + message);
        }

        public void Error(string message)
        {
            Console.WriteLine("ERROR: " + message);
        }
    }
}

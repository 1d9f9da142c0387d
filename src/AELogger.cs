using System;
using System.Collections.Generic;
using System.IO;

namespace Cysavel
{
    /// <summary>
    /// Keeps every logged line in memory; WriteLog writes them all to log.txt in the working
    /// directory once the game has ended.
    /// </summary>
    public static class AELogger
    {
        public const string c_logFile = "log.txt";

        public static List<string> lines = new List<string>();

        /// <summary>
        /// bTimestamp puts the time in front of the line; bConsole also prints it to the console.
        /// </summary>
        public static void Log(string message, bool bTimestamp = false, bool bConsole = false)
        {
            if (bTimestamp)
                message = DateTime.Now.ToString("HH:mm:ss.fff") + " " + message;
            lines.Add(message);
            if (bConsole)
                Console.WriteLine(message);
        }

        public static void WriteLog()
        {
            File.WriteAllLines(c_logFile, lines);
        }
    }
}

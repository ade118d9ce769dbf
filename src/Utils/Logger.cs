/*
 * Process-wide logger that appends timestamped lines to a text file. Instance() creates the single
 * object lazily under a lock, and the same lock serialises each write, so concurrent calls in this
 * process never interleave lines.
 */
using System;
using System.IO;

namespace GalteNo.Utils
{
    public class Logger
    {
        private static Logger s_Instance;
        public static Logger Instance()
        {
            // Logger instance per domain
            lock (_lock)
            {
                if (s_Instance == null)
                {
                    s_Instance = new Logger();
                }

                return s_Instance;
            }

        }

        private Logger()
        {
        }

        static object _lock = new object();

        public void LogInfo(string a_Info)
        {
            lock (_lock)
            {
                // The path is resolved on every call, so a change of working directory sends later
                // entries to a different file.
                string l_FilePath = Path.Combine(Environment.CurrentDirectory, "discoman_log.txt");

                string l_WriteText = DateTime.UtcNow.ToString("dd/MM/yyyy HH:mm:ss") + "\t" + a_Info;

                using (StreamWriter w = File.AppendText(l_FilePath))
                {
                    w.WriteLine(l_WriteText);
                }
            }
        }
    }
}

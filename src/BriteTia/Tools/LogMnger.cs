/*
 * Appends timestamped lines to a single log file through one shared instance. SetLogFile opens the
 * file in append mode and writes a START marker. WriteLog then adds lines until Close. Errors
 * while writing or closing are swallowed.
 */
using System;
using System.Linq;
using System.IO;

namespace BriteTia.Tools
{
    class LogMnger
    {
        private static LogMnger m_LogMngerInstance = new LogMnger();
        //Log Writer
        private FileStream m_fs;
        private StreamWriter m_sw;
        private string m_logFile = "";
        private LogMnger()
        {
           
        }

        public void Close()
        {
            try
            {
                if (m_sw != null)
                {
                    m_sw.Close();
                }
                if (m_fs != null)
                {
                    m_fs.Close();
                }
            }
            catch (Exception)
            {

            }
        }
        public void SetLogFile(string logfile)
        {
            try
            {
                m_logFile = logfile;
                // Each call opens a new stream, and FileMode.Append creates the file if it is
                // missing.
                m_fs = new FileStream(logfile, FileMode.Append);
                m_sw = new StreamWriter(m_fs);
                m_sw.WriteLine("------------------------START-----------------------");
                m_sw.Flush();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
            }
        }

        public static LogMnger GetInst()
        {
            return m_LogMngerInstance;
        }
        /// <summary>
        /// Prefixes the local time in the current culture's default format and flushes at once.
        /// Before SetLogFile the writer is null, and the exception this raises is swallowed, so the
        /// line is dropped.
        /// </summary>
        public void WriteLog(string log)
        {
            try
            {
                DateTime curTime = DateTime.Now;
                string timeStr = string.Format("{0} :{1}", curTime.ToString(), log);
                m_sw.WriteLine(timeStr);
                m_sw.Flush();
            }
            catch (Exception)
            {

            }
        }
    }
}

/*
 * Configures a WPF application from its command line: the constructor derives the executable's
 * folder and points the shared log at a file there, and startup either reads an address and port
 * from the first argument or closes a configured set of processes. Process closing is name-based:
 * each listed name is matched against every running process, which is asked to close its main
 * window and is killed if that request fails.
 */
namespace BriteTia
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;

    using BriteTia.Tools;


    public partial class App : Application
    {
        public App()
        {
            // Keeps everything up to and including the last backslash of the executable path, so
            // the folder path ends in a separator and file names can be appended directly; with no
            // backslash, the index is -1 and the result is empty.
            Process cur = Process.GetCurrentProcess();
            string strAppName = cur.MainModule.FileName;
            int i = strAppName.LastIndexOf("\\");
            Global.CurrentPath = strAppName.Substring(0, i + 1);

            string filepath = Global.CurrentPath + "dump.log";
            LogMnger.GetInst().SetLogFile(filepath);
            string str = string.Format("cur exe path:{0}", Global.CurrentPath);
            LogMnger.GetInst().WriteLog(str);
        }

        /// <summary>
        /// Both fields stay at their defaults unless the first argument splits into exactly two
        /// parts on ':'.
        /// </summary>
        public static string mIPAddr = "";
        public static int mPort = 1000;
        public static bool bKillProcList = true;

        /// <summary>
        /// Names come from ProcList.txt in the base directory, one per line, and are lowercased to
        /// match the lowercased process names in closeProc; reading stops at the first blank line,
        /// so later entries are ignored.
        /// </summary>
        public static void KillAll()
        {
            if (!bKillProcList)
            {
                return;
            }
            try
            {
                string strAppPath = System.AppDomain.CurrentDomain.BaseDirectory;

                string strLine = string.Empty;
                string strProcListPath = strAppPath + "ProcList.txt";
                List<string> listProc = new List<string>();
                if (File.Exists(strProcListPath))
                {
                    using (StreamReader sr = new StreamReader(strProcListPath))
                    {
                        strLine = sr.ReadLine();
                        while (strLine != "" && strLine != null)
                        {
                            listProc.Add(strLine.ToLower());
                            strLine = sr.ReadLine();
                        }
                    }

                    for (int i = 0; i < listProc.Count; i++)
                    {
                        closeProc(listProc[i]);
                    }
                }
                else {
                    // With no list file, one fixed name is closed instead.
                    closeProc("g4k");
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message.ToString());
            }
        }

        private static bool closeProc(string procName)
        {
            try
            {
                string strCmpProcName = "";
                foreach (Process p in Process.GetProcesses())
                {
                    strCmpProcName = p.ProcessName.ToLower();

                    // ProcessName has no ".exe" suffix, so list entries must omit it too.
                    if (strCmpProcName == procName)
                    {
                        if (!p.CloseMainWindow())
                        {
                            p.Kill();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message.ToString());
            }

            return false;
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if ((e.Args != null) && (e.Args.Count()) > 0)
            {
                string strArg = e.Args[0];
                string[] strIPPort = strArg.Split(':');
                if (2 == strIPPort.Length)
                {
                    //get ipaddress and port;
                    mIPAddr = strIPPort[0];
                    // A port that does not parse leaves mPort at its default of 1000.
                    int port;
                    if (int.TryParse(strIPPort[1], out port))
                    {
                        mPort = port;
                    }

                    // Clearing this flag makes any later KillAll call return immediately.
                    bKillProcList = false;
                }
                else {
                    KillAll();
                }
            }
        }
    }

}

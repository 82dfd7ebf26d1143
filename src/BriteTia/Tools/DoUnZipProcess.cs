/*
 * Extracts an archive by running 7z.exe as a hidden child process, then looks in it for a chip
 * file (a name containing .bin) and an FPGA file (a name containing .bit). The one instance from
 * GetInst keeps the archive name, the extraction folder and the found paths between calls. Callers
 * therefore set the paths and password, call Unzip, and then read the results through hasChipFile,
 * GetChipFile, hasFpgaFile and GetFPGAFile. Unzip deletes earlier results, probes whether the
 * archive opens without its password, and extracts with -y. It then confirms the files through a
 * 7-Zip listing parsed by parseZipFile or, failing that, a scan of the folder by checkValidFiles.
 * DelDir removes the two found files and clears their paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;





namespace BriteTia.Tools
{
    //7z x 压缩包路径 -密码 -o解压路径
    //7z x d:\public\2008.7z 解压d:\public\2008.7z 到当前路径
    //7z x d:\public\2008.7z -y 解压d:\public\2008.7z 到当前路径，不提示
    //7z x d:\public\2008.7z -oC:\test\ -y 解压d:\public\2008.7z 到测试目录，不提示
    //7z x test.zip -p"123456" 用密码"123456"解压test.zip到当前路径
    class DoUnZipProcess
    {
        /// <summary>
        /// Created when the class is first used. Every caller of GetInst shares this instance and
        /// all of its fields.
        /// </summary>
        private static DoUnZipProcess m_doUnZipInstance = new DoUnZipProcess();

        public string m_curDir;
        private string m_unzip_exe_path;
        private string m_zipFile;
        private string m_password = "";
        /// <summary>
        /// Folder that 7-Zip extracts into, and the prefix for found file paths. Unzip sets it to
        /// the archive's own folder or to the destination given to SetPath.
        /// </summary>
        private string m_curUnzipDir = "";
        /// <summary>
        /// A non-empty value replaces the archive's folder as the extraction target.
        /// </summary>
        private string m_settingUnzipDestDir = "";

        /// <summary>
        /// Archive name without folder or extension. Unzip and checkFileIsNotEncrypted set it;
        /// parseZipFile clears it, which changes where checkValidFiles looks.
        /// </summary>
        private string m_zipFileName = "";
        private DoUnZipProcess()
        {
            m_curDir = Global.CurrentPath;
            m_settingUnzipDestDir = "";

            // No separator is added, so m_curDir must end in a backslash; for example, C:\tools\
            // gives C:\tools\7z.exe.
            m_unzip_exe_path = m_curDir + @"7z.exe";

        }


        /// <summary>
        /// Replaces the folder holding 7z.exe, which must end with a separator, and the extraction
        /// destination. An empty destination makes Unzip extract beside the archive.
        /// </summary>
        public void SetPath(string curPath, string destUnzipPath)
        {
            m_curDir = curPath;
            m_settingUnzipDestDir = destUnzipPath;

            m_unzip_exe_path = m_curDir + @"7z.exe";
        }

        public static DoUnZipProcess GetInst()
        {
            return m_doUnZipInstance;
        }

        private void DelDir_Pri(string destDir)
        {
            if (Directory.Exists(destDir))
            {
                string[] files = Directory.GetDirectories(destDir);
                string[] files1 = Directory.GetFiles(destDir);

                for (int i = 0; i < files1.Length; i++)
                {
                    Console.WriteLine(files1[i]);
                    if (File.Exists(files1[i]))
                    {
                        File.Delete(files1[i]);
                    }
                }

                for (int i = 0; i < files.Length; i++)
                {
                    Console.WriteLine(files[i]);
                    if (Directory.Exists(files[i]))
                    {
                        DelDir_Pri(files[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Full paths of the found FPGA and chip files. parseZipFile or checkValidFiles build them,
        /// and Reset clears them.
        /// </summary>
        private string m_strFpgaFile = "";
        private string m_strChipFile = "";

  
        
        /// <summary>
        /// Deletes the found chip and FPGA files only when the current extraction folder exists,
        /// then clears both paths even if nothing was deleted. An exception while deleting skips
        /// the Reset, so the paths stay set.
        /// </summary>
        public void DelDir()
        {
            Console.WriteLine(m_zipFile);
            try
            {
                if (Directory.Exists(m_curUnzipDir))
                {
                    if (File.Exists(m_strChipFile))
                    {
                        File.Delete(m_strChipFile);
                    }
                    if (File.Exists(m_strFpgaFile))
                    {
                        File.Delete(m_strFpgaFile);
                    }
                }
                Reset();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Scans only the top level of m_curUnzipDir + m_zipFileName for non-empty files whose path
        /// contains .bin (chip) or .bit (FPGA). A later match overwrites an earlier one of the same
        /// kind. While the name is set, archive pack.7z extracted to C:\fw\ is searched in
        /// C:\fw\pack. After parseZipFile has cleared the name, the scan covers C:\fw\ itself.
        /// Returns true when either kind is found.
        /// </summary>
        public bool checkValidFiles()
        {
            if (Directory.Exists(m_curUnzipDir))
            {
                string eunzipCompleteDir = m_curUnzipDir + m_zipFileName;
                bool isExistChipFile = false;
                bool isExistFpgaFile = false;
                if (Directory.Exists(eunzipCompleteDir))
                {
                    string[] files = Directory.GetFiles(eunzipCompleteDir);
                    for(int i = 0; i <files.Length;i++)
                    {
                        Win32.OutputDebugStringW("++++++:"+files[i]);
                        if(files[i].Contains(".bin"))
                        {
                            if(File.Exists(files[i]))
                            {
                                FileInfo infos = new FileInfo(files[i]);
                                if(infos.Length > 0)
                                {
                                    m_strChipFile = files[i];
                                    isExistChipFile = true;
                                }
                            }
                        }
                        if (files[i].Contains(".bit"))
                        {
                            if (File.Exists(files[i]))
                            {
                                FileInfo infos = new FileInfo(files[i]);
                                if (infos.Length > 0)
                                {
                                    m_strFpgaFile = files[i];
                                    isExistFpgaFile = true;
                                }
                            }
                        }
                    }
                    if(isExistFpgaFile || isExistChipFile)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The password is stored as given. Unzip and UnzipFileList trim it and strip double quotes
        /// before quoting it on the 7-Zip command line.
        /// </summary>
        public void SetPassword(string password)
        {
            m_password = password;
        }

        /// <summary>
        /// Lowercases the output, and any occurrence of "error" gives false. Otherwise the method
        /// returns true and adds to files only when one line reads exactly "everything is ok". For
        /// that reason its caller checks files.Count rather than the return value.
        /// </summary>
        private bool GetUnzipFile(string resultStr, ref List<string> files)
        {
            resultStr = resultStr.ToLower();

            if (!resultStr.Contains("error"))
            {
                string[] splitStr = new string[] { "\r\n" };
                string[] strArrayResultLine = resultStr.Split(splitStr, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in strArrayResultLine)
                {
                    if ("everything is ok" == str)
                    {
                        files.Add(str);
                        return true;
                    }
                }

                return true;
            }
            return false;
        }

      /// <summary>
      /// Runs a real extraction (x) into m_curUnzipDir with a throwaway password. If 7-Zip still
      /// reports everything is ok, the archive is treated as unencrypted and the method returns
      /// true. It also sets m_zipFile and m_zipFileName. An exception, or a process still running
      /// two seconds after its output closed, gives false.
      /// </summary>
      public  bool checkFileIsNotEncrypted(string zipfile)
        {
            try
            {
                int zipExtIdx = zipfile.LastIndexOf(".");
                int zipNamePos = zipfile.LastIndexOf('\\');
                // For C:\fw\pack.7z the last backslash is at index 5 and the last dot at index 10,
                // so the name is the 4 characters from index 6: pack. A path with no dot gives a
                // negative length, which throws and lands in the catch.
                m_zipFileName = zipfile.Substring(zipNamePos + 1, zipExtIdx - zipNamePos - 1);

                m_zipFile = zipfile;
                string testPassword = "`";

                string testCmdExe = string.Format("x \"{0}\" -o\"{1}\" -p{2} -y", zipfile, m_curUnzipDir, testPassword);
                Win32.OutputDebugStringW("exe_cmd:" + testCmdExe);
                Process procCmd = new Process();
                //exe full path 
                procCmd.StartInfo.FileName = m_unzip_exe_path;
                //exe params
                procCmd.StartInfo.Arguments = testCmdExe;

                procCmd.StartInfo.CreateNoWindow = true;
                procCmd.StartInfo.RedirectStandardOutput = true;
                procCmd.StartInfo.UseShellExecute = false;

                //隐藏窗口
                procCmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                procCmd.Start();
                // The output is read to its end first, which waits for 7-Zip however long it runs
                // and keeps it from stalling on a full pipe.
                string resultStr = procCmd.StandardOutput.ReadToEnd();
                if (procCmd.WaitForExit(2000))
                {
                    Console.WriteLine(resultStr);
                    List<string> unzipFileList = new List<string>();
                    this.GetUnzipFile(resultStr, ref unzipFileList);
                    if (unzipFileList.Count > 0)
                    {
                        for (int i = 0; i < unzipFileList.Count; i++)
                        {
                            if (File.Exists(unzipFileList[i]))
                            {
                                File.Delete(unzipFileList[i]);
                            }
                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Runs a 7-Zip listing ("l") rather than an extraction to learn the chip and FPGA file
        /// names. Returns true when the listing or the unzip folder shows a chip or FPGA file.
        /// </summary>
        public bool UnzipFileList(string zipfile)
        {
            try
            {
                // A fixed default password is used unless SetPassword gave a non-empty one. The
                // replacement is wrapped in quotes, the default is not, and either one is masked
                // as *** in the debugger output.
                string pass = @"<ARCHIVE_PASSWORD>";
                // l lists the archive contents without extracting. The -o and -y switches are
                // passed as they are for extraction.
                string exeCmd = string.Format("l \"{0}\" -o\"{1}\" -p{2} -y", zipfile, m_curUnzipDir, pass);
                if (m_password.Length >= 1)
                {
                    pass = m_password.Trim().Replace("\"", "");
                    exeCmd = string.Format("l \"{0}\" -o\"{1}\" -p\"{2}\" -y", zipfile, m_curUnzipDir, pass);
                }
                //out arguments
                Win32.OutputDebugStringW("exe_cmd:" + (pass.Length > 0 ? exeCmd.Replace(pass, "***") : exeCmd));
                Process procCmd = new Process();
                //exe full path 
                procCmd.StartInfo.FileName = m_unzip_exe_path;
                //exe params
                procCmd.StartInfo.Arguments = exeCmd;

                procCmd.StartInfo.CreateNoWindow = true;
                procCmd.StartInfo.RedirectStandardOutput = true;
                procCmd.StartInfo.UseShellExecute = false;

                //隐藏窗口
                procCmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                procCmd.Start();
                string resultStr = procCmd.StandardOutput.ReadToEnd();
                // Clears the chip and FPGA paths from the previous archive before the listing is
                // parsed.
                Reset();
                // The output has already been read to its end, so this wait only lets the process
                // finish exiting. If it hasn't exited within two seconds, parsing is skipped and
                // the folder scan decides.
                if (procCmd.WaitForExit(2000))
                {
                    Console.WriteLine(resultStr);
                    if (this.parseZipFile(resultStr))
                    {
                        LogMnger.GetInst().WriteLog("Unzip Result:\r\n" + resultStr);
                        return true;
                    }
                }
                // Fallback: scans the extraction folder directly.
                if(this.checkValidFiles())
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
            }

    
            return false;
         }


        /// <summary>
        /// OK, InvalidPassword and InvalidFile come from the extraction run, and NoCryptedZipFile
        /// from the unencrypted probe. CantDeleteFile is returned for any exception anywhere in
        /// Unzip, not only during deletion.
        /// </summary>
        public enum UnzipResult
        {
            OK,
            InvalidPassword,
            InvalidFile,
            CantDeleteFile,
            NoCryptedZipFile
        }
        /// <summary>
        /// Order matters: earlier results are deleted first, the probe runs next, and only an
        /// archive that fails the probe reaches the real extraction. On NoCryptedZipFile the probe
        /// has already extracted the files, but the chip and FPGA paths stay empty.
        /// </summary>
        public UnzipResult Unzip(string zipfile)
        {
            try
            {

                // Removes the files found by the previous call while m_curUnzipDir still names the
                // previous folder. The length test skips this until a folder of at least 5
                // characters has been set.
                if(m_curUnzipDir.Length >= 5)
                {
                     DelDir();
                }
               

                int zipExtIdx = zipfile.LastIndexOf(".");
                int zipNamePos = zipfile.LastIndexOf('\\');
                m_zipFileName = zipfile.Substring(zipNamePos + 1, zipExtIdx - zipNamePos - 1);

                m_zipFile = zipfile;
                // C:\fw\pack.7z gives C:\fw\, keeping the trailing backslash that later joins
                // directly to file names.
                string dirPath = zipfile.Substring(0, zipNamePos + 1);
                m_curUnzipDir = dirPath;

                //还是解压到压缩包的文件夹下吧
                DelDir();
                if ("" != m_settingUnzipDestDir)
                {
                    m_curUnzipDir = m_settingUnzipDestDir;
                    DelDir();
                }


             
                // Unencrypted archives stop here, before the password extraction.
                if (checkFileIsNotEncrypted(zipfile))
                {
                    return UnzipResult.NoCryptedZipFile;
                }
               

                string pass = @"<ARCHIVE_PASSWORD>";
                string exeCmd = string.Format("x \"{0}\" -o\"{1}\" -p{2} -y", zipfile, m_curUnzipDir, pass);
                if (m_password.Length >= 1)
                {
                    pass = m_password.Trim().Replace("\"", "");
                    exeCmd = string.Format("x \"{0}\" -o\"{1}\" -p\"{2}\" -y", zipfile, m_curUnzipDir, pass);
                }
                //out arguments
                Win32.OutputDebugStringW("exe_cmd:" + (pass.Length > 0 ? exeCmd.Replace(pass, "***") : exeCmd));
                Process procCmd = new Process();
                //exe full path 
                procCmd.StartInfo.FileName = m_unzip_exe_path;
                //exe params
                procCmd.StartInfo.Arguments = exeCmd;

                procCmd.StartInfo.CreateNoWindow = true;
                procCmd.StartInfo.RedirectStandardOutput = true;
                procCmd.StartInfo.UseShellExecute = false;

                //隐藏窗口
                procCmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                procCmd.Start();
                string resultStr = procCmd.StandardOutput.ReadToEnd();
                Reset();
                if (procCmd.WaitForExit(2000))
                {
                    Console.WriteLine(resultStr);
                    // This check is case-sensitive and runs on the raw, un-lowered output.
                    if (resultStr.Contains("Wrong password"))
                    {
                        return UnzipResult.InvalidPassword;
                    }
                    // Success also needs the listing to name a chip or FPGA file, or the folder
                    // scan inside UnzipFileList to find one. That call also sets the paths the
                    // getters return.
                    if (this.UnzipFileList(zipfile))
                    {
                        LogMnger.GetInst().WriteLog("Unzip Result:\r\n" + resultStr);
                        return UnzipResult.OK;
                    }
                }
                // Fallback when the listing shows no chip or FPGA file: scan the extraction folder
                // directly.
                if(this.checkValidFiles())
                {
                    return UnzipResult.OK;
                }
    

                // Neither the listing nor the folder scan found a chip or FPGA file.
                return UnzipResult.InvalidFile;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
                // Any failure, including parsing the path or starting 7z.exe, maps to
                // CantDeleteFile.
                return UnzipResult.CantDeleteFile;
            }
        }

        /// <summary>
        /// Works only on output containing "Compressed ", the listing's column header. Each line is
        /// split on spaces, and a word containing .bin or .bit becomes m_curUnzipDir plus that
        /// word. For example, a line ending in fw.bin with folder C:\fw\ gives C:\fw\fw.bin. Later
        /// lines overwrite earlier ones. Returns true when either kind is found.
        /// </summary>
        public bool parseZipFile(string resultStr)
        {
            if (resultStr.Contains("Compressed "))
            {
                string[] splitStr = new string[] { "\r\n" };
                string[] splitStr1 = new string[] { " " };
                string[] strArrayResultLine = resultStr.Split(splitStr, StringSplitOptions.RemoveEmptyEntries);
                // Clearing the name makes any later checkValidFiles scan the extraction folder
                // itself.
                this.m_zipFileName = "";
                bool bIsExistFpgaFile = false;
                bool bIsExistChipFile = false;

                for (int i = 0; i < strArrayResultLine.Length; i++)
                {
                    string str = strArrayResultLine[i];

                    if (str.Contains(".bin"))
                    {
                        string[] words = str.Split(splitStr1, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < words.Length; j++)
                        {
                            if (words[j].Contains(".bin"))
                            {
                                m_strChipFile = m_curUnzipDir + words[j].Trim();
                                bIsExistChipFile = true;
                            }
                        }
                    }
                    if (str.Contains(".bit"))
                    {
                        string[] words = str.Split(splitStr1, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < words.Length; j++)
                        {
                            if (words[j].Contains(".bit"))
                            {
                                m_strFpgaFile = m_curUnzipDir + words[j].Trim();
                                bIsExistFpgaFile = true;
                            }
                        }
                    }
                }

                if (bIsExistFpgaFile || bIsExistChipFile)
                {
                    return true;
                }
            }
            return false;
        }
        public string GetFPGAFile()
        {
            return m_strFpgaFile;
        }
        public bool hasFpgaFile()
        {
            // A path counts as present at 5 characters or more. Reset leaves it empty, which reads
            // as absent.
            if (m_strFpgaFile.Length >= 5)
            {
                return true;
            }
            return false;
        }
        public bool hasChipFile()
        {
            if (m_strChipFile.Length >= 5)
            {
                return true;
            }
            return false;

        }
        public string GetChipFile()
        {
            return m_strChipFile;
        }


        /// <summary>
        /// Clears only the found paths; the folders, the archive name and the password stay as they
        /// are.
        /// </summary>
        public  void Reset()
       {
           m_strChipFile = "";
           m_strFpgaFile = "";
       }


    }

}

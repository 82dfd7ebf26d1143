/*
 * Packs two small firmware files with the 7z command line into password-protected or plain
 * archives, then checks what DoUnZipProcess extracts or refuses, including an archive that is slow
 * to unpack. It also checks that LogMnger appends to an existing log. DoUnZipProcess is a shared
 * instance, so each test object sets its paths again in the constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using BriteTia.Tools;
using Xunit;

namespace BriteTia.Tests
{
    /// <summary>
    /// Firmware packages made with 7z, unzipped through stubs/7z.exe.
    /// </summary>
    public class UnzipTests
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string dest;
        private readonly DoUnZipProcess unzip = DoUnZipProcess.GetInst();

        public UnzipTests()
        {
            dest = Path.Combine(dir, "out");
            Directory.CreateDirectory(dest);
            File.WriteAllText(Path.Combine(dir, "fw.bin"), "CHIP");
            File.WriteAllText(Path.Combine(dir, "fw.bit"), "FPGA");
            // The stubs folder is five levels above the folder of the test binaries.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
            // Both paths are given with a trailing separator.
            unzip.SetPath(stubs + "/", dest + "/");
        }

        private string Pack(string name, string password)
        {
            // The password argument is either 7z's -p switch plus any extra switches, or empty for
            // an unencrypted archive. Running in dir stores the files without folder names.
            ProcessStartInfo info = new ProcessStartInfo("7z", "a " + password + " " + name + " fw.bin fw.bit");
            info.WorkingDirectory = dir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                // Reading all output before waiting keeps the child from blocking on a full output
                // pipe.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
            return Path.Combine(dir, name);
        }

        [Fact]
        public void UnzipWithPasswordExtractsChipAndFpgaFiles()
        {
            string package = Pack("pkg.7z", "-psecret");
            unzip.SetPassword("secret");

            Assert.Equal(DoUnZipProcess.UnzipResult.OK, unzip.Unzip(package));

            Assert.True(unzip.hasChipFile());
            Assert.True(unzip.hasFpgaFile());
            Assert.Equal("CHIP", File.ReadAllText(unzip.GetChipFile()));
            Assert.Equal("FPGA", File.ReadAllText(unzip.GetFPGAFile()));
            // Files are extracted straight into the destination folder, not into a subfolder.
            Assert.Equal(dest, Path.GetDirectoryName(unzip.GetChipFile()));
        }

        [Fact]
        public void UnzipWaitsForAPackageThatTakesSecondsToExtract()
        {
            // A fixed seed makes the roughly six million characters of digits and spaces the same
            // on every run.
            Random random = new Random(1);
            StringBuilder chip = new StringBuilder();
            while (chip.Length < 6000000)
            {
                chip.Append(random.Next(100000)).Append(' ');
            }
            File.WriteAllText(Path.Combine(dir, "fw.bin"), chip.ToString());
            // PPMd at its highest level takes some seconds to unpack this, past the two-second wait.
            string package = Pack("big.7z", "-psecret -m0=PPMd -mx=9");
            unzip.SetPassword("secret");

            Assert.Equal(DoUnZipProcess.UnzipResult.OK, unzip.Unzip(package));

            // The text is all ASCII and WriteAllText writes UTF-8 without a byte order mark, so
            // the extracted file's byte length equals the character count.
            Assert.Equal(chip.Length, new FileInfo(unzip.GetChipFile()).Length);
        }

        [Fact]
        public void WrongPasswordAndUnencryptedPackageAreRefused()
        {
            string package = Pack("pkg.7z", "-psecret");
            string plain = Pack("plain.7z", "");
            unzip.SetPassword("wrong");

            Assert.Equal(DoUnZipProcess.UnzipResult.InvalidPassword, unzip.Unzip(package));
            // A plain archive is refused even when a password is set.
            Assert.Equal(DoUnZipProcess.UnzipResult.NoCryptedZipFile, unzip.Unzip(plain));
        }

        [Fact]
        public void LogAppendsTimedLinesAfterStartMarkAndKeepsEarlierRuns()
        {
            string log = Path.Combine(dir, "dump.log");
            LogMnger.GetInst().SetLogFile(log);
            LogMnger.GetInst().WriteLog("first");
            LogMnger.GetInst().Close();
            LogMnger.GetInst().SetLogFile(log);
            LogMnger.GetInst().WriteLog("second");
            LogMnger.GetInst().Close();

            string[] lines = File.ReadAllLines(log);
            Assert.Equal(4, lines.Length);
            Assert.Contains("START", lines[0]);
            // Each SetLogFile writes a START line, and both runs' start lines are equal, so after
            // two runs the file holds mark, first, mark, second.
            Assert.Equal(lines[0], lines[2]);
            Assert.EndsWith(" :first", lines[1]);
            Assert.EndsWith(" :second", lines[3]);
            DateTime time;
            // Each message line is a time stamp followed by " :" and the message, and the part
            // before the message must parse as a date.
            Assert.True(DateTime.TryParse(lines[3].Substring(0, lines[3].Length - " :second".Length), out time));
        }
    }
}

/*
 * Writes keys to a new temporary ini file through UtilityDll and reads them back, checking that
 * rewriting a key replaces its value and that a key missing from its section returns the given
 * default.
 */
using System.IO;
using XSpliteS;
using Xunit;

namespace BriteTia.Tests
{
    public class IniTests
    {
        [Fact]
        public void WrittenKeysReadBackAndMissingKeyGivesDefault()
        {
            string ini = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            // A nonzero result means the write succeeded.
            Assert.NotEqual(0, UtilityDll.WriteStringData("Device", "ip", "127.0.0.1", ini));
            Assert.NotEqual(0, UtilityDll.WriteStringData("Screen", "rows", "3", ini));
            Assert.NotEqual(0, UtilityDll.WriteStringData("Device", "ip", "127.0.0.2", ini));

            Assert.Equal("127.0.0.2", UtilityDll.ReadIniData("Device", "ip", "none", ini));
            Assert.Equal("3", UtilityDll.ReadIniData("Screen", "rows", "none", ini));
            Assert.Equal("none", UtilityDll.ReadIniData("Screen", "ip", "none", ini));
            File.Delete(ini);
        }
    }
}

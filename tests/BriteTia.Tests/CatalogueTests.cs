/*
 * Checks the monitor catalogue and the device name list against small XML files written to a fresh
 * temporary folder, and checks MyDoubleParse on its own. Both loaders are shared instances, so
 * each test loads its own file before it asserts anything.
 */
using System.IO;
using System.Xml;
using XSpliteS;
using Xunit;

namespace BriteTia.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Each test object gets a new random folder, and xUnit builds one object per test, so
        /// tests never share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CatalogueTests()
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Every model gets screenWidth and screenHeight of 1.00, which lets the asserts tell sizes
        /// worked out from resolution and dot pitch apart from sizes read from the file.
        /// </summary>
        private static string Model(int id, string name, string pitch)
        {
            return "<model Id=\"" + id + "\" manufacturer=\"x\" model=\"" + name + "\" screenWidth=\"1.00\" screenHeight=\"1.00\""
                + " bezelLeft=\"0.50\" bezelRight=\"0.50\" bezelTop=\"1.25\" bezelBottom=\"1.25\" resolutionWidth=\"1920\""
                + " resolutionHeight=\"1080\" refreshRate=\"60\" dotPitch=\"" + pitch + "\" />";
        }

        [Fact]
        public void MonitorCatalogueLoadsSelectsAndSavesBack()
        {
            string file = Path.Combine(dir, "monitors.xml");
            // The root's manufacturer and model attributes name the selected pair, Beta and B2,
            // and the second manufacturer holds two models.
            File.WriteAllText(file, "<facturers manufacturer=\"Beta\" model=\"B2\">"
                + "<facturer Id=\"1\" manufacturer=\"Alpha\">" + Model(1, "A1", "0.2745") + "</facturer>"
                + "<facturer Id=\"2\" manufacturer=\"Beta\">" + Model(2, "B1", "0.5") + Model(3, "B2", "0.25") + "</facturer>"
                + "</facturers>");
            MonitorUtility monitors = MonitorUtility.getInstance();

            monitors.LoadMonitorsFiles(file);

            Assert.Equal(2, monitors.facturerList_.Count);
            Assert.Equal(2, monitors.facturerList_[1].modelList.Count);
            cls_monitors selected = null;
            Assert.True(monitors.GetSelectedFacturerAndModel(ref selected));
            Assert.Equal("B2", selected.model);
            Assert.Equal("Beta", selected.manufacturer);
            Assert.Equal(1.25, selected.bezelTop);

            // When no manufacturer lists the model name, there is no valid selection: the call
            // returns false and selected keeps the model it already held.
            monitors.SaveMonitorsFile("Alpha", "none");
            Assert.False(monitors.GetSelectedFacturerAndModel(ref selected));
            Assert.Equal("B2", selected.model);

            monitors.SaveMonitorsFile("Alpha", "A1");
            monitors.LoadMonitorsFiles(file);
            Assert.Equal("Alpha", monitors.selected_facturer);
            Assert.True(monitors.GetSelectedFacturerAndModel(ref selected));
            // The expected sizes are resolution times dot pitch: 1920 × 0.2745 = 527.04 and 1080 ×
            // 0.2745 = 296.46, not the 1.00 written in the file.
            Assert.Equal(527.04, selected.screenWidth, 6);
            Assert.Equal(296.46, selected.screenHeight, 6);
            Assert.Equal(0.2745, selected.dotPitch, 9);
            Assert.Equal(0.5, selected.bezelLeft);
            Assert.Equal(60, selected.refreshRate);
            // B2 has a pitch of 0.25, so its width is 1920 × 0.25 = 480.
            Assert.Equal(480, monitors.facturerList_[1].modelList[1].screenWidth, 6);
        }

        [Fact]
        public void ChannelNamesAreFoundByDeviceAndByChannelAndRenamed()
        {
            string file = Path.Combine(dir, "namelist.xml");
            File.WriteAllText(file, "<devices>"
                + "<device Id=\"1\" name=\"left\" channel0=\"L-in\" channel1=\"L-out\" />"
                + "<device Id=\"2\" name=\"right\" channel0=\"R-in\" channel1=\"R-out\" />"
                + "</devices>");
            NamelistMangr names = NamelistMangr.GetInst();

            names.LoadFiles(file);

            // Given a channel argument, the lookup returns the device itself, and null for an Id
            // that is not in the list.
            Assert.Equal("right", names.getChannelNameById(2, 0).name);
            Assert.Null(names.getChannelNameById(9, 0));
            // A single number counts channels across devices, two per device: 1 is device 1
            // channel 0, 4 is device 2 channel 1, and 5 is past the last device, so it gives an
            // empty string.
            Assert.Equal("L-in", names.getChannelNameById(1));
            Assert.Equal("R-out", names.getChannelNameById(4));
            Assert.Equal("", names.getChannelNameById(5));

            names.updateChannelNametoFile(2, 1, "R-main");
            names.LoadFiles(file);
            Assert.Equal("R-main", names.getChannelNameById(4));
            Assert.Equal("R-in", names.getChannelNameById(3));

            // Loading again replaces the devices, so only two are written back.
            names.updateChannelNametoFile(1, 0, "L-main");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal(2, doc.GetElementsByTagName("device").Count);
        }

        [Fact]
        public void MyDoubleParseKeepsSignUnderOneAndReadsWholeNumbers()
        {
            Assert.Equal(-0.5, UtilityDll.MyDoubleParse("-0.5"));
            Assert.Equal(12, UtilityDll.MyDoubleParse("12"));
            Assert.Equal(1.2345678901234, UtilityDll.MyDoubleParse("1.2345678901234"), 12);
        }
    }
}

/*
 * Tests saving and loading scenes and layouts against one wall that the constructor rebuilds. The
 * scene manager, the wall, the link table and the SDK are static shared instances, so each test
 * clears them and points App_path at its own temporary folder. Scene files go under DeviceLayout
 * and layout files under Layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using XSpliteS.Model;
using XSpliteS.SceneModel;
using Xunit;

namespace BriteTia.Tests
{
    /// <summary>
    /// A wall of two linked devices: monitors 1 and 2 on device 1, monitor 5 on device 2, each
    /// 100 x 50 mm inside 1 mm bezels, side by side from x = 0.
    /// </summary>
    public class SceneTests
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly SceneManager scenes = SceneManager.GetInst();

        public SceneTests()
        {
            Directory.CreateDirectory(dir);
            // Resolution.xml must sit beside the test binaries, and GetResolutionById looks for
            // this copy once App_path is changed.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resolution.xml"), Path.Combine(dir, "Resolution.xml"));
            XSpliteS.Model.Global.App_path = dir;
            // Only group 0 is cleared, because every test here uses that group.
            scenes.m_sceneList[0].Clear();
            gui.displayWall.monitors.Clear();
            gui.displayWall.inputs.Clear();
            // UpdateDeviceMode below adds devices 1 and 2 with no link, so once the link is set
            // the table holds 1 → 2 and 2 → 0.
            SeldeNexModel.GetInst().m_devNextLink.Clear();
            AddMonitor(1, 0);
            AddMonitor(2, 102);
            AddMonitor(5, 204);
            SeldeNexSDK.GetInst().UpdateDeviceMode(1, EnumDeviceMode.DeviceMode_MainDevice);
            SeldeNexSDK.GetInst().UpdateDeviceMode(2, EnumDeviceMode.DeviceMode_SubDevice);
            SeldeNexModel.GetInst().updateDevLink_NextDevId(1, 2);
            // Window 1 spans x 130 to 170, inside device 1's display span of 1 to 203. Window 2
            // spans 190 to 210 and reaches device 2's span of 205 to 305. Window 3 spans -110 to
            // -90, left of every monitor.
            AddInput(1, 150, 40);   // on device 1
            AddInput(2, 200, 20);   // over devices 1 and 2
            AddInput(3, -100, 20);  // over no device
        }

        private void AddMonitor(uint id, double x)
        {
            Monitor mon = new Monitor();
            mon.Id = id;
            mon.position.x = x;
            mon.resolutionWidth = 1000;
            mon.resolutionHeight = 500;
            mon.dotPitch = 0.1;
            mon.screenWidth = 100;
            mon.screenHeight = 50;
            mon.bezelLeft = mon.bezelRight = mon.bezelTop = mon.bezelBottom = 1;
            gui.displayWall.monitors.Add(mon);
        }

        private void AddInput(uint winId, double centreX, double width)
        {
            Input input = new Input();
            input.WinId = winId;
            input.InputChannelId = (int)winId + 10;
            // Every window is given device 2 here, so the device Ids in saved files do not come
            // from this field.
            input.devId = 2;
            input.position.x = centreX;
            input.position.y = 26;
            input.width = width;
            input.height = 20;
            gui.displayWall.inputs.Add(input);
        }

        private string SceneFile(int id)
        {
            return Path.Combine(dir, "DeviceLayout", "Layout-" + id + ".xml");
        }

        private SceneManager.DeviceScene Scene(int id)
        {
            SceneManager.DeviceScene scene = null;
            Assert.True(scenes.GetSceneById(0, id, ref scene));
            return scene;
        }

        [Fact]
        public void SaveSceneLayoutWritesResolutionDevicesModesAndWindows()
        {
            scenes.SaveSceneLayout(1, "Main");

            XmlDocument doc = new XmlDocument();
            doc.Load(SceneFile(1));
            Assert.Equal("Main", doc.DocumentElement.GetAttribute("name"));
            // The eleven timing values of the chosen resolution, joined by commas.
            Assert.Equal("88,4,148500,67500,1080,1920,5,44,1,1,60", ((XmlElement)doc.GetElementsByTagName("resolution")[0]).GetAttribute("param"));
            XmlNodeList devices = doc.GetElementsByTagName("Device");
            Assert.Equal(3, devices.Count);
            Assert.Equal("5", ((XmlElement)devices[2]).GetAttribute("Id"));
            XmlNodeList modes = doc.GetElementsByTagName("Mode");
            // There is one Mode per device in the link table. Device 1 records device 2 as its
            // next device, and device 2's mode 1 is DeviceMode_SubDevice, the enum's second value.
            Assert.Equal(2, modes.Count);
            Assert.Equal("2", ((XmlElement)modes[0]).GetAttribute("DevLinkNextDevId"));
            Assert.Equal("1", ((XmlElement)modes[1]).GetAttribute("mode"));
            XmlNodeList windows = doc.GetElementsByTagName("Window");
            // Window 2 overlaps the areas of both devices and lists both Ids; window 3 overlaps
            // none and is written with no attributes.
            Assert.Equal("1", ((XmlElement)windows[0]).GetAttribute("devId"));
            Assert.Equal("1,2", ((XmlElement)windows[1]).GetAttribute("devId"));
            Assert.Equal(0, windows[2].Attributes.Count);

            // A scene whose file can't be written is reported and stays absent.
            scenes.loadAllSceneFile();
            // A folder at the file's own path makes opening that file for writing fail.
            Directory.CreateDirectory(SceneFile(2));
            Assert.False(scenes.SaveSceneLayout(2, "Lost"));
            Assert.False(scenes.IsExistSceneId(0, 2));
        }

        [Fact]
        public void LoadAllSceneFileReadsSavedScenesIntoGroupZero()
        {
            scenes.SaveSceneLayout(1, "Main");
            scenes.SaveSceneLayout(3, "Evening");
            scenes.m_sceneList[0].Clear();

            scenes.loadAllSceneFile();

            // Four entries are expected although only scenes 1 and 3 have files, so whether a
            // scene exists is checked with IsExistSceneId.
            Assert.Equal(4, scenes.GetSceneListByPanel(0).Count);
            Assert.True(scenes.IsExistSceneId(0, 1));
            Assert.False(scenes.IsExistSceneId(0, 2));
            Assert.Equal("Evening", Scene(3).Name);
            SceneManager.DeviceScene main = Scene(1);
            Assert.Equal(3, main.smartOutputChannel.Count);
            Assert.Equal(2u, main.smartOutputChannel[2].devId);
            Assert.Equal(1u, main.smartOutputChannel[2].phy_ch);
            // Monitor 5 sits at x 204 with 1 mm bezels, so its display area starts at 205, 1, and
            // its pixel size is the 0.1 mm dot pitch.
            Assert.Equal(205, main.smartOutputChannel[2].p_hpos_f);
            Assert.Equal(1, main.smartOutputChannel[2].p_vpos_f);
            Assert.Equal(0.1, main.smartOutputChannel[0].pix_hsize);
            // The window over no device is dropped.
            Assert.Equal(2, main.smartWindowList.Count);
            Assert.Equal(12, main.smartWindowList[1].SourceId);
            // Window 2 starts at 200 − 20 / 2 = 190 and ends vertically at 26 + 20 / 2 = 36.
            Assert.Equal(190, main.smartWindowList[1].win_hstart);
            Assert.Equal(36, main.smartWindowList[1].win_vend);
        }

        [Fact]
        public void ScenesAreRenamedDeletedAndUpdated()
        {
            scenes.SaveSceneLayout(1, "Main");
            scenes.loadAllSceneFile();

            // Renaming changes both the loaded scene and the name attribute in its file.
            scenes.UpdateSceneNameById(0, 1, "Renamed");
            Assert.Equal("Renamed", Scene(1).Name);
            XmlDocument doc = new XmlDocument();
            doc.Load(SceneFile(1));
            Assert.Equal("Renamed", doc.DocumentElement.GetAttribute("name"));

            scenes.DeleteSceneById(0, 1);
            Assert.False(scenes.IsExistSceneId(0, 1));
            Assert.False(File.Exists(SceneFile(1)));

            SceneManager.DeviceScene scene = new SceneManager.DeviceScene();
            scene.Id = 2;
            scene.Name = "Wide";
            scene.rowcount = 2;
            scene.columncount = 3;
            // An update stores the given object itself, not a copy, and writes a file whose
            // Combination count is rowcount × columncount, 2 × 3 = 6.
            scenes.UpdateSceneById(0, 2, scene);
            Assert.Same(scene, Scene(2));
            Assert.True(scenes.IsExistSceneId(0, 2));
            doc.Load(Path.Combine(dir, "DeviceLayout", "1-2.xml"));
            XmlElement comb = (XmlElement)doc.GetElementsByTagName("Combination")[0];
            Assert.Equal("6", comb.GetAttribute("count"));
            Assert.Equal("Wide", comb.GetAttribute("name"));
        }

        [Fact]
        public void LayoutFileSavesTheWallAndLoadsItIntoTheSdk()
        {
            Assert.True(FileSoftScene.GetInst().SaveLayoutFile("wall"));
            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            // With the link table and resolutions cleared, everything asserted next must come back
            // from the file.
            SeldeNexModel.GetInst().m_devNextLink.Clear();
            sdk.m_devResolution.Clear();

            Assert.True(FileSoftScene.GetInst().LoadLayoutFromFile(Path.Combine(dir, "Layout", "wall.xml")));

            Assert.Equal(3, sdk.m_smartOutputChannel.Count);
            Assert.Equal(1u, sdk.m_smartOutputChannel[2].phy_ch);
            Assert.Equal(103, sdk.m_smartOutputChannel[1].p_hpos_f);
            Assert.Equal(1, sdk.m_smartOutputChannel[1].vScreenEdge.bezelLeft);
            // A resolution comes back for each linked device, with devId filled in for each
            // device.
            Assert.Equal(new uint[] { 1, 2 }, sdk.m_devResolution.Keys);
            Assert.Equal(2u, sdk.m_devResolution[2].devId);
            Assert.Equal(1920, sdk.m_devResolution[2].DE_LENGTH);
            EnumDeviceMode mode = EnumDeviceMode.DeviceMode_MainDevice;
            Assert.True(sdk.GetDeviceMode(2, ref mode));
            Assert.Equal(EnumDeviceMode.DeviceMode_SubDevice, mode);
            uint next = 0;
            SeldeNexModel.GetInst().GetNextLinkedDevId(1, ref next);
            Assert.Equal(2u, next);
            Assert.Equal(3, sdk.m_smartWindowList.Count);
            // Loading from the layout file puts every window on device 1, unlike the overlap-based
            // Ids of a saved scene. Window 3 starts at -100 − 20 / 2 = -110.
            Assert.All(sdk.m_smartWindowList, w => Assert.Equal(1u, w.devId));
            Assert.Equal(-110, sdk.m_smartWindowList[2].win_hstart);

            // A device without its dotPitch fails the load.
            string file = Path.Combine(dir, "Layout", "wall.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            ((XmlElement)doc.GetElementsByTagName("Device")[1]).RemoveAttribute("dotPitch");
            doc.Save(file);
            Assert.False(FileSoftScene.GetInst().LoadLayoutFromFile(file));
        }

        [Fact]
        public void ReloadKeepsNegativePositions()
        {
            // Moving monitor 1 to -50.25 puts its display area at -49.25 to 50.75, and window 3
            // now spans -25 to -15, which overlaps it.
            gui.displayWall.monitors[0].position.x = -50.25;
            gui.displayWall.inputs[2].position.x = -20;
            gui.displayWall.inputs[2].width = 10;
            scenes.SaveSceneLayout(1, "Main");

            scenes.loadAllSceneFile();

            SceneManager.DeviceScene main = Scene(1);
            Assert.Equal(-49.25, main.smartOutputChannel[0].p_hpos_f);
            // Window 3 is kept because it now overlaps device 1, and its negative ends come
            // through the save and reload unchanged.
            Assert.Equal(3, main.smartWindowList.Count);
            Assert.Equal(-25, main.smartWindowList[2].win_hstart);
            Assert.Equal(-15, main.smartWindowList[2].win_hend);
        }

        [Fact]
        public void ReloadSkipsDeviceWithWrongFieldCountAndLeavesOutBrokenFile()
        {
            scenes.SaveSceneLayout(1, "Main");
            XmlDocument doc = new XmlDocument();
            doc.Load(SceneFile(1));
            XmlElement device = (XmlElement)doc.GetElementsByTagName("Device")[1];
            // An extra trailing field gives monitor 2's Device the wrong field count, so the
            // reload skips that device alone and monitor 5 at 205 becomes the second channel.
            device.SetAttribute("param", device.GetAttribute("param") + ",0");
            doc.Save(SceneFile(1));
            // Unclosed XML in scene 2's file makes that file fail to parse; the reload leaves that
            // scene out and still reads scene 1.
            File.WriteAllText(SceneFile(2), "<Layout name=\"broken\"><Monitors>");

            scenes.loadAllSceneFile();

            Assert.Equal(3, scenes.GetSceneListByPanel(0).Count);
            Assert.DoesNotContain(scenes.GetSceneListByPanel(0), s => s.Id == 2);
            Assert.Equal(2, Scene(1).smartOutputChannel.Count);
            Assert.Equal(205, Scene(1).smartOutputChannel[1].p_hpos_f);
        }
    }
}

/*
 * Keeps an in-memory list of up to four layout scenes per group and mirrors them to XML files
 * under App_path\DeviceLayout. loadAllSceneFile fills group 0 from Layout-1.xml to Layout-4.xml.
 * It parses each file into a DeviceScene through loadLayoutFileDataFromXML and adds a blank
 * invalid placeholder for each missing file. SaveSceneLayout captures the live display wall,
 * device modes and windows through saveLayoutFile, then marks the matching group 0 scene valid.
 * The other methods find, rename, replace or invalidate scenes by Id and rewrite or delete the
 * matching file, and UI bound to the ObservableCollection lists sees these edits. Positions are
 * stored as 32-bit values split into 16-bit high and low halves, which the loader joins back
 * together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using XSpliteS.Model;
using System.ComponentModel;
using System.Xml;
using System.IO;


namespace XSpliteS.SceneModel
{
    /// <summary>
    /// One shared instance reached through GetInst; the constructor is private, so no other
    /// instance can be made.
    /// </summary>
    class SceneManager
    {
        /// <summary>
        /// Created when the class is first used, so GetInst never returns null; the field is public
        /// and not readonly, so code that assigns it changes what GetInst returns.
        /// </summary>
        public static SceneManager m_sceneInstance = new SceneManager();
        /// <summary>
        /// One collection per group, indexes 0 to 3; the constructor fills all four, but
        /// loadAllSceneFile and SaveSceneLayout only touch index 0. A groupId outside 0..3 passed
        /// to the methods below throws IndexOutOfRangeException.
        /// </summary>
        public ObservableCollection<DeviceScene>[] m_sceneList = new ObservableCollection<DeviceScene>[4]; 
        /// <summary>
        /// One scene slot: grid figures used when writing a Combination element, plus the output
        /// channels, device modes, windows and resolutions parsed from a layout file. Only Id and
        /// Name raise PropertyChanged; the public fields change without notice.
        /// </summary>
        public class DeviceScene : INotifyPropertyChanged
        {
            private int id;
            private string name="";
            /// <summary>
            /// rowcount and columncount are written by UpdateSceneById, whose count attribute is
            /// their product, e.g. 2 rows by 3 columns gives 6.
            /// </summary>
            public int rowcount;
            public int columncount;
            /// <summary>
            /// Written by UpdateSceneById as "HxV", horizontal first, e.g. HResolute 1920 and
            /// VResolute 1080 give "1920x1080".
            /// </summary>
            public int VResolute;
            public int HResolute;

            public int logicalsubscr_hori;
            public int logicalsubscr_veri;

            public int comb_setting_mode;
        
            public int devOutputType;

            /// <summary>
            /// Cleared when a resolution element is loaded; the resolution read from the file is
            /// handed to the SDK through AddDevResolution rather than stored here.
            /// </summary>
            public Dictionary<uint, SMART_RESOLUTIONEX> m_devResolution = new Dictionary<uint, SMART_RESOLUTIONEX>();
            /// <summary>
            /// Filled in file order, one entry per Device element whose param has 16 fields; the
            /// window pass reads pixel pitch from its first entries, so Monitors are parsed before
            /// Windows.
            /// </summary>
            public List<SMART_LED_OUTPUTCHANNEL> smartOutputChannel = new List<SMART_LED_OUTPUTCHANNEL>();
            public List<SMART_DeviceMode> smartDeviceMode = new List<SMART_DeviceMode>();
            public List<SMART_WINCONTEXT> smartWindowList = new List<SMART_WINCONTEXT>();
            public int Id { get { return id;} set { id = value; OnPropertyChanged(new PropertyChangedEventArgs("Id"));} }
            public string Name {
                get
                {
                    // Returns "" while the scene is invalid even if a name is stored, so a
                    // placeholder or deleted slot shows blank; the setter stores the value
                    // regardless of bValidScene.
                    if (bValidScene)
                    {
                        return name;
                    }
                     return "";
                }
                set 
                { 
                    name = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Name"));
                }
            }


            /// <summary>
            /// Name reads as empty while this is false, and IsExistSceneId therefore reports only
            /// scenes that are both valid and named.
            /// </summary>
            public bool bValidScene; //为了显示(为了区分 场景id 和 物理id)


            public event PropertyChangedEventHandler PropertyChanged;
            //在attribute改变的时候调用
            public void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                // Handlers receive this scene as sender; with no subscribers the call does
                // nothing.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }
        }

        private SceneManager()
        {
            // All four groups get an empty list here so later indexing never meets a null entry.
            for (int i = 0; i < 4; i++)
            {
                m_sceneList[i] = new ObservableCollection<DeviceScene>();
            }
        }

        public static SceneManager GetInst()
        {
            return m_sceneInstance;
        }

        public void loadAllSceneFile()
        {
            string layoutFileName;
            string appPath = Model.Global.App_path + "\\" + "DeviceLayout\\";
            // 初始化物理组， 此时允许加载场景的个数是 4个/  目前支持1个组，每个组的最大数量
            for (int i = 0; i < 1; i++)
            {
                // Slots are added in order 1 to 4, but a file that exists and fails to parse adds
                // nothing, leaving a gap, e.g. a bad Layout-2.xml gives Ids 1, 3 and 4. Nothing is
                // cleared first, so a second call appends another set with the same Ids.
                for (int j = 1; j <= 4; j++)
                {
                    layoutFileName = string.Format("{0}Layout-{1}.xml",appPath,j);
                    Console.WriteLine(layoutFileName);
                    if (System.IO.File.Exists(layoutFileName))
                    {
                        DeviceScene deviceLayout = new DeviceScene();
                        // Id and bValidScene are set after parsing, since the loader fills only
                        // name, channels and windows; the name stored during parsing becomes
                        // visible once bValidScene is true.
                        if(loadLayoutFileDataFromXML(layoutFileName, ref deviceLayout))
                        {
                            deviceLayout.Id = j;
                            deviceLayout.bValidScene = true;
                            m_sceneList[i].Add(deviceLayout);
                        }
                    }
                    else
                    {
                        // The placeholder keeps slot j in the list so its Id can later be matched
                        // by SaveSceneLayout or UpdateSceneNameById.
                        DeviceScene deviceLayout = new DeviceScene();
                        deviceLayout.Id = j;
                        deviceLayout.bValidScene = false;
                        deviceLayout.Name = "";
                        m_sceneList[i].Add(deviceLayout);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the live collection, not a copy, so callers that add or remove items change the
        /// manager's state.
        /// </summary>
        public ObservableCollection<DeviceScene> GetSceneListByPanel(int GroupId = 0)
        {  
            return  m_sceneList[GroupId];
        }
        /// <summary>
        /// Linear search; the first scene with the Id wins, and scene is left untouched when
        /// nothing matches, so callers must check the result before using it.
        /// </summary>
        public bool GetSceneById(int groupId, int sceneId,ref DeviceScene scene)
        {
            for (int i = 0; i < m_sceneList[groupId].Count; i++)
            {
                if (m_sceneList[groupId][i].Id == sceneId)
                {
                    scene = m_sceneList[groupId][i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first scene with the Id is tested: true when its Name is non-empty, which
        /// through the Name getter means valid and named; an invalid slot or an absent Id gives
        /// false.
        /// </summary>
        public bool IsExistSceneId(int panel, int sceneId)
        {
            int index = 0;
            for (index = 0; index < m_sceneList[panel].Count; index++)
            {
                DeviceScene scene =  m_sceneList[panel][index];
                if (scene.Id == sceneId)
                {
                    if (scene.Name.Length > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }
        public void UpdateSceneById(int groupId, int sceneId, DeviceScene scene)
        {
            // 更新本地的场景UI
            int i;
            // The list entry is replaced by the caller's object, which ObservableCollection
            // reports as a Replace, and that same object is then flagged valid, so the file below
            // gets valid="1". When no entry has the Id nothing is replaced and the flag keeps the
            // caller's value.
            for (i= 0; i < m_sceneList[groupId].Count ; i++)
            {
                if (m_sceneList[groupId][i].Id == sceneId)
                {
                    m_sceneList[groupId][i] = scene;
                    m_sceneList[groupId][i].bValidScene = true; //设置有效
                    break;
                }
            }

            string appPath = Model.Global.App_path +"\\"+ "DeviceLayout\\";
            // The name joins the 1-based group number and the scene Id, e.g. groupId 0 and sceneId
            // 3 give "1-3.xml" in the DeviceLayout folder; the folder is not created here, so Save
            // throws if it is missing.
            string layoutFileName = string.Format("{0}{1}-{2}.xml", appPath, groupId+1, sceneId);

            // xml相关
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);  //声明版本和编码 
            xmlDoc.AppendChild(xmldecl);
            XmlElement xmlElem = xmlDoc.CreateElement("Layout");
            xmlDoc.AppendChild(xmlElem);

            //附件配置
            XmlElement combElemParam = xmlDoc.CreateElement("Combination");
            xmlElem.AppendChild(combElemParam);

            XmlAttribute combAttr1 = xmlDoc.CreateAttribute("rowcount");
            combAttr1.Value = scene.rowcount.ToString();
            combElemParam.Attributes.Append(combAttr1);
            XmlAttribute combAttr2 = xmlDoc.CreateAttribute("columncount");
            combAttr2.Value = scene.columncount.ToString();
            combElemParam.Attributes.Append(combAttr2);

            XmlAttribute combAttr3 = xmlDoc.CreateAttribute("resolution");
            combAttr3.Value = string.Format("{0}x{1}", scene.HResolute, scene.VResolute);
            combElemParam.Attributes.Append(combAttr3);

            XmlAttribute combAttr4 = xmlDoc.CreateAttribute("count");
            combAttr4.Value = string.Format("{0}", scene.rowcount* scene.columncount);
            combElemParam.Attributes.Append(combAttr4);

            XmlAttribute combAttr5 = xmlDoc.CreateAttribute("h_logicalsubscr");
            combAttr5.Value = scene.logicalsubscr_hori.ToString();
            combElemParam.Attributes.Append(combAttr5);
            
            XmlAttribute combAttr6 = xmlDoc.CreateAttribute("v_logicalsubscr");
            combAttr6.Value = scene.logicalsubscr_veri.ToString();
            combElemParam.Attributes.Append(combAttr6);

            XmlAttribute combAttr7 = xmlDoc.CreateAttribute("valid");
            if (scene.bValidScene)
            {
                combAttr7.Value = "1";
            }
            else
            {
                combAttr7.Value = "0";
            }
            combElemParam.Attributes.Append(combAttr7);


            XmlAttribute combAttr8 = xmlDoc.CreateAttribute("name");
            // Goes through the Name getter, so a scene that is still invalid writes an empty name.
            combAttr8.Value = scene.Name;
            combElemParam.Attributes.Append(combAttr8);

            xmlDoc.Save(layoutFileName);
        }

        public void DeleteSceneById(int groupId, int sceneId)
        {
            int i;
            // Only the first match changes, and it stays in the list as an invalid, unnamed slot
            // so its Id can be saved again later.
            for (i = 0; i < m_sceneList[groupId].Count; i++)
            {
                if (m_sceneList[groupId][i].Id == sceneId)
                {
                    m_sceneList[groupId][i].bValidScene = false;
                    m_sceneList[groupId][i].Name = "";
                    break;
                }
            }
            //删除文件
            string appPath = Model.Global.App_path + "\\" + "DeviceLayout\\";
            // The file is chosen by sceneId alone, Layout-{sceneId}.xml, whatever groupId is; a
            // missing file is passed over without error.
            string layoutFileName = string.Format("{0}Layout-{1}.xml", appPath, sceneId);
            if (System.IO.File.Exists(layoutFileName))
            {
                System.IO.File.Delete(layoutFileName);
            }
        }

        /// <summary>
        /// Builds the layout file from global state rather than from a DeviceScene: the resolution
        /// chosen in Model.Global.dropdownResolutionId, the monitors and inputs of
        /// Model.gui.displayWall, and device modes from the SDK singletons. Sections go under the
        /// root in the order resolution, Monitors, ModesList, Windows, and the root joins the
        /// document only at the end, just before Save.
        /// </summary>
        private void saveLayoutFile(int sceneId, string layoutFileName,string sceneName)
        {
            string attrValue = "";
            UtilityDll.OutputDebugStringW("==== start file");
            string backValue,tmpValue;
            // 1 保存屏幕LED发送数据
            XmlDocument xmlDoc = new XmlDocument();
            //处理声明
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);  //声明版本和编码 
            xmlDoc.AppendChild(xmldecl);
            //创建根节点
            XmlElement xmlElem = xmlDoc.CreateElement("Layout");
            xmlElem.SetAttribute("id", sceneId.ToString());
            xmlElem.SetAttribute("name", sceneName);

            //电视墙界面数据
            XmlElement xmlMonitorsElem  = xmlDoc.CreateElement("Monitors");

            //smartdevice模式数据
            XmlElement xmlDeviceModeElem = xmlDoc.CreateElement("ModesList");
            
            int index = 0;
            int groupId = 0;
            Model.Monitor tMonitors ;
            uint groupChId = 0;

            // 1.0  分辨率信息数据
            Model.ResolutionFile.PIXEL_INFO pinfo = new Model.ResolutionFile.PIXEL_INFO();
            Model.ResolutionFile resolutionInst = Model.ResolutionFile.GetInst();
            // The resolution element is written only when the Id is found; its 11 comma-separated
            // values are read back by the loader in this same order.
            if (resolutionInst.GetResolutionById(Model.Global.dropdownResolutionId, ref pinfo))
            {
                XmlElement resolExtAttribute = xmlDoc.CreateElement("resolution");
                backValue = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}", pinfo.H_FrontPorch, pinfo.V_FrontPorch,
                                                                                   pinfo.PIXELRATE, pinfo.LINERATE,
                                                                                   pinfo.DE_HEIGHT, pinfo.DE_LENGTH,
                                                                                   pinfo.VSYNCWIDTH, pinfo.HSYNCWIDTH,
                                                                                   pinfo.HPOLARITY, pinfo.VPOLARITY, pinfo.RefreshRate);
                resolExtAttribute.SetAttribute("param", backValue);
                xmlElem.AppendChild(resolExtAttribute);
            }
            

            UtilityDll.OutputDebugStringW("1屏幕LED的信息数据");
            // 2. 输出到显示屏的每个屏幕发送数据
            for (index = 0; index < Model.gui.displayWall.monitors.Count ; index++)
            {
                XmlElement childNode = xmlDoc.CreateElement("Device");

                tMonitors = Model.gui.displayWall.monitors[index];
                // Monitors are grouped four per device: Id 6 gives device (5/4)+1 = 2 and channel
                // (5%4)+1 = 2, and Id 4 gives device 1, channel 4.
                groupId = ((int)(tMonitors.Id - 1) / 4) + 1;
                groupChId = ((tMonitors.Id - 1) % 4) + 1;

                // The stored position is the top-left corner of the monitor's bounds, rect.min.
                Model.Rectangle rect = tMonitors.getZeroScreenBounds();
                Model.Vec2 p_position = rect.min;
                Model.Vec2 pos = new Model.Vec2();
                pos.x = p_position.x;
                pos.y = p_position.y;

                Model.SMART_LED_OUTPUTCHANNEL smart_output = new Model.SMART_LED_OUTPUTCHANNEL();
                smart_output.valid = true;
                smart_output.screenId = 0;
                smart_output.phy_ch = groupChId;

                double pix_pitch = tMonitors.dotPitch;
                smart_output.pix_hsize = pix_pitch; // 点距
                smart_output.pix_vsize = smart_output.pix_hsize;

                smart_output.p_hpos_f = pos.x;
                smart_output.p_vpos_f = pos.y;
                smart_output.h_start = 0;
                smart_output.h_size = (uint)tMonitors.resolutionWidth;
                smart_output.v_start = 0;
                smart_output.v_size = (uint)tMonitors.resolutionHeight;
                smart_output.mirror = (uint)(tMonitors.mirrorMode ? 1 : 0);
                smart_output.rotation = (uint)tMonitors.rotation;
                smart_output.displayMode = (uint)tMonitors.displayMode;
                smart_output.devId = (uint)groupId;

                // Pixel pitch becomes an integer through a utility; it is written twice in param,
                // as horizontal and vertical pitch, each followed by a 0.
                uint dispitchValue = utility.DispitchPhysicalTo1000Int(smart_output.pix_hsize);

                uint HorPosHigh, HorPosLow, VerPosHigh, VerPosLow;
                uint hex_hpos = utility.PhysicalPos2Hex(smart_output.p_hpos_f);
                // The 32-bit position is split into two 16-bit halves, e.g. 0x00012345 gives high
                // 0x0001 and low 0x2345; the loader rebuilds it as (high << 16) + low.
                HorPosHigh = ((hex_hpos >> 16) & 0xffff);
                HorPosLow = (hex_hpos & 0xffff);
                hex_hpos = utility.PhysicalPos2Hex(smart_output.p_vpos_f);
                VerPosHigh = ((hex_hpos >> 16) & 0xffff);
                VerPosLow = (hex_hpos & 0xffff); 

                // Sixteen fields; the loader accepts a Device only when param splits into exactly
                // 16 parts. The first is the 0-based channel, so channel 2 is written as 1.
                backValue = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15}", smart_output.phy_ch-1, dispitchValue, 0,
                                                                     dispitchValue, 0, HorPosHigh, HorPosLow, VerPosHigh, VerPosLow,
                                                                     smart_output.h_start, smart_output.v_start,
                                                                     smart_output.h_size, smart_output.v_size,
                                                                     smart_output.mirror, smart_output.rotation, smart_output.displayMode);

                attrValue = string.Format("{0}",tMonitors.Id);
                childNode.SetAttribute("Id", attrValue);
                childNode.SetAttribute("param", backValue);
                
                // Bezels are ordered top, bottom, left, right, and the loader reads them back in
                // that order.
                string[] bezelValue = new string[4];
                bezelValue[0] = string.Format("{0}", tMonitors.bezelTop);
                bezelValue[1] = string.Format("{0}", tMonitors.bezelBottom);
                bezelValue[2] = string.Format("{0}", tMonitors.bezelLeft);
                bezelValue[3] = string.Format("{0}", tMonitors.bezelRight);

                for (int frameIndex = 0; frameIndex < 4;frameIndex++)
                {
                    // Under a culture whose decimal separator is a comma, 1.5 formats as "1,5",
                    // which would add a fifth comma-separated part; swapping the comma for a dot
                    // keeps exactly four parts.
                    if (bezelValue[frameIndex].Contains(','))
                    {
                        bezelValue[frameIndex] = bezelValue[frameIndex].Replace(',', '.');
                    }
                }
                backValue = string.Format("{0},{1},{2},{3}", bezelValue[0],bezelValue[1],bezelValue[2],bezelValue[3]);

                childNode.SetAttribute("frame", backValue);

                // Pitch is formatted here as a float with the same comma-to-dot change, separately
                // from the integer pitch inside param.
                tmpValue = string.Format("{0}", (float)tMonitors.dotPitch);
                if (tmpValue.Contains(','))
                {
                    tmpValue = tmpValue.Replace(',', '.');
                }
                childNode.SetAttribute("dotPitch", tmpValue);
                // 加载到xmlDocument里
                xmlMonitorsElem.AppendChild(childNode);
            }

            xmlElem.AppendChild(xmlMonitorsElem);


            //3. 存储模式信息
            SeldeNexSDK uiSdkInst = SeldeNexSDK.GetInst();
            SeldeNexModel uiSdkModeInst = SeldeNexModel.GetInst();
            // Device ids run from 1 to GetDeviceCount; a device whose mode query returns false
            // gets no Mode element, so the ids in ModesList can have gaps.
            int deviceCount = uiSdkModeInst.GetDeviceCount();
            EnumDeviceMode devMode = EnumDeviceMode.DeviceMode_MainDevice;
            uint tmpDevId = 0;
            for (uint i = 1; i <= deviceCount; i++)
            {
                devMode = EnumDeviceMode.DeviceMode_MainDevice;
                if (uiSdkInst.GetDeviceMode(i, ref devMode))
                {
                    XmlElement childModeNode = xmlDoc.CreateElement("Mode");
                    attrValue = i.ToString();
                    childModeNode.SetAttribute("devId", attrValue);
                    backValue = ((int)devMode).ToString();
                    childModeNode.SetAttribute("mode", backValue);

                    // Reset before each call so that, when GetNextLinkedDevId leaves the value
                    // unchanged, DevLinkNextDevId is written as 0 rather than the previous
                    // device's link.
                    tmpDevId = 0;
                    SeldeNexModel.GetInst().GetNextLinkedDevId(i, ref tmpDevId);
                    attrValue = tmpDevId.ToString();
                    childModeNode.SetAttribute("DevLinkNextDevId", attrValue);

                    xmlDeviceModeElem.AppendChild(childModeNode);
                }

            }
            xmlElem.AppendChild(xmlDeviceModeElem);

            UtilityDll.OutputDebugStringW("2window 窗口信息");
            // 2. 输出窗口界面数据
            XmlElement xmlWindowsElem  = xmlDoc.CreateElement("Windows");
            for (index = 0; index < Model.gui.displayWall.inputs.Count; index++)
            {
                List<int> physical = new List<int>();
                XmlElement childNode = xmlDoc.CreateElement("Window");

                Model.Input inputWindow = Model.gui.displayWall.inputs[index];
                SMART_WINCONTEXT smart_winContext = new SMART_WINCONTEXT();

                smart_winContext.WinId = inputWindow.WinId;
                smart_winContext.SourceId = inputWindow.InputChannelId;

                int tempDevid = -1;
                smart_winContext.win_full = 0;


                // 以左上角为准
                Model.Vec2 p_position = inputWindow.position;
                double width = inputWindow.width;
                double Height = inputWindow.height;
                double offset_x = p_position.x - (width / 2);
                double offset_y = p_position.y - (Height / 2);
                smart_winContext.win_hstart = offset_x;
                smart_winContext.win_hend = offset_x + width;
                smart_winContext.win_vstart = offset_y;
                smart_winContext.win_vend = offset_y + Height;

                // Devices 1 to 20 are tested against the window. Every device whose bounds
                // overlap it is listed in devId. tempDevid ends up as the highest such Id, or
                // stays -1 when none match.
                for (int k = 0; k < 20; k++)
                {
                    int deviceId = k + 1;
                    Model.Rectangle rectInput = new Model.Rectangle(smart_winContext.win_hstart, smart_winContext.win_vstart, smart_winContext.win_hend, smart_winContext.win_vend);
                    Model.Rectangle rectPhysical = Model.gui.displayWall.getPhysicalBoundsById((uint)deviceId);
                    bool bret = rectPhysical.overlaps(rectInput);
                    if (bret)
                    {
                        tempDevid = deviceId;
                        physical.Add(deviceId);
                    }
                }
                smart_winContext.devId = (uint)tempDevid;

                // A window that overlaps none of the 20 devices is still appended as a Window
                // element, but with no attributes; the loader skips elements with fewer than three
                // attributes.
                if (tempDevid != -1)
                {
                    backValue = "";
                    uint hpos =  utility.PhysicalPos2Hex(smart_winContext.win_hstart);
                    uint vpos = utility.PhysicalPos2Hex(smart_winContext.win_vstart);
                    uint hend = utility.PhysicalPos2Hex(smart_winContext.win_hend);
                    uint vend = utility.PhysicalPos2Hex(smart_winContext.win_vend);

                    uint HStartHigh, HStartLow, VStartHigh, VStartLow, HEndHigh, HEndLow, VEndHigh, VEndLow;

                    HStartHigh = ((hpos >> 16) & 0xffff);
                    HStartLow = (hpos & 0xffff);
                    VStartHigh = ((vpos >> 16) & 0xffff);
                    VStartLow = (vpos & 0xffff);
                    HEndHigh = ((hend >> 16) & 0xffff);
                    HEndLow = (hend & 0xffff);
                    VEndHigh = ((vend >> 16) & 0xffff);
                    VEndLow = (vend & 0xffff);
                    // Fifteen fields: WinId, SourceId, four pixel-size values from this
                    // SMART_WINCONTEXT, the four corners as high/low pairs, and a final 0 that the
                    // loader reads as win_full.
                    backValue = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14}", smart_winContext.WinId, smart_winContext.SourceId, smart_winContext.pix_hsize_h, smart_winContext.pix_hsize_l,
                                                    smart_winContext.pix_vsize_h, smart_winContext.pix_vsize_l,
                                                    HStartHigh, HStartLow, VStartHigh, VStartLow,
                                                    HEndHigh, HEndLow, VEndHigh, VEndLow, 0);

                    attrValue = string.Format("{0}", smart_winContext.WinId);
                    childNode.SetAttribute("Id", attrValue);

                    attrValue = "";
                    // Overlapping device Ids are joined with commas, e.g. devices 2 and 3 give
                    // "2,3"; the loader uses only the first.
                    for (int x = 0; x < physical.Count; x++)
                    {
                        string temp = string.Format("{0},", physical[x]);
                        attrValue += temp;
                    }
                    attrValue = attrValue.TrimEnd(',');
                    childNode.SetAttribute("devId", attrValue);
                    childNode.SetAttribute("param", backValue);
                }

                xmlWindowsElem.AppendChild(childNode);
            }
            xmlElem.AppendChild(xmlWindowsElem);

            xmlDoc.AppendChild(xmlElem);
            xmlDoc.Save(layoutFileName);
        }

        /// <summary>
        /// The scene is marked valid and renamed only after the file is written. If the write
        /// throws, the error goes to the console, the scene is left as it was and the result is
        /// false.
        /// </summary>
        public bool SaveSceneLayout(int sceneId,string sceneName)
        {
            // The file name uses sceneId alone, e.g. sceneId 2 gives Layout-2.xml, which
            // loadAllSceneFile reads back as slot 2 of group 0.
            string file = string.Format("Layout-{0}.xml",sceneId);
         
            string datafile = Model.Global.App_path + "\\" + "DeviceLayout\\" + file;
            string path = Model.Global.App_path + "\\" + "DeviceLayout";
            try
            {
                // The folder is created first so the Save inside saveLayoutFile does not fail on a
                // missing directory.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                saveLayoutFile(sceneId, datafile, sceneName);
                // Only group 0 is searched and only the first matching slot changes; if no slot
                // has the Id, the file is still written and true is returned.
                for (int i = 0; i < m_sceneList[0].Count; i++)
                {
                    if (m_sceneList[0][i].Id == sceneId)
                    {
                        m_sceneList[0][i].bValidScene = true; //设置有效
                        m_sceneList[0][i].Name = sceneName;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills deviceScene from one layout file in passes: root name, output channels from
        /// Monitors, SDK resolutions, device modes, then windows. A missing attribute or unparsable
        /// number throws and is caught below, which returns false and leaves deviceScene partly
        /// filled; loadAllSceneFile then does not add it.
        /// </summary>
        private bool loadLayoutFileDataFromXML(string layoutFileName, ref DeviceScene deviceScene)
        {
            uint device=1;
            int channelIndex = 0;
            try
            {

                // The whole file is read as UTF-8 text and parsed from the string; the stream is
                // closed before parsing.
                FileStream fileStream = new FileStream(layoutFileName, FileMode.Open);
                StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8);
                string xmlVal = streamReader.ReadToEnd();
                fileStream.Close();
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver set, external resources referenced by the document are not
                // fetched while loading.
                xmlDoc.XmlResolver = null;
                //指定一个节点做为跟节点 
                xmlDoc.LoadXml(xmlVal);
                // Tag lookups search the whole document, so every element with these names is
                // processed, not only direct children of the root.
                XmlNodeList xnlLayout = xmlDoc.GetElementsByTagName("Layout");
                XmlNodeList xnlMonitors = xmlDoc.GetElementsByTagName("Monitors");
                XmlNodeList xnlResolution = xmlDoc.GetElementsByTagName("resolution");
                XmlNodeList xnlWindows = xmlDoc.GetElementsByTagName("Windows");
                XmlNodeList xnlDevMode = xmlDoc.GetElementsByTagName("ModesList");

                if (xnlLayout != null)
                {
                    foreach (XmlNode xn in xnlLayout)
                    {
                        XmlElement xe = (XmlElement)xn;
                        // Each Layout element carrying a name attribute sets the name, so the last
                        // one wins; Layout elements without it leave the name unchanged.
                        if (xn.Attributes.Count > 0)
                        {
                            for (int i = 0; i < xn.Attributes.Count; i++)
                            {
                                XmlAttribute attr = xn.Attributes[i];
                                if (attr != null && attr.Name == "name")
                                {
                                    string title = xn.Attributes["name"].Value;
                                    deviceScene.Name = title;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (xnlMonitors != null)
                {
                    // Cleared first so a reload into the same object does not keep channels from
                    // an earlier file.
                    deviceScene.smartOutputChannel.Clear();
                    foreach (XmlNode xn in xnlMonitors)
                    {
                        XmlElement xe = (XmlElement)xn;
                        XmlNodeList xnl = xe.ChildNodes;
                        foreach (XmlNode xnf in xnl)
                        {
                            // Each child of Monitors must carry param and Id attributes; a missing
                            // one makes .Value throw and ends the whole load.
                            string param = xnf.Attributes["param"].Value;
                            uint Id = uint.Parse(xnf.Attributes["Id"].Value);
                            // The device and the 1..4 channel are derived from the Id the same way
                            // the save does, so Id 6 loads as device 2 with phy_ch 2. Field 0 of
                            // param is not read.
                            device = ((Id-1) / 4)+1;
                            channelIndex = ((int)Id-1) % 4;
                            Model.SMART_LED_OUTPUTCHANNEL smart_out = new Model.SMART_LED_OUTPUTCHANNEL();
                            string[] splitArray = param.Split(',');
                            // Children whose param has any other number of parts are skipped
                            // without error.
                            if (splitArray.Length == 16)
                            {
                                double dispitchValue =0;
                                int pxValue = int.Parse(splitArray[1]);
                                dispitchValue =  utility.To1000Int_DispitchPhysical(pxValue);
                                // Fields 5 and 6 rejoin the horizontal position split by
                                // saveLayoutFile, e.g. 1 and 9029 give 0x00012345; the raw value
                                // goes to p_hpos and its converted value to p_hpos_f. Fields 2 to
                                // 4 are not read, and vertical pitch copies horizontal.
                                int hexpos = (int.Parse(splitArray[5]) << 16) + int.Parse(splitArray[6]);
                                double hexPosValue = utility.HexPhysicalPos2double((uint)hexpos);

                                smart_out.devId = device;
                                smart_out.phy_ch = (uint)channelIndex + 1;
                                smart_out.pix_hsize = dispitchValue;
                                smart_out.pix_vsize = smart_out.pix_hsize;
                                smart_out.p_hpos_f = hexPosValue;
                                smart_out.p_hpos = (uint)hexpos;

                                hexpos = (int.Parse(splitArray[7]) << 16) + int.Parse(splitArray[8]);
                                hexPosValue = utility.HexPhysicalPos2double((uint)hexpos);
                                smart_out.p_vpos_f = hexPosValue;
                                smart_out.p_vpos = (uint)hexpos;

                                smart_out.h_start = uint.Parse(splitArray[9]);
                                smart_out.v_start = uint.Parse(splitArray[10]);
                                smart_out.h_size = uint.Parse(splitArray[11]);
                                smart_out.v_size = uint.Parse(splitArray[12]);
                                smart_out.mirror = uint.Parse(splitArray[13]);
                                smart_out.rotation = uint.Parse(splitArray[14]);
                                smart_out.displayMode = uint.Parse(splitArray[15]);
                                smart_out.valid = true;


                                // frame must exist; bezels are applied only when it has exactly
                                // four parts, which the comma-to-dot change in saveLayoutFile
                                // preserves.
                                param = xnf.Attributes["frame"].Value;
                                string[] frameValue = param.Split(',');
                                if (frameValue.Length == 4)
                                {
                                    double top, bottom, left, right;
                                    top = UtilityDll.MyDoubleParse(frameValue[0]);
                                    bottom = UtilityDll.MyDoubleParse(frameValue[1]);
                                    left = UtilityDll.MyDoubleParse(frameValue[2]);
                                    right = UtilityDll.MyDoubleParse(frameValue[3]);

                                    smart_out.vScreenEdge.bezelLeft = left;
                                    smart_out.vScreenEdge.bezelRight = right;
                                    smart_out.vScreenEdge.bezelTop = top;
                                    smart_out.vScreenEdge.bezelBottom = bottom;

                                }
                                deviceScene.smartOutputChannel.Add(smart_out);
                            }
                        }
                    }
                }

                if (xnlResolution!=null)
                {
                    // Integer division on the channels just parsed: 8 channels give 2 devices,
                    // while 3 channels give 0, in which case no device receives a resolution.
                    int deviceCount = deviceScene.smartOutputChannel.Count / 4;
                    foreach (XmlNode xn in xnlResolution)
                    {
                        if (xn.Attributes.Count > 0)
                        {
                            string param = xn.Attributes["param"].Value;
                            string[] arrayVal = param.Split(',');
                            // Only an 11-field param is used, in the order saveLayoutFile writes;
                            // Transmit2 converts it, and devices 1 to deviceCount each receive it
                            // with devId set to their own number.
                            if (arrayVal.Length == 11)
                            {
                                deviceScene.m_devResolution.Clear();
                                Model.ResolutionFile.PIXEL_INFO pixel_info = new Model.ResolutionFile.PIXEL_INFO();
                                Model.SMART_RESOLUTIONEX smart_reso = new Model.SMART_RESOLUTIONEX();

                                pixel_info.H_FrontPorch = int.Parse(arrayVal[0]);
                                pixel_info.V_FrontPorch = int.Parse(arrayVal[1]);
                                pixel_info.PIXELRATE = int.Parse(arrayVal[2]);
                                pixel_info.LINERATE = int.Parse(arrayVal[3]);
                                pixel_info.DE_HEIGHT = int.Parse(arrayVal[4]);
                                pixel_info.DE_LENGTH = int.Parse(arrayVal[5]);
                                pixel_info.VSYNCWIDTH = int.Parse(arrayVal[6]);
                                pixel_info.HSYNCWIDTH = int.Parse(arrayVal[7]);
                                pixel_info.HPOLARITY = int.Parse(arrayVal[8]);
                                pixel_info.VPOLARITY = int.Parse(arrayVal[9]);
                                pixel_info.RefreshRate = int.Parse(arrayVal[10]);
                                smart_reso = pixel_info.Transmit2();
                                smart_reso.devId = 1;
                                for (uint devCount = 1; devCount <=deviceCount; devCount++)
                                {
                                    smart_reso.devId = devCount;
                                    SeldeNexSDK.GetInst().AddDevResolution(devCount, smart_reso);
                                }

                            }
                        }
                    }
                }

                if (xnlDevMode != null)
                {
                    deviceScene.smartDeviceMode.Clear();
                    foreach (XmlNode xn in xnlDevMode)
                    {
                        XmlElement xe = (XmlElement)xn;
                        XmlNodeList xnl = xe.ChildNodes;
                        foreach (XmlNode xnf in xnl)
                        {
                            // A non-numeric or missing devId or mode throws here, which fails the
                            // whole load.
                            uint devId = uint.Parse(xnf.Attributes["devId"].Value);
                            uint mode = uint.Parse(xnf.Attributes["mode"].Value);


                        }

                    }
                }

                if (xnlWindows != null)
                {
                    deviceScene.smartWindowList.Clear();
                    foreach (XmlNode xn in xnlWindows)
                    {
                        XmlElement xe = (XmlElement)xn;
                        XmlNodeList xnl = xe.ChildNodes;
                        foreach (XmlNode xnf in xnl)
                        {
                            uint Id = 0;
                            // At least three attributes are required, which skips the
                            // attribute-less Window elements written for windows that overlap no
                            // device. A non-numeric Id leaves 0 instead of failing, unlike the
                            // other fields.
                            if (xnf.Attributes.Count >= 3)
                            {
                                string param = xnf.Attributes["param"].Value;
                                uint.TryParse(xnf.Attributes["Id"].Value,out Id);
                                string devId = xnf.Attributes["devId"].Value;

                                string[] splitArray = param.Split(',');

                                if (15 == splitArray.Length)
                                {
                                    Model.SMART_WINCONTEXT smart_windctx = new Model.SMART_WINCONTEXT();
                                    string[] devIdArray = devId.Split(',');
                                    if (devIdArray.Length>0)
                                    {
                                        // Only the first device in the comma-separated devId list
                                        // is kept.
                                        smart_windctx.devId = uint.Parse(devIdArray[0]);
                                        // Ids of 10 or more are divided by 10, e.g. 23 becomes 2
                                        // and 100 becomes 10; Ids below 10 are kept as read.
                                        if (Id >= 10)
                                        {
                                            Id = Id / 10;
                                        }
                                        smart_windctx.WinId = Id;
                                        smart_windctx.SourceId = int.Parse(splitArray[1]);

                                        double dis = 1;
                                        // Each pass overwrites the pitch, so the value comes from
                                        // entry (channels/4 − 1), e.g. index 1 with 8 channels;
                                        // with fewer than 4 channels the loop does not run and the
                                        // pixel-size fields keep their initial values. Pitch is
                                        // scaled by 1000 and truncated, e.g. 1.25 gives 1250.
                                        for (int dev_index = 0; dev_index < deviceScene.smartOutputChannel.Count/4;dev_index++)
                                        {
                                            dis =deviceScene.smartOutputChannel[dev_index].pix_hsize;
                                            smart_windctx.pix_hsize_h = (int)(dis * 1000);
                                            smart_windctx.pix_hsize_l = 0;
                                            smart_windctx.pix_vsize_h = smart_windctx.pix_hsize_h;
                                            smart_windctx.pix_vsize_l = 0;
                                        }

                                        // Fields 6 to 13 are the four corners as high/low pairs,
                                        // rebuilt with (high << 16) + low as in the monitor pass;
                                        // fields 2 to 5 are not read.
                                        int hexpos = (int.Parse(splitArray[6]) << 16) + int.Parse(splitArray[7]);
                                        double hexPosValue = utility.HexPhysicalPos2double((uint)hexpos);

                                        smart_windctx.win_hstart = hexPosValue;


                                        hexpos = (int.Parse(splitArray[8]) << 16) + int.Parse(splitArray[9]);
                                        hexPosValue = utility.HexPhysicalPos2double((uint)hexpos);

                                        smart_windctx.win_vstart = hexPosValue;

                                        hexpos = (int.Parse(splitArray[10]) << 16) + int.Parse(splitArray[11]);
                                        hexPosValue = utility.HexPhysicalPos2double((uint)hexpos);
                                        smart_windctx.win_hend = hexPosValue;


                                        hexpos = (int.Parse(splitArray[12]) << 16) + int.Parse(splitArray[13]);
                                       hexPosValue = utility.HexPhysicalPos2double((uint)hexpos);
                                        smart_windctx.win_vend = hexPosValue;

                                        smart_windctx.win_full = int.Parse(splitArray[14]);
                                        deviceScene.smartWindowList.Add(smart_windctx);
                                    }
                                }
                            }
                        }
                    } 
                }
                return true;
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Renames a scene in memory and in its file; any exception is written to the console and
        /// swallowed, so the caller gets no sign of failure.
        /// </summary>
        public void UpdateSceneNameById(int groupId,int sceneId,string name)
        {
            bool bExisted = false;
            try{
                string appPath = Model.Global.App_path + "\\" + "DeviceLayout\\";
                string layoutFileName = string.Format("{0}Layout-{1}.xml", appPath, sceneId);
                
                //通过groundId 和 scractId 来title标志xml加载的是哪个文件

                //修改本地加载的文件名
                for (int i = 0; i < m_sceneList[groupId].Count; i++)
                {
                    // The first matching slot becomes valid with the new name.
                    if (m_sceneList[groupId][i].Id == sceneId)
                    {
                        m_sceneList[groupId][i].bValidScene = true; //设置有效
                        m_sceneList[groupId][i].Name = name;
                        bExisted = true;
                        break;
                    }
                }
                // A scene not yet listed is appended; its bValidScene keeps the default false, so
                // its Name reads as empty until something marks it valid.
                if (!bExisted)
                {
                    DeviceScene temp = new DeviceScene();
                    temp.Id = sceneId;
                    temp.Name = name;
                    m_sceneList[groupId].Add(temp);
                }

                // The file is Layout-{sceneId}.xml regardless of groupId and is edited only when
                // it exists, so a new name creates no file. The list change above stays in place
                // even if this step throws.
                if (System.IO.File.Exists(layoutFileName))
                {
                    FileStream fileStream = new FileStream(layoutFileName, FileMode.OpenOrCreate);
                    StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8);
                    string xmlVal = streamReader.ReadToEnd();
                    fileStream.Close();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    //指定一个节点做为跟节点 
                    xmlDoc.LoadXml(xmlVal);
                    XmlNodeList xnl = xmlDoc.GetElementsByTagName("Layout");

                    if (xnl != null)
                    {
                        foreach (XmlNode xn in xnl)
                        {
                            XmlElement xe = (XmlElement)xn;
                            // Every Layout element gets the new name, matching the loader, which
                            // reads the name from Layout elements.
                            xe.SetAttribute("name", name);
                        }
                    }
                    xmlDoc.Save(layoutFileName);
                }
            }catch(Exception ex){
                Console.WriteLine(ex.Message.ToString());
        
            }
        }
       
       
    }
}

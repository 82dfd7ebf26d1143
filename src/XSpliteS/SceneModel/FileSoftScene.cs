/*
 * Writes the current wall layout to an XML file and restores it into the SDK's in-memory lists.
 * Saving reads the selected resolution, the monitors of gui.displayWall, each device's mode and
 * link, and the placed inputs, and writes them under a Layout root as comma-separated param
 * attributes. Loading parses the same attributes back into sdk.m_smartOutputChannel,
 * m_devResolution, the device modes and m_smartWindowList. Physical positions are stored as a
 * 32-bit value split into two 16-bit decimal fields and rejoined on load. Monitors are loaded
 * before resolutions because the resolution loop needs the highest device id found among the
 * monitors, and windows reuse the last monitor's dot pitch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using System.IO;
using XSpliteS.Model;

namespace XSpliteS.SceneModel
{
	class FileSoftScene 
	{
		/// <summary>
		/// Created once at type initialization and returned by GetInst, so every caller shares one
		/// instance.
		/// </summary>
		static public FileSoftScene m_fileSoftSceneInstance = new FileSoftScene();

		public static FileSoftScene GetInst()
		{
			return m_fileSoftSceneInstance;
		}

		/// <summary>
		/// Builds App_path\Layout\&lt;sceneName&gt;.xml, creates the Layout folder if it is absent,
		/// and hands the writing to saveLayoutFile. Any exception from either step is printed to
		/// the console and returned as false.
		/// </summary>
		public bool SaveLayoutFile(string sceneName)
		{
			String filePathName = Global.App_path + @"\Layout\" + sceneName + @".xml";

			String scenceFilepath = Global.App_path + @"\Layout";
			try
			{
				if (!Directory.Exists(scenceFilepath))
				{
					Directory.CreateDirectory(scenceFilepath);
				}

				UtilityDll.OutputDebugStringW(filePathName);
				saveLayoutFile(filePathName, sceneName);
				return true;
			}
			catch (Exception exp)
			{
				Console.WriteLine(exp.Message);
			}
			return false;
		}

		/// <summary>
		/// Builds the whole document in memory and writes it only at the final doc.Save, so an
		/// exception thrown before that point writes nothing.
		/// </summary>
		private void saveLayoutFile(String layoutPathName, String layoutName)
		{
			string key = "";
			UtilityDll.OutputDebugStringW("==== start file");

			//初始化xml文档，包括文档申明和跟节点，
			XmlDocument doc = new XmlDocument();
			XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
			doc.AppendChild(xmldecl);

			XmlElement root = doc.CreateElement("Layout");
			root.SetAttribute("name", layoutName);

			XmlElement MonitorNode = doc.CreateElement("Monitors");
			
			//存配置数据
			string para = "";
			string param;
			//分辨率过滤器
			{
				//写屏幕分辨率
				ResolutionFile.PIXEL_INFO pixel = new ResolutionFile.PIXEL_INFO();
				ResolutionFile file = ResolutionFile.GetInst();
				// The resolution element is written only when the dropdown's selected id resolves;
				// otherwise the file has none, and loading leaves m_devResolution empty.
				if (file.GetResolutionById(Global.dropdownResolutionId, ref pixel))
				{ 
					XmlElement resolutionNode = doc.CreateElement("resolution"); 
					// Eleven timing fields in this fixed order; LoadLayoutFromFile accepts the
					// resolution only when exactly 11 fields come back.
					param = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
						pixel.H_FrontPorch, pixel.V_FrontPorch,
						pixel.PIXELRATE, pixel.LINERATE,
						pixel.DE_HEIGHT, pixel.DE_LENGTH,
						pixel.VSYNCWIDTH, pixel.HSYNCWIDTH,
						pixel.HPOLARITY, pixel.VPOLARITY,
						pixel.RefreshRate);
					resolutionNode.SetAttribute("param", param);
					root.AppendChild(resolutionNode);
				}

			}
			UtilityDll.OutputDebugStringW("1屏幕LED的信息数据");
			for (int i = 0; i < gui.displayWall.monitors.Count; i++)
			{
				XmlElement screenNode = doc.CreateElement("Device");
				Monitor mon = gui.displayWall.monitors[i];
				int devid;
				// Each device takes four channels: monitor Id 6 gives devid (5/4)+1 = 2 and chid
				// (5%4)+1 = 2, while Ids 1 to 4 all map to device 1. The loader repeats this
				// arithmetic on the saved Id.
				devid = (int)((mon.Id - 1) / 4) + 1;

				 
				uint chid;
				chid = ((mon.Id - 1) % 4) + 1;


				// The monitor's position is the minimum corner of its zero-based screen bounds.
				Rectangle zeroScreenBound = mon.getZeroScreenBounds();
				Vec2 zeroPt = new Vec2();
				Vec2 zeroMin = zeroScreenBound.min;
				zeroPt.x = zeroMin.x;
				zeroPt.y = zeroMin.y;

				SMART_LED_OUTPUTCHANNEL outPutChannel = new SMART_LED_OUTPUTCHANNEL();
				outPutChannel.valid = true;
				outPutChannel.screenId = 0;
				outPutChannel.phy_ch = chid;
				
				double hpixel = mon.dotPitch;

				outPutChannel.pix_hsize = hpixel;
				// Pixels are treated as square: the vertical size copies the horizontal dot pitch.
				outPutChannel.pix_vsize = outPutChannel.pix_hsize;
				outPutChannel.p_hpos_f = zeroPt.x;
				outPutChannel.p_vpos_f = zeroPt.y;


				//属性
				outPutChannel.h_start = 0;
				outPutChannel.h_size = (uint)mon.resolutionWidth;

				outPutChannel.v_start = 0;
				outPutChannel.v_size =  (uint)mon.resolutionHeight;
				outPutChannel.mirror =(uint)(mon.mirrorMode ? 1 : 0);
				outPutChannel.rotation =(uint)mon.rotation;   //0-90-180-270
				outPutChannel.displayMode = (uint)mon.displayMode;				//0--3
				outPutChannel.devId = (uint)devid;

				uint pitch = utility.DispitchPhysicalTo1000Int(outPutChannel.pix_hsize);
				
				//位置设置调整归零。

				uint tmpint = utility.PhysicalPos2Hex(outPutChannel.p_hpos_f);
				
				// The 32-bit position is split into its upper and lower 16 bits, one per field;
				// the loader rejoins them as (high << 16) + low. For example, 0x00012345 splits
				// into 1 and 0x2345 (9029).
				uint hhp = (tmpint>>16) & 0xffff;
				uint llp = (tmpint ) & 0xffff;
							 
				tmpint = utility.PhysicalPos2Hex(outPutChannel.p_vpos_f);

				uint hvp = (tmpint>>16) & 0xffff;
				uint lvp = (tmpint) & 0xffff;

				// Sixteen fields: 0 is the port (phy_ch - 1), 1 and 3 hold the pitch with zero low
				// parts at 2 and 4, 5-6 and 7-8 hold the horizontal and vertical position halves,
				// then come start, size, mirror, rotation and display mode. Loading reads the
				// fields by these indexes, so any reorder must be matched in LoadLayoutFromFile.
				param = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15}",
					outPutChannel.phy_ch - 1,//port
				    pitch,//pixel size high
					0,//low
					pitch,//pixel size high
					0,//low

					hhp,
					llp,

					hvp,
					lvp,				

					outPutChannel.h_start,
					outPutChannel.v_start,
					outPutChannel.h_size,
					outPutChannel.v_size,
					outPutChannel.mirror,
					outPutChannel.rotation,
					outPutChannel.displayMode);

				para = string.Format("{0}", mon.Id);
				
				screenNode.SetAttribute("Id", para);
				screenNode.SetAttribute("param", param);

				string[] vScreenBezelEdgStr = new string[4];
				vScreenBezelEdgStr[0] = string.Format("{0}", mon.bezelTop);
				vScreenBezelEdgStr[1] = string.Format("{0}", mon.bezelBottom);
				vScreenBezelEdgStr[2] = string.Format("{0}", mon.bezelLeft);
				vScreenBezelEdgStr[3] = string.Format("{0}", mon.bezelRight);

				int bezelidx;
				// Under a culture whose decimal separator is a comma, a formatted bezel would add
				// extra commas to the four-field frame list. Swapping them for '.' keeps exactly
				// four fields, which the loader needs before it applies bezels.
				for (bezelidx = 0; bezelidx < 4; bezelidx++)
				{
					if (vScreenBezelEdgStr[bezelidx].Contains(','))
					{
						vScreenBezelEdgStr[bezelidx] = vScreenBezelEdgStr[bezelidx].Replace(',', '.');
					}
				}

				param = string.Format("{0},{1},{2},{3}", vScreenBezelEdgStr[0], vScreenBezelEdgStr[1], vScreenBezelEdgStr[2], vScreenBezelEdgStr[3]);
				
				screenNode.SetAttribute("frame", param);

				// The pitch is narrowed to float before formatting and gets the same comma-to-dot
				// swap; the loader takes the pitch it applies from param field 1 instead.
				string tmstr = string.Format("{0}", (float)mon.dotPitch);
				if (tmstr.Contains(','))
				{
					tmstr = tmstr.Replace(',', '.');
				}					 
				screenNode.SetAttribute("dotPitch", tmstr);
										 
				MonitorNode.AppendChild(screenNode);				//添加屏幕节点
			}
			root.AppendChild(MonitorNode);

			SeldeNexSDK sdk = SeldeNexSDK.GetInst();
			SeldeNexModel telnenixModel = SeldeNexModel.GetInst();
			int deviceCount = telnenixModel.GetDeviceCount();

			XmlElement ModesListNode = doc.CreateElement("ModesList");
			// Device ids run from 1 to deviceCount inclusive. A device whose mode query fails gets
			// no Mode element, so loading leaves that device's mode as it was.
			for (uint i = 1; i <= deviceCount; i++)
			{
				EnumDeviceMode mode = EnumDeviceMode.DeviceMode_MainDevice;
				if (sdk.GetDeviceMode(i, ref mode))
				{
					XmlElement deviceModeNode = doc.CreateElement("Mode");
					deviceModeNode.SetAttribute("devId", i.ToString());
					deviceModeNode.SetAttribute("mode", ((int)mode).ToString());

					// The attribute gets whatever nextDevId holds after the call, starting from 0.
					uint nextDevId = 0;
					telnenixModel.GetNextLinkedDevId(i, ref nextDevId);
					deviceModeNode.SetAttribute("DevLinkNextDevId", nextDevId.ToString());

					ModesListNode.AppendChild(deviceModeNode);
				}
			}
			root.AppendChild(ModesListNode);

			UtilityDll.OutputDebugStringW("2window 窗口信息");
			XmlElement winNode = doc.CreateElement("Windows");

			for (int i = 0; i < gui.displayWall.inputs.Count; i++)
			{
				List<uint> devIds = new List<uint>();

				XmlElement windowNode = doc.CreateElement("Window");
				Input input = gui.displayWall.inputs[i];
				SMART_WINCONTEXT item = new SMART_WINCONTEXT();

				uint wid = input.WinId;
				int inputCHid = input.InputChannelId;
				uint useDevId = input.devId;
				item.WinId = wid;

				item.SourceId = inputCHid;
				item.win_full = 0;
    
				Vec2 pos = input.position; //整合成2D

				double inputWidth = input.width;
				double inputheight = input.height;

				// input.position is the window centre, so each edge sits half the size away:
				// centre x 100 with width 40 gives hstart 80 and hend 120.
				double startPx = pos.x - inputWidth / 2;
				double startPy = pos.y - inputheight / 2;

				//窗口的物理地址，窗口的目光大小。
				item.win_hstart = startPx;
				item.win_hend = startPx + inputWidth;
				item.win_vstart = startPy;
				item.win_vend = startPy + inputheight;

				// devIds receives the devices linked to useDevId and is written as a list such as
				// "1,2,3" once the trailing comma is trimmed.
				SeldeNexSDK.GetInst().GetLinkedDevicesList(useDevId, ref devIds);
				item.devId = useDevId;
				
				// An input with devId 0 still gets an empty Window element, and the loader skips
				// it because it has fewer than three attributes.
				if (useDevId != 0)
				{
					key = string.Format("{0}", wid);
					windowNode.SetAttribute("Id", key);

					para = "";
					for (int j = 0; j < devIds.Count; j++)
					{
						string str = string.Format("{0},",devIds[j]);
						para = para + str;
					}
					para = para.TrimEnd(',');
					windowNode.SetAttribute("devId", para);

		
					uint tmpint = utility.PhysicalPos2Hex(item.win_hstart);
					uint hshp = (tmpint >> 16) & 0xffff;
					uint hlshp = tmpint & 0xffff;

					tmpint = utility.PhysicalPos2Hex(item.win_vstart);
					uint vshp = (tmpint >> 16) & 0xffff;
					uint vlshp = tmpint & 0xffff;

					tmpint = utility.PhysicalPos2Hex(item.win_hend);
					uint hehp = (tmpint >> 16) & 0xffff;
					uint hlehp = tmpint & 0xffff;

					tmpint = utility.PhysicalPos2Hex(item.win_vend);
					uint vehp = (tmpint >> 16) & 0xffff;
					uint vlehp = tmpint & 0xffff;

					// Fifteen fields: 0 WinId, 1 SourceId, 2-5 the pixel sizes held in item, 6-13
					// the start and end halves in h-start, v-start, h-end, v-end order, and 14
					// win_full. The loader reads fields 1 and 6-14 and rebuilds the pixel sizes.
					param = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14}",
						item.WinId, item.SourceId,
						item.pix_hsize_h, item.pix_hsize_l, item.pix_vsize_h, item.pix_vsize_l,
						hshp, hlshp,
						vshp, vlshp,
						hehp, hlehp,
						vehp, vlehp,
						item.win_full);

					windowNode.SetAttribute("param", param);
				}
				winNode.AppendChild(windowNode);
			}

			root.AppendChild(winNode);

			doc.AppendChild(root);
			doc.Save(layoutPathName); 

		}

		/// <summary>
		/// Clears and refills the SDK's output channel, resolution and window lists, and updates
		/// device modes and links from the file. True means no exception was thrown, even if some
		/// elements were skipped because they had the wrong field count.
		/// </summary>
		public bool LoadLayoutFromFile(String layoutFileName)
		{

			try
			{
				int maxDevid = 0;
				double dotPitchValue = 0;
				//1.read from file
				XmlDocument doc = new XmlDocument();
				// With XmlResolver set to null, Load fetches no external DTDs or entities.
				doc.XmlResolver = null;
				doc.Load(layoutFileName);
				XmlNodeList rootNode = doc.GetElementsByTagName("Layout");
				XmlNodeList monitorsNodeList = doc.GetElementsByTagName("Monitors");
				XmlNodeList resolutionNode = doc.GetElementsByTagName("resolution");
				XmlNodeList windowsNodeList = doc.GetElementsByTagName("Windows");
				XmlNodeList monitorEdgeNodeList = doc.GetElementsByTagName("MonitorEdge");
				XmlNodeList modesListNodeList = doc.GetElementsByTagName("ModesList");
				//load monitor channel info
				SeldeNexSDK sdk = SeldeNexSDK.GetInst();
				// GetElementsByTagName returns an empty list rather than null, so this branch
				// always runs and the channel list is cleared even when the file has no Monitors
				// element.
				if (monitorsNodeList != null)
				{
					sdk.m_smartOutputChannel.Clear();

					foreach (XmlNode element in monitorsNodeList)
					{
						XmlElement elem = (XmlElement)element;
						XmlNodeList monitorList = elem.ChildNodes;

						foreach (XmlNode item in monitorList)
						{
							// A missing attribute or an unparsable number throws here, and the
							// outer catch prints it and returns false. Everything applied before
							// that point stays applied.
							string param = item.Attributes["param"].Value.ToString();

							uint id = uint.Parse(item.Attributes["Id"].Value.ToString());

							String frameString  = item.Attributes["dotPitch"].Value.ToString();

							// Device and channel are rebuilt from the Id with the same
							// four-per-device split used when saving; port field 0 is not used.
							int devid = (int)(((id - 1) / 4) + 1);
							uint chid = ((id - 1) % 4) + 1;
							SMART_LED_OUTPUTCHANNEL banner = new SMART_LED_OUTPUTCHANNEL();
							String[] attr = param.Split(',');
							// Sixteen fields is the full monitor format. The 15-field branch sets
							// displayMode to 0 and the 14-field branch sets rotation to 0 as well;
							// any other count skips the monitor without notice.
							if (attr.Length == 16)
							{
								// Field 1 is parsed, truncated to int and passed through
								// To1000Int_DispitchPhysical. The result stays in dotPitchValue,
								// which the window section uses, so the last parsed monitor sets
								// every window's pixel size.
								dotPitchValue = UtilityDll.MyDoubleParse(attr[1]);
								dotPitchValue = utility.To1000Int_DispitchPhysical((int)dotPitchValue);


								banner.devId = (uint)devid;
								banner.phy_ch = chid;
								banner.pix_hsize = dotPitchValue;
								banner.pix_vsize = dotPitchValue;
								// Rejoins the two 16-bit halves written by saveLayoutFile; both
								// the joined value and its double form are kept.
								uint tmp = (uint.Parse(attr[5]) << 16) + uint.Parse(attr[6]);

								banner.p_hpos_f = utility.HexPhysicalPos2double(tmp);
								banner.p_hpos = tmp;

								tmp = (uint.Parse(attr[7]) << 16) + uint.Parse(attr[8]);
								banner.p_vpos_f = utility.HexPhysicalPos2double(tmp);
								banner.p_vpos = tmp;


								banner.h_start = uint.Parse(attr[9]);
								banner.v_start = uint.Parse(attr[10]);
								banner.h_size = uint.Parse(attr[11]);
								banner.v_size = uint.Parse(attr[12]);
								banner.mirror = uint.Parse(attr[13]);
								banner.rotation = uint.Parse(attr[14]);
								banner.displayMode = uint.Parse(attr[15]);
								banner.valid = true;
								frameString = item.Attributes["frame"].Value.ToString();
								String[] frameAttr = frameString.Split(',');
								// Bezels are set only when there are exactly four frame fields;
								// otherwise the monitor is still added, with no bezels set.
								if (frameAttr.Length == 4)
								{
									double top = UtilityDll.MyDoubleParse(frameAttr[0]);
									double bottom = UtilityDll.MyDoubleParse(frameAttr[1]);
									double left = UtilityDll.MyDoubleParse(frameAttr[2]);
									double right = UtilityDll.MyDoubleParse(frameAttr[3]);
									banner.vScreenEdge.bezelLeft = left;
									banner.vScreenEdge.bezelRight = right;
									banner.vScreenEdge.bezelTop = top;
									banner.vScreenEdge.bezelBottom = bottom;

								}
								sdk.m_smartOutputChannel.Add(banner);
							}
							else if (attr.Length == 15)
							{
							   //15 参数
								dotPitchValue = UtilityDll.MyDoubleParse(attr[1]);
								dotPitchValue = utility.To1000Int_DispitchPhysical((int)dotPitchValue);

								banner.devId = (uint)devid;
								banner.phy_ch = chid;
								banner.pix_hsize = dotPitchValue;
								banner.pix_vsize = dotPitchValue;
								uint tmp = (uint.Parse(attr[5]) << 16) + uint.Parse(attr[6]);

								banner.p_hpos_f = utility.HexPhysicalPos2double(tmp);
								banner.p_hpos = tmp;

								tmp = (uint.Parse(attr[7]) << 16) + uint.Parse(attr[8]);
								banner.p_vpos_f = utility.HexPhysicalPos2double(tmp);
								banner.p_vpos = tmp;


								banner.h_start = uint.Parse(attr[9]);
								banner.v_start = uint.Parse(attr[10]);
								banner.h_size = uint.Parse(attr[11]);
								banner.v_size = uint.Parse(attr[12]);
								banner.mirror = uint.Parse(attr[13]);
								banner.rotation = uint.Parse(attr[14]);
								banner.displayMode = 0;
								banner.valid = true;
								frameString = item.Attributes["frame"].Value.ToString();
								String[] frameAttr = frameString.Split(',');
								if (frameAttr.Length == 4)
								{
									double top = UtilityDll.MyDoubleParse(frameAttr[0]);
									double bottom = UtilityDll.MyDoubleParse(frameAttr[1]);
									double left = UtilityDll.MyDoubleParse(frameAttr[2]);
									double right = UtilityDll.MyDoubleParse(frameAttr[3]);
									banner.vScreenEdge.bezelLeft = left;
									banner.vScreenEdge.bezelRight = right;
									banner.vScreenEdge.bezelTop = top;
									banner.vScreenEdge.bezelBottom = bottom;

								}
								sdk.m_smartOutputChannel.Add(banner);
							}
							else if (attr.Length == 14)
							{
								//一共14参数
								dotPitchValue = UtilityDll.MyDoubleParse(attr[1]);
								dotPitchValue = utility.To1000Int_DispitchPhysical((int)dotPitchValue);

								banner.devId = (uint)devid;
								banner.phy_ch = chid;
								banner.pix_hsize = dotPitchValue;
								banner.pix_vsize = dotPitchValue;
								uint tmp = (uint.Parse(attr[5]) << 16) + uint.Parse(attr[6]);

								banner.p_hpos_f = utility.HexPhysicalPos2double(tmp);
								banner.p_hpos = tmp;

								tmp = (uint.Parse(attr[7]) << 16) + uint.Parse(attr[8]);
								banner.p_vpos_f = utility.HexPhysicalPos2double(tmp);
								banner.p_vpos = tmp;

								banner.h_start = uint.Parse(attr[9]);
								banner.v_start = uint.Parse(attr[10]);
								banner.h_size = uint.Parse(attr[11]);
								banner.v_size = uint.Parse(attr[12]);
								banner.mirror = uint.Parse(attr[13]);
								banner.rotation = 0;
								banner.displayMode = 0;
								banner.valid = true;
								frameString = item.Attributes["frame"].Value.ToString();
								String[] frameAttr = frameString.Split(',');
								if (frameAttr.Length == 4)
								{
									double top = UtilityDll.MyDoubleParse(frameAttr[0]);
									double bottom = UtilityDll.MyDoubleParse(frameAttr[1]);
									double left = UtilityDll.MyDoubleParse(frameAttr[2]);
									double right = UtilityDll.MyDoubleParse(frameAttr[3]);
									banner.vScreenEdge.bezelLeft = left;
									banner.vScreenEdge.bezelRight = right;
									banner.vScreenEdge.bezelTop = top;
									banner.vScreenEdge.bezelBottom = bottom;

								}
								sdk.m_smartOutputChannel.Add(banner);
							}
						}
					}
				}
				// maxDevid ends as the highest devId among the loaded channels (monitor Ids up to
				// 6 give 2); with no channels it stays 0.
				maxDevid = 0;
				//find dev count
				for (int i = 0; i < sdk.m_smartOutputChannel.Count; i++)
				{
					if (maxDevid < sdk.m_smartOutputChannel[i].devId)
					{
						maxDevid = (int)sdk.m_smartOutputChannel[i].devId;
					}
				}

				if (resolutionNode != null)
				{
					sdk.m_devResolution.Clear();
					foreach (XmlNode item in resolutionNode)
					{
						if (item.Attributes.Count > 0)
						{
							string paramString = item.Attributes["param"].Value.ToString();
						
							string[] attr = paramString.Split(',');
							if (attr.Length == 11)
							{
								ResolutionFile.PIXEL_INFO pixel = new ResolutionFile.PIXEL_INFO();
								SMART_RESOLUTIONEX resolutionItem = new SMART_RESOLUTIONEX();
								pixel.H_FrontPorch = int.Parse(attr[0]);
								pixel.V_FrontPorch = int.Parse(attr[1]);
								pixel.PIXELRATE = int.Parse(attr[2]);
								pixel.LINERATE = int.Parse(attr[3]);
								pixel.DE_HEIGHT = int.Parse(attr[4]);
								pixel.DE_LENGTH = int.Parse(attr[5]);
								pixel.VSYNCWIDTH = int.Parse(attr[6]);
								pixel.HSYNCWIDTH = int.Parse(attr[7]);
								pixel.HPOLARITY = int.Parse(attr[8]);
								pixel.VPOLARITY = int.Parse(attr[9]);
								pixel.RefreshRate = int.Parse(attr[10]);
								resolutionItem = pixel.Transmit2();
								resolutionItem.devId = 0;
								//according to the device number
								for (uint i = 1; i <= maxDevid; i++)
								{
									resolutionItem.devId = i;
									SeldeNexSDK.GetInst().AddDevResolution(i, resolutionItem);
								}
							}


						}
					}
				}
				//read mode from file
				if (modesListNodeList != null)
				{
					foreach (XmlNode element in modesListNodeList)
					{
						XmlElement elem = (XmlElement)element;
						XmlNodeList modeList = elem.ChildNodes;

						foreach (XmlNode item in modeList)
						{
							uint devId = uint.Parse(item.Attributes["devId"].Value.ToString());
							// The mode is cast straight back from the integer written by
							// saveLayoutFile.
							EnumDeviceMode mode = (EnumDeviceMode)uint.Parse(item.Attributes["mode"].Value.ToString());
							SeldeNexSDK.GetInst().UpdateDeviceMode(devId, mode);
							
							// The link attribute is optional; when it is absent or not a valid
							// uint, the device's link is left as it was.
							if(item.Attributes.GetNamedItem("DevLinkNextDevId") != null)
							{
								uint linkId = 0;
								if(uint.TryParse(item.Attributes["DevLinkNextDevId"].Value, out linkId))
								{
									SeldeNexModel.GetInst().updateDevLink_NextDevId(devId, linkId);
								}
							}
						}
					}
				}
				//load windows info;
				SeldeNexSDK.GetInst().m_smartWindowList.Clear();
				// Every Window child of every Windows element is visited.
				foreach (XmlNode element in windowsNodeList)
				{
					XmlElement elem = (XmlElement)element;
					XmlNodeList windowList = elem.ChildNodes;

					foreach (XmlNode item in windowList)
					{
						// Elements with fewer than three attributes, such as the empty ones saved
						// for inputs with devId 0, are skipped.
						if (item.Attributes.Count >= 3)
						{
							uint winId = 0;
							string paramString = item.Attributes["param"].Value.ToString();

							// A non-numeric Id leaves winId at 0 instead of throwing.
							uint.TryParse(item.Attributes["Id"].Value.ToString(), out winId);

							string useDevIdString = item.Attributes["devId"].Value.ToString();
							
							string[] attr = paramString.Split(',');
							if (attr.Length == 15)
							{
								SMART_WINCONTEXT truewin = new SMART_WINCONTEXT();
								// Only the first id in the saved devId list is used as the
								// starting device.
								string[] tmparr = useDevIdString.Split(',');
								if (tmparr.Length > 0)
								{
									truewin.devId = uint.Parse(tmparr[0]);
								// Ids of 10 or more are integer-divided by 10, so 23 becomes 2
								// while 7 stays 7.
								if (winId >= 10)
									{
									winId = winId / 10;
									}

								truewin.WinId = winId;
								truewin.SourceId = int.Parse(attr[1]);

								// The pixel size is not read from the file; it is rebuilt from
								// dotPitchValue, which holds the pitch of the last monitor parsed,
								// or 0 when no monitor was parsed.
								truewin.pix_hsize_h = (int)utility.DispitchPhysicalTo1000Int(dotPitchValue);
								truewin.pix_hsize_l = 0;
								truewin.pix_vsize_h = truewin.pix_hsize_h;
								truewin.pix_vsize_l = 0;

								// Same high/low rejoin as for the monitor positions, applied to
								// fields 6-13.
								int tmp = (int.Parse(attr[6]) << 16) + int.Parse(attr[7]);
								truewin.win_hstart = utility.HexPhysicalPos2double((uint)tmp);

								tmp = (int.Parse(attr[8]) << 16) + int.Parse(attr[9]);
								truewin.win_vstart = utility.HexPhysicalPos2double((uint)tmp);

								tmp = (int.Parse(attr[10]) << 16) + int.Parse(attr[11]);
								truewin.win_hend = utility.HexPhysicalPos2double((uint)tmp);
								tmp = (int.Parse(attr[12]) << 16) + int.Parse(attr[13]);
								truewin.win_vend = utility.HexPhysicalPos2double((uint)tmp);
									truewin.win_full = int.Parse(attr[14]);
								List<uint> devIds = new List<uint>();
								// The window is added only when the linked-device lookup succeeds,
								// and its devId then becomes the first device in that list.
								if (sdk.GetLinkedDevicesList(truewin.devId, ref devIds))
								{
									truewin.devId = devIds[0];// the first init device id
									SeldeNexSDK.GetInst().m_smartWindowList.Add(truewin);
								}
							  }
							}
						}
					}

				}
			}
			catch (Exception exp)
			{
				Console.WriteLine(exp.Message);
				return false;
			}
			return true;
		}

	}
}

/*
 * Keeps the names of devices and of their two channels, loaded from an XML file, and writes
 * renamed entries back to it. LoadFiles fills a device list and a flat channel-name list from the
 * same elements. updateChannelNametoFile edits the device list and rewrites the file at the path
 * LoadFiles stored, so LoadFiles must run first. All callers share the one instance returned by
 * GetInst.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace XSpliteS
{
    public class NamelistMangr
    {
        private string _namelist_path_file = "";
        /// <summary>
        /// Channel names in load order, two per device: positions 0 and 1 hold the first device's
        /// channel0 and channel1, positions 2 and 3 the second device's, and so on.
        /// </summary>
        private List<string> _namelist_list = new List<string>();
        /// <summary>
        /// Static and shared. LoadFiles clears it and fills it from the file.
        /// </summary>
        static private List<SmartDevice> _device_list = new List<SmartDevice>();
        private static NamelistMangr m_nameListInst = new NamelistMangr();
        public static NamelistMangr GetInst()
        {
            return m_nameListInst;
        }
        public bool LoadFiles(string file_path)
        {
            this._namelist_path_file = file_path;
            XmlDocument xmlDoc1 = new XmlDocument();
            xmlDoc1.Load(file_path);
            XmlNodeList list = xmlDoc1.GetElementsByTagName("devices");
            _namelist_list.Clear();
            _device_list.Clear();
            foreach (XmlNode node in list)
            {
                XmlElement xmlElement = (XmlElement)node;
                XmlNodeList list1 = xmlElement.ChildNodes;

                // Each child of a devices element is read as a device. It must carry Id, name,
                // channel0 and channel1, and its Id must parse as an integer.
                foreach (XmlNode childNode in list1) //获取子节点 
                {
                    string id = childNode.Attributes["Id"].Value;
                    string name = childNode.Attributes["name"].Value;

                    SmartDevice device = new SmartDevice();
                    device.Id = Int32.Parse(id);
                    device.name = name;
                    device.channel0 = childNode.Attributes["channel0"].Value;
                    device.channel1 = childNode.Attributes["channel1"].Value;
                    _device_list.Add(device);
                    _namelist_list.Add(device.channel0);
                    _namelist_list.Add(device.channel1);
                }
            }

            return true;
        }

        /// <summary>
        /// For channelId 0 or 1, renames that channel on every device whose Id equals devId; other
        /// channel ids change nothing. The file is then rewritten from the whole device list. Only
        /// _device_list changes here, so _namelist_list keeps the loaded names until LoadFiles runs
        /// again.
        /// </summary>
        public void updateChannelNametoFile(UInt32 devId,UInt32 channelId,string newName)
        {
            for (int i = 0; i < _device_list.Count;i++ )
            {
                if(_device_list[i].Id == devId)
                {
                    if (channelId < 0)
                    {
                        _device_list[i].name = newName;
                    }
                   else if (0 == channelId)
                    {
                        _device_list[i].channel0 = newName;
                    }
                    else if (1 == channelId)
                    {
                        _device_list[i].channel1 = newName;
                    }
                }
            }
            XmlDocument doc = new XmlDocument();

            //写入XML文档头
            XmlDeclaration xmldec;
            xmldec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(xmldec);

            XmlElement element1 = doc.CreateElement("devices");
            for (int i = 0; i < _device_list.Count; i++)
            {
                SmartDevice temp_device = _device_list[i];
                XmlElement element = doc.CreateElement("device");
                // Ids are written as position plus one, so devices with Ids 5 and 2 in that order
                // are saved as 1 and 2. In memory they keep 5 and 2 until the next load.
                element.SetAttribute("Id", (i + 1).ToString());
                element.SetAttribute("name", temp_device.name);
                element.SetAttribute("channel0", temp_device.channel0);
                element.SetAttribute("channel1", temp_device.channel1);
                element1.AppendChild(element);
            }

            doc.AppendChild(element1);
            doc.Save(this._namelist_path_file);
        }
        /// <summary>
        /// channelId counts from 1 over the flat list: 1 is the first device's channel0, 2 its
        /// channel1, 3 the second device's channel0. Zero or a value past the end returns an empty
        /// string.
        /// </summary>
        public string getChannelNameById(UInt32 channelId)
        {
            for (int i = 0; i < this._namelist_list.Count; i++)
            {
                if ((i + 1) == channelId)
                {
                    return this._namelist_list[i];
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the first device whose Id equals deviceId, or null when none matches.
        /// </summary>
        public SmartDevice getChannelNameById(UInt32 deviceId,int channelId)
        {
            for (int i = 0; i < _device_list.Count; i++)
            {
                if (_device_list[i].Id == deviceId)
                {
                    return _device_list[i];
                }
            }
            return null;
        }
    }
}

using System.Collections.Generic;

namespace XSpliteS.Model
{
    /// <summary>
    /// What is sent to the devices: output channels, one resolution per device, device modes and
    /// windows.
    /// </summary>
    public class SeldeNexSDK
    {
        private static SeldeNexSDK m_sdkInst = new SeldeNexSDK();
        public List<SMART_LED_OUTPUTCHANNEL> m_smartOutputChannel = new List<SMART_LED_OUTPUTCHANNEL>();
        public Dictionary<uint, SMART_RESOLUTIONEX> m_devResolution = new Dictionary<uint, SMART_RESOLUTIONEX>();
        public List<SMART_WINCONTEXT> m_smartWindowList = new List<SMART_WINCONTEXT>();
        private Dictionary<uint, EnumDeviceMode> m_devMode = new Dictionary<uint, EnumDeviceMode>();

        public static SeldeNexSDK GetInst()
        {
            return m_sdkInst;
        }

        public bool GetDeviceMode(uint devId, ref EnumDeviceMode mode)
        {
            return m_devMode.TryGetValue(devId, out mode);
        }

        /// <summary>
        /// The device becomes known to the model, keeping any link it has.
        /// </summary>
        public void UpdateDeviceMode(uint devId, EnumDeviceMode mode)
        {
            m_devMode[devId] = mode;
            uint nextDevId = 0;
            SeldeNexModel.GetInst().GetNextLinkedDevId(devId, ref nextDevId);
            SeldeNexModel.GetInst().updateDevLink_NextDevId(devId, nextDevId);
        }

        public void AddDevResolution(uint devId, SMART_RESOLUTIONEX res)
        {
            m_devResolution[devId] = res;
        }

        /// <summary>
        /// Fills devIds with the chain of linked devices that devId belongs to, from the device that
        /// no other links to, along the next links. False for an unknown device.
        /// </summary>
        public bool GetLinkedDevicesList(uint devId, ref List<uint> devIds)
        {
            Dictionary<uint, uint> links = SeldeNexModel.GetInst().m_devNextLink;
            devIds.Clear();
            if (!links.ContainsKey(devId))
            {
                return false;
            }
            uint first = devId;
            bool found = true;
            while (found && !devIds.Contains(first))
            {
                devIds.Add(first);
                found = false;
                foreach (KeyValuePair<uint, uint> link in links)
                {
                    if (link.Value == first)
                    {
                        first = link.Key;
                        found = true;
                        break;
                    }
                }
            }
            devIds.Clear();
            for (uint cur = first; cur != 0 && links.ContainsKey(cur) && !devIds.Contains(cur); cur = links[cur])
            {
                devIds.Add(cur);
            }
            return true;
        }
    }
}

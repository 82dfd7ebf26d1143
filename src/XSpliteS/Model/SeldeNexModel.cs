using System.Collections.Generic;

namespace XSpliteS.Model
{
    /// <summary>
    /// The devices that the program knows, each with the device linked after it (0 for none).
    /// </summary>
    public class SeldeNexModel
    {
        private static SeldeNexModel m_modelInst = new SeldeNexModel();
        public Dictionary<uint, uint> m_devNextLink = new Dictionary<uint, uint>();

        public static SeldeNexModel GetInst()
        {
            return m_modelInst;
        }

        public int GetDeviceCount()
        {
            return m_devNextLink.Count;
        }

        /// <summary>
        /// False for an unknown device; nextDevId is then 0.
        /// </summary>
        public bool GetNextLinkedDevId(uint devId, ref uint nextDevId)
        {
            return m_devNextLink.TryGetValue(devId, out nextDevId);
        }

        public void updateDevLink_NextDevId(uint devId, uint nextDevId)
        {
            m_devNextLink[devId] = nextDevId;
        }
    }
}

/*
 * Looks up output timings in Resolution.xml, in the folder given by Global.App_path, by their Id
 * attribute and turns one into the SDK's SMART_RESOLUTIONEX record. A caller fills a PIXEL_INFO
 * through the shared instance's GetResolutionById, then calls Transmit2 on it and sets devId
 * itself.
 */
using System;
using System.IO;
using System.Xml;

namespace XSpliteS.Model
{
    /// <summary>
    /// The table of output timings in Resolution.xml beside the program.
    /// </summary>
    public class ResolutionFile
    {
        /// <summary>
        /// Built once when the type is first used; every GetInst call returns this same instance,
        /// which has no instance fields.
        /// </summary>
        private static ResolutionFile m_resolutionFileInst = new ResolutionFile();

        public static ResolutionFile GetInst()
        {
            return m_resolutionFileInst;
        }

        public struct PIXEL_INFO
        {
            public int H_FrontPorch;
            public int V_FrontPorch;
            public int PIXELRATE;
            public int LINERATE;
            public int DE_HEIGHT;
            public int DE_LENGTH;
            public int VSYNCWIDTH;
            public int HSYNCWIDTH;
            public int HPOLARITY;
            public int VPOLARITY;
            public int RefreshRate;

            /// <summary>
            /// The same timing as the SDK's record; devId is left 0 for the caller to set.
            /// </summary>
            public SMART_RESOLUTIONEX Transmit2()
            {
                SMART_RESOLUTIONEX res = new SMART_RESOLUTIONEX();
                res.H_FrontPorch = H_FrontPorch;
                res.V_FrontPorch = V_FrontPorch;
                res.PIXELRATE = PIXELRATE;
                res.LINERATE = LINERATE;
                res.DE_HEIGHT = DE_HEIGHT;
                res.DE_LENGTH = DE_LENGTH;
                res.VSYNCWIDTH = VSYNCWIDTH;
                res.HSYNCWIDTH = HSYNCWIDTH;
                res.HPOLARITY = HPOLARITY;
                res.VPOLARITY = VPOLARITY;
                res.RefreshRate = RefreshRate;
                return res;
            }
        }

        /// <summary>
        /// False when Resolution.xml or the id is missing; pixel is then left as it was.
        /// </summary>
        public bool GetResolutionById(int id, ref PIXEL_INFO pixel)
        {
            // The file is read again on every call, so edits to it are seen without a restart.
            string file = Global.App_path + "\\Resolution.xml";
            if (!File.Exists(file))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, the loader fetches no external DTD or entity that the file refers
            // to.
            doc.XmlResolver = null;
            doc.Load(file);
            foreach (XmlElement item in doc.GetElementsByTagName("resolution"))
            {
                // Ids are compared as text, so an entry with Id "01" does not match id 1, and the
                // first entry with a matching Id wins.
                if (item.GetAttribute("Id") == id.ToString())
                {
                    // GetAttribute gives an empty string for a missing attribute, so an entry that
                    // lacks a field makes int.Parse throw FormatException instead of returning
                    // false, and any fields already set in pixel stay changed.
                    pixel.H_FrontPorch = int.Parse(item.GetAttribute("H_FrontPorch"));
                    pixel.V_FrontPorch = int.Parse(item.GetAttribute("V_FrontPorch"));
                    pixel.PIXELRATE = int.Parse(item.GetAttribute("PIXELREATE"));
                    pixel.LINERATE = int.Parse(item.GetAttribute("LINERATE"));
                    pixel.DE_HEIGHT = int.Parse(item.GetAttribute("DE_HEIGHT"));
                    pixel.DE_LENGTH = int.Parse(item.GetAttribute("DE_LENGTH"));
                    pixel.VSYNCWIDTH = int.Parse(item.GetAttribute("VSYNCWIDTH"));
                    pixel.HSYNCWIDTH = int.Parse(item.GetAttribute("HSYNCWIDTH"));
                    pixel.HPOLARITY = int.Parse(item.GetAttribute("HPOLARITY"));
                    pixel.VPOLARITY = int.Parse(item.GetAttribute("VPOLARITY"));
                    pixel.RefreshRate = int.Parse(item.GetAttribute("RefreshRate"));
                    return true;
                }
            }
            return false;
        }
    }
}

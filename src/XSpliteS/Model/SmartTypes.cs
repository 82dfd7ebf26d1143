namespace XSpliteS.Model
{
    /// <summary>
    /// The bezel widths around one output's display area.
    /// </summary>
    public struct SMART_SCREEN_EDGE
    {
        public double bezelLeft;
        public double bezelRight;
        public double bezelTop;
        public double bezelBottom;
    }

    /// <summary>
    /// One output channel of a device: pitch, position on the wall (p_hpos and p_vpos in 16.16
    /// fixed point), the part of the source it shows, and how it shows it.
    /// </summary>
    public struct SMART_LED_OUTPUTCHANNEL
    {
        public bool valid;
        public uint screenId;
        public uint devId;
        public uint phy_ch;
        public double pix_hsize;
        public double pix_vsize;
        public double p_hpos_f;
        public double p_vpos_f;
        public uint p_hpos;
        public uint p_vpos;
        public uint h_start;
        public uint v_start;
        public uint h_size;
        public uint v_size;
        public uint mirror;
        public uint rotation;
        public uint displayMode;
        public SMART_SCREEN_EDGE vScreenEdge;
    }

    /// <summary>
    /// One window on the wall: its source and its physical start and end.
    /// </summary>
    public struct SMART_WINCONTEXT
    {
        public uint WinId;
        public int SourceId;
        public uint devId;
        public int pix_hsize_h;
        public int pix_hsize_l;
        public int pix_vsize_h;
        public int pix_vsize_l;
        public double win_hstart;
        public double win_hend;
        public double win_vstart;
        public double win_vend;
        public int win_full;
    }

    /// <summary>
    /// The output timing of one device.
    /// </summary>
    public struct SMART_RESOLUTIONEX
    {
        public uint devId;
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
    }

    /// <summary>
    /// A device's mode as a scene keeps it.
    /// </summary>
    public struct SMART_DeviceMode
    {
    }

    public enum EnumDeviceMode
    {
        DeviceMode_MainDevice,
        DeviceMode_SubDevice
    }
}

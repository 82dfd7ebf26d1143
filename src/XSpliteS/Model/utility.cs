using System;

namespace XSpliteS.Model
{
    /// <summary>
    /// Unit conversions of the device protocol. Positions are signed 16.16 fixed point in mm, sent
    /// as high and low 16-bit halves; pitches are whole thousandths of a mm.
    /// </summary>
    public static class utility
    {
        public static uint PhysicalPos2Hex(double mm)
        {
            return (uint)(int)Math.Round(mm * 65536);
        }

        public static double HexPhysicalPos2double(uint hex)
        {
            return (int)hex / 65536.0;
        }

        public static uint DispitchPhysicalTo1000Int(double pitch)
        {
            return (uint)Math.Round(pitch * 1000);
        }

        public static double To1000Int_DispitchPhysical(int pitch)
        {
            return pitch / 1000.0;
        }
    }
}

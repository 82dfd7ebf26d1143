using System;
using System.Collections.Generic;

namespace XSpliteS.Model
{
    public static class gui
    {
        public static DisplayWall displayWall = new DisplayWall();
    }

    /// <summary>
    /// The wall as the user lays it out: its monitors and the input windows on them.
    /// </summary>
    public class DisplayWall
    {
        public List<Monitor> monitors = new List<Monitor>();
        public List<Input> inputs = new List<Input>();

        /// <summary>
        /// The area that covers the display areas of the device's monitors (four channels a device,
        /// so monitor Id n belongs to device (n-1)/4+1). A device with no monitor gets an inverted
        /// area that overlaps nothing.
        /// </summary>
        public Rectangle getPhysicalBoundsById(uint devId)
        {
            Rectangle bounds = new Rectangle(double.MaxValue, double.MaxValue, double.MinValue, double.MinValue);
            foreach (Monitor mon in monitors)
            {
                if ((mon.Id - 1) / 4 + 1 == devId)
                {
                    Rectangle rect = mon.getZeroScreenBounds();
                    bounds.min.x = Math.Min(bounds.min.x, rect.min.x);
                    bounds.min.y = Math.Min(bounds.min.y, rect.min.y);
                    bounds.max.x = Math.Max(bounds.max.x, rect.max.x);
                    bounds.max.y = Math.Max(bounds.max.y, rect.max.y);
                }
            }
            return bounds;
        }
    }

    /// <summary>
    /// One screen of the wall. Sizes are in mm; position is the top left corner of its frame, on a
    /// wall whose origin is 0,0.
    /// </summary>
    public class Monitor
    {
        public uint Id;
        public Vec2 position = new Vec2();
        public double screenWidth;
        public double screenHeight;
        public int resolutionWidth;
        public int resolutionHeight;
        public double dotPitch;
        public bool mirrorMode;
        public int rotation;
        public int displayMode;
        public double bezelLeft;
        public double bezelRight;
        public double bezelTop;
        public double bezelBottom;

        /// <summary>
        /// The display area inside the bezels, in wall coordinates.
        /// </summary>
        public Rectangle getZeroScreenBounds()
        {
            double x = position.x + bezelLeft;
            double y = position.y + bezelTop;
            return new Rectangle(x, y, x + screenWidth, y + screenHeight);
        }
    }

    /// <summary>
    /// A window of an input channel on the wall; position is its centre.
    /// </summary>
    public class Input
    {
        public uint WinId;
        public int InputChannelId;
        public uint devId;
        public Vec2 position = new Vec2();
        public double width;
        public double height;
    }
}

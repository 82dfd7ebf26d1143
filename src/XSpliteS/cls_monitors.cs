namespace XSpliteS
{
    /// <summary>
    /// One monitor model of the catalogue. Sizes, bezels and dot pitch are in mm.
    /// </summary>
    public class cls_monitors
    {
        public int Id { get; set; }
        public string manufacturer { get; set; }
        public string model { get; set; }
        public double screenWidth { get; set; }
        public double screenHeight { get; set; }
        public double bezelLeft { get; set; }
        public double bezelRight { get; set; }
        public double bezelTop { get; set; }
        public double bezelBottom { get; set; }
        public int resolutionWidth { get; set; }
        public int resolutionHeight { get; set; }
        public int refreshRate { get; set; }
        public double dotPitch { get; set; }
    }
}

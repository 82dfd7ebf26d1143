namespace XSpliteS
{
    /// <summary>
    /// A device of the name list with the names of its two channels.
    /// </summary>
    public class SmartDevice
    {
        public int Id { get; set; }
        public string name { get; set; }
        public string channel0 { get; set; }
        public string channel1 { get; set; }
    }
}

namespace BmsUpgrade
{
    /// <summary>
    /// One step of the firmware upgrade: what is sent, how it is combined and what answer it waits for.
    /// Ack starts at 0xFF, so a step that gets no answer does not pass as acknowledged.
    /// </summary>
    public class Profile
    {
        public uint Id { get; set; }
        public ushort Cmd { get; set; }
        public string CombineMode { get; set; }
        public string Name { get; set; }
        public int RetryTimes { get; set; } = 3;
        public int Timeout { get; set; } = 1000;
        public byte[] ShortData { get; set; } = new byte[0];
        public byte[] LongData { get; set; } = new byte[0];
        public bool IsReceive { get; set; } = true;
        public bool IsDisplay { get; set; } = true;
        public byte RepeatFlag { get; set; }
        public ushort PackageNum { get; set; }
        public byte Ack { get; set; } = 0xFF;
    }
}

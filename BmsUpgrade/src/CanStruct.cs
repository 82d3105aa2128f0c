namespace BmsUpgrade
{
    /// <summary>
    /// One CAN frame as the adapters hand it on: extended id, data bytes, length and remote flag.
    /// </summary>
    public struct CanStruct
    {
        public uint Id;
        public byte[] Data;
        public byte Dlc;
        public bool RemoteFrame;
    }
}

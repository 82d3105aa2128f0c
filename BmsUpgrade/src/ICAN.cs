namespace BmsUpgrade
{
    /// <summary>
    /// A CAN adapter: Parameter describes the channel and bit rate in the adapter's own format.
    /// </summary>
    public interface ICAN
    {
        string Parameter { get; set; }
        bool Open();
        void Close();
        void Reset();
        bool Read(ref CanStruct[] canStruct);
        bool Write(CanStruct canStruct);
    }
}

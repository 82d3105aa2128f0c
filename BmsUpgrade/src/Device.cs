namespace BmsUpgrade
{
    /// <summary>
    /// ZLG device types as the ControlCAN driver numbers them.
    /// </summary>
    public enum Device : uint
    {
        VCI_USBCAN1 = 3,
        VCI_USBCAN2 = 4,
        VCI_USBCAN_E_U = 20,
        VCI_USBCAN_2E_U = 21,
    }

    /// <summary>
    /// ZLG bit rates: Timing0 in the high byte, Timing1 in the low byte.
    /// </summary>
    public enum Baud : ushort
    {
        BaudRate_5K = 0xBFFF,
        BaudRate_10K = 0x311C,
        BaudRate_20K = 0x181C,
        BaudRate_50K = 0x091C,
        BaudRate_100K = 0x041C,
        BaudRate_125K = 0x031C,
        BaudRate_250K = 0x011C,
        BaudRate_500K = 0x001C,
        BaudRate_800K = 0x0016,
        BaudRate_1000K = 0x0014,
    }
}

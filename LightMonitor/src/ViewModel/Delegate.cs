/*
 * Declares delegate signatures for debug read and send over BmsInfo lists, EEPROM reads and writes
 * keyed by command and CAN ids, a CanStruct request-and-reply exchange, and debug and IO writes,
 * most returning bool.
 */
using System.Collections.Generic;
using BmsUpgrade;
using LightMonitor.DataModel;

namespace LightMonitor.ViewModel
{
    public delegate void DebugReadMessage(ModuleDebug send, List<BmsInfo> bmsInfos); //基本屏蔽操作
    public delegate void DebugSendMessage(ModuleDebug send, List<BmsInfo> bmsInfos); //基本释放操作
    /// <summary>
    /// Because bytes is passed by ref, the target can assign a new array, so callers should read
    /// the result from the variable afterward.
    /// </summary>
    public delegate bool ReadEeprom(int count, ushort cmd, uint sendCanId, uint recCanId, ref byte[] bytes);

    /// <summary>
    /// getData is also by ref, so the received frames may come back in a different array than the
    /// one passed in.
    /// </summary>
    public delegate bool RequestDelegate(
        CanStruct sendData, int timeOut, uint recCanId, int recCount, ref CanStruct[] getData);

    public delegate bool WriteDebug(BmsInfo bmsInfo);
    public delegate bool WriteEeprom(byte[] data, uint canId, ushort cmd, uint recCanId);
    public delegate bool WriteIoControl(List<BmsInfo> ioInfo, List<byte> data);
}

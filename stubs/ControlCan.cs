// Stand-in for the ZLG ControlCAN driver (ControlCAN.dll): the VCI_* calls that ZlgCan makes, with
// their structs, working against the simulated BMS on the in-process virtual bus (SimulatedBms).
using System;
using System.Runtime.InteropServices;
using Stubs;

namespace BmsUpgrade
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VCI_INIT_CONFIG
    {
        public uint AccCode;
        public uint AccMask;
        public uint Reserved;
        public byte Filter;
        public byte Timing0;
        public byte Timing1;
        public byte Mode;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VCI_CAN_OBJ
    {
        public uint ID;
        public uint TimeStamp;
        public byte TimeFlag;
        public byte SendType;
        public byte RemoteFlag;
        public byte ExternFlag;
        public byte DataLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Reserved;
    }

    public static class ControlCan
    {
        private static bool _open;
        private static bool _init;
        private static bool _started;

        /// <summary>
        /// Ignores device type, index and channel, as every call in this stub does, and always
        /// succeeds; the ZLG driver opens only a device that is present and keeps state per device
        /// and channel.
        /// </summary>
        public static uint VCI_OpenDevice(uint deviceType, uint deviceIndex, uint reserved)
        {
            _open = true;
            SimulatedBms.Open();
            return 1;
        }

        public static uint VCI_CloseDevice(uint deviceType, uint deviceIndex)
        {
            if (!_open) return 0;
            _open = _init = _started = false;
            SimulatedBms.Close();
            return 1;
        }

        /// <summary>
        /// The config is ignored, so no bit timing or acceptance filter is applied, unlike the
        /// driver.
        /// </summary>
        public static uint VCI_InitCAN(uint deviceType, uint deviceIndex, uint canIndex, ref VCI_INIT_CONFIG config)
        {
            _init = _open;
            return _init ? 1u : 0u;
        }

        public static uint VCI_SetReference(uint deviceType, uint deviceIndex, uint canIndex, uint refType, ref byte data)
        {
            return _open ? 1u : 0u;
        }

        public static uint VCI_StartCAN(uint deviceType, uint deviceIndex, uint canIndex)
        {
            _started = _init;
            return _started ? 1u : 0u;
        }

        public static uint VCI_ResetCAN(uint deviceType, uint deviceIndex, uint canIndex)
        {
            if (!_started) return 0;
            SimulatedBms.ClearReceived();
            return 1;
        }

        public static uint VCI_Transmit(uint deviceType, uint deviceIndex, uint canIndex, VCI_CAN_OBJ[] send, uint len)
        {
            if (!_started) return 0;
            for (var i = 0; i < len; i++)
            {
                var data = new byte[send[i].DataLen];
                Array.Copy(send[i].Data, data, data.Length);
                SimulatedBms.Send(send[i].ID, data);
            }
            return len;
        }

        public static uint VCI_GetReceiveNum(uint deviceType, uint deviceIndex, uint canIndex)
        {
            return _started ? (uint)SimulatedBms.Pending : 0;
        }

        /// <summary>Writes up to len frames into the caller's unmanaged buffer, waiting at most waitTime ms for the first.</summary>
        public static uint VCI_Receive(uint deviceType, uint deviceIndex, uint canIndex, IntPtr receive, uint len, int waitTime)
        {
            if (!_started) return 0;
            var size = Marshal.SizeOf(typeof(VCI_CAN_OBJ));
            var end = DateTime.Now.AddMilliseconds(waitTime);
            while (SimulatedBms.Pending == 0 && DateTime.Now < end)
                System.Threading.Thread.Sleep(1);
            uint count = 0;
            while (count < len && SimulatedBms.TryReceive(out var id, out var data))
            {
                // Every frame is marked extended with a zero timestamp, whatever was sent.
                var obj = new VCI_CAN_OBJ { ID = id, ExternFlag = 1, DataLen = (byte)data.Length, Data = new byte[8], Reserved = new byte[3] };
                Array.Copy(data, obj.Data, data.Length);
                Marshal.StructureToPtr(obj, new IntPtr(receive.ToInt64() + count * size), false);
                count++;
            }
            return count;
        }
    }
}

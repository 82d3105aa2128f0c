// Stand-in for the PEAK PCAN-Basic driver: only the members that Pcan calls, working against the
// simulated BMS on the in-process virtual bus (SimulatedBms).
using System;
using Stubs;

namespace Peak.Can.Basic
{
    public enum TPCANStatus : uint
    {
        PCAN_ERROR_OK = 0x00000,
        PCAN_ERROR_QRCVEMPTY = 0x00020,
        PCAN_ERROR_INITIALIZE = 0x40000,
        PCAN_ERROR_ILLOPERATION = 0x8000000,
    }

    public enum TPCANBaudrate : ushort
    {
        PCAN_BAUD_1M = 0x0014,
        PCAN_BAUD_500K = 0x001C,
        PCAN_BAUD_250K = 0x011C,
        PCAN_BAUD_125K = 0x031C,
    }

    public enum TPCANMessageType : byte
    {
        PCAN_MESSAGE_STANDARD = 0x00,
        PCAN_MESSAGE_RTR = 0x01,
        PCAN_MESSAGE_EXTENDED = 0x02,
    }

    public struct TPCANMsg
    {
        public uint ID;
        public TPCANMessageType MSGTYPE;
        public byte LEN;
        public byte[] DATA;
    }

    public struct TPCANTimestamp
    {
        public uint millis;
    }

    public static class PCANBasic
    {
        private static ushort _channel;

        /// <summary>
        /// Ignores the baud rate, keeps one channel only and returns OK even with no hardware,
        /// where PCAN-Basic reports an error.
        /// </summary>
        public static TPCANStatus Initialize(ushort channel, TPCANBaudrate baudrate)
        {
            _channel = channel;
            SimulatedBms.Open();
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Uninitialize(ushort channel)
        {
            if (_channel != channel) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            _channel = 0;
            SimulatedBms.Close();
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Reset(ushort channel)
        {
            if (_channel != channel) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            SimulatedBms.ClearReceived();
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Write(ushort channel, ref TPCANMsg msg)
        {
            if (_channel != channel) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            var data = new byte[msg.LEN];
            Array.Copy(msg.DATA, data, msg.LEN);
            SimulatedBms.Send(msg.ID, data);
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Read(ushort channel, out TPCANMsg msg, out TPCANTimestamp timestamp)
        {
            msg = new TPCANMsg { DATA = new byte[8] };
            timestamp = new TPCANTimestamp { millis = (uint)Environment.TickCount };
            if (_channel != channel) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            if (!SimulatedBms.TryReceive(out var id, out var data)) return TPCANStatus.PCAN_ERROR_QRCVEMPTY;
            msg.ID = id;
            // Every received frame is reported as extended, and the timestamp is
            // Environment.TickCount rather than bus time.
            msg.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_EXTENDED;
            msg.LEN = (byte)data.Length;
            Array.Copy(data, msg.DATA, data.Length);
            return TPCANStatus.PCAN_ERROR_OK;
        }
    }
}

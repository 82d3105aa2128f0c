/*
 * Wraps the PCAN-Basic driver as an ICAN adapter. Open parses Parameter and initializes the
 * channel. Write, Read and Reset then act only while the open flag is set, and Close releases the
 * channel and clears the flag. Frames are always sent as extended ids with eight data bytes.
 */
using System;
using System.Collections.Generic;
using Peak.Can.Basic;

namespace BmsUpgrade
{
    /// <summary>
    /// PEAK PCAN-Basic adapter. Parameter is "channel,kbit/s" with the channel in hex, so "51,500"
    /// is channel 0x51 (the first USB channel) at 500 kbit/s. All frames go out as extended ids.
    /// </summary>
    public class Pcan : ICAN
    {
        private ushort _channel;
        private bool _isOpen;

        public string Parameter { get; set; }

        public bool Open()
        {
            // Open must run before the other calls, since _channel is set only here. A Parameter
            // with fewer than two comma-separated parts returns false before the driver is
            // touched, and a channel that is not hex text makes Convert throw.
            var args = Parameter.Split(',');
            if (args.Length < 2) return false;
            _channel = Convert.ToUInt16(args[0].Trim(), 16);
            TPCANBaudrate baud;
            switch (args[1].Trim())
            {
                case "1000": baud = TPCANBaudrate.PCAN_BAUD_1M; break;
                case "250": baud = TPCANBaudrate.PCAN_BAUD_250K; break;
                case "125": baud = TPCANBaudrate.PCAN_BAUD_125K; break;
                // Any rate text other than 1000, 250 or 125 falls back to 500 kbit/s, so "51,800"
                // opens at 500K.
                default: baud = TPCANBaudrate.PCAN_BAUD_500K; break;
            }
            _isOpen = PCANBasic.Initialize(_channel, baud) == TPCANStatus.PCAN_ERROR_OK;
            return _isOpen;
        }

        public void Close()
        {
            if (_isOpen) PCANBasic.Uninitialize(_channel);
            _isOpen = false;
        }

        public void Reset()
        {
            if (_isOpen) PCANBasic.Reset(_channel);
        }

        public bool Write(CanStruct canStruct)
        {
            if (!_isOpen) return false;
            // LEN is always 8 whatever Dlc says. Shorter Data is padded with the zeros of the new
            // array, and longer Data is cut at eight bytes.
            var msg = new TPCANMsg
            {
                ID = canStruct.Id,
                MSGTYPE = canStruct.RemoteFrame
                    ? TPCANMessageType.PCAN_MESSAGE_EXTENDED | TPCANMessageType.PCAN_MESSAGE_RTR
                    : TPCANMessageType.PCAN_MESSAGE_EXTENDED,
                LEN = 8,
                DATA = new byte[8]
            };
            Array.Copy(canStruct.Data, msg.DATA, Math.Min(8, canStruct.Data.Length));
            return PCANBasic.Write(_channel, ref msg) == TPCANStatus.PCAN_ERROR_OK;
        }

        /// <summary>
        /// Takes every frame waiting in the receive queue; false when none is waiting.
        /// </summary>
        public bool Read(ref CanStruct[] canStruct)
        {
            if (!_isOpen) return false;
            var list = new List<CanStruct>();
            // The loop drains the queue until the driver returns anything but OK, so it also ends
            // on an error. When nothing is read, the caller's array is left as it was.
            while (PCANBasic.Read(_channel, out var msg, out _) == TPCANStatus.PCAN_ERROR_OK)
            {
                list.Add(new CanStruct
                {
                    Id = msg.ID,
                    Data = msg.DATA,
                    Dlc = msg.LEN,
                    RemoteFrame = (msg.MSGTYPE & TPCANMessageType.PCAN_MESSAGE_RTR) != 0
                });
            }
            if (list.Count == 0) return false;
            canStruct = list.ToArray();
            return true;
        }
    }
}

/*
 * Describes one request frame and its reply check. The constructors fill an 8-byte SendBytes, set
 * timing and retry values, and log the start of the named step, while CheckReceive turns a reply
 * into status text.
 */
using System;

namespace BmsUpgrade
{
    public class RemoteModel
    {
        public byte Cmd { get; set; }
        public uint CanId { get; set; }
        public string Name { get; set; }
        public byte[] SendBytes { get; set; } = new byte[8];
        public byte[] ValidBytes { get; set; } = new byte[3];
        public int TimeOut { get; set; } = 1000;
        public int RetryTimes { get; set; } = 3;
        public uint ReceiveId { get; set; } = 0x19A50000;


        /// <summary>
        /// SendBytes[0] holds cmd and vaildBytes follows from index 1, so at most 7 bytes fit; a
        /// longer array makes Array.Copy throw. Null vaildBytes leaves the rest of the frame zero.
        /// </summary>
        public RemoteModel(uint id, byte cmd, byte[] vaildBytes, string name)
        {
            CanId = id;
            Cmd = cmd;
            Name = name;
            SendBytes[0] = cmd;
            if (vaildBytes != null)
                Array.Copy(vaildBytes, 0, SendBytes, 1, vaildBytes.Length);
            Log.WriteTxt("Start " + Name);
        }

        public RemoteModel(uint id, byte cmd, byte[] vaildBytes, string name, int timeOut, int retryTimes)
        {
            CanId = id;
            Cmd = cmd;
            Name = name;
            SendBytes[0] = cmd;
            TimeOut = timeOut;
            RetryTimes = retryTimes;
            if (vaildBytes != null)
                Array.Copy(vaildBytes, 0, SendBytes, 1, vaildBytes.Length);

            Log.WriteTxt("Start " + Name);
        }
        /// <summary>
        /// Copies vaildBytes from SendBytes[0] and does not write cmd into the frame, so up to 8
        /// bytes fit.
        /// </summary>
        public RemoteModel(uint id, byte cmd, byte[] vaildBytes, string name,int index)
        {
            CanId = id;
            Cmd = cmd;
            Name = name;
            if (vaildBytes != null)
                Array.Copy(vaildBytes, 0, SendBytes, 0, vaildBytes.Length);

            Log.WriteTxt("Start " + Name);
        }

        /// <summary>
        /// Needs at least two bytes. A first byte other than Cmd returns "Cmd Error!" without
        /// storing anything. Otherwise the whole reply replaces ValidBytes and byte 1 picks the
        /// text; for example, 0x07 gives "Error:return status:07".
        /// </summary>
        public string CheckReceive(byte[] receive)
        {
            if (receive[0] != Cmd)
                return "Cmd Error!";

            ValidBytes = receive;
            switch (receive[1])
            {
                case (byte) 0:
                    return "Wait";

                case (byte) 1:
                    return "OK";

                case 0x02:
                    return "Flash error!";

                case 0x03:
                    return "File error!";

                case 0x04:
                    return "Error during update!";

                case 0x05:
                    return "Update finished!";
            }
            return $"Error:return status:{receive[1]:X2}";
        }
    }
}

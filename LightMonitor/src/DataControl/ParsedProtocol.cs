/*
 * Decodes and encodes device signal values for a CAN protocol, and runs the request/response
 * exchanges with the device. ParsedByte turns raw bytes into display strings from a BmsInfo
 * description (byte order, start bit, bit length, data type, offset, factor), and PackageMessages
 * does the reverse for writes. Every exchange goes through Request. Request clears the driver,
 * writes frames with BcuNum folded into the id, then polls until enough reply frames arrive or the
 * timeout passes. Multi-byte reads and writes carry payloads in six-byte chunks in bytes 2..7 of
 * each frame, and ReadHistory walks the stored history records, raising HistoryEvent for each one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BmsUpgrade;
using LightMonitor.DataModel;
using LightMonitor.ViewModel;
using PowerAmp.Utility;

namespace LightMonitor.DataControl
{
    public class ParsedProtocol
    {
        /// <summary>
        ///     Communication Driver
        /// </summary>
        public CanDriver _driver = new CanDriver
        {
            IsDebugId = u => ((u & 0xFFFFFF00) == 0x18C00000), // Id 18C000xx Can Debug response
        };

        /// <summary>
        ///     Hardware configuration reader
        /// </summary>
        private readonly INIConfigHelper _configReader = new INIConfigHelper(AppDomain.CurrentDomain.BaseDirectory + "Config/HardWare.ini");

        /// <summary>
        /// ConvertId folds this into every sent id and every expected reply id: byte 1 of sent ids
        /// and the low byte of received ids.
        /// </summary>
        public byte BcuNum { get; set; }

        /// <summary>
        /// The event is static, so handlers attached once receive ReadHistory progress from every
        /// instance.
        /// </summary>
        public static event DelegateUniversal<HistoryEventArgs> HistoryEvent;
        /// <summary>
        /// Picks the CAN hardware from the DeviceTypeNum key in the CAN section of
        /// Config/HardWare.ini. The value 1 selects ZlgCan; 0 and every other number select Pcan.
        /// </summary>
        public void InitCan()
        {
            // int.Parse throws if the value read is not a whole number, so a bad config stops
            // initialisation here.
            var num = int.Parse(_configReader.IniReadValue("CAN", "DeviceTypeNum"));
            switch (num) // 根据数字配置选择硬件接口
            {
                case 0:
                    _driver.CAN = new Pcan
                    {
                        Parameter = "51,500"
                    };
                    break;
                case 1:
                    _driver.CAN = new ZlgCan
                    {
                        IsFrameType = 1,
                        Parameter = "21.0.0.28"
                    };
                    break;
                default:
                    _driver.CAN = new Pcan
                    {
                        Parameter = "51,500"
                    };
                    break;
            }
        }

        /// <summary>
        /// Decodes one received frame's data with the same rules as ParsedByte.
        /// </summary>
        public static string ParsedDisplayData(CanStruct can, BmsInfo canProfile)
        {
            return ParsedByte(can.Data, canProfile);
        }

        /// <summary>
        /// Extracts the field described by canProfile from the first eight bytes, then formats it
        /// according to DataType. Numeric types return (raw + Offset) * Factor, rounded away from
        /// zero to Decimal places in invariant culture, so "12.5" never becomes "12,5". The ASCII,
        /// version and DATE types read the bytes directly instead of the extracted field.
        /// </summary>
        public static string ParsedByte(byte[] data, BmsInfo canProfile)
        {
            // Short inputs are zero-padded to eight bytes because BitConverter.ToUInt64 needs
            // eight bytes from index 0. Longer inputs still give only their first eight bytes to
            // the numeric field.
            if (data.Length < 8)
            {
                var tmpData = data.ToList();
                tmpData.AddRange(new byte[8 - data.Length]);
                data = tmpData.ToArray();
            }
            ulong longValue;
            switch ((ByteOrder) canProfile.ByteOrder)
            {
                case ByteOrder.LSB:
                    longValue = BitConverter.ToUInt64(data, 0);
                    // Little-endian field: shifting left by 64 - StartBit - BitLength drops the
                    // bits above the field, and shifting right by 64 - BitLength drops those
                    // below. Example: StartBit 4 and BitLength 8 shift left 52 then right 56,
                    // leaving bits 4..11. StartBit 0 with BitLength 64 makes both counts 0, so the
                    // whole value is kept.
                    longValue = longValue << 64 - canProfile.StartBit - canProfile.BitLength >> 64 - canProfile.BitLength;
                    break;
                case ByteOrder.MSB:
                    longValue = BitConverter.ToUInt64(data, 0);
                    // An INT8 field fits in one byte, so byte order does not matter and the
                    // little-endian extraction is reused.
                    if (canProfile.DataType == "INT8")
                    {
                        longValue = longValue << 64 - canProfile.StartBit - canProfile.BitLength >> 64 - canProfile.BitLength;
                    }
                    else
                    {
                        longValue = longValue.ReverseBytes64();
                        // After the byte reversal data[0] sits in the top byte, so StartBit counts
                        // from the most significant bit of data[0]. Example: StartBit 0 and
                        // BitLength 16 give (data[0] << 8) | data[1].
                        longValue = longValue << canProfile.StartBit >> 64 - canProfile.BitLength;
                    }
                    break;
                // An unrecognised ByteOrder is decoded as big-endian.
                default:
                    longValue = BitConverter.ToUInt64(data, 0);
                    longValue = longValue.ReverseBytes64();
                    longValue = longValue << canProfile.StartBit >> 64 - canProfile.BitLength;
                    break;
            }
            // The signed cases cast the extracted bits to the type's width, so the field's top bit
            // is the sign only when BitLength equals that width. For example, 0xFFFF read as INT16
            // gives -1.
            switch (canProfile.DataType)
            {
                case "INT8":
                    sbyte int8Value = (sbyte) longValue;
                    return Math.Round((int8Value + canProfile.Offset)*canProfile.Factor,canProfile.Decimal,MidpointRounding.AwayFromZero).ToString(string.Format("F{0}", canProfile.Decimal), System.Globalization.CultureInfo.InvariantCulture);
                case "INT16":
                    short int16Value = (short) longValue;
                    return Math.Round((int16Value + canProfile.Offset) * canProfile.Factor, canProfile.Decimal, MidpointRounding.AwayFromZero).ToString(string.Format("F{0}", canProfile.Decimal), System.Globalization.CultureInfo.InvariantCulture);
                case "INT32":
                    int int32Value = (int)longValue;
                    return Math.Round((int32Value + canProfile.Offset) * canProfile.Factor, canProfile.Decimal, MidpointRounding.AwayFromZero).ToString(string.Format("F{0}", canProfile.Decimal), System.Globalization.CultureInfo.InvariantCulture);
                case "INT64":
                    long int64Value = (long)longValue;
                    return Math.Round((int64Value + canProfile.Offset) * canProfile.Factor, canProfile.Decimal, MidpointRounding.AwayFromZero).ToString(string.Format("F{0}", canProfile.Decimal), System.Globalization.CultureInfo.InvariantCulture);
                // UINT, BOOL, COLOR and unknown types use the unsigned field as is. BOOL and COLOR
                // use plain ToString instead of an F pattern, so they are not padded with trailing
                // zeros.
                case "UINT":
                    return Math.Round((longValue + canProfile.Offset) * canProfile.Factor, canProfile.Decimal, MidpointRounding.AwayFromZero).ToString(string.Format("F{0}", canProfile.Decimal), System.Globalization.CultureInfo.InvariantCulture);
                case "ASCII":
                    // Decodes all given bytes, not just eight, and drops trailing NUL padding.
                    return (Encoding.ASCII.GetString(data).TrimEnd(new[] {'\0'}));
                case "HEX":
                    // Gives exactly BitLength/4 uppercase hex digits, zero-padded on the left.
                    // BitLength 16 and value 0xAB give "00AB".
                    return (longValue.ToString("X").PadLeft(canProfile.BitLength/4, '0').ToUpper().Substring(0, canProfile.BitLength/4));
                case "BOOL":
                    return (Math.Round((longValue + canProfile.Offset) * canProfile.Factor, canProfile.Decimal, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.InvariantCulture));
                case "COLOR":
                    return (Math.Round((longValue + canProfile.Offset) * canProfile.Factor, canProfile.Decimal, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.InvariantCulture));
                case "VXXXX":
                    // Major and minor come from data[0] and data[1]. The patch is data[2..3] read
                    // big-endian and left-padded with spaces to two characters, so bytes 1, 2, 0,
                    // 5 give "V1.2. 5".
                    return (string.Format("V{0}.{1}.{2}", data[0], data[1], (((data[2]&0xff) << 8)|(data[3]&0xff)).ToString().PadLeft(2, ' ')));
                case "RXX":
                    return (string.Format("R{0}.{1}", data[0], data[1]));
                case "VXX":
                    return (string.Format("V{0}.{1}", data[0], data[1]));
                case "VXXX":
                    // Major and minor are the high and low nibble of data[0], so bytes 0x12, 0x03
                    // give "V1.2.3".
                    return (string.Format("V{0}.{1}.{2}", (data[0] & 0xf0) >> 4, data[0] & 0x0f, data[1]));
                case "DATE":
                    // data[0] is the year offset from 2000; data[1] and data[2] are month and day.
                    return (string.Format("{0}/{1}/{2}", data[0] + 2000, data[1], data[2]));
                case "DATETIME":
                    // Reads six bit fields from the low 32 bits of the extracted value, highest
                    // first: year offset from 2000 (bits 31..26), month (25..22), day (21..17),
                    // hour (16..12), minute (11..6) and second (5..0). Each pair of shifts
                    // isolates one field. PackageMessages writes this same layout.
                    return (string.Format("{0}/{1}/{2} {3}:{4}:{5}", (longValue << 32 >> 58) + 2000, (longValue << 38 >> 60), (longValue << 42 >> 59), (longValue << 47 >> 59), (longValue << 52 >> 58), (longValue << 58 >> 58)));
                case "RUNMODE":
                    // Enum ToString gives the member name, or the plain number if no member has
                    // that value.
                    return ((RunMode) longValue).ToString();
                case "WORKMODE":
                    return ((WorkMode)longValue).ToString();
                default:
                    return (Math.Round((longValue + canProfile.Offset) * canProfile.Factor, canProfile.Decimal, MidpointRounding.AwayFromZero).ToString(string.Format("F{0}", canProfile.Decimal), System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        // Analysis Debug data package;
        public static readonly StringBuilder Sb = new StringBuilder();

        /// <summary>
        /// Rebuilds a debug payload from reply frames and fills every BmsInfo.Value from it. Bytes
        /// 2..7 of each frame are joined in received order, so frame n supplies payload bytes
        /// 6n..6n+5. Each field's ByteLength bytes from StartByte then go through ParsedByte, and a
        /// field reaching past the payload makes Array.Copy throw.
        /// </summary>
        public static void ParsedDebugData(List<CanStruct> canStructs, List<BmsInfo> bmsInfos)
        {
            // Only bmsInfos[0] is checked, so an empty list throws here. When DebugStreamCount
            // exceeds eight times the frame count, the method logs and returns with no values
            // changed.
            if (bmsInfos[0].DebugStreamCount > canStructs.Count*8)
            {
                Log.WriteLog("bmsInfos.DebugStreamCount less than canStructs.Count");
                return;
            }
            var data = new byte[canStructs.Count*6];
            for (var i = 0; i < canStructs.Count; i++)
            {
                for (var j = 0; j < 6; j++)
                {
                    data[6*i + j] = canStructs[i].Data[j + 2];
                }
            }
            foreach (var info in bmsInfos)
            {
                var tmp = new byte[info.ByteLength];
                Array.Copy(data, info.StartByte, tmp, 0, info.ByteLength);
                info.Value = ParsedByte(tmp, info);
            }
        }

        /// <summary>
        /// Returns a two-row table: row 0 holds the names and row 1 the current values, with column
        /// i for bmsInfos[i].
        /// </summary>
        public static string[,] ReturnData(List<BmsInfo> bmsInfos)
        {
            var result = new string[2, bmsInfos.Count];
            for (var i = 0; i < bmsInfos.Count; i++)
            {
                result[0, i] = bmsInfos[i].Name;
                result[1, i] = bmsInfos[i].Value;
            }
            return result;
        }

        public static void SendData(List<BmsInfo> profile)
        {
        }

        /// <summary>
        /// Encodes each element's Value into bytes in list order, the inverse of ParsedByte, and
        /// joins them into one payload. An input error ends the whole call with an exception.
        /// </summary>
        public static byte[] PackageMessages(List<BmsInfo> profile)
        {
            var byteArr = new byte[] { };
            var byteList = new List<byte>();
            foreach (var element in profile)
            {
                var values = new List<byte>();
                switch (element.DataType)
                {
                    case "ASCII":
                        byteArr = Encoding.ASCII.GetBytes(element.Value);
                        values = byteArr.ToList();
                        // ASCII and HEX values are zero-padded up to ByteLength; longer values are
                        // kept whole, not cut.
                        for (int i = 0; i < element.ByteLength - byteArr.Length; i++)
                        {
                            values.Add(0);
                        }
                        break;
                    case "HEX":
                        byteArr = element.Value.StringToHexByte();
                        values = byteArr.ToList();
                        for (int i = 0; i < element.ByteLength - byteArr.Length; i++)
                        {
                            values.Add(0);
                        }
                        break;
                    case "DATE":
                        // The input is year/month/day. The year becomes an offset from 2000 and a
                        // zero byte is appended. Fewer than three parts throw, as a bad DATETIME
                        // does, so no packet is sent.
                        var date = element.Value.Split('/').ToList().Select(int.Parse).ToList();
                        if (date.Count < 3)
                            throw new FormatException("Date input error");
                        date[0] -= 2000;
                        values.AddRange(date.Select(p => (byte)p));
                        values.Add(0);
                        break;
                    case "DATETIME":
                        try
                        {
                            var datetime = element.Value.Split('/');
                            byte year = (byte)(int.Parse(datetime[0]) - 2000);
                            byte month = byte.Parse(datetime[1]);
                            var day =  (datetime[2]).Split(' ');
                            var dayOfMonth = byte.Parse(day[0]);
                            var time = day[1].Split(':');
                            byte hour = byte.Parse(time[0]);
                            byte minute = byte.Parse(time[1]);
                            byte second = byte.Parse(time[2]);
                            // Packs the 32-bit layout that ParsedByte's DATETIME case reads,
                            // big-endian: year offset 6 bits, month 4, day 5, hour 5, minute 6,
                            // second 6. Each Add takes the parts of the fields that fall into that
                            // byte; for example, the month's top two bits end byte 0 and its low
                            // two bits start byte 1. Out-of-range parts are masked, not rejected.
                            values.Add((byte)(((year & 0x3f) << 2) | ((month & 0x0c) >> 2)));
                            values.Add((byte)(((month&0x03) << 6) | ((dayOfMonth &0x1f) << 1)|((hour &0x10)>>4)));
                            values.Add((byte)(((hour & 0x0f) << 4) | ((minute & 0x3c) >> 2)));
                            values.Add((byte)(((minute & 0x03) << 6) | (second & 0x3f)));
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Date input error", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // A bad value rethrows after the message box, here and in the cases
                            // below, so the caller gets an exception instead of a partial packet.
                            throw;
                        }
                        break;
                    case "VXX":
                        try
                        {
                            // Text before the first 'V' is dropped, and each dotted part after it
                            // becomes one byte, so "V1.2" gives 1, 2.
                            var version = element.Value.Split('V');
                            var sVersion = version[1].Split('.');
                            values.AddRange(sVersion.Select(p => byte.Parse(p)));
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Version input error", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            throw;
                        }
                        break;
                    case "VXXXX":
                        try
                        {
                            var version = element.Value.Split('V');
                            var sVersion = version[1].Split('.');
                            values.Add(byte.Parse(sVersion[0]));
                            values.Add(byte.Parse(sVersion[1]));
                            // The third part is written as a big-endian 16-bit number, matching
                            // ParsedByte's VXXXX case.
                            values.Add((byte)(ushort.Parse(sVersion[2]) >> 8));
                            values.Add((byte)(ushort.Parse(sVersion[2])));
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Version input error", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            throw;
                        }
                        break;
                    case "IP":
                        try
                        {
                            // The first four dotted parts become four bytes; extra parts are
                            // ignored and fewer parts throw.
                            var ip = element.Value.Split('.');
                            values.Add(byte.Parse(ip[0]));
                            values.Add(byte.Parse(ip[1]));
                            values.Add(byte.Parse(ip[2]));
                            values.Add(byte.Parse(ip[3]));

                        }
                        catch (Exception)
                        {
                            MessageBox.Show("IP input error", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            throw;
                        }
                        break;
                    default:
                        try
                        {
                            // Inverts the decode formula: raw = value / Factor - Offset, rounded
                            // away from zero. Example: "12.3" with Factor 0.1 and Offset 0 gives
                            // 123.
                            var longValue = (ulong)(Math.Round(Convert.ToDouble(element.Value) / element.Factor - element.Offset, 0, MidpointRounding.AwayFromZero));
                            // Shifting left by 64 - BitLength - StartBit puts the field's top bit
                            // StartBit bits below bit 63. The byte reversal and
                            // BitConverter.GetBytes (little-endian on common platforms) then emit
                            // the top byte first. Example: value 0x1234 with StartBit 0 and
                            // BitLength 16 becomes bytes 0x12, 0x34, the big-endian layout that
                            // ParsedByte's MSB case reads back.
                            longValue = (longValue << 64 - element.BitLength - element.StartBit).ReverseBytes64();
                            byteArr = BitConverter.GetBytes(longValue);
                            values = byteArr.ToList().Take(element.ByteLength).ToList();
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Data input error", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            throw;
                        }
                        break;
                }

                // Merges fields that share bytes. If StartByte equals the current length minus
                // ByteLength, this element covers the last ByteLength bytes already written, and
                // its bytes are added into them instead of appended. Example: after a one-byte
                // field the list holds one byte, and a second field with StartByte 0 and
                // ByteLength 1 gives 1 - 1 = 0, so it is added into byte 0. Any other element is
                // appended, so its real position is the running length, whatever StartByte says.
                if (byteList.Count - element.ByteLength == element.StartByte)
                {
                    for (var i = 0; i < values.Count; i++)
                    {
                        byteList[element.StartByte + i] += values[i];
                    }
                }
                else
                {
                    byteList.AddRange(values);
                }
            }
            return byteList.ToArray();
        }

        /// <summary>
        /// Sends one command frame with the low byte of Cmd in data[0] and waits up to 3 s for one
        /// reply from 0x18910000 (after ConvertId). Success means the reply echoes the command byte
        /// and has 1 in data[2].
        /// </summary>
        public bool WriteDebug(BmsInfo debug)
        {
            CanStruct[] getData = { };
            var sendData = new CanStruct { Id = debug.CanId, Data = new byte[8] };
            sendData.Data[0] = (byte)debug.Cmd;
            if (!Request(sendData, 3000, 0x18910000, 1, ref getData))
            {
                return false;
            }
            return ((getData[0].Data[0] == (byte)debug.Cmd) & (getData[0].Data[2] == 1));
        }

        /// <summary>
        /// Sends Cmd and value as big-endian pairs in data[0..1] and data[2..3], then reads gain
        /// and offset from the single reply. gain and offset are set whenever a reply arrives, even
        /// when the echo check fails and false is returned.
        /// </summary>
        public bool WriteCalibration(BmsInfo debug, ushort value, ref float gain, ref float offset)
        {
            CanStruct[] getData = { };
            var sendData = new CanStruct { Id = debug.CanId, Data = new byte[8] };
            sendData.Data[0] = (byte)((debug.Cmd & 0xFF00) >> 8);
            sendData.Data[1] = (byte)debug.Cmd;
            sendData.Data[2] = (byte)((value & 0xFF00) >> 8);
            sendData.Data[3] = (byte)value;
            if (!Request(sendData, 1000, debug.RecCanId, 1, ref getData))
            {
                return false;
            }
            // Example: reply bytes 0x03, 0xE8 give 1000 * 0.1 = 100 for gain, and bytes 0x00, 0x64
            // give 100 * 0.01 = 1 for offset.
            gain = ((getData[0].Data[3] << 8) | getData[0].Data[4]) * 0.1f;
            offset = ((getData[0].Data[5] << 8) | getData[0].Data[6]) * 0.01f;
            return ((getData[0].Data[0] == (byte)((debug.Cmd & 0xFF00) >> 8)) & (getData[0].Data[1] == (byte)debug.Cmd) & (getData[0].Data[2] == 1));
        }

        /// <summary>
        /// Only ioInfo[0]'s CanId and Cmd are used. The data bytes follow the command byte, and
        /// unused bytes stay zero.
        /// </summary>
        public bool WriteIoControl(List<BmsInfo> ioInfo, List<byte> data)
        {
            if (ioInfo == null) return false;
            if (ioInfo.Count == 0) return false;
            // Seven data bytes plus the command byte fill one eight-byte frame.
            if (data.Count > 7)
            {
                MessageBox.Show("IoControl error!", " Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            CanStruct[] getData = { };
            var sendData = new CanStruct { Id = ioInfo[0].CanId, Data = new byte[8] };
            sendData.Data[0] = (byte)ioInfo[0].Cmd;
            for (var i = 0; i < data.Count; i++)
            {
                sendData.Data[i + 1] = data[i];
            }
            if (!Request(sendData, 2500, 0x18910000, 1, ref getData))
            {
                return false;
            }
            return ((getData[0].Data[0] == (byte)ioInfo[0].Cmd) & (getData[0].Data[2] == 1));
        }

        /// <summary>
        /// Writes a whole field group in two steps, using the first element's Cmd, CanId and
        /// RecCanId. The header frame from BuildWriteRequest announces length, CRC and command, and
        /// the reply must carry 1 in data[2] before the data frames go out. The data step then
        /// needs 1 in data[1] of its reply.
        /// </summary>
        public bool WriteDebug(List<BmsInfo> debug)
        {
            CanStruct[] getData = { };
            // PackageMessages throws on bad input, and that exception leaves this method before
            // any frame is sent.
            var byteArray = PackageMessages(debug);
            var start = Request(BuildWriteRequest(byteArray, debug[0].Cmd, debug[0].CanId), 1000, debug[0].RecCanId, 1, ref getData);
            if (!start)
            {
                return false;
            }
            if (getData[0].Data[2] != 1)
            {
                return false;
            }
            var write = Request(BuildWriteData(byteArray, debug[0].CanId), 3000, debug[0].RecCanId, 1, ref getData);
            if (!write)
            {
                return false;
            }
            if (getData[0].Data[1] != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requests DebugStreamCount bytes using the first element's command and ids, then decodes
        /// the reply into each element's Value. The list itself is not replaced; only its elements'
        /// values change.
        /// </summary>
        public bool ReadDebug(ref List<BmsInfo> debug)
        {
            var length = debug[0].DebugStreamCount;
            ushort cmd = debug[0].Cmd;
            uint sendId = debug[0].CanId;
            uint recCanId = debug[0].RecCanId;
            CanStruct[] getData = { };
            // Each frame carries six payload bytes, so (length - 1) / 6 + 1 frames are awaited; a
            // length of 13 waits for 3 frames.
            if (Request(BuildReadRequest(length, cmd, sendId), 3000, recCanId, (length - 1) / 6 + 1, ref getData))
            {
                ParsedDebugData(getData.ToList(), debug);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same two-step header-then-data write as WriteDebug(List), for a raw byte array.
        /// </summary>
        public bool WriteEeprom(byte[] data, uint canId, ushort cmd, uint recCanId)
        {
            CanStruct[] getData = { };
            var start = Request(BuildWriteRequest(data, cmd, canId), 1000, recCanId, 1, ref getData);
            if (!start | getData.Length < 1) return false;
            if (getData[0].Data[2] != 1) return false;
            var write = Request(BuildWriteData(data, canId), 3000, recCanId, 1, ref getData);
            return write & getData[0].Data[1] == 1;
        }

        /// <summary>
        /// On success, bytes holds payload bytes 2..7 of each reply frame in received order, cut to
        /// count. On failure bytes is left as passed in, which is how ReadHistory detects a failed
        /// read.
        /// </summary>
        public bool ReadEeprom(int count, ushort cmd, uint sendCanId, uint recCanId, ref byte[] bytes)
        {
            CanStruct[] getData = { };
            var tmp = new List<byte>();
            if (!Request(BuildReadRequest(count, cmd, sendCanId), 3000, recCanId, (count - 1) / 6 + 1, ref getData))
                return false;
            foreach (var canStruct in getData)
            {
                tmp.AddRange(canStruct.Data.Skip(2));
            }
            bytes = tmp.Take(count).ToArray();
            return true;
        }

        /// <summary>
        /// Builds the header frame for a multi-frame write: 0x81, 0xFF, payload length, CRC16 of
        /// the payload and command, with each 16-bit value big-endian.
        /// </summary>
        private CanStruct BuildWriteRequest(byte[] packet, ushort cmd, uint canId)
        {
            var checksum = CRC.Crc16(packet);
            var arr = new byte[8];
            arr[0] = 0x81;
            arr[1] = 0xFF;
            arr[2] = (byte)((packet.Length & 0xff00) >> 8);
            arr[3] = (byte)packet.Length;
            arr[4] = (byte)((checksum & 0xff00) >> 8);
            arr[5] = (byte)(checksum);
            arr[6] = (byte)((cmd & 0xFF00) >> 8); // hex
            arr[7] = (byte)(cmd);    // hex
            return new CanStruct { Id = canId, Data = arr };
        }

        /// <summary>
        /// Builds a read request: 0x01, then byte count and command as big-endian 16-bit values.
        /// Bytes 5..7 stay zero, and a count above 0xFFFF loses its upper bits.
        /// </summary>
        private CanStruct BuildReadRequest(int count, ushort cmd, uint canId)
        {
            var arr = new byte[8];
            arr[0] = 0x01;
            arr[1] = (byte)((count & 0xff00) >> 8);
            arr[2] = (byte)count;
            arr[3] = (byte)((cmd & 0xFF00) >> 8); // hex
            arr[4] = (byte)cmd;    // hex
            return new CanStruct { Id = canId, Data = arr };
        }

        /// <summary>
        /// Splits the payload into frames of 0x81, a sequence number and six payload bytes,
        /// zero-padding the last chunk. Example: 10 bytes get 2 zeros and make 2 frames numbered 0
        /// and 1. The sequence byte restarts at 0 on the 257th frame.
        /// </summary>
        private CanStruct[] BuildWriteData(byte[] packet, uint canId)
        {
            var msgs = new List<CanStruct>((packet.Length - 1) / 6 + 1);
            var newPacket = new List<byte>(packet);
            for (var i = 0; i < 6 - packet.Length % 6; i++)
            {
                newPacket.Add(0);
            }
            for (var i = 0; i < newPacket.Count / 6; i++)
            {
                var msg = new CanStruct { Id = canId, Data = new byte[8] };
                msg.Data[0] = 0x81;
                msg.Data[1] = (byte)i;
                for (var j = 0; j < 6; j++)
                {
                    msg.Data[2 + j] = newPacket[6 * i + j];
                }
                msgs.Add(msg);
            }
            return msgs.ToArray();
        }

        /// <summary>
        /// Puts BcuNum into an id: for sending it replaces bits 8..15, and for receiving it
        /// replaces the low byte. Example: BcuNum 2 turns 0x188C0000 into 0x188C0200 when sending,
        /// and 0x18AC0000 into 0x18AC0002 when matching replies.
        /// </summary>
        private uint ConvertId(bool isSend, uint id)
        {
            return isSend ? ((id & 0xFFFF00FF) + (uint)(BcuNum << 8)) : ((id & 0xFFFFFF00) + BcuNum);
        }

        /// <summary>
        /// Rewrites the ids inside the passed array before handing it to the driver, so the
        /// caller's array holds converted ids afterwards.
        /// </summary>
        private void Write(CanStruct[] canStructs)
        {
            for (var i = 0; i < canStructs.Length; i++)
            {
                canStructs[i].Id = ConvertId(true, canStructs[i].Id);
            }
            _driver.Write(canStructs);
        }

        private void Read(ref CanStruct[] canStructs)
        {
            _driver.ReadDebug(out canStructs);
        }
        public bool Open()
        {
            return _driver.Open();
        }

        public void Close()
        {
            _driver.Close();
        }

        public CanStruct[] ReadCanStructs()
        {
            CanStruct[] getData = { };
            _driver.ReadMonitor(out getData);
            return getData;
        }

        /// <summary>
        /// Single-frame form of the polling Request.
        /// </summary>
        public bool Request(CanStruct sendData, int timeOut, uint recCanId, int recCount, ref CanStruct[] getData)
         {
            var canStructs = new[] {sendData};
            return Request(canStructs, timeOut, recCanId, recCount, ref getData);
        }
        /// <summary>
        /// Writes the frames, then polls every 10 ms, timeOut / 10 times, for at least recCount
        /// frames whose id equals the converted recCanId. On success it returns true with those
        /// frames in getData. On timeout or any driver exception it logs and returns false, leaving
        /// getData unchanged. IsDebug is set for the exchange and cleared on every exit.
        /// </summary>
        private bool Request(CanStruct[] sendData, int timeOut, uint recCanId, int recCount, ref CanStruct[] getData)
        {
            var count = 0;
            var getCanStructs = new List<CanStruct>();
            try
            {
                _driver.Clear();
                _driver.IsDebug = true;
                Write(sendData);
                // Only the first frame is logged.
                Log.SaveLog("Write" + BitConverter.ToString(sendData[0].Data) + "   " + (sendData[0].Id).ToString("X2"));
                for (var i = 0; i < timeOut / 10; i++)
                {
                    // The list and count restart on every poll, so recCount matching frames must
                    // come back from a single Read call. Frames split across polls are not
                    // combined.
                    getCanStructs.Clear();
                    count = 0;
                    Thread.Sleep(10);
                    CanStruct[] tmp = { };
                    Read(ref tmp);
                    foreach (var canStruct in tmp)
                    {
                        if (canStruct.Id != ConvertId(false, recCanId)) continue;
                        getCanStructs.Add(canStruct);
                        count++;
                    }
                    if (count >= recCount)
                    {
                        getData = getCanStructs.ToArray();
                        _driver.IsDebug = false;
                        return true;
                    }
                }
                _driver.IsDebug = false;
                // The timeout is turned into an exception so it takes the same
                // log-and-return-false path as driver errors.
                throw new Exception("Time out");
            }
            catch (Exception exception)
            {
                _driver.IsDebug = false;
                Log.WriteLog("Comm error:", exception);
            }
            return false;
        }

        /// <summary>
        /// Reads the device history for a ModuleHistory sender and reports it through HistoryEvent.
        /// It first refreshes the BCUInfo and ProductInfo groups, then reads a six-byte queue
        /// header. It then reads up to 54 * 8 records of 128 bytes and decodes each into the Data
        /// fields. Each decoded record raises an event with ReadFinish false, and the run ends with
        /// one ReadFinish event that has ReadFail set on any failure.
        /// </summary>
        public void ReadHistory(object sender, bool isStart)
        {
            var moduleHistory = sender as ModuleHistory;
            // A missing sender, missing data or a missing group key ends the call without any
            // event.
            if (moduleHistory?.Dict == null) return;
            if (moduleHistory.Data == null) return;
            if (!moduleHistory.Dict.ContainsKey("BCUInfo")) return;
            if (!moduleHistory.Dict.ContainsKey("ProductInfo")) return;
            var debugInfo = moduleHistory.Data;
            var bcuInfo = moduleHistory.Dict["BCUInfo"];
            var productInfo = moduleHistory.Dict["ProductInfo"];
            ReadDebug(ref bcuInfo);
            ReadDebug(ref productInfo);
            const ushort queueHeaderReadCmd = 0x2780;
            const ushort recordReadCmd = 0x2800;
            var data = new byte[] { };
            ReadEeprom(6, queueHeaderReadCmd, 0x188C0000, 0x18AC0000, ref data);
            if (data.Length < 6)
            {
                // HistoryEvent.Invoke throws if no handler is attached.
                HistoryEvent.Invoke(null, new HistoryEventArgs { Data = null, ReadFinish = true, ReadFail = true });
                return;
            }
            // Reversing the header and reading four bytes from index 2 takes the first four header
            // bytes. On a little-endian machine, bytes d0..d3 give (d0 << 24) | (d1 << 16) | (d2
            // << 8) | d3.
            var tmp = data.Reverse();
            var queueHeader = BitConverter.ToUInt32(tmp.ToArray(), 2);
            // The count is capped at 54 header entries, and each entry covers 8 records.
            if (queueHeader > 54) queueHeader = 54;
            for (uint j = 0; j < queueHeader; j++)
            {
                for (var i = 0; i < 8; i++)
                {
                    var record = new byte[] { };
                    for (var k = 0; k < 3; k++)
                    {
                        Thread.Sleep(10);
                        // The record address is recordReadCmd + (8*j + i) * 128. The ushort cast
                        // wraps for large indexes. Each record gets up to 3 tries.
                        ReadEeprom(128, (ushort)(recordReadCmd + ((8 * j) + i) * 128), debugInfo[0].CanId, debugInfo[0].RecCanId, ref record);
                        if (record.Length != 0) break;
                    }
                    if (record.Length == 0)
                    {
                        HistoryEvent.Invoke(null, new HistoryEventArgs { Data = null, ReadFinish = true, ReadFail = true });
                        return;
                    }
                    // The same BmsInfo objects are reused for every record, so a handler that
                    // keeps the list sees later records' values.
                    foreach (var info in debugInfo)
                    {
                        var fieldBytes = new byte[info.ByteLength];
                        try
                        {
                            Array.Copy(record, info.StartByte, fieldBytes, 0, info.ByteLength);
                            info.Value = ParsedByte(fieldBytes, info);
                        }
                        catch (Exception e)
                        {
                            Log.WriteLog(e.ToString());
                            HistoryEvent.Invoke(null, new HistoryEventArgs { Data = null, ReadFinish = true, ReadFail = true });
                            return;
                        }
                    }
                    HistoryEvent.Invoke(null, new HistoryEventArgs { Data = debugInfo, ReadFinish = false });
                }
            }
            // This is reached only when every record was read and decoded, so ReadFail stays
            // unset.
            HistoryEvent.Invoke(null, new HistoryEventArgs { Data = null, ReadFinish = true });
        }
    }
}

/*
 * A Windows Forms control that writes settings to a device over CAN through Protocol, which must
 * be set before any button is clicked. The capacity and cycle-count handlers turn text into a byte
 * packet and pass it to Write, which sends a header frame and then a data frame and waits for an
 * acknowledgement after each. The barcode handler reads the debug fields into Data, derives fields
 * from the barcode text, sets fixed ones and writes the list back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LightMonitor.DataControl;
using BmsUpgrade;
using LightMonitor.DataModel;
using System.Linq;

namespace LightMonitor.ViewModel
{
    public partial class ModuleCustom :UserControl
    {
        public ParsedProtocol Protocol;

        public List<BmsInfo> Data;

        public ModuleCustom()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false at the first failed step, so the data frame is sent only after the header
        /// reply carries 1 in byte 2; the data reply must then carry 1 in byte 1.
        /// </summary>
        bool Write(ushort cmd, uint canId, uint recCanId, int timeOut, byte[] packet)
        {
            CanStruct[] recs = new CanStruct[0];
            bool result = Protocol.Request(BuildWriteRequest(packet, cmd, canId), timeOut,
                 recCanId, 1, ref recs);
            if (!result)
                return false;

            if (recs[0].Data[2] != 1)
                return false;

            result = Protocol.Request(BuildWriteData(packet, canId), timeOut, recCanId, 1, ref recs);
            if (!result)
                return false;

            if (recs[0].Data[1] != 1)
                return false;
            return true;
        }

        /// <summary>
        /// Header frame: bytes 0-1 are 0x81 0xFF, then packet length, CRC16 of the packet and
        /// command, each high byte first; a 2-byte packet gives length bytes 0x00 0x02.
        /// </summary>
        private CanStruct BuildWriteRequest(byte[] packet, ushort cmd, uint canId)
        {
            ushort crc = CRC.Crc16(packet);
            byte[] bytes = new byte[8];
            bytes[0] = 0x81;
            bytes[1] = 0xff;
            bytes[2] = (byte)((packet.Length & 0xff00) >> 8);
            bytes[3] = (byte)(packet.Length);
            bytes[4] = (byte)((crc & 0xff00) >> 8);
            bytes[5] = (byte)(crc);
            bytes[6] = (byte)((cmd & 0xff00) >> 8);
            bytes[7] = (byte)(cmd);
            return new CanStruct { Id = canId, Data = bytes };
        }
        /// <summary>
        /// Pads the packet to a multiple of six, so 2 bytes get 4 zeros; a length already a
        /// multiple of six still gets six more. Only the first six bytes go into the single frame,
        /// so callers must keep packets at six bytes or fewer.
        /// </summary>
        private CanStruct BuildWriteData(byte[] packet,uint canId)
        {
            CanStruct req = new CanStruct { Id = canId, Data = new byte[8] };
            List<byte> bytes = new List<byte>(packet);
            for(int i=0;i< 6 - packet.Length % 6; i++)
            {
                bytes.Add(0x00);
            }
            req.Data[0] = 0x81;
            req.Data[1] = 0x00;
            for (int i = 0; i < 6; i++)
            {
                req.Data[2+i] = bytes[i];
            }
            return req;
        }

        private void buttonSetQmax_Click(object sender, EventArgs e)
        {
            float capacity;
            if(!float.TryParse(textBoxQmax.Text,out capacity))
            {
                MessageBox.Show("Input RSOC error!");
                return;
            }
            // Capacity is stored in tenths and the cast truncates, so 12.34 becomes 123.
            ushort qmax = Helper.ReverseBytes16((ushort)(capacity * 10));
            byte[] packet = BitConverter.GetBytes(qmax);
            bool result = Write(0x04, 0x18800000, 0x18A00000, 2000, packet);
            string info = result ? "Succeed":"failed";
            MessageBox.Show("Set capacity " + info);
        }

        private void buttonSetCycleNum_Click(object sender, EventArgs e)
        {
            uint cycleNum;
            // The count is sent as four bytes with command 0x07.
            if (!uint.TryParse(textBoxCycleNum.Text, out cycleNum))
            {
                MessageBox.Show("Input RSOC error!");
                return;
            }
            uint cycleNumSwap = Helper.ReverseBytes32(cycleNum);
            byte[] packet = BitConverter.GetBytes(cycleNumSwap);
            bool result = Write(0x07, 0x18800000, 0x18A00000, 2000, packet);
            // A second write with command 0x04, as Set Capacity, sends Qmax 640 (64.0 in tenths) as
            // two high-first bytes. The message below shows success only when both writes succeeded.
            ushort qmax = Helper.ReverseBytes16(640);
            packet = BitConverter.GetBytes(qmax);
            result &= Write(0x04, 0x18800000, 0x18A00000, 2000, packet);
            string info = result ? "Succeed" : "failed";
            MessageBox.Show("Set CycleNum " + info);
        }

        private void buttonBarcode_Click(object sender, EventArgs e)
        {
            // Data is refreshed from the device first, so fields not set below keep their current
            // values when written back.
            bool ret = Protocol.ReadDebug(ref Data);
            if (!ret)
            {
                MessageBox.Show("Set Barcode failed");
                return;
            }
            string barcode = textBoxBarcode.Text;
            Data.FirstOrDefault(p => p.Name == "Barcode").Value =barcode;
            if (barcode.Length < 22)
            {
                MessageBox.Show("Input barcode format error!");
                return;
            }
            try
            {
                // Characters 12-17 hold a yyMMdd date; a bad date throws and is reported by the
                // catch below.
                string date = DateTime.ParseExact(barcode.Substring(12, 6), "yyMMdd", null).ToString("yyyy/MM/dd");
                // Characters 18-21 become the serial, padded to eight, so "0123" becomes
                // "00000123".
                string sn = barcode.Substring(18, 4).PadLeft(8, '0');
                // A field name absent from Data makes FirstOrDefault return null, and the
                // assignment throws into the same catch.
                Data.FirstOrDefault(p => p.Name == "Product Date").Value = date;
                Data.FirstOrDefault(p => p.Name == "BMS SerialNumber").Value =sn;
                Data.FirstOrDefault(p => p.Name == "Cell NUM").Value = "16";
                Data.FirstOrDefault(p => p.Name == "Cell Type").Value = "0";
                Data.FirstOrDefault(p => p.Name == "Cell Design Capacity").Value = "66.9";
                Data.FirstOrDefault(p => p.Name == "Design Volt").Value = "51.2";
                Data.FirstOrDefault(p => p.Name == "Manufacturer").Value = "Telletec";
                ret = Protocol.WriteDebug(Data);
                string info = ret ? "Succeed" : "failed";
                MessageBox.Show("Set Barcode " + info);
            }
            catch (Exception)
            {
                MessageBox.Show("Set Barcode failed");
            }
        }
    }
}

/*
 * Turns SOC panel button clicks into two-frame CAN writes. Each handler builds a payload, either
 * fixed bytes for the clear commands or a 16-bit value parsed from a text box, and calls Write
 * with its own command code. Write sends a header frame from BuildWriteRequest, waits for an
 * acknowledgement, then sends the payload frame from BuildWriteData and waits again.
 */
using BmsUpgrade;
using LightMonitor.DataModel;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace LightMonitor.ViewModel
{
    public partial class ModuleSoc : UserControl
    {
        /// <summary>
        /// Must be set by the owner before any click, since Write invokes it directly and a null
        /// delegate throws. Write reads the replies from the ref array after each call.
        /// </summary>
        public RequestDelegate Request;

        public ModuleSoc()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the buttons it styles already exist.
            Helper.SetAllButtonDynamicEffect(this);
        }

        private void buttonClearPartSOC_Click(object sender, EventArgs e)
        {
            var packet = new byte[] { 0x00, 0xFF };
            Write(0x0001, 0x18880000, 0x18A80000, 2000, packet);
        }

        private void buttonClearAllSOC_Click(object sender, EventArgs e)
        {
            var packet = new byte[] { 0x00, 0xFF };
            Write(0x0000, 0x18880000, 0x18A80000, 2000, packet);
        }

        /// <summary>
        /// Returns false at the first failure, when either Request fails or the acknowledgement
        /// byte is not 0x01. The header reply carries its status in byte 2 and the data reply in
        /// byte 1. The data frame is sent only after the header was acknowledged.
        /// </summary>
        private bool Write(ushort cmd, uint canId, uint recCanId, int timeOut, byte[] packet)
        {
            CanStruct[] response = new CanStruct[0];
            bool success = Request(BuildWriteRequest(packet, cmd, canId), timeOut, recCanId, 1, ref response);
            if (!success)
            {
                return false;
            }
            if (response[0].Data[2] != 0x01)
            {
                return false;
            }
            success = Request(BuildWriteData(packet, canId), timeOut, recCanId, 1, ref response);
            if (!success)
            {
                return false;
            }
            if (response[0].Data[1] != 0x01)
            {
                return false;
            }
            return true;
        }

        private CanStruct BuildWriteRequest(byte[] packet, ushort cmd, uint canId)
        {
            // The CRC covers only the payload bytes. Length, CRC and command are each packed high
            // byte first, so a 2-byte payload with command 0x0002 puts 00 02 in bytes 2-3 and 00
            // 02 in bytes 6-7.
            var crc = CRC.Crc16(packet);
            var data = new byte[8];
            data[0] = 0x81;
            data[1] = 0xff;
            data[2] = (byte)((packet.Length & 0xFF00) >> 8);
            data[3] = (byte)(packet.Length & 0x00FF);
            data[4] = (byte)((crc & 0xFF00) >> 8);
            data[5] = (byte)(crc & 0x00FF);
            data[6] = (byte)((cmd & 0xFF00) >> 8);
            data[7] = (byte)(cmd & 0x00FF);
            return new CanStruct()
            {
                Id = canId,
                Data = data
            };
        }

        private CanStruct BuildWriteData(byte[] packet, uint canId)
        {
            var canStruct = new CanStruct()
            {
                Id = canId,
                Data = new byte[8]
            };
            var data = new List<byte>(packet);
            // Pads with zeros toward a multiple of six, so a 2-byte payload gets 6 - 2 = 4 zeros.
            // Only the first six bytes are copied into the frame, after the 0x81, 0x00 marker.
            for (int i = 0; i < 6 - packet.Length % 6; i++)
            {
                data.Add(0x00);
            }
            canStruct.Data[0] = 0x81;
            canStruct.Data[1] = 0x00;
            for (int i = 0; i < 6; i++)
            {
                canStruct.Data[i + 2] = data[i];
            }
            return canStruct;
        }

        private void buttonSetRSOC_Click(object sender, EventArgs e)
        {
            float value;
            if(!float.TryParse(textBoxRSOC.Text, out value))
            {
                MessageBox.Show("Input RSOC error!");
                return;
            }
            // Scaled by 10 and truncated, so 55.5 becomes 555. The result passes through
            // Helper.ReverseBytes16 before BitConverter turns it into the two payload bytes.
            var data = (ushort)(value * 10);
            data = Helper.ReverseBytes16(data);
            var packet = BitConverter.GetBytes(data);
            Write(0x0002, 0x18880000, 0x18A80000, 2000, packet);
        }

        private void buttonSetASOC_Click(object sender, EventArgs e)
        {
            float value;
            if (!float.TryParse(textBoxASOC.Text, out value))
            {
                MessageBox.Show("Input RSOC error!");
                return;
            }
            var data = (ushort)(value * 10);
            data = Helper.ReverseBytes16(data);
            var packet = BitConverter.GetBytes(data);
            Write(0x0003, 0x18880000, 0x18A80000, 2000, packet);
        }

        private void buttonSetQmax_Click(object sender, EventArgs e)
        {
            float value;
            if (!float.TryParse(textBoxQmax.Text, out value))
            {
                MessageBox.Show("Input RSOC error!");
                return;
            }
            var data = (ushort)(value * 10);
            data = Helper.ReverseBytes16(data);
            var packet = BitConverter.GetBytes(data);
            Write(0x0004, 0x18880000, 0x18A80000, 2000, packet);
        }

        private void buttonSetCycleNum_Click(object sender, EventArgs e)
        {
            ushort value;
            if (!ushort.TryParse(textBoxCycleNum.Text, out value))
            {
                MessageBox.Show("Input RSOC error!");
                return;
            }
            ushort data = Helper.ReverseBytes16(value);
            byte[] packet = BitConverter.GetBytes(data);
            // Cycle count is sent unscaled.
            Write(0x0005, 0x18880000, 0x18A80000, 2000, packet);
        }
    }
}

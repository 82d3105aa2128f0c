/*
 * Round-trips every profile data type through ParsedProtocol. PackageMessages packs the fields
 * into one byte packet. The packet is then cut into the multi-frame form that ParsedDebugData
 * reassembles, and the decoded values must equal the originals. A few types that are only ever
 * decoded are then checked one value at a time through ParsedByte.
 */
using System.Collections.Generic;
using System.Linq;
using BmsUpgrade;
using LightMonitor.DataControl;
using LightMonitor.DataModel;
using Xunit;

namespace LightMonitor.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void EveryProfileDataTypePacksAndParsesBack()
        {
            // The fields sit back to back from byte 0 to byte 30. DebugStreamCount on the first
            // field gives the 30-byte total that the packet length is checked against.
            var fields = new List<BmsInfo>
            {
                new BmsInfo { DataType = "UINT", StartByte = 0, ByteLength = 2, BitLength = 16, Factor = 0.1, Decimal = 1, Value = "66.9", DebugStreamCount = 30 },
                new BmsInfo { DataType = "INT16", StartByte = 2, ByteLength = 2, BitLength = 16, Factor = 0.1, Decimal = 1, Value = "12.5" },
                new BmsInfo { DataType = "ASCII", StartByte = 4, ByteLength = 8, BitLength = 64, Value = "Telletec" },
                new BmsInfo { DataType = "HEX", StartByte = 12, ByteLength = 4, BitLength = 32, Value = "00000123" },
                new BmsInfo { DataType = "DATE", StartByte = 16, ByteLength = 4, BitLength = 32, Value = "2024/5/6" },
                new BmsInfo { DataType = "DATETIME", StartByte = 20, ByteLength = 4, BitLength = 32, Value = "2024/5/6 12:30:45" },
                new BmsInfo { DataType = "VXXXX", StartByte = 24, ByteLength = 4, BitLength = 32, Value = "V1.2.300" },
                new BmsInfo { DataType = "VXX", StartByte = 28, ByteLength = 2, BitLength = 16, Value = "V3.4" },
            };
            var expected = fields.Select(p => p.Value).ToList();
            var packet = ParsedProtocol.PackageMessages(fields);
            Assert.Equal(30, packet.Length);
            // Blanks every value so that the asserted values must come from parsing.
            fields.ForEach(p => p.Value = "");
            // Five frames, each a 1 byte, the frame index, then the next 6 packet bytes: 5 × 6
            // covers all 30.
            var frames = Enumerable.Range(0, 5)
                .Select(i => new CanStruct { Data = new byte[] { 1, (byte)i }.Concat(packet.Skip(6 * i).Take(6)).ToArray() }).ToList();
            ParsedProtocol.ParsedDebugData(frames, fields);
            Assert.Equal(expected, fields.Select(p => p.Value));

            // Decoded only: signed values, packed versions and the run mode.
            Assert.Equal("-12.5", ParsedProtocol.ParsedByte(new byte[] { 0xFF, 0x83 }, new BmsInfo { DataType = "INT16", BitLength = 16, Factor = 0.1, Decimal = 1 }));
            // The first byte gives one digit per nibble (1, 2) and the second byte the last number
            // (3).
            Assert.Equal("V1.2.3", ParsedProtocol.ParsedByte(new byte[] { 0x12, 0x03 }, new BmsInfo { DataType = "VXXX" }));
            Assert.Equal("FAULT", ParsedProtocol.ParsedByte(new byte[] { 5 }, new BmsInfo { DataType = "RUNMODE", BitLength = 8 }));
            // A 4-bit HEX field takes the high nibble of 0xA0.
            Assert.Equal("A", ParsedProtocol.ParsedByte(new byte[] { 0xA0 }, new BmsInfo { DataType = "HEX", BitLength = 4 }));
        }
    }
}

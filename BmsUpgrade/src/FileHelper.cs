using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BmsUpgrade
{
    /// <summary>
    /// A firmware image: its size, byte sum and CRC-32, the four 8-byte id frames at its start, and
    /// its 256-byte packets, the last one padded with 0xFF.
    /// </summary>
    public class FileHelper
    {
        public uint FileSize { get; }
        public uint Sum { get; }
        public uint Crc32 { get; }
        public List<byte[]> IdData { get; } = new List<byte[]>();
        public List<byte[]> PackageData { get; } = new List<byte[]>();

        public FileHelper(string path)
        {
            var image = File.ReadAllBytes(path);
            FileSize = (uint)image.Length;
            foreach (var b in image) Sum += b;
            Crc32 = ComputeCrc32(image);
            for (var i = 0; i < 4; i++)
                IdData.Add(image.Skip(8 * i).Take(8).Concat(new byte[8]).Take(8).ToArray());
            for (var i = 0; i < image.Length; i += 256)
            {
                var packet = Enumerable.Repeat((byte)0xFF, 256).ToArray();
                Array.Copy(image, i, packet, 0, Math.Min(256, image.Length - i));
                PackageData.Add(packet);
            }
        }

        private static uint ComputeCrc32(byte[] data)
        {
            var crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}

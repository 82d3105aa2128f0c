// Stand-in for the BMS device on the CAN bus: simulated, its answers are computed from the frames it gets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Stubs
{
    /// <summary>The BMS on one in-process virtual CAN bus, fed by the ControlCan and PCANBasic stand-ins.</summary>
    public static class SimulatedBms
    {
        private sealed class BootState
        {
            public byte[] Image = new byte[0];
            public uint Size;
            public bool VersionPending;
            public int IdFrames, PackageNumber, PackageSum;
            public List<byte> Packet = new List<byte>();
        }

        private sealed class PendingWrite
        {
            public int Length, Address;
            public ushort Crc;
            public List<byte> Buffer = new List<byte>();
        }

        private static readonly object Sync = new object();
        private static readonly Queue<KeyValuePair<uint, byte[]>> Queue = new Queue<KeyValuePair<uint, byte[]>>();
        private static readonly Dictionary<uint, BootState> Boot = new Dictionary<uint, BootState>();
        private static readonly Dictionary<uint, PendingWrite> Writes = new Dictionary<uint, PendingWrite>();
        private static readonly Dictionary<byte, byte[]> Memories = new Dictionary<byte, byte[]>();
        private static bool _open;
        private static Timer _timer;
        private static List<KeyValuePair<uint, byte[]>> _broadcast = new List<KeyValuePair<uint, byte[]>>();

        public static void Open()
        {
            lock (Sync)
            {
                if (_open) return;
                _open = true;
                var path = Environment.GetEnvironmentVariable("BMS_FRAMES");
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
                _broadcast = ParseFrames(File.ReadAllLines(path));
                _timer = new Timer(_ => Broadcast(), null, 100, 100);
            }
        }

        public static void Close()
        {
            lock (Sync)
            {
                _open = false;
                _timer?.Dispose();
                _timer = null;
            }
        }

        public static void Send(uint id, byte[] data)
        {
            var d = new byte[8];
            if (data != null) Array.Copy(data, d, Math.Min(8, data.Length));
            lock (Sync)
            {
                var nibble = id & 0xF;
                if ((id >> 16) == 0x0FF0 && (nibble == 1 || nibble == 2 || nibble == 4)) Bootloader(id, d);
                else Register(id, d);
            }
        }

        public static bool TryReceive(out uint id, out byte[] data)
        {
            lock (Sync)
            {
                var f = Queue.Count > 0 ? Queue.Dequeue() : new KeyValuePair<uint, byte[]>(0, null);
                id = f.Key;
                data = f.Value;
                return data != null;
            }
        }

        public static int Pending { get { lock (Sync) return Queue.Count; } }

        public static void ClearReceived() { lock (Sync) Queue.Clear(); }

        public static byte[] Memory(byte pf)
        {
            lock (Sync)
            {
                if (!Memories.TryGetValue(pf, out var mem)) Memories[pf] = mem = new byte[0x10000];
                return mem;
            }
        }

        private static void Broadcast()
        {
            lock (Sync)
            {
                if (!_open) return;
                foreach (var f in _broadcast) Enqueue(f.Key, f.Value);
            }
        }

        private static List<KeyValuePair<uint, byte[]>> ParseFrames(string[] lines)
        {
            var frames = new List<KeyValuePair<uint, byte[]>>();
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var data = new byte[8];
                for (var i = 1; i < parts.Length && i <= 8; i++) data[i - 1] = Convert.ToByte(parts[i], 16);
                frames.Add(new KeyValuePair<uint, byte[]>(Convert.ToUInt32(parts[0], 16), data));
            }
            return frames;
        }

        private static void Enqueue(uint id, params byte[] data)
        {
            var d = new byte[8];
            Array.Copy(data, d, Math.Min(8, data.Length));
            Queue.Enqueue(new KeyValuePair<uint, byte[]>(id, d));
        }

        private static void Bootloader(uint id, byte[] d)
        {
            var key = id & 0xFFFFFFF0;
            var answer = key | 3;
            if (!Boot.TryGetValue(key, out var s)) Boot[key] = s = new BootState();
            switch (id & 0xF)
            {
                case 1:
                    switch (d[0] | d[1] << 8)
                    {
                        case 1: Enqueue(answer, 1, 0, 0, 1, 0, 2); break;
                        case 2: s.Size = BitConverter.ToUInt32(d, 2); s.Image = new byte[s.Size]; Enqueue(answer, 2, 0, 0); break;
                        case 3: s.VersionPending = true; s.IdFrames = 0; break;
                        case 4: Enqueue(answer, 4, 0, 0); break;
                        case 5:
                            s.PackageNumber = d[6] | d[7] << 8;
                            s.PackageSum = d[3] | d[4] << 8 | d[5] << 16;
                            s.Packet.Clear();
                            break;
                        case 6: Enqueue(answer, 6, 0, (byte)(Crc32(s.Image, (int)s.Size) == BitConverter.ToUInt32(d, 2) ? 0 : 0xE4)); break;
                    }
                    break;
                case 4:
                    if (s.VersionPending && ++s.IdFrames >= 4) { s.VersionPending = false; Enqueue(answer, 3, 0, 0); }
                    break;
                case 2:
                    s.Packet.AddRange(d);
                    if (s.Packet.Count < 256) break;
                    var packet = s.Packet.GetRange(0, 256).ToArray();
                    s.Packet.Clear();
                    var sum = 0;
                    foreach (var b in packet) sum += b;
                    if ((sum & 0xFFFFFF) != s.PackageSum) { Enqueue(answer, 5, 0, 1); break; }
                    var offset = (long)(s.PackageNumber - 1) * 256;
                    var n = Math.Min(256, (long)s.Size - offset);
                    if (offset >= 0 && n > 0) Array.Copy(packet, 0, s.Image, offset, n);
                    Enqueue(answer, 5, 0, 0);
                    break;
            }
        }

        private static void Register(uint id, byte[] d)
        {
            var reply = (id & 0xFFFF0000) + 0x00200000 + ((id & 0xFF) << 8) + ((id >> 8) & 0xFF);
            var mem = Memory((byte)((id >> 16) & 0xFF));
            if (d[0] == 0x01)
            {
                int cnt = d[1] << 8 | d[2], addr = d[3] << 8 | d[4];
                var frames = (cnt - 1) / 6 + 1;
                for (var i = 0; i < frames; i++)
                {
                    var f = new byte[] { 0x01, (byte)i, 0, 0, 0, 0, 0, 0 };
                    for (var j = 0; j < 6; j++)
                        if (addr + 6 * i + j <= 0xFFFF) f[2 + j] = mem[addr + 6 * i + j];
                    Enqueue(reply, f);
                }
            }
            else if (d[0] == 0x81 && d[1] == 0xFF)
            {
                Writes[id] = new PendingWrite { Length = d[2] << 8 | d[3], Crc = (ushort)(d[4] << 8 | d[5]), Address = d[6] << 8 | d[7] };
                Enqueue(reply, 0x81, 0xFF, 0x01);
            }
            else if (d[0] == 0x81)
            {
                if (!Writes.TryGetValue(id, out var w)) return;
                for (var j = 2; j < 8; j++) w.Buffer.Add(d[j]);
                if (w.Buffer.Count < w.Length) return;
                Writes.Remove(id);
                var bytes = w.Buffer.GetRange(0, w.Length).ToArray();
                var ok = Crc16Modbus(bytes) == w.Crc;
                if (ok)
                    for (var j = 0; j < bytes.Length && w.Address + j <= 0xFFFF; j++) mem[w.Address + j] = bytes[j];
                Enqueue(reply, 0x81, (byte)(ok ? 1 : 0));
            }
            else Enqueue(reply, d[0], d[1], 0x01, d[2], d[3]);
        }

        private static ushort Crc16Modbus(byte[] bytes)
        {
            ushort crc = 0xFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        private static uint Crc32(byte[] bytes, int length)
        {
            var crc = 0xFFFFFFFFu;
            for (var i = 0; i < length && i < bytes.Length; i++)
            {
                crc ^= bytes[i];
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}

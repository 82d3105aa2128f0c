/*
 * Wraps an ICAN device for frame input and output: writes go straight to it, and ReadMonitor
 * returns each received frame together with a copy under a derived id, while also filling a locked
 * buffer of debug frames. ReadDebug copies that buffer out and Clear empties it, so a debug reader
 * polls ReadDebug after ReadMonitor has run and calls Clear itself. CAN must be assigned before
 * PortParam, Open or any read or write is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BmsUpgrade;
using LightMonitor.DataModel;

namespace LightMonitor.DataControl
{
    public class CanDriver
    {
        public bool IsDebug;
        public Action<string> PrintLog;
        public Func<uint, bool> IsDebugId;
        private readonly object _debugLock;
        public ICAN CAN;


        public CanDriver()
        {
            _debug = new List<CanStruct>();
            _debugLock = new object();
        }

        private readonly List<CanStruct> _debug;

        private string _portParam;

        public string PortParam
        {
            get => _portParam;
            set
            {
                // The parameter goes to the device before the cached copy, so a throwing device
                // setter leaves _portParam unchanged.
                CAN.Parameter = value;
                _portParam = value;
            }
        }

        public bool Open()
        {
            return CAN.Open();
        }

        public bool Write(CanStruct[] send)
        {
            // Because && short-circuits, frames after the first failed write are not sent; an
            // empty array returns true.
            return send.Aggregate(true, (current, item) => current && Write(item));
        }

        public bool Write(CanStruct send)
        {
            return CAN.Write(send);
        }

        public void Close()
        {
            CAN.Close();
        }

        public void ReadMonitor(out CanStruct[] receive)
        {
            var list = new List<CanStruct>();
            CanStruct[] tempRec = new CanStruct[0];
            if (CAN.Read(ref tempRec))
            {
                foreach (var t in tempRec)
                {
                    list.Add(t);
                    var tar7bit = (byte)(t.Id & 0x000000FF);
                    var source7bit = (byte)((t.Id & 0x0000FF00) >> 8);
                    // The derived id swaps the two low bytes and adds 2: 0x18FF1234 gives tar
                    // 0x34, source 0x12 and 0x18FF0000 + 2 + 0x3400 + 0x12 = 0x18FF3414.
                    var p2P2 = (uint)((t.Id & 0XFFFF0000) + 0x00000002 + (tar7bit << 8) + source7bit);
                    list.Add(new CanStruct()
                    {
                        Id = p2P2,
                        Data = t.Data,
                        Dlc = t.Dlc,
                        RemoteFrame = t.RemoteFrame
                    });
                    // While a request waits (IsDebug) every frame is kept for it; otherwise one
                    // frame that is not a debug frame clears every frame stored so far.
                    if (IsDebug || IsDebugId(t.Id) || IsDebugId(p2P2))
                    {
                        lock (_debugLock)
                        {
                            // Only the frame as received is stored; the derived copy goes to
                            // receive alone.
                            _debug.Add(t);
                        }
                    }
                    else
                    {
                        lock (_debugLock)
                        {
                            _debug.Clear();
                        }
                    }
                }
            }
            else
            {
                receive = list.ToArray();
                return;
            }

            receive = list.ToArray();
        }

        public bool ReadDebug(out CanStruct[] receive)
        {
            receive = new CanStruct[] { };
            try
            {
                lock (_debugLock)
                {
                    // An empty buffer yields false with an empty array, never null.
                    if (_debug.Count == 0) return false;
                    // This copies without removing, so the same frames come back on each call
                    // until Clear or a non-debug frame empties the buffer.
                    receive = _debug.ToArray();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public void Clear()
        {
            lock (_debugLock)
            {
                _debug.Clear();
            }
        }
    }
}

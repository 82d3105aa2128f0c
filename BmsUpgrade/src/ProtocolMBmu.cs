/*
 * Runs a firmware upgrade as a fixed sequence: enter upgrade mode, announce file size, version and
 * ID data, erase flash, send every package, then finish with the file CRC32. Upgrade builds one
 * Profile per step and hands it to UpgradeProgress. UpgradeProgress stores the Profile, lets
 * BuildMessage pack its bytes by CombineMode, and lets Query send them through Driver and wait for
 * a reply whose first two bytes echo Cmd. The reply's third byte becomes Ack, which
 * UpgradeProgress compares with the expected value. A failed check or a set StopSign raises an
 * exception, which Upgrade reports through SendInfo and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BmsUpgrade
{
    /// <summary>
    /// Drives the firmware update state machine over CAN. Each step is a Profile stored in
    /// _profileInfo, which Query and BuildMessage read and write, so steps must run one at a time.
    /// </summary>
    public class ProtocolMBmu
    {
        public DisplayInfo SendInfo;        // 从界面上线程传入到此模块的委托，用来显示信息
        public RefreshProgress SendProgress; // 刷新进度条
        public RefreshProgress SendSlaverProgress; // 刷新进度条
        public ICAN Driver;// 标准CAN口
        /// <summary>
        /// Write-only; it forwards straight to Driver.Parameter, so Driver must be assigned before
        /// this is set.
        /// </summary>
        public string CanParam { set { Driver.Parameter = value; } }
        /// <summary>
        /// Checked before each send and throughout the receive wait in Query; once true, the next
        /// check throws and the running Upgrade ends in its catch block.
        /// </summary>
        public bool StopSign { get; set; }

        Profile _profileInfo; // 相关配置文件参数

        /// <summary>
        /// Open, Write, Read, Clear and Close are thin wrappers that each forward one call to
        /// Driver and return its result unchanged.
        /// </summary>
        public bool Open()
        {
            return Driver.Open();
        }

        /// <summary>
        /// Wraps id and data into one CanStruct; Query calls this with 8-byte slices.
        /// </summary>
        public bool Write(uint id, byte[] data)
        {
            return Driver.Write(new CanStruct() { Id = id, Data = data });
        }

        public bool Read(ref CanStruct[] canStructs)
        {
            return Driver.Read(ref canStructs);
        }

        public void Clear()
        {
            Driver.Reset();
        }

        public void Close()
        {
            Driver.Close();
        }

        /// <summary>
        /// Packs _profileInfo into the bytes Query sends, writes them back into LongData and
        /// returns them. Modes "1" and "3" rebuild LongData; mode "2", mode "4" and any other mode
        /// return LongData as given, so the caller must set it.
        /// </summary>
        private byte[] BuildMessage()
        {
            uint verifyCode;

            switch (_profileInfo.CombineMode)
            {
                // Mode "1" builds one 8-byte frame: Cmd in little-endian order followed by
                // ShortData, zero-padded or cut to 8 bytes. Example: Cmd 2 with a 4-byte ShortData
                // gives 6 bytes plus two zero bytes. ShortData must not be null here, because
                // List.AddRange throws on null.
                case "1":
                    _profileInfo.LongData = new byte[0];

                    var res = new List<byte>();
                    res.Add((byte) (_profileInfo.Cmd & 0X00ff));
                    res.Add((byte) ((_profileInfo.Cmd & 0Xff00) >> 8));
                    res.AddRange(_profileInfo.ShortData);

                    if (res.Count < 8)
                    {
                        var tmp = 8 - res.Count;
                        for (int i = 0; i < tmp; i++)
                        {
                            res.Add(0);
                        }
                    }
                    else if (res.Count > 8)
                    {
                        res.RemoveRange(8, res.Count - 8);
                    }
                    _profileInfo.LongData = res.ToArray();
                    break;
                case "2":
                    break;
                // Mode "3" builds the package header. It adds every byte of LongData into a uint
                // and keeps the first three bytes from BitConverter, which are the low three on a
                // little-endian machine. The frame is Cmd low, Cmd high, RepeatFlag, the three
                // checksum bytes, PackageNum low, PackageNum high. Example: data {1,2,3} with Cmd
                // 5, RepeatFlag 0 and PackageNum 1 gives {5,0,0,6,0,0,1,0}.
                case "3":
                    verifyCode = 0;
                    _profileInfo.ShortData = new byte[3];

                    foreach (var i in _profileInfo.LongData)
                    {
                        verifyCode += i;
                    }
                    Array.Copy(BitConverter.GetBytes(verifyCode), 0, _profileInfo.ShortData, 0, 3);
                    res = new List<byte>();
                    res.Add((byte)(_profileInfo.Cmd & 0X00ff));
                    res.Add((byte)((_profileInfo.Cmd & 0Xff00) >> 8));
                    res.Add(_profileInfo.RepeatFlag);
                    res.AddRange(_profileInfo.ShortData);
                    res.Add((byte)(_profileInfo.PackageNum & 0X00ff));
                    res.Add((byte)((_profileInfo.PackageNum & 0Xff00) >> 8));
                    // LongData is overwritten with the 8-byte header, so the package bytes
                    // themselves go out in a separate mode "4" step.
                    _profileInfo.LongData = res.ToArray();

                    break;
                case "4":
                    break;
                default:
                    break;
            }
            return _profileInfo.LongData;
        }

        /// <summary>
        /// Turns a reply's status byte into text for display. 0 means success, and any unlisted
        /// code reads as internal error. Only Query's message uses it; pass or fail is decided from
        /// Ack itself.
        /// </summary>
        private string CheckAck(byte ack)
        {
            switch (ack)
            {
                case 00: return "success.";
                case 0xe1: return "Code length exceeds flash space!";
                case 0xe2: return "Flash erase error!";
                case 0xe3: return "Flash write error!";
                case 0xe4: return "File CRC32 error!";
                case 0xe5: return "Packet and check error!";
                case 0xe6: return "Packet loss!";
                case 0xe7: return "Version mismatch!";
                case 0xe8: return "Version matching and validation failed!";
                default: return "Internal error!";
            }
        }

        /// <summary>
        /// Steps run strictly in order on the calling thread, and each blocks until its reply
        /// arrives or its retries run out. fileHelper must supply at least four IdData entries, or
        /// building the array throws.
        /// </summary>
        public virtual void Upgrade(FileHelper fileHelper)
        {
            // Carried from one transfer attempt into the next header frame: 1 after the device
            // asked for the package again, 0 after it accepted it.
            byte repeatFlag = 0;
            var tBegin = DateTime.Now;
            try
            {
                SendInfo?.Invoke("start upgrade!");
                // Steps that set IsReceive = false do not wait for a reply: Query sends their
                // first frame and sets Ack to 0.
                Profile[] profiles =
                {
                    new Profile
                    {
                        Id = 0XFF00001,
                        Cmd = 1,
                        CombineMode = "1",
                        Name = "Enter upgrade mode",
                        RetryTimes = 100,
                        Timeout = 500
                    },
                    new Profile
                    {
                        Id = 0XFF00001,
                        Cmd = 2,
                        CombineMode = "1",
                        Name = "Request to receive firmware command",
                        ShortData = BitConverter.GetBytes(fileHelper.FileSize)
                    },
                    new Profile
                    {
                        Id = 0XFF00001,
                        Cmd = 3,
                        CombineMode = "1",
                        Name = "Version match",
                        ShortData = BitConverter.GetBytes(fileHelper.Sum),
                        IsReceive = false
                    },
                    new Profile
                    {
                        Id = 0XFF00004,
                        LongData = fileHelper.IdData[0],
                        CombineMode = "2",
                        Name = "Match IdData",
                        IsReceive = false,IsDisplay = false
                    },
                    new Profile
                    {
                        Id = 0XFF00004,
                        LongData = fileHelper.IdData[1],
                        CombineMode = "2",
                        Name = "Match IdData",
                        IsReceive = false, IsDisplay = false
                    },
                    new Profile
                    {
                        Id = 0XFF00004,
                        LongData = fileHelper.IdData[2],
                        CombineMode = "2",
                        Name = "Match IdData",
                        IsReceive = false,IsDisplay = false
                    },
                    new Profile
                    {
                        Id = 0XFF00004,
                        Cmd = 3,
                        LongData = fileHelper.IdData[3],
                        CombineMode = "2",
                        Name = "Match IdData",IsDisplay = false
                    },

                    new Profile
                    {
                        Id = 0XFF00001,
                        Cmd = 4,
                        CombineMode = "1",
                        Name = "Erase flash",
                        Timeout = 10000
                    }
                };

        
                //正式擦写
                foreach (var pf in profiles)
                    UpgradeProgress(pf);

                SendInfo?.Invoke("Firmware transfer command");
                SendInfo?.Invoke("Code segment transfer command.......");
                // Each package goes out as a header frame followed by its data, and the pair may
                // be sent up to five times before the upgrade aborts.
                for (var i = 0; i < fileHelper.PackageData.Count; i++)
                {
                    for (var j = 0; j < 5; j++)
                    {
                        UpgradeProgress(new Profile
                        {
                            Id = 0XFF00001,
                            Cmd = 5,
                            CombineMode = "3",
                            Name = "Firmware transfer command",
                            RepeatFlag = repeatFlag,
                            LongData = fileHelper.PackageData[i],
                            IsReceive = false,
                            PackageNum = (ushort) (i + 1),
                            IsDisplay = false
                        });
                        // RetryTimes = 1 gives a single send-and-wait pass. The device's status
                        // byte, not Query's retry loop, decides whether the package is sent again.
                        UpgradeProgress(new Profile
                        {
                            Id = 0XFF00002,
                            Cmd = 5,
                            CombineMode = "4",
                            Name = "Code segment transfer command",
                            LongData = fileHelper.PackageData[i],
                            RetryTimes = 1, IsDisplay = false
                        }, out var isRepeat);
                        // On a repeat, the next header carries RepeatFlag 1. On acceptance the
                        // flag drops back to 0 before the loop breaks, so the next package starts
                        // with 0.
                        repeatFlag = isRepeat ? (byte) 1 : (byte) 0;
                        if (!isRepeat)
                            break;

                        // Reached only when the fifth attempt (j = 4) still asks for a repeat.
                        if (j == 4)
                            throw new Exception("Code segment transfer command error");
                    }
                    Thread.Sleep(2);
                    // Percentage of packages finished; for example, package 3 of 12 gives 3 / 12 *
                    // 100 = 25.
                    SendProgress?.Invoke((float) (i + 1)/fileHelper.PackageData.Count*100);
                }
                // Closes the transfer with the file's CRC32 in ShortData, packed as a mode "1"
                // frame.
                UpgradeProgress(new Profile
                {
                    Id = 0XFF00001,
                    Cmd = 6,
                    CombineMode = "1",
                    Name = "End Cmd",
                    ShortData = BitConverter.GetBytes(fileHelper.Crc32)
                });
                //升级成功
                SendInfo?.Invoke("upgrade succeeded!");
                SendInfo?.Invoke($"take {(DateTime.Now - tBegin).TotalMilliseconds} ms");
            }
            catch (Exception e)
            {
                SendInfo?.Invoke("upgrade fail!");
                // Only the message of the caught exception is carried into the new one, prefixed
                // with "Upgrade error: ".
                throw new Exception("Upgrade error: " + e.Message);
            }
        }

        /// <summary>
        /// Runs one step and throws if the reply status differs from the expected one. The expected
        /// Ack is 0, or 1 for a mode "4" step whose own RepeatFlag is 1. _profileInfo must be
        /// assigned first, because BuildMessage and Query read it rather than taking it as an
        /// argument.
        /// </summary>
        private void UpgradeProgress(Profile info)
        {
            _profileInfo = info;
            byte ack = 0;
            if (info.IsDisplay)
                SendInfo?.Invoke(_profileInfo.Name ?? "");
            Query(_profileInfo.Id, BuildMessage());

            if (_profileInfo.CombineMode == "4" & _profileInfo.RepeatFlag == 1)
            {
                ack = 0X01;
            }

            if (_profileInfo.Ack != ack)
            {
                throw new Exception(info.Name + " error");
            }
        }

        /// <summary>
        /// Same as the other overload, but a status mismatch is returned through isRepeat instead
        /// of thrown, so the caller can resend.
        /// </summary>
        private void UpgradeProgress(Profile info, out bool isRepeat)
        {
            _profileInfo = info;
            byte ack = 0;
            if (info.IsDisplay)
                SendInfo?.Invoke(_profileInfo.Name ?? "");
            Query(_profileInfo.Id, BuildMessage());

            if (_profileInfo.CombineMode == "4" & _profileInfo.RepeatFlag == 1)
            {
                ack = 0X01;
            }

            isRepeat = _profileInfo.Ack != ack;
        }

        /// <summary>
        /// Sends data to id and waits up to Timeout ms for a reply, repeating the whole
        /// send-and-wait up to RetryTimes times. A reply counts only if the low four bits of its ID
        /// are 3 and its first two data bytes, read little-endian, equal Cmd; its third byte
        /// becomes Ack. Returns "TRUE" on a match or on a send-only step. Otherwise it returns the
        /// last timeout text, or an empty string when RetryTimes is 0 and nothing is sent.
        /// </summary>
        protected virtual string Query(uint id, byte[] data)
        {
            // Clear runs once per step, before the first send.
            Clear();
            if (StopSign) throw new Exception("Click Stop button!");
            var info = "";
            for (int repeatTimes = 0; repeatTimes < _profileInfo.RetryTimes; repeatTimes++)
            {
                if (StopSign) throw new Exception("Click Stop button!");
                // Mode "4" streams 32 eight-byte frames from data, so its data must hold at least
                // 256 bytes. Every other mode breaks after the first frame and needs at least 8
                // bytes; shorter data makes Array.Copy throw.
                for (int i = 0; i < 32; i++)
                {
                    if (StopSign) throw new Exception("Click Stop button!");
                    var sendData = new byte[8];
                    Array.Copy(data, 8*i, sendData, 0, 8);
                    // A failed write stops this pass's sending, but the receive wait below still
                    // runs.
                    if (!Write(id, sendData))
                    {
                        SendInfo?.Invoke("Send Error!");
                        break;
                    }
                    // For send-only steps this returns after the first frame, with Ack forced to 0
                    // so the caller's check passes.
                    if (!_profileInfo.IsReceive)
                    {
                        _profileInfo.Ack = 0;
                        return "TRUE";
                    }
                        
                    if (StopSign) throw new Exception("Click Stop button!");
                    if (_profileInfo.CombineMode != "4")
                        break;
                }
                if (StopSign) throw new Exception("Click Stop button!");
                var tBegin = DateTime.Now;
                // Polls the driver continuously, without sleeping, until Timeout ms have passed.
                while ((DateTime.Now - tBegin).TotalMilliseconds < _profileInfo.Timeout)
                {
                    if (StopSign) throw new Exception("Click Stop button!");
                    var data1 = new CanStruct[0];
                    Read(ref data1);
                    foreach (var canStruct in data1)
                    {
                        if ((canStruct.Id & 0X0F) == 3)
                        {
                            // Example: for the Cmd 4 step, a frame whose ID ends in hex 3 and
                            // whose data starts 04 00 00 matches and sets Ack to 0.
                            if ((canStruct.Data[0] | (canStruct.Data[1] << 8)) == _profileInfo.Cmd)
                            {
                                if (StopSign) throw new Exception("Click Stop button!");
                                _profileInfo.Ack = canStruct.Data[2];
                                info = _profileInfo.Name + " " + CheckAck(canStruct.Data[2]);
                                // The enter-mode reply also carries the boot version in data bytes
                                // 3 to 5.
                                if (_profileInfo.Cmd == 1)
                                {
                                    SendInfo?.Invoke($"Boot Version: {canStruct.Data[3]}.{canStruct.Data[4]}.{canStruct.Data[5]}");
                                }

                                if (_profileInfo.IsDisplay)
                                    SendInfo?.Invoke(info);
                                return "TRUE";
                            }
                        }
                    }
                }
                if (StopSign) throw new Exception("Click Stop button!");
                // A timeout leaves Ack unchanged and logs the text before the next retry.
                info = _profileInfo.Name + " TimeOut";
                Log.WriteTxt(info);
            }
            return info;
        }


        /// <summary>
        /// Protected helpers let subclasses report through the same delegates; each does nothing
        /// while its delegate is null.
        /// </summary>
        protected void DisplayInfo(string info)
        {
            SendInfo?.Invoke(info);
        }

        protected void RefreshProgress(float progress)
        {
            SendProgress?.Invoke(progress);
        }

        protected void RefreshSlaverProgress(float progress)
        {
            SendSlaverProgress?.Invoke(progress);
        }
    }
}

/*
 * Copies a controller's configuration to another controller over CAN in two steps, unlocked by a
 * password. Export reads seven 0x80-byte EEPROM blocks and six SOC-related values from BmsList[0],
 * keeps them in _saveInfos and saves them as JSON. Import writes them back. Both buttons run their
 * work on a thread-pool thread; Print writes each log line to a dated file and marshals it onto
 * the UI text box with Invoke. Each run first checks the product number and stops on a mismatch.
 * Import clears all SOC on the target, then writes the entries in list order and stops at the
 * first failure.
 */
using log4net;
using LightMonitor.DataModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace LightMonitor.ViewModel
{
    /// <summary>
    /// 数据迁移
    /// </summary>
    public partial class DataMigration : UserControl
    {
        /// <summary>
        /// Called by WriteInfo with (chunk, send id, address, receive id), an argument order
        /// different from ReadEeprom. It must be assigned by the host before Import runs, or the
        /// call throws inside Import's try and is reported as an import failure.
        /// </summary>
        public WriteEeprom WriteEeprom;

        /// <summary>
        /// Called by ReadInfo once per chunk; a false return aborts the whole export.
        /// </summary>
        public ReadEeprom ReadEeprom;

        /// <summary>
        /// Called only by ReadProductNum, which then reads the Value of the BmsInfo it passed in.
        /// </summary>
        public DebugReadMessage DebugReadMessage;

        /// <summary>
        /// Used by Write to send one frame and collect reply frames on the receive id; Write reads
        /// cans[0] whenever this returns true.
        /// </summary>
        public RequestDelegate Request;

        /// <summary>
        /// Used only for its SerializeJson and DeserializeJson methods; its own Name and Value stay
        /// null.
        /// </summary>
        private readonly JsonData _jsonData = new JsonData(null, null);

        /// <summary>
        /// Compared with the product number string read from the device using ordinal ==, so case,
        /// padding and length must all match exactly.
        /// </summary>
        private readonly string _ProductNum = "514100000011";

        /// <summary>
        /// Shared between Export, which replaces it after a successful read, and Import, which
        /// writes it out. When it is empty, Import loads it from the newest JSON file instead.
        /// </summary>
        private List<SaveInfo> _saveInfos = new List<SaveInfo>();

        /// <summary>
        /// GetSocParam reads only the first element, so it must hold at least one Bms whose Data
        /// includes all six SOC names before Export runs.
        /// </summary>
        public List<Bms> BmsList { get; set; } = new List<Bms>();

        /// <summary>
        /// Print recomputes this on every call, so log lines go to a folder for the current day
        /// even across midnight.
        /// </summary>
        private string _path = Application.StartupPath + "/log/" + DateTime.Now.ToString("yyyy-MM-dd");

        public DataMigration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 确定-》 加载操作界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Empty or whitespace-only input is rejected before the checker is called, and the
            // panel's visibility is left unchanged.
            if (string.IsNullOrWhiteSpace(textBoxPassword.Text))
            {
                MessageBox.Show("Password is whiteSpace!");
            }
            else
            {
                // DateEncrypt.Check alone decides whether the password is accepted. Only a true
                // result shows the panel holding the Export and Import buttons.
                PowerAmp.Utility.DateEncrypt dateEncrypt = new PowerAmp.Utility.DateEncrypt();
                if (!dateEncrypt.Check(textBoxPassword.Text))
                {
                    MessageBox.Show("Password error!");
                    // A wrong password hides the panel again, even if an earlier password had
                    // already shown it.
                    panelOperation.Visible = false;
                }
                else
                {
                    panelOperation.Visible = true;
                }
            }
        }

        /// <summary>
        /// 导入旧模块数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            // BeginInvoke runs Import on a thread-pool thread so the UI stays responsive during
            // the CAN transfers. Import catches its own exceptions, because nothing calls
            // EndInvoke to observe them.
            new Action(Import).BeginInvoke(null, null);
        }

        /// <summary>
        /// 导入子程序
        /// </summary>
        private void Import()
        {
            try
            {
                // The product number is checked before any data is loaded or written; on a
                // mismatch ReadProductNum has already logged it and shown a message.
                if (!ReadProductNum()) return;
                Print("Product number check ok");
                Print("Writting information, wait 20s please...");
                // Import writes whatever the last successful Export stored in _saveInfos. After a
                // restart, that is the JSON file the last export wrote, the newest in the log
                // folder; with none there, nothing is written.
                if (_saveInfos.Count == 0)
                {
                    // Newest by LastWriteTime among all *.json files directly in the log folder,
                    // whatever their names.
                    var file = new DirectoryInfo(Application.StartupPath + "/log").GetFiles("*.json")
                        .OrderBy(p => p.LastWriteTime).LastOrDefault();
                    // Thrown into the catch below, so the user sees the missing-folder path in the
                    // error dialog and nothing is sent to the device.
                    if (file == null) throw new FileNotFoundException("No exported file in " + Application.StartupPath + "/log");
                    _saveInfos = _jsonData.DeserializeJson(file.FullName);
                }
                // The bool result is not checked here, because WriteToBms reports success or
                // failure to the user itself.
                WriteToBms(_saveInfos);
            }
            catch (Exception ex)
            {
                // Also receives parse failures from the Set methods and missing-delegate errors.
                // Those exceptions carry only the default message text.
                MessageBox.Show("Import failed:" + ex.Message, "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Print("Import failed :" + ex.Message + Environment.NewLine);
            }
        }

        /// <summary>
        /// 导出旧模块数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            // Same pattern as the Import button: Export runs on a thread-pool thread and handles
            // its own exceptions.
            new Action(Export).BeginInvoke(null, null);
        }

        /// <summary>
        /// 导出子程序
        /// </summary>
        private void Export()
        {
            // Export runs off the UI thread, so the text box is cleared through Invoke.
            this.Invoke(new Action(() =>
            {
                textBoxLog.Text = "";
            }));

            // Order matters: ReadOldInfo fills these by index from a parallel list of addresses,
            // and Export later takes the project name from entry 1. WriteToBms maps each name back
            // to the same address it was read from.
            var saveInfos = new List<SaveInfo>()
            {
                new SaveInfo() { Name = "ProjectInfo" },
                new SaveInfo() { Name = "BatteryInfo" },
                new SaveInfo() { Name = "ProductInfo" },
                new SaveInfo() { Name = "ProtectParam1" },
                new SaveInfo() { Name = "ProtectParam2" },
                new SaveInfo() { Name = "ProtectParam3" },
                new SaveInfo() { Name = "FrontProtectParam" }
            };
            Print("Start export");
            try
            {
                // A failed check returns before any EEPROM read, so _saveInfos keeps its previous
                // contents.
                if (!ReadProductNum()) return;
                Print("Product number check ok");
                Print("Reading information, wait 10s please...");
                // On success the list holds the seven byte blocks followed by the six SOC
                // name/value pairs added by GetSocParam.
                if (!ReadOldInfo(ref saveInfos))
                {
                    Print("Read infomation failed!");
                    MessageBox.Show("Read infomation failed!", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Set before the JSON file is written, so Import in this session can use the data
                // even if writing the file then throws.
                _saveInfos = saveInfos;

                byte[] projectNameBytes = new byte[38];

                // Bytes 16 through 53 (38 bytes) of the second block, which is 128 bytes long.
                // Trailing NULs are trimmed, so a name padded with zeros becomes a shorter file
                // name.
                Array.Copy(saveInfos[1].ByteValue, 16, projectNameBytes, 0, 38);
                string projName = Encoding.ASCII.GetString(projectNameBytes).TrimEnd('\0');
                // File.WriteAllText overwrites an existing file of the same name. A name
                // containing characters invalid in a path makes this throw, and the catch reports
                // an export failure.
                _jsonData.SerializeJson(saveInfos, Application.StartupPath + "/log/" + projName + ".json");

                Print("Export succeeded,import to new bcu please." + Environment.NewLine);
                MessageBox.Show("Export succeeded,import to new bcu please");
            }
            catch (Exception ex)
            {
                Print("Export failed : " + ex.Message);
                MessageBox.Show("Export failed!", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes each line twice: with a full date-time stamp to DataTransferLog.log in today's
        /// folder, and with a time-only stamp to the on-screen log.
        /// </summary>
        private void Print(string data)
        {
            _path = Application.StartupPath + "/log/" + DateTime.Now.ToString("yyyy-MM-dd");
            string datapath = _path + "/DataTransferLog.log";
            // The dated folder is created on the first Print of each day.
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }
            File.AppendAllText(datapath, "["
                                         + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
                                         + "] ---> "
                                         + data + "\r\n");
            // Invoke is synchronous, so a worker thread waits here until the UI thread has
            // appended the line. This keeps log order matching call order.
            this.Invoke(new Action(() =>
            {
                textBoxLog.AppendText("["
                                 + DateTime.Now.ToString("HH:mm:ss.fff")
                                 + "] ---> "
                                 + data + "\r\n");
            }));
        }

        /// <summary>
        /// 从下位机读字节数组
        /// </summary>
        /// <param name="infoParam"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool ReadInfo(ReadInfoParam infoParam, ref byte[] data)
        {
            // A null parameter reports failure without touching data.
            if (infoParam == null) return false;
            var bytes = new List<byte>();
            // Reads Times chunks of Count bytes at consecutive addresses. For example, Cmd 0x80,
            // Count 0x80 and Times 2 read from 0x80 and 0x100. The cast to ushort wraps any
            // address above 0xFFFF.
            for (int i = 0; i < infoParam.Times; i++)
            {
                byte[] recBytes = new byte[0];
                ushort cmd = (ushort)(infoParam.Cmd + i * infoParam.Count);
                // Any failed chunk returns false at once. The caller's data stays unchanged, and
                // the bytes gathered so far are dropped.
                if (!ReadEeprom(infoParam.Count, cmd, infoParam.SendCanId, infoParam.RecCanId,
                    ref recBytes))
                    return false;
                bytes.AddRange(recBytes);
            }
            // Only a complete read replaces the caller's array.
            data = bytes.ToArray();
            return true;
        }

        /// <summary>
        /// 将字节数组写到下位机
        /// </summary>
        /// <param name="infoParam"></param>
        /// <returns></returns>
        private bool WriteInfo(WriteInfoParam infoParam)
        {
            // A null parameter reports failure without writing anything.
            if (infoParam == null) return false;
            for (int i = 0; i < infoParam.Times; i++)
            {
                // Same address stepping as ReadInfo, so a block read with given Cmd, Count and
                // Times is written back to the same addresses.
                ushort cmd = (ushort)(infoParam.Cmd + i * infoParam.Count);

                byte[] info = new byte[infoParam.Count];
                // Bytes must hold at least Times × Count bytes. A shorter array makes Array.Copy
                // throw, and a null one throws as well; either exception reaches Import's catch.
                Array.Copy(infoParam.Bytes, i * infoParam.Count, info, 0, infoParam.Count);

                // Stops at the first chunk the device rejects. Earlier chunks stay written.
                if (!WriteEeprom(info, infoParam.SendCanId, cmd, infoParam.RecCanId))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads seven contiguous 128-byte regions from 0x000 up to 0x37F (7 × 0x80 = 0x380 bytes),
        /// each in a single chunk. Entry i goes into saveInfos[i], so the caller must pass at least
        /// seven entries, in matching order.
        /// </summary>
        private bool ReadOldInfo(ref List<SaveInfo> saveInfos)
        {
            List<ReadInfoParam> infoParams = new List<ReadInfoParam>()
            {
                new ReadInfoParam()
                {
                    Count=0x80,
                    Cmd=0x00,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                    Times=1,
                },
                new ReadInfoParam()
                {
                    Count=0x80,
                    Cmd=0x80,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                    Times=1,
                },
                new ReadInfoParam()
                {
                    Count=0x80,
                    Cmd=0x100,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                    Times=1,
                },
                new ReadInfoParam()
                {
                    Count=0x80,
                    Cmd=0x180,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                    Times=1,
                },
                new ReadInfoParam()
                {
                    Count=0x80,
                    Cmd=0x200,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                    Times=1,
                },
                new ReadInfoParam()
                {
                    Count=0x80,
                    Cmd=0x280,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                    Times=1,
                },
                new ReadInfoParam()
                {
                    Count=0x80,
                    Cmd=0x300,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                    Times=1,
                }
            };

            for (int i = 0; i < infoParams.Count; i++)
            {
                byte[] info = new byte[0];
                // The first failed region aborts the read; entries already filled keep their new
                // bytes.
                if (!ReadInfo(infoParams[i], ref info))
                    return false;
                saveInfos[i].ByteValue = info;
            }

            //获取soc相关参数
            saveInfos.AddRange(GetSocParam());

            // Reached only after all seven regions are read and GetSocParam has not thrown.
            return true;
        }

        /// <summary>
        /// Copies the current string values of six named measurements from the first BMS into
        /// name/value entries. WriteToBms later parses these strings back into numbers.
        /// </summary>
        private List<SaveInfo> GetSocParam()
        {
            List<SaveInfo> data = new List<SaveInfo>();
            var names = new string[] { "USOC", "ASOC", "Qmax", "Total_In_Capacity", "Total_Out_Capacity", "Cycle_Count" };
            for (int i = 0; i < names.Length; i++)
            {
                // Throws ArgumentOutOfRangeException if BmsList is empty or no data item has this
                // name. If several items share the name, the first one is used.
                string value = BmsList[0].Data.Where(p=>p.Name==names[i]).ToList()[0].Value;
                data.Add(new SaveInfo()
                    {
                        Name = names[i],
                        Value = value
                    }) ;
            }
            return data;
        }

        private bool ReadNewInfo(ref List<SaveInfo> saveInfos)
        {
            List<ReadInfoParam> infoParams = new List<ReadInfoParam>()
            {
                new ReadInfoParam()
                {
                    Count=0x18,
                    Cmd=0x00,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                },
                new ReadInfoParam()
                {
                    Count=0x040,
                    Cmd=0x080,
                    SendCanId=0x18870000,
                    RecCanId= 0x18A70001,
                }
            };

            for (int i = 0; i < infoParams.Count; i++)
            {
                byte[] info = new byte[0];
                if (!ReadInfo(infoParams[i], ref info))
                    return false;
                saveInfos[i].ByteValue = info;
            }
            return true;
        }

        /// <summary>
        /// Clears all SOC first; if that fails, nothing else is written. Each entry's Name then
        /// selects how it is written, and the loop stops at the first failure, leaving earlier
        /// writes in place. Parse errors in the Set methods throw out of this method instead of
        /// returning false.
        /// </summary>
        private bool WriteToBms(List<SaveInfo> saveInfos)
        {
            bool result = false;
            if (!ClearAllSOC())
            {
                Print("Clear all Soc paramer failed!");
                MessageBox.Show("Clear all Soc paramer failed!", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            foreach (SaveInfo saveInfo in saveInfos)
            {
                WriteInfoParam infoParam = new WriteInfoParam();
                switch(saveInfo.Name)
                {
                    // The seven block cases use the same addresses ReadOldInfo read them from:
                    // 0x000, 0x080, 0x100, 0x180, 0x200, 0x280 and 0x300, each 0x80 bytes in one
                    // chunk.
                    case "ProjectInfo":
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x00,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result=WriteInfo(infoParam);
                            break;
                        }
                    case "BatteryInfo":
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x80,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result=WriteInfo(infoParam);
                            break;
                        }
                    case "ProductInfo":
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x100,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result=WriteInfo(infoParam);
                            break;
                        }
                    case "ProtectParam1":
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x180,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result=WriteInfo(infoParam);
                            break;
                        }
                    case "ProtectParam2":
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x200,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result=WriteInfo(infoParam);
                            break;
                        }
                    case "ProtectParam3":
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x280,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result=WriteInfo(infoParam);
                            break;
                        }
                    case "FrontProtectParam":
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x300,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result=WriteInfo(infoParam);
                            break;
                        }
                    // The USOC value goes to SetRSOC (command 0x0002).
                    case "USOC":
                        {
                            result = SetRSOC(saveInfo.Value);
                            break;
                        }
                    case "ASOC":
                        {
                            result = SetASOC(saveInfo.Value);
                            break;
                        }
                    case "Qmax":
                        {
                            result = SetQmax(saveInfo.Value);
                            break;
                        }
                    case "Total_In_Capacity":
                        {
                            result = SetChgCapacity(saveInfo.Value);
                            break;
                        }
                    case "Total_Out_Capacity":
                        {
                            result = SetDchgCapacity(saveInfo.Value);
                            break;
                        }
                    case "Cycle_Count":
                        {
                            result = SetCycleNum(saveInfo.Value);
                            break;
                        }
                    // An entry with any other name is written as a 0x80-byte block at address
                    // 0x00, the same place as ProjectInfo.
                    default:
                        {
                            infoParam = new WriteInfoParam()
                            {
                                Bytes = saveInfo.ByteValue,
                                Cmd = 0x0,
                                Count = 0x80,
                                RecCanId = 0x18A70001,
                                SendCanId = 0x18870000,
                                Times = 1,
                            };
                            result = WriteInfo(infoParam);
                            break;
                        }
                }

                // Every case assigns result, so this checks only the entry just written.
                if (!result)
                {
                    Print("Write infomation failed!");
                    MessageBox.Show("Write infomation failed!", "tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            Print("Write infomation successed!");
            MessageBox.Show("Write infomation successed.");
            return true;
        }

        /// <summary>
        /// Reads a 12-byte ASCII field (96 bits = 12 × 8) starting at byte 8 of the debug stream on
        /// CAN id 0x188B0000. It then compares the field with _ProductNum.
        /// </summary>
        private bool ReadProductNum()
        {
            List<BmsInfo> data = new List<BmsInfo>(){new BmsInfo(){
                    DebugStreamCount = 24,
                    StartByte = 8,
                    ByteLength = 12,
                    StartBit = 0,
                    BitLength = 96,
                    CanId = 0x188B0000,
                    DataType = "ASCII",
                }};
            // The delegate's return value is ignored; data[0].Value is read directly afterwards.
            DebugReadMessage(null, data);
            Print("Product number is "+ data[0].Value);
            if (data[0].Value !=_ProductNum)
            {
                Print("Read product number not match!"+ Environment.NewLine);
                MessageBox.Show("Read product number not match!","tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        #region set bms parameter function

        /// <summary>
        /// A two-frame exchange. First a request frame carries the length, checksum and command.
        /// Its reply must have 0x01 in byte 2. Then one data frame carries the payload, and its
        /// reply must have 0x01 in byte 1. Each Request waits up to timeOut on recCanId.
        /// </summary>
        private bool Write(ushort cmd, uint canId, uint recCanId, int timeOut, byte[] packet)
        {
            var cans = new BmsUpgrade.CanStruct[0];

            //请求
            var rv = Request(BuildWriteRequest(packet, cmd, canId), timeOut, recCanId, 1, ref cans);
            if (!rv) return false;
            // Request returning true is taken to mean at least one reply frame is in cans.
            if (cans[0].Data[2] != 0x01) return false;

            //写数据
            rv = Request(BuildWriteData(packet, canId), timeOut, recCanId, 1, ref cans);
            if (!rv) return false;
            if (cans[0].Data[1] != 0x01) return false;
            return true;
        }

        /// <summary>
        /// Builds the 8-byte request frame, with every 16-bit field big-endian. For a 2-byte packet
        /// and command 0x0002, bytes 2–3 are 00 02 and bytes 6–7 are 00 02; bytes 4–5 hold the
        /// CRC.Crc16 value of the whole packet.
        /// </summary>
        private BmsUpgrade.CanStruct BuildWriteRequest(byte[] packet, ushort cmd, uint canId)
        {
            //校验数据
            ushort checkCrc = CRC.Crc16(packet);

            //CAN请求数据帧
            var requestData = new byte[8];
            requestData[0] = 0x81; //标识符
            requestData[1] = 0xFF; //保留
            requestData[2] = (byte)((packet.Length & 0xFF00) >> 8);//数据包字节数的高字节
            requestData[3] = (byte)(packet.Length);//数据调字节数的低字节
            requestData[4] = (byte)((checkCrc & 0xFF00) >> 8);//校验和的高字节
            requestData[5] = (byte)(checkCrc);//校验和的低字节
            requestData[6] = (byte)((cmd & 0xFF00) >> 8);//起始地址高字节
            requestData[7] = (byte)(cmd);//起始地址低字节

            return new BmsUpgrade.CanStruct
            {
                Id = canId,
                Data = requestData
            };
        }

        /// <summary>
        /// Pads the packet up to a multiple of six bytes and sends its first six bytes after the
        /// header 0x81 0x00. A 2-byte packet gets four zero bytes and a 4-byte packet gets two. A
        /// 6-byte packet gets six more zeros, since 6 − 0 = 6.
        /// </summary>
        private BmsUpgrade.CanStruct BuildWriteData(byte[] packet, uint canId)
        {
            var wrdata = new BmsUpgrade.CanStruct { Id = canId, Data = new byte[8] };
            var data = new List<byte>(packet);
            for (int i = 0; i < 6 - packet.Length % 6; i++)
            {
                data.Add(0x00);
            }
            wrdata.Data[0] = 0x81;
            wrdata.Data[1] = 0x00;
            for (int i = 0; i < 6; ++i)
            {
                wrdata.Data[i + 2] = data[i];
            }
            return wrdata;
        }

        //清除指定设置soc
        private bool ClearPartSOC()
        {
            byte[] packet = new byte[] { 0x00, 0xFF };
            ushort cmd = 0x0001;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;

           if( !Write(cmd, canId, recCanId, 2000, packet)) 
                MessageBox.Show("Clear part soc fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }

        /// <summary>
        /// Sends command 0x0000 with the two-byte payload 00 FF to CAN id 0x18880000. WriteToBms
        /// runs this before any other write.
        /// </summary>
        private bool ClearAllSOC()
        {
            byte[] packet = new byte[] { 0x00, 0xFF };
            ushort cmd = 0x0000;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;
           
            if(!Write(cmd, canId, recCanId, 2000, packet))
            {
                MessageBox.Show("Clear all soc fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the value and scales it by 10 into a 16-bit field. For example, "12.5" becomes
        /// 125. The scaled value must fit 0–65535. The result goes through Helper.ReverseBytes16
        /// and then BitConverter into two bytes, sent as command 0x0002.
        /// </summary>
        private bool SetRSOC(string value)
        {
            float data;
            // A non-numeric string throws a plain Exception, which aborts the rest of WriteToBms.
            if (!float.TryParse(value, out data)) throw new Exception();

            var content = Helper.ReverseBytes16((ushort)(data * 10));
            var packet = BitConverter.GetBytes(content);
            ushort cmd = 0x0002;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;

            if(!Write(cmd, canId, recCanId, 2000, packet))
            {
                MessageBox.Show("Set RSOC fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same encoding as SetRSOC (tenths in 16 bits), sent as command 0x0003.
        /// </summary>
        private bool SetASOC(string value)
        {
            float data;
            if(!float.TryParse(value,out data)) throw new Exception();

            var content = Helper.ReverseBytes16((ushort)(data * 10));
            var packet = BitConverter.GetBytes(content);
            ushort cmd = 0x0003;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;

            if(!Write(cmd, canId, recCanId, 2000, packet))
            {
                MessageBox.Show("Set ASOC fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same encoding as SetRSOC (tenths in 16 bits), sent as command 0x0004.
        /// </summary>
        private bool SetQmax(string value)
        {
            float data;
            if(!float.TryParse(value,out data)) throw new Exception();

            var content = Helper.ReverseBytes16((ushort)(data * 10));
            var packet = BitConverter.GetBytes(content);
            ushort cmd = 0x0004;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;

            if(!Write(cmd, canId, recCanId, 2000, packet))
            {
                MessageBox.Show("Set Qmax fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Not scaled. The float is truncated toward zero into 32 bits, so "87.9" becomes 87, then
        /// sent as a 4-byte packet with command 0x7.
        /// </summary>
        private bool SetCycleNum(string value)
        {
            float data;
            if (!float.TryParse(value, out data)) throw new Exception();

            var content = Helper.ReverseBytes32((uint)(data));
            var packet = BitConverter.GetBytes(content);
            ushort cmd = 0x7;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;

            if (!Write(cmd, canId, recCanId, 2000, packet))
            {
                MessageBox.Show("Set cycle number fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tenths in 32 bits, so "1234.5" becomes 12345, sent as a 4-byte packet with command
        /// 0x0005.
        /// </summary>
        private bool SetChgCapacity(string value)
        {
            float data;
            if(!float.TryParse(value,out data)) throw new Exception();

            var content = Helper.ReverseBytes32((uint)(data * 10));
            var packet = BitConverter.GetBytes(content);
            ushort cmd = 0x0005;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;

            if (!Write(cmd, canId, recCanId, 2000, packet))
            {
                MessageBox.Show("Set charge capacity fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same 32-bit tenths encoding as SetChgCapacity, sent as command 0x0006.
        /// </summary>
        private bool SetDchgCapacity(string value)
        {
            float data;
            if(!float.TryParse(value,out data)) throw new Exception();

            var content = Helper.ReverseBytes32((uint)(data * 10));
            var packet = BitConverter.GetBytes(content);
            ushort cmd = 0x0006;
            uint canId = 0x18880000;
            uint recCanId = 0x18A80000;

            if (!Write(cmd, canId, recCanId, 2000, packet))
            {
                MessageBox.Show("Set discharge capacity fail!", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        #endregion

    }

    /// <summary>
    /// One exported item. The seven EEPROM blocks carry raw bytes in ByteValue with Value null. The
    /// six SOC items carry their text in Value with ByteValue null. Json.NET writes ByteValue as a
    /// base64 string.
    /// </summary>
    public class SaveInfo
    {
        public string Name { get; set; }

        public byte[] ByteValue { get; set; }

        public string Value { get; set; }

        public override bool Equals(object obj)
        {
            var saveInfo = (SaveInfo)obj;
            if (saveInfo.Name != this.Name) return false;

            if (Value.Length != saveInfo.Value.Length) return false;

            for (int i = 0; i < Value.Length; i++)
            {
                if (saveInfo.Value[i] != Value[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 从bms获取配置的参数
    /// </summary>
    public class ReadInfoParam
    {
        /// <summary>
        /// 读取字节长度
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 发送命令
        /// </summary>
        public ushort Cmd { get; set; }

        /// <summary>
        /// 发送can地址
        /// </summary>
        public uint SendCanId { get; set; }

        /// <summary>
        /// 接受can地址
        /// </summary>
        public uint RecCanId { get; set; }

        /// <summary>
        /// 要写入的数据
        /// </summary>
        public byte[] Bytes { get; set; }

        /// <summary>
        /// 文件里字段要读的次数
        /// </summary>
        public int Times { get; set; }
    }

    /// <summary>
    /// Write-side counterpart of ReadInfoParam. WriteInfo sends Times chunks of Count bytes from
    /// Bytes, starting at address Cmd and stepping by Count.
    /// </summary>
    public class WriteInfoParam
    {
        /// <summary>
        /// 读取字节长度
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 发送命令
        /// </summary>
        public ushort Cmd { get; set; }

        /// <summary>
        /// 发送can地址
        /// </summary>
        public uint SendCanId { get; set; }

        /// <summary>
        /// 接受can地址
        /// </summary>
        public uint RecCanId { get; set; }

        /// <summary>
        /// 要写入的数据
        /// </summary>
        public byte[] Bytes { get; set; }

        /// <summary>
        /// 文件里字段要读的次数
        /// </summary>
        public int Times { get; set; }
    }
    /// <summary>
    /// Saves and loads a SaveInfo list as UTF-8 JSON through Json.NET. The serializer methods do
    /// not use Name or Value.
    /// </summary>
    public class JsonData
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public JsonData(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// 数据序列化Json
        /// </summary>
        /// <param name="list">数据集合</param>
        public void SerializeJson(List<SaveInfo> list, string path)
        {
            var strings = JsonConvert.SerializeObject(list);
            // Overwrites any existing file at the path.
            File.WriteAllText(path, strings, Encoding.UTF8);
        }

        /// <summary>
        /// 读取Json
        /// </summary>
        public List<SaveInfo> DeserializeJson(string path)
        {
            var jsonStr = File.ReadAllText(path, Encoding.UTF8);
            // Entries come back with the same Name, ByteValue and Value they were saved with, so
            // Import can write a file saved in an earlier session.
            return JsonConvert.DeserializeObject<List<SaveInfo>>(jsonStr);
        }

    }
}

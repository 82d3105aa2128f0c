/*
 * Holds live values for one master unit (Bms) and its slave units (Bmu), both built from one
 * profile list with CAN ids rewritten to carry their unit numbers. Refresh parses each incoming
 * frame whose id is a key of Dict into the matching BmsInfo values through ParsedByteDelegate, and
 * zeroes them once no matching frame has come for 3000 ms. Save appends a timestamped CSV row to
 * Sb and hands buffered rows to SaveMonitorData for a dated file per unit. A Bms forwards Refresh,
 * Save and its SaveMonitorData setter to each of its Bmu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LightMonitor.UI;
using Newtonsoft.Json;
using PowerAmp.Utility;

namespace LightMonitor.DataModel
{
    public class Bms
    {
        public ParsedByteDelegate ParsedByteDelegate;

        private SaveMonitorData _saveMonitorData;
        public uint MasterNum { get; private set; }

        public uint SlaverNum { get; private set; }

        /// <summary>
        /// Keyed by the rewritten CAN id; each list holds every profile entry read from that frame,
        /// and only entries whose Belong equals the master Belong are kept.
        /// </summary>
        public Dictionary<uint, List<BmsInfo>> Dict { get; private set; }
        public string Belong { get; private set; }

        public List<Bmu> Bmu { get; private set; }

        public StringBuilder Sb { get; private set; }

        public SaveMonitorData SaveMonitorData
        {
            get => _saveMonitorData;
            set
            {
                _saveMonitorData = value;
                // This setter is how the Bmu objects get their sink; Save on either class invokes
                // it, so it must be set before the first Save.
                Bmu.ForEach(p => p.SaveMonitorData = value);
            }
        }

        /// <summary>
        /// Time of the last batch holding a frame of this unit; it starts as DateTime.MinValue, so
        /// the first Refresh without such a frame zeroes the values.
        /// </summary>
        private DateTime _dtHaveData;

        /// <summary>
        /// Flattened in Dict enumeration order; NameStr and ToString both use it, so CSV names and
        /// values line up column for column. It holds the same BmsInfo objects as Dict, so Clear
        /// writes through.
        /// </summary>
        public List<BmsInfo> Data => Dict.Values.ToList().SelectMany(p => p).ToList();

        public Bms(List<BmsInfo> bmsInfos, string masterBelong, string slaverBelong, uint masterNum, uint slaverNum)
        {
            Bmu = new List<Bmu>();
            SlaverNum = slaverNum;
            MasterNum = masterNum;
            Belong = masterBelong;
            Sb = new StringBuilder();
            // The rewritten copies form this unit's Dict, while the Bmu objects get the untouched
            // bmsInfos and rewrite ids themselves.
            var dataList = bmsInfos.Select(ExChangeBmsInfo);
            Dict = dataList.Where(p => p.Belong == Belong).GroupBy(p => p.CanId)
                .ToDictionary(x => x.Key, y => y.ToList());
            // Builds slaverNum + 1 units numbered 0 through slaverNum; with slaverNum 2 there are
            // Bmu 0, 1 and 2.
            for (uint i = 0; i < slaverNum + 1; i++)
            {
                Bmu.Add(new Bmu(bmsInfos, masterNum, i, slaverBelong));
            }

            ParsedByteDelegate = DataControl.ParsedProtocol.ParsedByte;
        }

        public void Refresh(BmsUpgrade.CanStruct[] canStructs)
        {
            var isReceive = false;
            if (canStructs.Length == 0)
            {
                if ((DateTime.Now - _dtHaveData).TotalMilliseconds > 3000)
                    Clear();
                // The Bmu get the empty batch too, so each applies its own 3000 ms timeout.
                Bmu.ForEach(p => p.Refresh(canStructs));
            }
            else
            {
                canStructs.Where(p => Dict.ContainsKey(p.Id)).ToList()
                    .ForEach(p =>
                    {
                        isReceive = true;
                        Dict[p.Id].ForEach(item =>
                            {
                                item.Value = ParsedByteDelegate(p.Data, item);
                            }
                        );
                    });
                Bmu.ForEach(p => p.Refresh(canStructs));
                // Only a batch that holds this unit's frames stamps _dtHaveData.
                if (isReceive)
                    _dtHaveData = DateTime.Now;
                // Checked after stamping, so a batch with this unit's frames never clears it,
                // while a batch of only other units' frames clears it once 3000 ms have passed.
                if ((DateTime.Now - _dtHaveData).TotalMilliseconds > 3000)
                    Clear();
            }
        }

        public uint ExChangeId(uint id)
        {
            // Replaces the low byte with the master number: profile id 0x18FF1200 for master 3
            // becomes 0x18FF1203.
            return (id & 0xFFFFFF00) + MasterNum;
        }


        public BmsInfo ExChangeBmsInfo(BmsInfo data)
        {
            // A new entry is built so the shared input list is not changed; Value starts at its
            // default "0", and fields not copied, such as Cmd, Comm and ByteOrder, keep their
            // defaults.
            return new BmsInfo()
            {
                CanId = ExChangeId(data.CanId),
                MasterNum = (int)MasterNum,
                StartBit = data.StartBit,
                Belong = data.Belong,
                StartByte = data.StartByte,
                Unit = data.Unit,
                Num = data.Num,
                Name = data.Name,
                Index = data.Index,
                Function = data.Function,
                Factor = data.Factor,
                Decimal = data.Decimal,
                DataType = data.DataType,
                ByteLength = data.ByteLength,
                BitLength = data.BitLength,
                Offset = data.Offset,
            };
        }

        public override string ToString()
        {
            var dataList = Data.Select(X => X.Value);
            // All values "0" means nothing was received since the last Clear, and the empty string
            // makes Save skip the row.
            if (dataList.All(p => p == "0")) return "";
            return string.Join(",", dataList);
        }

        public string NameStr()
        {
            var dataList = Data.Select(p => p.Name).ToList();
            return string.Join(",", dataList);
        }

        public void Save(bool flush = false)
        {
            if (ToString() != "")
            {
                Sb.AppendLine($"{DateTime.Now:HH:mm:ss},{this}");
            }

            // Buffered rows are written once they reach 10240 characters, or all of them when
            // flush is set, as on closing.
            if (Sb.Length >= 1024 * 10 || flush && Sb.Length > 0)
            {
                // Copying before Clear hands the sink its own builder, so Sb can refill
                // independently.
                var sb = new StringBuilder(Sb.ToString());
                Sb.Clear();
                // One file per day and master, for example Save/<day>/BCU3.csv; the header is
                // built from NameStr on every write.
                SaveMonitorData.Invoke($@"Save/{DateTime.Now:yyyy-MM-dd}/BCU{MasterNum}.csv",
                    "DateTime," + NameStr(), sb);
            }

            // Each Bmu keeps its own buffer and file and is saved after the Bms whether or not the
            // Bms wrote a row.
            this.Bmu.ForEach(p => p.Save(flush));
        }

        public void Clear()
        {
            Data.ForEach(p => p.Value = "0");
        }

        ~Bms()
        {
            // Runs without flush, so it only adds a row and writes once the 10240 limit is
            // reached.
            Save();
        }
    }


    /// <summary>
    /// One slave unit under a master; Refresh, Save and Clear work as in Bms, but with no child
    /// units and with ids that also carry SlaverNum.
    /// </summary>
    public class Bmu
    {
        public SaveMonitorData SaveMonitorData;

        public ParsedByteDelegate ParsedByteDelegate;
        public uint SlaverNum { get; private set; }
        public uint MasterNum { get; private set; }

        public Dictionary<uint, List<BmsInfo>> Dict { get; private set; }

        public string Belong { get; private set; }


        public StringBuilder Sb { get; private set; }

        public List<BmsInfo> Data => Dict.Values.ToList().SelectMany(p => p).ToList();

        private DateTime _dtHaveData;

        public Bmu(IEnumerable<BmsInfo> bmsInfos, uint masterNum, uint slaverNum, string belong)
        {
            SlaverNum = slaverNum;
            MasterNum = masterNum;
            Belong = belong;
            Sb = new StringBuilder();
            var dataList = bmsInfos.Select(ExChangeBmsInfo);
            Dict = dataList.Where(X => X.Belong == Belong).GroupBy(p => p.CanId)
                .ToDictionary(x => x.Key, y => y.ToList());
            ParsedByteDelegate = DataControl.ParsedProtocol.ParsedByte;
        }

        public void Refresh(BmsUpgrade.CanStruct[] canStructs)
        {
            var isReceive = false;
            if (canStructs.Length == 0)
            {
                if ((DateTime.Now - _dtHaveData).TotalMilliseconds > 3000)
                    Clear();
            }
            else
            {
                canStructs.Where(p => Dict.ContainsKey(p.Id)).ToList()
                    .ForEach(p =>
                    {
                        isReceive = true;
                        Dict[p.Id].ForEach(x =>
                            {
                                x.Value = ParsedByteDelegate(p.Data, x);
                            }
                        );
                    });
                if (isReceive)
                    _dtHaveData = DateTime.Now;
                if ((DateTime.Now - _dtHaveData).TotalMilliseconds > 3000)
                    Clear();
            }
        }

        public uint ExChangeId(uint id)
        {
            // Clears bits 20 to 23, then puts SlaverNum there and MasterNum in the low byte:
            // 0x18FF1200 with slave 2 and master 3 gives 0x180F1200 + 0x200000 + 3 = 0x182F1203.
            return (id & 0xFF0fff00) + (SlaverNum << 20) + MasterNum;
        }

        public BmsInfo ExChangeBmsInfo(BmsInfo data)
        {
            return new BmsInfo()
            {
                CanId = ExChangeId(data.CanId),
                MasterNum = (int)MasterNum,
                StartBit = data.StartBit,
                Belong = data.Belong,
                StartByte = data.StartByte,
                Unit = data.Unit,
                Num = data.Num,
                Name = data.Name,
                Index = data.Index,
                Function = data.Function,
                Factor = data.Factor,
                Decimal = data.Decimal,
                DataType = data.DataType,
                ByteLength = data.ByteLength,
                BitLength = data.BitLength,
                SlaverNum = (int)SlaverNum,
                Offset = data.Offset,
            };
        }

        public override string ToString()
        {
            var dataList = Data.Select(X => X.Value);
            if (dataList.All(p => p == "0")) return "";
            return string.Join(",", dataList);
        }

        public string NameStr()
        {
            var dataList = Data.Select(X => X.Name);
            return string.Join(",", dataList);
        }

        public void Clear()
        {
            Data.ForEach(p => p.Value = "0");
        }

        public void Save(bool flush = false)
        {
            if (ToString() != "")
            {
                Sb.AppendLine($"{DateTime.Now:HH:mm:ss},{this}");
            }

            if (Sb.Length >= 1024 * 10 || flush && Sb.Length > 0)
            {
                var sb = new StringBuilder(Sb.ToString());
                Sb.Clear();
                // The name carries both numbers, such as BCU3_BMU2.csv, so each slave unit has its
                // own daily file.
                SaveMonitorData.Invoke($@"Save/{DateTime.Now:yyyy-MM-dd}/BCU{MasterNum}_BMU{SlaverNum}.csv", "DateTime,"+NameStr(), sb);
            }
        }
    }
}

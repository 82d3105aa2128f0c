/*
 * Describes one signal of the profile: the CAN frame it arrives in, where its bytes and bits sit,
 * how it is scaled, and its current Value as text.
 */
using System.ComponentModel;

namespace LightMonitor.DataModel
{
    public class BmsInfo
    {
        //将四元组7bit还原16往16bit转化
        private uint SendIdToGetId(uint canId)
        {
            // Swaps the two low bytes and adds 0x200000: 0x18FF1234 gives 0x18FF0000 + 0x200000 +
            // 0x3400 + 0x12 = 0x191F3412.
            byte tar = (byte)(canId & 0x000000FF);
            byte source = (byte)((canId & 0x0000FF00) >> 8);
            var p2P = (canId & 0XFFFF0000) + 0x00200000;
            return (uint)(p2P + (tar << 8) + source);
        }

        /// <summary>
        /// Computed on each read from CanId, so it follows any change to CanId.
        /// </summary>
        public uint RecCanId => SendIdToGetId(CanId);
        public string Name { get; set; } //参数名称
        /// <summary>
        /// The "0" default is what Clear writes back and what ToString of Bms and Bmu treats as no
        /// data.
        /// </summary>
        public string Value { get; set; } = "0"; //参数值
        public string Function { get; set; } //参数类型
        public int MasterNum { get; set; } = 0; //主机编号
        public int SlaverNum { get; set; } = 0; //从机编号
        public string Belong { get; set; } //参数所属 是系统级数据，还是Bmu级数据
        public int Index { get; set; } = 0; //索引
        public int Num { get; set; } = 0; //索引
        public uint CanId { get; set; } //帧id
        public ushort Cmd { get; set; } = 0;

        //调试信息才有
        //窗体数据独有
        public CommType Comm { get; set; } //差分 CAN协议

        public int StartByte { get; set; } = 0; //起始字节数
        public int ByteLength { get; set; } = 0; //字节数
        public int StartBit { get; set; } = 0; //起始位
        public int BitLength { get; set; } = 0; //位数

        public double Factor { get; set; } = 1; //系数
        public double Offset { get; set; } = 0; //偏移
        public int Decimal { get; set; } = 0; //小数位数
        public string Unit { get; set; } = ""; //单位

        public string DataType { get; set; } = "0"; //数据类型

        public int ByteOrder { get; set; } = 0; //大小端

        //查找独有
        public bool Save { get; set; } = false; //是否保存

        public bool Enable { get; set; } = false; //是否启用
        public ushort DebugStreamCount { get; set; } = 0; //Debug流水
        public bool ReadOnly { get; set; } = false; //是否只读

        //升级独有
        public byte CrcStart { get; set; } = 0;
        public byte CrcLength { get; set; } = 0;
    }
}

/*
 * Implements ICAN on top of the native ControlCan VCI calls for one device and channel. Open reads
 * the device type, device index, channel index and baud rate from the dotted Parameter string,
 * then opens and initialises the device and starts the channel. Write and Read then move batches
 * of extended-ID frames with 8 data bytes each. _readRunning and _writeRunning mark a transfer in
 * progress, and _requestClose blocks new transfers, which lets Close wait on a background thread
 * until both flags are clear before closing the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;

namespace BmsUpgrade
{
    public class ZlgCan : ICAN
    {
        #region Private Field
        private uint _deviceType;
        private bool _isOpen;
        private bool _isStarted;
        private bool _readRunning;
        private bool _writeRunning;
        private bool _requestClose;
        #endregion

        #region ICAN Implemention

        #region Property

        public byte IsFrameFormat { get; set; }
        public byte IsFrameType { get; set; }
        public uint DeviceIndex { get; set; }
        public uint CanIndex { get; set; }
        public Device DeviceType { get; set; }
        public Baud BaudRate { get; set; }

        public event EventHandler DataSaveEventHandler;

        public bool IsOpen
        {
            get { return _isOpen; }
        }

        public bool ReadRunning
        {
            get { return _readRunning; }
        }

        public bool WriteRunning
        {
            get { return _writeRunning; }
        }

        public string Parameter { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// Parameter must look like DeviceName.DeviceIndex.CanIndex.BaudName, e.g.
        /// VCI_USBCAN_2E_U.0.0.BaudRate_500K. Fewer than four parts returns false, a null Parameter
        /// throws, and unknown enum names make Enum.Parse throw.
        /// </summary>
        public bool Open()
        {
            var args = Parameter.Split('.');
            if (args.Length < 4)
            {
                return false;
            }

            DeviceType = (Device) Enum.Parse(typeof(Device), args[0]);
            DeviceIndex = Convert.ToUInt32(args[1]);
            CanIndex = Convert.ToUInt32(args[2]);
            BaudRate = (Baud) Enum.Parse(typeof(Baud), args[3]);

            _deviceType = (uint) DeviceType;

            // When the device is already open, this branch closes it and clears both flags, then
            // returns true without opening it again.
            if (_isOpen)
            {
                ControlCan.VCI_CloseDevice(_deviceType, DeviceIndex);
                _isOpen = false;
                _isStarted = false;
            }
            else
            {
                if (ControlCan.VCI_OpenDevice(_deviceType, DeviceIndex, 0) == 0)
                {
                    PrintError("Open device fail, please check device type and device index !");
                    return false;
                }
                //初始化参数，严格参数二次开发函数库说明书。
                var config = new VCI_INIT_CONFIG();
                config.AccCode = Convert.ToUInt32("0x00000000", 16);
                config.AccMask = Convert.ToUInt32("0xFFFFFFFF", 16);
                // Timing0 and Timing1 are the high and low bytes of the Baud value; a value of
                // 0x1234 would give 0x12 and 0x34.
                config.Timing0 = Convert.ToByte((ushort)BaudRate >> 8);
                config.Timing1 = (byte)(ushort)BaudRate;
                config.Filter = 0;          //接收所有帧
                config.Mode = 0;            //正常模式

                // These two device types need their baud set through ConnectUSBCANEU before
                // InitCAN; on failure the device is closed again.
                if ((DeviceType == Device.VCI_USBCAN_E_U) || (DeviceType == Device.VCI_USBCAN_2E_U))
                {
                    if (ConnectUSBCANEU() != 1)
                    {
                        ControlCan.VCI_CloseDevice(_deviceType, DeviceIndex);
                        return false;
                    }
                }

                //初始化CAN通信
                var ret = ControlCan.VCI_InitCAN(_deviceType, DeviceIndex, CanIndex, ref config);
                if (ret != 1)
                {
                    PrintError("Init CAN fail!");
                    ControlCan.VCI_CloseDevice(_deviceType, DeviceIndex);
                    return false;
                }
                // _isOpen becomes true only once the channel has started. Each failure path closes
                // the device, so the next Open starts from scratch.
                _isOpen = Start();
                if (!_isOpen)
                {
                    ControlCan.VCI_CloseDevice(_deviceType, DeviceIndex);
                    return false;
                }

            }
            return true;

        }
        /// <summary>
        /// Picks a 4-byte setting for the chosen BaudRate, and unlisted rates fall back to the
        /// 1000K bytes. baud[0] is passed by ref so the native call receives the start of the
        /// array. Returns the native result, where Open treats 1 as success.
        /// </summary>
        private uint ConnectUSBCANEU()
        {
            byte[] baud;
            switch (BaudRate)
            {
                case Baud.BaudRate_5K:
                    baud = new byte[] { 0xC1, 0x01, 0x1C, 0x00 };
                    break;
                case Baud.BaudRate_10K:
                    baud = new byte[] { 0xe0, 0x01, 0x1c, 0x00 };
                    break;
                case Baud.BaudRate_20K:
                    baud = new byte[] { 0xb3, 0x00, 0x16, 0x00 };
                    break;
                case Baud.BaudRate_50K:
                    baud = new byte[] { 0x2c, 0x00, 0x1c, 0x00 };
                    break;
                case Baud.BaudRate_100K:
                    baud = new byte[] { 0x23, 0x00, 0x16, 0x00 };
                    break;
                case Baud.BaudRate_125K:
                    baud = new byte[] { 0x11, 0x00, 0x1c, 0x00 };
                    break;
                case Baud.BaudRate_250K:
                    baud = new byte[] { 0x8, 0x00, 0x1c, 0x00 };
                    break;
                case Baud.BaudRate_500K:
                    baud = new byte[] { 0x7, 0x00, 0x6, 0x00 };
                    break;
                case Baud.BaudRate_800K:
                    baud = new byte[] { 0x4, 0x00, 0x6, 0x00 };
                    break;
                case Baud.BaudRate_1000K:
                    baud = new byte[] { 0x3, 0x00, 0x6, 0x00 };
                    break;
                default:
                    baud = new byte[] { 0x3, 0x00, 0x6, 0x00 };
                    break;
            }

            var ret = ControlCan.VCI_SetReference(_deviceType, DeviceIndex, CanIndex, 0, ref baud[0]);
            if (ret != 1)
            {
                PrintError("Init CAN fail!");
            }
            return ret;
        }
        /// <summary>
        /// Enum values are joined by name, so Enum.Parse in Open can read them back.
        /// </summary>
        public bool Open(Device deviceType, uint deviceIndex, uint canIndex, Baud baudRate)
        {
            DeviceType = deviceType;
            DeviceIndex = deviceIndex;
            CanIndex = canIndex;
            BaudRate = baudRate;
            // Open reads the device from Parameter, so the arguments are written there.
            Parameter = string.Join(".", deviceType, deviceIndex, canIndex, baudRate);
            _requestClose = false;
            return Open();
        }

        /// <summary>
        /// Returns at once, and does nothing when not open. A background thread closes the device
        /// later, spinning until no Read or Write is in progress. Until then, _requestClose makes
        /// new Read and Write calls return false.
        /// </summary>
        public void Close()
        {
            if (_isOpen)
            {
                _requestClose = true;
                var thread = new Thread(() => {
                    while (true)
                    {
                        if ((!_readRunning) && (!_writeRunning))
                        {
                            ControlCan.VCI_CloseDevice(_deviceType, DeviceIndex);
                            _isOpen = false;
                            _isStarted = false;
                            _requestClose = false;
                            return;
                        }
                    }
                })
                {
                    IsBackground = true
                };
                thread.Start();
            }
        }

        /// <summary>
        /// _isStarted flips on every successful call: a first call starts the channel, and a second
        /// call resets it and marks it not started. Both return true.
        /// </summary>
        private bool Start()
        {
            _requestClose = false;
            if (_isStarted)
            {
                ControlCan.VCI_ResetCAN(_deviceType, DeviceIndex, CanIndex);
            }
            else
            {
                var status = ControlCan.VCI_StartCAN(_deviceType, DeviceIndex, CanIndex);
                if (status != 1)
                {
                    PrintError("Start CAN fail!");
                    return false;
                }
            }
            _isStarted = !_isStarted;
            return true;
        }

        /// <summary>
        /// Empty, so the Clear call in ProtocolMBmu changes nothing on this driver.
        /// </summary>
        public void Reset()
        {
          
        }

        public bool Write(CanStruct canStruct)
        {
            return Write(new []{canStruct});
        }

        public bool Write(CanStruct[] canStructs)
        {
            return Write(canStructs, 0);
        }

        public bool Write(CanStruct canStruct, byte sendType)
        {
            return Write(new[] {canStruct}, sendType);
        }
        /// <summary>
        /// Returns false when a close is pending or the device is not open. Shorter data is
        /// zero-padded to 8 bytes inside the caller's array. Data that is null or longer than 8
        /// bytes makes the copy throw, which is caught and returned as false. Every frame is sent
        /// with an extended ID and length 8, and any non-zero count from VCI_Transmit counts as
        /// success.
        /// </summary>
        public bool Write(CanStruct[] canStructs,byte sendType)
        {
            try{
                if (_requestClose)
                    return false;
                _writeRunning = true;
                if (!_isOpen)
                {
                    _writeRunning = false;
                    return false;
                }
                List<VCI_CAN_OBJ> canObjList=new List<VCI_CAN_OBJ>(canStructs.Length);

                for (int i = 0; i < canStructs.Length; i++)
                {
                    var canStruct = canStructs[i];
                    if (canStruct.Data.Length != 8)
                    {
                        var data = new byte[8];
                        Array.Copy(canStruct.Data,data,canStruct.Data.Length);
                        canStructs[i].Data = data;
                    }
                }

                canObjList.AddRange(canStructs.Select(can => new VCI_CAN_OBJ
                {
                    SendType = sendType,
                    RemoteFlag = IsFrameFormat,
                    ExternFlag = 1,
                    ID = can.Id,
                    DataLen = 8,
                    Data = can.Data
                }));
                var ret = ControlCan.VCI_Transmit(_deviceType, DeviceIndex, CanIndex, canObjList.ToArray(), (uint) canObjList.Count);

                if (ret != 0)
                {
                    _writeRunning = false;
                    return true;
                }
                PrintError("Write Data error!");
                _writeRunning = false;
                return false;
            }
            catch (Exception )
            {
                _writeRunning = false;
                return false;
            }
        }

        /// <summary>
        /// Returns false while a close is pending or nothing is queued. Otherwise it fetches at
        /// most 50 frames into unmanaged memory, waiting up to 100 ms, and copies each frame's ID
        /// and data out. If every received ID is 0, including when none came back, it returns
        /// false, though canStruct already holds those frames.
        /// </summary>
        public bool Read(ref CanStruct[] canStruct)
        {
            if (_requestClose)
                return false;
            _readRunning = true;
            var receivedNum = ControlCan.VCI_GetReceiveNum(_deviceType, DeviceIndex, CanIndex); //接收到报文数
            if (receivedNum == 0)
            {
                _readRunning = false;
                return false;
            }
            var pt = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VCI_CAN_OBJ)) * 50); //分配非托管内存块
            receivedNum = ControlCan.VCI_Receive(_deviceType, DeviceIndex, CanIndex, pt, 50, 100); //超时时间设置为100ms
            canStruct = new CanStruct[receivedNum];
            for (var i = 0; i < receivedNum; i++)
            {
                var obj =
                    (VCI_CAN_OBJ)
                        Marshal.PtrToStructure(((IntPtr)((long)pt + i * Marshal.SizeOf(typeof(VCI_CAN_OBJ)))), typeof(VCI_CAN_OBJ));
                canStruct[i].Id = obj.ID;
                canStruct[i].Data = obj.Data;
            }
            Marshal.FreeHGlobal(pt); //释放内存空间

            var isNullData = true;
            foreach (var canStruct1 in canStruct)
            {
                isNullData &= canStruct1.Id == 0;
            }
            if (isNullData)
            {
                _readRunning = false;
                return false;
            }
            _readRunning = false;
            return true;
        }

        private static void PrintError(string error)
        {
        }

        /// <summary>
        /// Sends one all-zero frame with ID 0 and reports only whether the driver accepted it.
        /// </summary>
        public bool SelfTest()
        {
            return Write(new CanStruct {
                Id = 0x00,
                Data = new byte[8],
            });
        }
        #endregion
        #endregion
    }
}

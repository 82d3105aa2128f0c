/*
 * Wraps one System.IO.Ports.SerialPort behind open, write, polled read, buffer clear and close
 * calls. The port object is static, so every instance shares it, whether it comes from
 * GetRs485Basic or a public constructor. The port settings live on each instance and are applied
 * only when Open opens a closed port. GetRs485Basic creates the shared instance once under a lock,
 * and later calls return it and ignore their arguments.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace BmsUpgrade
{
    public class RS485Basic
    {
        #region Singleton

        private static RS485Basic _instance;

        /// <summary>
        /// Double-checked lock: the outer null test skips locking once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating one.
        /// </summary>
        public static RS485Basic GetRs485Basic()
        {
            if (_instance == null)
            {
                lock (Padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new RS485Basic();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// The arguments take effect only on the very first call; later calls return the existing
        /// instance unchanged.
        /// </summary>
        public static RS485Basic GetRs485Basic(int baudrate, string com, int dataBits, Parity parity,
            StopBits stopBits)
        {
            if (_instance == null)
            {
                lock (Padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new RS485Basic(baudrate, com, dataBits, parity, stopBits);
                    }
                }
            }
            return _instance;
        }

        #endregion

        private static readonly object Padlock = new object();
        /// <summary>
        /// Static and shared by all instances; Open recreates it if it is null.
        /// </summary>
        private static SerialPort _port = new SerialPort();
        public int ReadTimeout { get; set; } = 3000;
        public int WriteTimeout { get; set; } = 1000;

        #region Property

        public int DataBits { get; set; } = 8;
        public StopBits StopBits { get; set; } = StopBits.One;
        public Parity Parity { get; set; } = Parity.None;
        public int Baudrate { get; set; } = 19200;

        #endregion

        #region construction

        public RS485Basic(int baudrate, string com, int dataBits, Parity parity, StopBits stopBits)
        {
            Baudrate = baudrate;
            Com = com;
            DataBits = dataBits;
            Parity = parity;
            StopBits = stopBits;
        }

        public RS485Basic()
        {
        }

        /// <summary>
        /// Replaces the shared port with one named com, but does not set Com, which Open copies
        /// into PortName.
        /// </summary>
        public RS485Basic(string com)
        {
            _port = new SerialPort(com);
        }

        #endregion

        public string Com { get; set; }

        /// <summary>
        /// Matches exact upper-case names only; anything else, including lower case or null, yields
        /// Parity.None.
        /// </summary>
        public Parity GetParity(string parity)
        {
            switch (parity)
            {
                case "EVEN":
                    return Parity.Even;
                case "ODD":
                    return Parity.Odd;
                case "NONE":
                    return Parity.None;
                default:
                    return Parity.None;
            }
        }

        #region Method

        /// <summary>
        /// A port that is already open returns true without applying the current properties, so it
        /// must be closed first to change settings. Any failure while configuring or opening is
        /// rethrown with its message prefixed.
        /// </summary>
        public bool Open()
        {
            try
            {
                if (_port == null) _port = new SerialPort();
                if (_port.IsOpen)
                {
                    return true;
                }

                _port.PortName = Com; //设置端口名
                _port.BaudRate = Baudrate; //设置波特率
                _port.DataBits = DataBits; //设置数据位
                _port.StopBits = StopBits; //设置停止位
                _port.Parity = Parity; //设置校验位
                _port.ReadTimeout = ReadTimeout; //设置读取超时时间
                _port.WriteTimeout = WriteTimeout;
                _port.ReadBufferSize = 10240;
                _port.WriteBufferSize = 10240;
                _port.Open(); //打开串口
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Open serial port error: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false when the port is closed. Timeouts or errors from SerialPort.Write
        /// propagate to the caller.
        /// </summary>
        public bool Write(byte[] buffer)
        {
            if (_port == null || !_port.IsOpen)
                return false;
            _port.Write(buffer, 0, buffer.Length);
            return true;
        }

        /// <summary>
        /// Takes only what is buffered right now; with nothing waiting, it returns true and an
        /// empty array.
        /// </summary>
        public bool Read(ref byte[] data)
        {
            if (_port == null || !_port.IsOpen)
                return false;
            var dataLength = _port.BytesToRead;
            data = new byte[dataLength];
            return Read(dataLength, ref data);
        }

        /// <summary>
        /// Polls BytesToRead in a loop until at least count bytes have arrived or ReadTimeout ms
        /// have passed, and may return more than count bytes. On timeout it returns false, and data
        /// holds only the last chunk read, not all the bytes gathered so far. Exceptions are logged
        /// and reported as false.
        /// </summary>
        public bool Read(int count, ref byte[] data)
        {
            try
            {
                var dataAll = new List<byte>();
                var time = DateTime.Now;
                if (_port == null || !_port.IsOpen)
                {
                    return false;
                }
                while (true)
                {
                    var dataLength = _port.BytesToRead;
                    data = new byte[dataLength];
                    _port.Read(data, 0, dataLength);
                    dataAll.AddRange(data);
                    if (dataAll.Count >= count)
                    {
                        data = dataAll.ToArray();
                        return true;
                    }

                    var deltaT = DateTime.Now.Subtract(time).TotalMilliseconds;
                    if (deltaT > ReadTimeout)
                    {
                        return false;
                    }

                }
            }
            catch (Exception ex)
            {
                Log.WriteTxt(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Drops both pending input and pending output, and does nothing when the port is missing
        /// or closed.
        /// </summary>
        public void ClearBuffer()
        {
            if (_port == null)
                return;
            if (!_port.IsOpen)
                return;
            _port.DiscardInBuffer();
            _port.DiscardOutBuffer();
        }

        /// <summary>
        /// The finally block closes again even after a failure, and the error is still rethrown
        /// with its message prefixed.
        /// </summary>
        public void Close()
        {
            try
            {
                if (_port != null && _port.IsOpen) //是否打开串口
                    _port.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(@"SerialPort close failed！" + ex.Message);
            }
            finally
            {
                _port?.Close();
            }
        }

        #endregion

        #region 获取可用的串口名列表

        public static string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        #endregion
    }
}

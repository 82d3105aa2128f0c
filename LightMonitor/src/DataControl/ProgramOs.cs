using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Timers;
using LightMonitor.DataModel;

namespace LightMonitor.DataControl
{
    /// <summary>
    /// Two timers drive the monitor: a 50 ms poll that refreshes all BMS data and a 1 s save of all
    /// BMS data.
    /// </summary>
    class ProgramOs
    {
        private readonly Timer _timer1;
        private readonly Timer _timer2;
        public PrintLog printLog;
        private int _num;
        public event SendCommStatus SendStatus;
        public List<Bms> BmsList { get; set; } = new List<Bms>();
        const int _stopTime = 10000;
        public ReqNewCanData _reqNewCanData;
        public ProgramOs()
        {
            _timer1 = new Timer
            {
                Interval = 50,
            };
            _timer1.Elapsed += Timer_Elapsed1; // 定时调用
            _timer2 = new Timer
            {
                Interval = 1000,
            };
            _timer2.Elapsed += Timer_Elapsed2; // 定时调用
        }

        public void Stop()
        {
            _timer1.Stop();
            _timer2.Stop();
        }
        public void Start()
        {
            _timer1.Start();
            _timer2.Start();
        }

        private void Timer_Elapsed1(object send, ElapsedEventArgs e)
        {
            // The handler unhooks itself while it runs so that overlapping elapsed events skip the
            // refresh instead of running it twice at once.
            _timer1.Elapsed -= Timer_Elapsed1;
            try
            {
                var canStructs = _reqNewCanData();
                printLog($"canStructs.Length   {canStructs.Length}");
                BmsList.ForEach(p => p.Refresh(canStructs));  // 送刷新显示
            }
            catch (System.Exception)
            {

            }
            // The handler is reattached after every pass, failed or not, which resumes the 50 ms
            // refresh.
            _timer1.Elapsed += Timer_Elapsed1;                              // 重新绑定定时调用
        }

        private void Timer_Elapsed2(object send, ElapsedEventArgs e)
        {
            try
            {
                // Save failures are swallowed so the timer keeps firing every second.
                TaskSave();
            }
            catch (System.Exception)
            {

            }
        }

        private void TaskDisplay(int bmsNum)
        {
            var bcusInfos = BmsList[bmsNum].Data;
            var bmusInfos = BmsList[bmsNum].Bmu.Select(p => p.Data).ToList();

        }

        private void TaskSave()   // 转储数据
        {
            BmsList.ForEach(p => p.Save());
        }
    }
}

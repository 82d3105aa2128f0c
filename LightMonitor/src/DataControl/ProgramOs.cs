/*
 * Refreshes and saves a list of Bms objects on two System.Timers timers. Every 50 ms it fetches
 * CAN frames through the _reqNewCanData delegate, logs the count through printLog and passes the
 * frames to each Bms.Refresh. Every 1000 ms it calls each Bms.Save. Exceptions in either pass are
 * swallowed, so an unset delegate makes the refresh fail silently.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Timers;
using LightMonitor.DataModel;

namespace LightMonitor.DataControl
{
    class ProgramOs
    {
        private readonly Timer _refreshTimer;
        private readonly Timer _saveTimer;
        public PrintLog printLog;
        private int _num;
        public event SendCommStatus SendStatus;
        public List<Bms> BmsList { get; set; } = new List<Bms>();
        const int _stopTime = 10000;
        public ReqNewCanData _reqNewCanData;
        public ProgramOs()
        {
            _refreshTimer = new Timer
            {
                Interval = 50,
            };
            _refreshTimer.Elapsed += RefreshTimer_Elapsed; // 定时调用
            _saveTimer = new Timer
            {
                Interval = 1000,
            };
            _saveTimer.Elapsed += SaveTimer_Elapsed; // 定时调用
        }

        public void Stop()
        {
            _refreshTimer.Stop();
            _saveTimer.Stop();
        }
        public void Start()
        {
            _refreshTimer.Start();
            _saveTimer.Start();
        }

        private void RefreshTimer_Elapsed(object send, ElapsedEventArgs e)
        {
            // Detaching the handler while a pass runs means ticks that fire meanwhile on the
            // thread pool find no handler, so refresh passes never overlap.
            _refreshTimer.Elapsed -= RefreshTimer_Elapsed;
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
            _refreshTimer.Elapsed += RefreshTimer_Elapsed;                              // 重新绑定定时调用
        }

        private void SaveTimer_Elapsed(object send, ElapsedEventArgs e)
        {
            try
            {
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

        /// <summary>
        /// An exception from one Bms.Save stops ForEach, so the remaining ones are skipped until
        /// the next tick.
        /// </summary>
        private void TaskSave()   // 转储数据
        {
            BmsList.ForEach(p => p.Save());
        }
    }
}

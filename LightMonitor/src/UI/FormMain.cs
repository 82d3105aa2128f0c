/*
 * Wires the protocol layer, the bus poller, the UI builder and the pages into one window. The
 * constructor opens the adapter, loads the debug profile, gives the poller Protocol.ReadCanStructs
 * as its frame source and builds the pages. ReloadBms then creates the Bms list and monitor tabs,
 * and only after that do the 500 ms refresh timer and the poller start. A firmware upgrade runs on
 * a worker task over the same CAN driver while the poller is stopped. Calls from other threads
 * reach the controls through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BmsUpgrade;
using LightMonitor.DataControl;
using LightMonitor.DataModel;
using LightMonitor.ViewModel;

namespace LightMonitor.UI
{
    /// <summary>
    /// Main window: opens the adapter named in Config/HardWare.ini, polls the bus through ProgramOs,
    /// and holds the pages for the monitor, debug groups and calibration, history, SOC, custom, data
    /// migration and firmware upgrade.
    /// </summary>
    public class FormMain : Form
    {
        internal readonly ParsedProtocol Protocol = new ParsedProtocol();
        internal readonly ProgramOs Os = new ProgramOs();
        internal readonly CreateUi Ui = new CreateUi();
        internal readonly CreateProfile Profile = new CreateProfile();
        internal readonly SaveData SaveData = new SaveData();
        /// <summary>
        /// Maps a group name to its entries. It is filled in the constructor and read by
        /// CreatePages for the debug groups and for the Calibration, History and ProductInfo
        /// groups.
        /// </summary>
        internal Dictionary<string, List<BmsInfo>> DebugDict;
        /// <summary>
        /// Keyed by "BCU{n}" and then by rack index. ReloadBms reads only rack 0, and that indexer
        /// throws if CreateSecond left no entry there.
        /// </summary>
        internal readonly Dictionary<string, Dictionary<int, ModuleListGrid>> Grids = new Dictionary<string, Dictionary<int, ModuleListGrid>>();
        internal readonly List<ModuleStatus> Statuses = new List<ModuleStatus>();
        internal readonly Dictionary<string, ModuleDebug> Debugs = new Dictionary<string, ModuleDebug>();
        internal readonly List<MyCalib> Calibs = new List<MyCalib>();
        internal ReLoadBmsConfigDelegate ReLoadBmsConfig;
        internal ModuleHistory History;
        internal ModuleSoc Soc;
        internal ModuleCustom Custom;
        internal DataMigration Migration;
        internal ProtocolMBmu Upgrader;
        internal Task UpgradeTask;

        internal TabControl tabMain, tabMonitor, tabDebug;
        internal NumericUpDown numericBcu, numericBmu;
        internal Button buttonReload, buttonStart, buttonStop;
        internal RadioButton radioBcu, radioBmu;
        internal TextBox textBoxFile, textBoxUpgradeLog, textBoxLog;
        internal ProgressBar progressUpgrade;
        /// <summary>
        /// This is the WinForms timer, so RefreshMonitor runs on the UI thread every 500 ms.
        /// </summary>
        private readonly Timer _refreshTimer = new Timer { Interval = 500 };

        public FormMain()
        {
            InitializeComponent();
            Protocol.InitCan();
            Print(Protocol.Open() ? "CAN adapter open" : "CAN adapter open failed");
            Profile.GetDebugDict(out DebugDict);
            Os.printLog = s => System.Diagnostics.Debug.WriteLine(s);
            Os._reqNewCanData = Protocol.ReadCanStructs;
            // CreatePages has to run before the first ReLoadBmsConfig, because ReloadBms assigns
            // Migration.BmsList and Migration is created in CreatePages.
            CreatePages();
            ReLoadBmsConfig = ReloadBms;
            ReLoadBmsConfig((uint)numericBmu.Value, (uint)numericBcu.Value);
            _refreshTimer.Tick += (s, e) => RefreshMonitor();
            _refreshTimer.Start();
            Os.Start();
            // On close, the timer and the poller are stopped first, then each Bms is saved, and
            // the adapter is closed last.
            FormClosed += (s, e) =>
            {
                _refreshTimer.Stop();
                Os.Stop();
                Os.BmsList.ForEach(p => p.Save(true));
                Protocol.Close();
            };
        }

        /// <summary>
        /// Builds the Bms list for BCUs 0..bcuNum with BMUs 0..bmuNum each, binds its CSV log, and
        /// makes one page per BCU with its status panel and its BMU grid.
        /// </summary>
        internal void ReloadBms(uint bmuNum, uint bcuNum)
        {
            Profile.GetMonitorDict(bcuNum, bmuNum, out var bmsList);
            bmsList.ForEach(p => p.SaveMonitorData = SaveData.Save);
            Os.BmsList = bmsList;
            Migration.BmsList = bmsList;
            Ui.CreateSecond(MonitorData(bmsList), Grids);
            // The old monitor pages are disposed and Statuses is emptied before the new set is
            // added, so RefreshMonitor only updates the current panels.
            foreach (TabPage page in tabMonitor.TabPages) page.Dispose();
            tabMonitor.TabPages.Clear();
            Statuses.Clear();
            foreach (var bms in bmsList)
            {
                var status = new ModuleStatus(bms.Data) { Dock = DockStyle.Top, Height = 160 };
                var grid = Grids[$"BCU{bms.MasterNum}"][0];
                grid.Dock = DockStyle.Fill;
                var page = new TabPage($"BCU{bms.MasterNum}");
                page.Controls.Add(grid);
                // WinForms docks the last added control first, so the status panel takes the top
                // 160 pixels and the grid fills what is left.
                page.Controls.Add(status);
                tabMonitor.TabPages.Add(page);
                Statuses.Add(status);
            }
        }

        /// <summary>
        /// The BMU readings as CreateUi takes them: per BCU one rack, per BMU its frames.
        /// </summary>
        private static Dictionary<string, Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<uint, List<BmsInfo>>>>>> MonitorData(List<Bms> bmsList)
        {
            // For example, Bms with MasterNum 0 and 1 give the keys "BCU0" and "BCU1", each
            // holding rack 0, which maps every BMU's SlaverNum to its Belong and Dict. A repeated
            // MasterNum or SlaverNum makes ToDictionary throw.
            return bmsList.ToDictionary(b => $"BCU{b.MasterNum}",
                b => new Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<uint, List<BmsInfo>>>>>
                {
                    { 0, b.Bmu.ToDictionary(m => (int)m.SlaverNum, m => new Dictionary<string, Dictionary<uint, List<BmsInfo>>> { { m.Belong, m.Dict } }) }
                });
        }

        private void RefreshMonitor()
        {
            // The dictionary is rebuilt on every tick, so after a reload it reflects whatever list
            // Os.BmsList holds.
            Ui.RefreshSecond(MonitorData(Os.BmsList), Grids);
            Statuses.ForEach(p => p.RefreshData());
        }

        private void CreatePages()
        {
            Ui.CreateDebug(DebugDict, Debugs);
            foreach (var pair in Debugs)
            {
                // Since C# 5 each foreach iteration has its own pair, so every handler prints its
                // own group's key.
                pair.Value.DebugReadMessage += (s, list) => Print($"Read {pair.Key} " + Result(Protocol.ReadDebug(ref list)));
                // There are three send paths. Command writes, one call each, only the entries
                // whose Value is not "0". IoControl turns every value into a byte, sending text
                // that does not parse as 0. Every other group is written in a single call.
                if (pair.Key == "Command")
                    pair.Value.DebugSendMessage += (s, list) => list.Where(p => p.Value != "0").ToList()
                        .ForEach(p => Print($"{p.Name} " + Result(Protocol.WriteDebug(p))));
                else if (pair.Key == "IoControl")
                    pair.Value.DebugSendMessage += (s, list) => Print("IO control " + Result(Protocol.WriteIoControl(list,
                        list.Select(p => byte.TryParse(p.Value, out var b) ? b : (byte)0).ToList())));
                else
                    pair.Value.DebugSendMessage += (s, list) =>
                    {
                        // A value that does not pack throws, and nothing is sent.
                        try { Print($"Write {pair.Key} " + Result(Protocol.WriteDebug(list))); }
                        catch (Exception) { Print($"Write {pair.Key} " + Result(false)); }
                    };
                AddPage(tabDebug, pair.Key, pair.Value);
            }
            var calibPanel = new FlowLayoutPanel { AutoScroll = true };
            if (DebugDict.TryGetValue("Calibration", out var calibs))
            {
                foreach (var info in calibs)
                {
                    var calib = new MyCalib(info);
                    calib.CalibButtonClick += (c, e) =>
                    {
                        // WriteCalibration fills gain and offset through ref, so values it leaves
                        // untouched print as 0.
                        float gain = 0, offset = 0;
                        var ok = Protocol.WriteCalibration(c.Bms, c.CalibValue, ref gain, ref offset);
                        Print($"{c.CalibName} calibration {Result(ok)}: gain {gain:F1}, offset {offset:F2}");
                    };
                    calibPanel.Controls.Add(calib);
                    Calibs.Add(calib);
                }
            }
            // The Calibrate page is added even when the profile has no Calibration group; it is
            // then empty.
            AddPage(tabDebug, "Calibrate", calibPanel);

            // TryGetValue leaves the value null when the group is missing, and that null is handed
            // to ModuleHistory or ModuleCustom as their Data.
            DebugDict.TryGetValue("History", out var history);
            History = new ModuleHistory { Dict = DebugDict, Data = history, ReadHistory = Protocol.ReadHistory };
            AddPage(tabMain, "History", History);
            Soc = new ModuleSoc { Request = Protocol.Request };
            AddPage(tabMain, "SOC", Soc);
            DebugDict.TryGetValue("ProductInfo", out var productInfo);
            Custom = new ModuleCustom { Protocol = Protocol, Data = productInfo };
            AddPage(tabMain, "Custom", Custom);
            Migration = new DataMigration
            {
                Request = Protocol.Request,
                ReadEeprom = Protocol.ReadEeprom,
                WriteEeprom = Protocol.WriteEeprom,
                DebugReadMessage = (s, list) => Protocol.ReadDebug(ref list),
            };
            AddPage(tabMain, "Data Migration", Migration);
        }

        private static void AddPage(TabControl tab, string text, Control control)
        {
            control.Dock = DockStyle.Fill;
            var page = new TabPage(text);
            page.Controls.Add(control);
            tab.TabPages.Add(page);
        }

        private static string Result(bool ok)
        {
            return ok ? "succeeded" : "failed";
        }

        internal void Print(string text)
        {
            // Print is called from handlers and worker threads. Off the UI thread it queues itself
            // with BeginInvoke and returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => Print(text)));
                return;
            }
            textBoxLog.AppendText($"[{DateTime.Now:HH:mm:ss}] {text}{Environment.NewLine}");
        }

        /// <summary>
        /// Upgrades the BCU or a BMU from the image file on the adapter the monitor opened; the
        /// monitor poll is stopped while it runs.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            // The upgrader uses the same CAN driver object the monitor opened. This is why the
            // poller is stopped before the task starts and restarted in finally, even after an
            // exception.
            var upgrader = radioBmu.Checked ? new ProtocolSBmu() : new ProtocolMBmu();
            upgrader.Driver = Protocol._driver.CAN;
            upgrader.SendInfo = info => BeginInvoke(new Action(() => textBoxUpgradeLog.AppendText(info + Environment.NewLine)));
            // Progress is cast to int, so 99.7 shows as 99.
            upgrader.SendProgress = progress => BeginInvoke(new Action(() => progressUpgrade.Value = (int)progress));
            Upgrader = upgrader;
            var path = textBoxFile.Text;
            buttonStart.Enabled = false;
            progressUpgrade.Value = 0;
            Os.Stop();
            UpgradeTask = Task.Run(() =>
            {
                try
                {
                    upgrader.Upgrade(new FileHelper(path));
                }
                catch (Exception ex)
                {
                    // Exceptions from reading the file or from the upgrade go to the upgrade log
                    // instead of being lost inside the task.
                    upgrader.SendInfo(ex.Message);
                }
                finally
                {
                    Os.Start();
                    BeginInvoke(new Action(() => buttonStart.Enabled = true));
                }
            });
        }

        /// <summary>
        /// Builds the layout in code. It creates the Monitor tab with the BCU and BMU spin boxes,
        /// capped at 15, and the Reload button that reruns ReLoadBmsConfig. It also builds the
        /// Debug tab, the Upgrade tab, whose Stop button sets StopSign on the current upgrader, and
        /// the shared log box at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            tabMain = new TabControl { Dock = DockStyle.Fill };
            tabMonitor = new TabControl { Dock = DockStyle.Fill };
            tabDebug = new TabControl();
            numericBcu = new NumericUpDown { Maximum = 15, Width = 50 };
            numericBmu = new NumericUpDown { Maximum = 15, Value = 1, Width = 50 };
            buttonReload = new Button { Text = "Reload", AutoSize = true };
            buttonReload.Click += (s, e) => ReLoadBmsConfig((uint)numericBmu.Value, (uint)numericBcu.Value);
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            bar.Controls.AddRange(new Control[]
            {
                new Label { Text = "Max BCU No.", AutoSize = true, Margin = new Padding(3, 8, 3, 0) }, numericBcu,
                new Label { Text = "Max BMU No.", AutoSize = true, Margin = new Padding(3, 8, 3, 0) }, numericBmu, buttonReload
            });
            var monitorPage = new TabPage("Monitor");
            monitorPage.Controls.Add(tabMonitor);
            monitorPage.Controls.Add(bar);
            tabMain.TabPages.Add(monitorPage);
            AddPage(tabMain, "Debug", tabDebug);

            radioBcu = new RadioButton { Text = "BCU", Checked = true, AutoSize = true };
            radioBmu = new RadioButton { Text = "BMU", AutoSize = true };
            textBoxFile = new TextBox { Width = 360 };
            var buttonBrowse = new Button { Text = "...", Width = 32 };
            buttonBrowse.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog())
                    if (dialog.ShowDialog(this) == DialogResult.OK) textBoxFile.Text = dialog.FileName;
            };
            buttonStart = new Button { Text = "Start", AutoSize = true };
            buttonStart.Click += buttonStart_Click;
            buttonStop = new Button { Text = "Stop", AutoSize = true };
            buttonStop.Click += (s, e) => { if (Upgrader != null) Upgrader.StopSign = true; };
            progressUpgrade = new ProgressBar { Width = 300 };
            textBoxUpgradeLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            var upgradeBar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64 };
            upgradeBar.Controls.AddRange(new Control[] { radioBcu, radioBmu, textBoxFile, buttonBrowse, buttonStart, buttonStop, progressUpgrade });
            var upgradePage = new TabPage("Upgrade");
            upgradePage.Controls.Add(textBoxUpgradeLog);
            upgradePage.Controls.Add(upgradeBar);
            tabMain.TabPages.Add(upgradePage);

            textBoxLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Bottom, Height = 90 };
            Controls.Add(tabMain);
            Controls.Add(textBoxLog);
            Text = "LightMonitor";
            Size = new Size(1100, 760);
            Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
        }
    }
}

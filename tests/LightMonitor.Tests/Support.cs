using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LightMonitor.UI;
using Stubs;
using Xunit;

// The simulated BMS and ParsedProtocol.HistoryEvent are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LightMonitor.Tests
{
    /// <summary>
    /// The program's main window started as Program does, on the adapter chosen in Config/HardWare.ini
    /// and the simulated BMS broadcasting Frames; message boxes are closed and their texts kept.
    /// </summary>
    sealed class App : IDisposable
    {
        public const string Frames =
            "18FF1000 02 08 FF 83 03 52 03 20\n" +   // BCU0: 52.0 V, -12.5 A, USOC 85.0, ASOC 80.0
            "18FF1100 03 E8 00 0C 00 00 30 39\n" +   // Qmax 100.0, 12 cycles, 1234.5 Ah in
            "18FF1200 00 00 2F 1A 04 00 00 00\n" +   // 1205.8 Ah out, HV_OUTPUT
            "18002000 0C E4 0C D0 41 3F 00 00\n" +   // BMU0: 3300 / 3280 mV, 25 / 23 °C
            "18102000 0C E0 0C C8 42 3E 00 00\n";    // BMU1
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly FormMain Form;
        public readonly List<string> Boxes = new List<string>();
        private readonly System.Windows.Forms.Timer _closer = new System.Windows.Forms.Timer { Interval = 50 };

        public App(int deviceTypeNum = 0, string frames = Frames)
        {
            UseAdapter(deviceTypeNum, frames);
            Form = new FormMain();
            _closer.Tick += (s, e) => CloseBoxes();
            _closer.Start();
            Form.Show();
            Pump(200);
        }

        public static void UseAdapter(int deviceTypeNum, string frames = Frames)
        {
            Directory.SetCurrentDirectory(Dir);
            // Where ParsedProtocol reads it: under the runner's app domain Mono gives the base folder
            // with no trailing '/'.
            var ini = AppDomain.CurrentDomain.BaseDirectory + "Config/HardWare.ini";
            Directory.CreateDirectory(Path.GetDirectoryName(ini));
            File.WriteAllText(ini, $"[CAN]\nDeviceTypeNum={deviceTypeNum}\n");
            File.WriteAllText(Path.Combine(Dir, "frames.txt"), frames);
            Environment.SetEnvironmentVariable("BMS_FRAMES", Path.Combine(Dir, "frames.txt"));
        }

        /// <summary>Closes every open message box, on whatever thread it runs, keeping its text.</summary>
        private void CloseBoxes()
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                var text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) as string;
                lock (Boxes)
                    if (!Boxes.Contains(text)) Boxes.Add(text);
                box.BeginInvoke(new Action(box.Close));
            }
        }

        public bool WaitFor(Func<bool> condition, int milliseconds = 8000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                CloseBoxes();
                if (condition()) return true;
                Thread.Sleep(10);
            }
            return condition();
        }

        public void Pump(int milliseconds)
        {
            WaitFor(() => false, milliseconds);
        }

        public string Log => Form.textBoxLog.Text;

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>Clicks as the user does, whether or not the control's page is shown.</summary>
        public static void Click(Control control)
        {
            control.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static void Put(byte pf, int address, params byte[] bytes)
        {
            Array.Copy(bytes, 0, SimulatedBms.Memory(pf), address, bytes.Length);
        }

        public static byte[] Peek(byte pf, int address, int count)
        {
            return SimulatedBms.Memory(pf).Skip(address).Take(count).ToArray();
        }

        public void Dispose()
        {
            _closer.Stop();
            Form.Close();
            Form.Dispose();
            Pump(100);
        }
    }
}

/*
 * Drives the data-migration page end to end against the simulated BMS, over two separate App
 * lifetimes. The first run checks that a wrong password is refused and that Export still writes
 * the old BCU's memory blocks and broadcast readings to a JSON file named after a project field.
 * The second run starts afresh, so Import can only use that file: it must restore the blocks and
 * clear the SOC first. If the SOC clear fails, Import must leave memory untouched. Jobs run off
 * the UI thread through Run while the test thread pumps messages and collects message-box texts.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using BmsUpgrade;
using LightMonitor.ViewModel;
using Newtonsoft.Json;
using Xunit;

namespace LightMonitor.Tests
{
    public class MigrationTests
    {
        [Fact]
        public void ThePasswordIsRefusedAndExportImportWorkBehindIt()
        {
            // A non-repeating byte pattern, 0x380 long, so a restored block cannot match by
            // chance; it is compared again after the restart.
            var blocks = Enumerable.Range(0, 0x380).Select(i => (byte)(i * 7 + 1)).ToArray();
            using (var app = new App())
            {
                var migration = app.Form.Migration;
                // Waits until USOC (85.0 in App.Frames) has been decoded, because Export saves
                // these live readings.
                Assert.True(app.WaitFor(() => app.Form.Os.BmsList[0].Data[2].Value == "85.0"));
                App.Get<TextBox>(migration, "textBoxPassword").Text = "123456";
                App.Click(App.Get<Button>(migration, "buttonOk"));
                Assert.Contains("Password error!", app.Boxes);
                // The operation panel stays hidden after the refusal.
                Assert.False(App.Get<Panel>(migration, "panelOperation").Visible);

                // Behind the check: the old BCU's blocks go to JSON, then onto a cleared BCU.
                Assert.NotEqual(System.IntPtr.Zero, migration.Handle);
                // Preloads this memory so Export has non-empty data to read there.
                App.Put(0x8B, 8, Encoding.ASCII.GetBytes("514100000011"));
                Encoding.ASCII.GetBytes("PRJ-TEST".PadRight(38, '\0')).CopyTo(blocks, 0x80 + 16);
                App.Put(0x87, 0, blocks);
                Run(app, migration, "Export");
                Assert.Contains("Export succeeded,import to new bcu please", app.Boxes);
                var saved = JsonConvert.DeserializeObject<SaveInfo[]>(File.ReadAllText(Path.Combine(Application.StartupPath, "log", "PRJ-TEST.json")));
                // 13 saved entries; USOC is looked up by name, so order does not matter.
                Assert.Equal(13, saved.Length);
                Assert.Equal("85.0", saved.Single(p => p.Name == "USOC").Value);
            }

            // After a restart, Import writes the file that the export left.
            using (var app = new App())
            {
                var migration = app.Form.Migration;
                Assert.NotEqual(System.IntPtr.Zero, migration.Handle);
                // Zeroes both regions so that the bytes checked afterwards can only come from
                // Import.
                App.Put(0x87, 0, new byte[0x380]);
                App.Put(0x88, 0, new byte[16]);
                Run(app, migration, "Import");
                Assert.Contains("Write infomation successed.", app.Boxes);
                Assert.Equal(blocks, App.Peek(0x87, 0, 0x380));
                // The same two bytes that the SOC page's "clear all" writes, so Import clears the
                // SOC before writing.
                Assert.Equal(new byte[] { 0x00, 0xFF }, App.Peek(0x88, 0, 2));
                // 12 matches the cycle count broadcast in App.Frames.
                Assert.Equal(new byte[] { 0, 0, 0, 12 }, App.Peek(0x88, 7, 4));

                // When clearing the SOC fails, nothing is written.
                App.Put(0x87, 0, new byte[0x380]);
                // Fails only the request with id 0x18880000 and hands every other one to the real
                // protocol, so just the clearing step breaks.
                migration.Request = (CanStruct send, int timeOut, uint recCanId, int recCount, ref CanStruct[] getData) =>
                    send.Id != 0x18880000 && app.Form.Protocol.Request(send, timeOut, recCanId, recCount, ref getData);
                Run(app, migration, "Import");
                Assert.Contains("Clear all Soc paramer failed!", app.Boxes);
                Assert.Equal(new byte[0x380], App.Peek(0x87, 0, 0x380));
            }
        }

        /// <summary>
        /// Calls the private job method on a pool thread while WaitFor keeps the UI loop and the
        /// box closer running. The job can then reach the UI without deadlocking, and its message
        /// boxes are recorded. The task has 30 s to finish, then 100 ms of pumping lets the last
        /// boxes be collected.
        /// </summary>
        private static void Run(App app, DataMigration migration, string job)
        {
            var task = Task.Run(() => App.Call(migration, job));
            Assert.True(app.WaitFor(() => task.IsCompleted, 30000));
            app.Pump(100);
        }
    }
}

/*
 * Checks the live monitor against App.Frames, the frames the simulated BMS broadcasts. It covers
 * decoding into the status panel, the BMU grids and each Bms's Data list, and shows that
 * refreshing survives a read that throws. It also covers popping a reading's panel out to a
 * FormPop and back, and daily CSV logging with buffering while the file is held open. The last two
 * tests cover rebuilding pages for several BCUs and clearing a BCU whose frames stop. Most tests
 * build a full App and poll with WaitFor, because values arrive from a background refresh.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BmsUpgrade;
using LightMonitor.DataModel;
using LightMonitor.ViewModel;
using Xunit;

namespace LightMonitor.Tests
{
    public class MonitorTests
    {
        [Fact]
        public void BroadcastValuesAreDecodedIntoStatusPanelAndGrids()
        {
            using (var app = new App())
            {
                var status = app.Form.Statuses[0];
                // 0x0208 in the first BCU frame is 520, scaled by 0.1 to 52.0 and shown with its
                // unit.
                Assert.True(app.WaitFor(() => status.LabelStatuses[0].labelValue.Text == "52.0 V"));
                var grid = App.Get<DataGridView>(app.Form.Grids["BCU0"][0], "dataGridView1");
                // Column 1 is BMU1: 0x0CE0 in its frame is 3296.
                Assert.True(app.WaitFor(() => (string)grid.Rows[0].Cells[1].Value == "3296"));
                Assert.Equal(new[] { "52.0", "-12.5", "85.0", "80.0", "100.0", "12", "1234.5", "1205.8", "HV_OUTPUT" },
                    app.Form.Os.BmsList[0].Data.Select(p => p.Value));
                // Column 0 is BMU0, one row per reading. 0x41 (65) shows as 25 and 0x3F (63) as
                // 23, so temperatures carry an offset of 40.
                Assert.Equal(new object[] { "3300", "3280", "25", "23" }, Enumerable.Range(0, 4).Select(i => grid.Rows[i].Cells[0].Value));

                // A read that throws does not stop the refresh.
                var os = app.Form.Os;
                // Keeps the real read so the wrapper can fall back to it after failing once.
                var read = os._reqNewCanData;
                var failed = false;
                os._reqNewCanData = () =>
                {
                    if (failed) return read();
                    failed = true;
                    throw new IOException("adapter lost");
                };
                Assert.True(app.WaitFor(() => failed));
                // Clears the old values so that 52.0 reappearing proves refreshes continued after
                // the exception.
                os.BmsList[0].Clear();
                Assert.True(app.WaitFor(() => os.BmsList[0].Data[0].Value == "52.0"));
            }
        }

        [Fact]
        public void DoubleClickingAReadingPopsItsPanelOutAndClosingPutsItBack()
        {
            using (var app = new App())
            {
                var status = app.Form.Statuses[0];
                var panel = status.LabelStatuses[0].Parent;
                // The double-click handler is not public, so it is invoked by reflection.
                App.Call(status.LabelStatuses[0].labelValue, "OnDoubleClick", EventArgs.Empty);
                var pop = Application.OpenForms.OfType<FormPop>().Single();
                // While popped out, the reading's panel is reparented into the pop-up form.
                Assert.Same(pop, panel.Parent);
                pop.Close();
                app.Pump(100);
                Assert.Same(status, panel.Parent);
            }
        }

        [Fact]
        public void EachSaveAppendsRowsToTheDailyCsvFiles()
        {
            using (var app = new App())
            {
                var bms = app.Form.Os.BmsList[0];
                Assert.True(app.WaitFor(() => bms.Bmu[1].Data[0].Value == "3296" && bms.Data[0].Value == "52.0"));
                // Stops the background loop so that the only rows written are from the Save calls
                // counted here.
                app.Form.Os.Stop();
                var dir = Path.Combine(App.Dir, "Save", DateTime.Now.ToString("yyyy-MM-dd"));
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                var saves = 0;
                // Rows are not written on every Save, so Save is called until the BMU file
                // appears. The count feeds the final line total, with 2000 calls as the upper
                // bound.
                for (; saves < 2000 && !File.Exists(Path.Combine(dir, "BCU0_BMU1.csv")); saves++)
                    bms.Save();
                var bcu = File.ReadAllLines(Path.Combine(dir, "BCU0.csv"));
                Assert.Equal("DateTime,Total Voltage,Current,USOC,ASOC,Qmax,Cycle_Count,Total_In_Capacity,Total_Out_Capacity,Run Mode", bcu[0]);
                Assert.EndsWith(",52.0,-12.5,85.0,80.0,100.0,12,1234.5,1205.8,HV_OUTPUT", bcu[1]);
                var bmu = File.ReadAllLines(Path.Combine(dir, "BCU0_BMU1.csv"));
                Assert.Equal("DateTime,Cell Volt Max,Cell Volt Min,Temp Max,Temp Min", bmu[0]);
                Assert.EndsWith(",3296,3272,26,22", bmu[1]);

                // Rows due while another program holds the file are kept for the next write, and
                // closing writes every row still buffered.
                var path = Path.Combine(dir, "BCU0.csv");
                // Holds the CSV open for the 200 saves below, which must not be lost.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    for (var i = 0; i < 200; i++)
                        bms.Save();
                app.Form.Close();
                // The header line, one row per counted Save call, the 200 held-back rows, and one
                // more line present once the form has closed.
                Assert.Equal(1 + saves + 200 + 1, File.ReadAllLines(path).Length);
            }
        }

        [Fact]
        public void ReloadBuildsOnePageAndGridPerBcuAndKeepsEachBcusFramesApart()
        {
            using (var app = new App())
            {
                // Both spinners count from zero: 2 gives three BCU pages and Bms entries, and 3
                // gives four BMU columns.
                app.Form.numericBcu.Value = 2;
                app.Form.numericBmu.Value = 3;
                App.Click(app.Form.buttonReload);
                Assert.Equal(3, app.Form.tabMonitor.TabPages.Count);
                Assert.Equal(3, app.Form.Os.BmsList.Count);
                Assert.Equal(4, App.Get<DataGridView>(app.Form.Grids["BCU2"][0], "dataGridView1").ColumnCount);
                Assert.True(app.WaitFor(() => app.Form.Os.BmsList[0].Data[0].Value == "52.0"));
                // Gives BCU0's frames time to arrive, so any leak into the other BCUs would show.
                app.Pump(300);
                // Only BCU0 sends: BCU1 and BCU2 show nothing of its frames.
                Assert.All(app.Form.Os.BmsList.Skip(1).SelectMany(p => p.Data), p => Assert.Equal("0", p.Value));
            }
        }

        [Fact]
        public void ABcuThatFallsSilentIsClearedWhileAnotherStillSends()
        {
            App.UseAdapter(0);
            // Builds two Bms entries straight from the profile, without a form, and refreshes them
            // by hand.
            new CreateProfile().GetMonitorDict(1, 0, out var bmsList);
            var data = new byte[] { 0x02, 0x08, 0, 0, 0, 0, 0, 0 };
            // Same payload (0x0208, which is 52.0 V) from two sources; only the id's last byte
            // differs, and it selects the BCU.
            var both = new[] { new CanStruct { Id = 0x18FF1000, Data = data }, new CanStruct { Id = 0x18FF1001, Data = data } };
            bmsList.ForEach(p => p.Refresh(both));
            Assert.Equal("52.0", bmsList[1].Data[0].Value);
            // Backdates BCU1's last-data time by four seconds, which this test shows is enough to
            // count as silent.
            typeof(Bms).GetField("_dtHaveData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(bmsList[1], DateTime.Now.AddSeconds(-4));
            bmsList.ForEach(p => p.Refresh(new[] { both[0] }));
            Assert.Equal("52.0", bmsList[0].Data[0].Value);
            // BCU1 resets to "0" while BCU0, still in the batch, keeps its value.
            Assert.Equal("0", bmsList[1].Data[0].Value);
        }
    }
}

/*
 * Drives the main form through the App helper: fills a debug group's grid, clicks its buttons, and
 * checks the log, the message boxes and the bytes App.Peek returns. Each test builds its own App
 * and disposes it. The history test waits for the asynchronous read to report its end.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace LightMonitor.Tests
{
    public class DebugTests
    {
        [Fact]
        public void AParameterGroupWritesItsValuesAndReadsThemBack()
        {
            using (var app = new App())
            {
                var group = app.Form.Debugs["ProtectParam1"];
                // ToList forces the Select to run, so its lambda sets one cell per row.
                new[] { "3650", "3700", "2800", "2500" }.Select((v, i) => group.dataGridView1.Rows[i].Cells[1].Value = v).ToList();
                App.Click(group.buttonWrite);
                Assert.Contains("Write ProtectParam1 succeeded", app.Log);
                // Each value is written as a 16-bit big-endian number: 3650 is 0x0E42 and 2500 is
                // 0x09C4.
                Assert.Equal(new byte[] { 0x0E, 0x42, 0x0E, 0x74, 0x0A, 0xF0, 0x09, 0xC4 }, App.Peek(0x87, 0x180, 8));

                App.Put(0x87, 0x180, 0x0D, 0x48, 0x0D, 0xAC, 0x0B, 0xB8, 0x09, 0x60);
                App.Click(group.buttonRead);
                Assert.Contains("Read ProtectParam1 succeeded", app.Log);
                // Values read back decode the same way, 0x0D48 to 3400 and 0x0960 to 2400, and the
                // cells hold them as strings.
                Assert.Equal(new object[] { "3400", "3500", "3000", "2400" }, Enumerable.Range(0, 4).Select(i => group.dataGridView1.Rows[i].Cells[1].Value));

                // A value that does not pack sends nothing: a number, or a date as ProductInfo shows it
                // before it is read.
                group.dataGridView1.Rows[1].Cells[1].Value = "abc";
                App.Click(group.buttonWrite);
                Assert.Contains("Data input error", app.Boxes);
                Assert.Contains("Write ProtectParam1 failed", app.Log);
                Assert.Equal(new byte[] { 0x0D, 0x48, 0x0D, 0xAC, 0x0B, 0xB8, 0x09, 0x60 }, App.Peek(0x87, 0x180, 8));
                App.Click(app.Form.Debugs["ProductInfo"].buttonWrite);
                Assert.Contains("Write ProductInfo failed", app.Log);
            }
        }

        [Fact]
        public void ASingleCommandIsSentOnlyForTheEntriesSetToOne()
        {
            using (var app = new App())
            {
                var group = app.Form.Debugs["Command"];
                // Only the first entry, Relay Reset, is set to 1.
                group.dataGridView1.Rows[0].Cells[1].Value = "1";
                App.Click(group.buttonWrite);
                Assert.Contains("Relay Reset succeeded", app.Log);
                Assert.DoesNotContain("Fault Clear", app.Log);
            }
        }

        [Fact]
        public void IoControlSendsTheGroupsValuesInOneFrame()
        {
            using (var app = new App())
            {
                var group = app.Form.Debugs["IoControl"];
                new[] { "1", "0", "1" }.Select((v, i) => group.dataGridView1.Rows[i].Cells[1].Value = v).ToList();
                App.Click(group.buttonWrite);
                Assert.Contains("IO control succeeded", app.Log);
            }
        }

        [Fact]
        public void CalibrationShowsTheGainAndOffsetTheBmsReturns()
        {
            using (var app = new App())
            {
                var calib = app.Form.Calibs[0];
                App.Get<TextBox>(calib, "textBoxValue").Text = "1000";
                App.Click(App.Get<Button>(calib, "buttonName"));
                Assert.Contains("Voltage Calib calibration succeeded: gain 100.0, offset 0.00", app.Log);
            }
        }

        [Fact]
        public void HistoryReadAddsOneRowPerRecord()
        {
            using (var app = new App())
            {
                App.Put(0x8C, 0x2780, 0, 0, 0, 1, 0, 0);
                for (var i = 0; i < 8; i++)
                {
                    // 2024/5/6 12:30:i, event 0x010i, 52.0 V, 1.5 A, 85.0 %
                    var time = (24u << 26) | (5u << 22) | (6u << 17) | (12u << 12) | (30u << 6) | (uint)i;
                    // Records are 128 bytes apart from 0x2800. Each holds the time big-endian,
                    // then the event bytes 1 and i, then three big-endian numbers in tenths:
                    // 0x0208 is 520 for 52.0 V, 15 is 1.5 A, and 0x0352 is 850 for 85.0 %.
                    App.Put(0x8C, 0x2800 + i * 128, (byte)(time >> 24), (byte)(time >> 16), (byte)(time >> 8), (byte)time,
                        1, (byte)i, 0x02, 0x08, 0, 15, 0x03, 0x52);
                }
                var history = app.Form.History;
                // Reading Handle creates the window handle; without it OnHistory drops every
                // record.
                Assert.NotEqual(IntPtr.Zero, history.Handle);
                App.Click(history.buttonRead);
                Assert.True(app.WaitFor(() => history.labelStatus.Text == "Read finished", 20000));
                var rows = history.dataGridView1.Rows.Cast<DataGridViewRow>().ToList();
                Assert.Equal(8, rows.Count);
                // The values are sorted before comparing, so row order does not matter.
                Assert.Equal(Enumerable.Range(0, 8).Select(i => $"010{i}"), rows.Select(r => (string)r.Cells[1].Value).OrderBy(p => p));
                // The time prints without leading zeros, so second 3 shows as 12:30:3.
                Assert.Equal(new object[] { "2024/5/6 12:30:3", "0103", "52.0", "1.5", "85.0" },
                    rows.First(r => (string)r.Cells[1].Value == "0103").Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            }
        }
    }
}

/*
 * Runs firmware upgrades against the simulated BMS using a seeded random 1000-byte image. One test
 * starts the upgrade page once for each radio choice and checks which upgrader it picked and that
 * it finished. The other corrupts one package and expects the upgrade to fail at the end-command
 * CRC check, with the step named.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BmsUpgrade;
using Xunit;

namespace LightMonitor.Tests
{
    public class UpgradeTests
    {
        private static string Image()
        {
            var image = new byte[1000];
            // Seed 1 gives the same image on every run.
            new Random(1).NextBytes(image);
            var path = Path.Combine(App.Dir, "firmware.bin");
            File.WriteAllBytes(path, image);
            return path;
        }

        [Fact]
        public void TheUpgradePageUpgradesTheBcuAndTheBmu()
        {
            using (var app = new App())
            {
                var form = app.Form;
                form.textBoxFile.Text = Image();
                foreach (var bmu in new[] { false, true })
                {
                    form.radioBmu.Checked = bmu;
                    form.textBoxUpgradeLog.Clear();
                    App.Click(form.buttonStart);
                    // Upgrades run as a task; the button re-enables only after the task ends.
                    Assert.True(app.WaitFor(() => form.UpgradeTask.IsCompleted && form.buttonStart.Enabled, 30000));
                    // Unchecked selects ProtocolMBmu and checked selects ProtocolSBmu.
                    Assert.IsType(bmu ? typeof(ProtocolSBmu) : typeof(ProtocolMBmu), form.Upgrader);
                    Assert.Contains("upgrade succeeded!", form.textBoxUpgradeLog.Text);
                    Assert.Equal(100, form.progressUpgrade.Value);
                }
            }
        }

        [Fact]
        public void ATransferTheBmsRefusesFailsNamingTheStep()
        {
            using (var app = new App())
            {
                // Stops monitoring so its requests don't share the bus with the upgrade.
                app.Form.Os.Stop();
                var image = new FileHelper(Image());
                // Flips one byte of the second package, so the file CRC no longer matches.
                image.PackageData[1][0] ^= 0xFF;
                var info = new List<string>();
                var upgrader = new ProtocolMBmu { Driver = app.Form.Protocol._driver.CAN, SendInfo = info.Add };
                var error = Assert.Throws<Exception>(() => upgrader.Upgrade(image));
                Assert.Equal("Upgrade error: End Cmd error", error.Message);
                Assert.Contains("End Cmd File CRC32 error!", info);
                Assert.Contains("upgrade fail!", info);
            }
        }
    }
}

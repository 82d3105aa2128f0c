/*
 * Drives the SOC and custom pages by clicking their buttons, then reads the simulated BMS memory
 * to see what each write changed. Regions are zeroed or seeded first so that only the tested write
 * can explain the bytes checked.
 */
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace LightMonitor.Tests
{
    public class SocCustomTests
    {
        [Fact]
        public void SocPageClearsAndSetsThroughTwoPhaseWrites()
        {
            using (var app = new App())
            {
                App.Put(0x88, 0, new byte[8]);
                App.Get<TextBox>(app.Form.Soc, "textBoxRSOC").Text = "55.5";
                App.Click(App.Get<Button>(app.Form.Soc, "buttonSetRSOC"));
                // 55.5 × 10 is 555 = 0x022B, stored high byte first at offset 2.
                Assert.Equal(new byte[] { 0x02, 0x2B }, App.Peek(0x88, 2, 2));
                App.Click(App.Get<Button>(app.Form.Soc, "buttonClearAllSOC"));
                Assert.Equal(new byte[] { 0x00, 0xFF }, App.Peek(0x88, 0, 2));
            }
        }

        [Fact]
        public void CustomPageWritesTheBarcodeFieldsAndTheCycleCount()
        {
            using (var app = new App())
            {
                App.Put(0x8B, 0, new byte[80]);
                // A 24-character barcode; the checks below show which of its parts land in which
                // bytes.
                App.Get<TextBox>(app.Form.Custom, "textBoxBarcode").Text = "ABCDEFGHIJKL2405060123XY";
                App.Click(App.Get<Button>(app.Form.Custom, "buttonBarcode"));
                Assert.Contains("Set Barcode Succeed", app.Boxes);
                // The digits 240506 come back as the bytes 24, 5, 6, and 0123 as the two bytes
                // 0x01, 0x23.
                Assert.Equal(new byte[] { 24, 5, 6, 0, 0, 0, 0x01, 0x23 }, App.Peek(0x8B, 0, 8));
                Assert.Equal(new byte[] { 0, 16, 0, 0x02, 0x9D, 0x02, 0x00 }, App.Peek(0x8B, 20, 7));
                Assert.Equal("Telletec", Encoding.ASCII.GetString(App.Peek(0x8B, 27, 8)));
                Assert.Equal("ABCDEFGHIJKL2405060123XY", Encoding.ASCII.GetString(App.Peek(0x8B, 43, 24)));

                // Seeds offset 6 with 0x55 to check that setting the cycle count keeps its
                // neighbour.
                App.Put(0x80, 4, 0, 0, 0x55);
                App.Get<TextBox>(app.Form.Custom, "textBoxCycleNum").Text = "300";
                App.Click(App.Get<Button>(app.Form.Custom, "buttonSetCycleCount"));
                Assert.Contains("Set CycleNum Succeed", app.Boxes);
                // 0x55 survives at offset 6, and 300 = 0x012C ends the block high byte first.
                Assert.Equal(new byte[] { 0x02, 0x80, 0x55, 0, 0, 0x01, 0x2C }, App.Peek(0x80, 4, 7));
            }
        }
    }
}

/*
 * Checks RS485Basic over a real serial line, made from a pair of linked pseudo-terminals created
 * by socat. Also checks RemoteModel's command layout and how it reads the status of a reply. The
 * serial test needs socat and /tmp, so it needs a Unix-like system.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using BmsUpgrade;
using Xunit;

namespace LightMonitor.Tests
{
    public class BmsUpgradeTests
    {
        [Fact]
        public void Rs485BasicWritesAndReadsThroughASerialLine()
        {
            // Stale links are removed first so the wait below sees only links that this socat run
            // creates.
            File.Delete("/tmp/lm-rs485-a");
            File.Delete("/tmp/lm-rs485-b");
            var socat = Process.Start(new ProcessStartInfo("socat", "pty,rawer,link=/tmp/lm-rs485-a pty,rawer,link=/tmp/lm-rs485-b") { UseShellExecute = false });
            try
            {
                Assert.True(SpinWait.SpinUntil(() => File.Exists("/tmp/lm-rs485-a") && File.Exists("/tmp/lm-rs485-b"), 5000));
                // Opens one end at 19200 baud, 8 data bits, no parity and one stop bit; the test
                // plays the device on the other end.
                var port = RS485Basic.GetRs485Basic(19200, "/tmp/lm-rs485-a", 8, Parity.None, StopBits.One);
                Assert.True(port.Open());
                using (var peerIn = new FileStream("/tmp/lm-rs485-b", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var peer = new FileStream("/tmp/lm-rs485-b", FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    Assert.True(port.Write(new byte[] { 0x01, 0x03, 0x00 }));
                    var sent = new byte[3];
                    Assert.Equal(3, peerIn.Read(sent, 0, 3));
                    Assert.Equal(new byte[] { 0x01, 0x03, 0x00 }, sent);
                    peer.Write(new byte[] { 0x01, 0x03, 0x02, 0x12, 0x34 }, 0, 5);
                    peer.Flush();
                    var data = new byte[0];
                    // data is replaced through ref by the five bytes read.
                    Assert.True(port.Read(5, ref data));
                    Assert.Equal(new byte[] { 0x01, 0x03, 0x02, 0x12, 0x34 }, data);
                }
                port.Close();
                // After Close, Write reports false rather than throwing.
                Assert.False(port.Write(new byte[] { 1 }));
            }
            finally
            {
                socat.Kill();
            }
        }

        [Fact]
        public void CheckReceiveNamesTheStatusOfAReplyToItsCommand()
        {
            var model = new RemoteModel(0x1801F401, 0x05, new byte[] { 0x12, 0x34 }, "probe");
            // SendBytes is the command byte, then the payload, padded with zeros to eight bytes.
            Assert.Equal(new byte[] { 0x05, 0x12, 0x34, 0, 0, 0, 0, 0 }, model.SendBytes);
            // A reply whose first byte is not the command is rejected. Otherwise its second byte
            // gives the status: 1 is OK, 5 is finished, and any other value is reported with its
            // number.
            Assert.Equal("Cmd Error!", model.CheckReceive(new byte[] { 0x06, 0x01 }));
            Assert.Equal("OK", model.CheckReceive(new byte[] { 0x05, 0x01 }));
            Assert.Equal("Update finished!", model.CheckReceive(new byte[] { 0x05, 0x05 }));
            Assert.Equal("Error:return status:09", model.CheckReceive(new byte[] { 0x05, 0x09 }));
            Assert.Equal(new byte[] { 0x05, 0x09 }, model.ValidBytes);
        }
    }
}

/*
 * Runs the same request and broadcast traffic through each CAN adapter that App.UseAdapter can
 * select, against the simulated BMS, and checks ZlgCan's repeated Open calls. Both tests share the
 * static simulated bus, so each one closes its adapter and waits for it to report closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BmsUpgrade;
using LightMonitor.DataControl;
using Xunit;

namespace LightMonitor.Tests
{
    public class AdapterTests
    {
        [Theory]
        [InlineData(0, typeof(Pcan))]
        [InlineData(1, typeof(ZlgCan))]
        public void TheConfiguredAdapterCarriesRequestsAnswersAndBroadcasts(int deviceTypeNum, Type adapter)
        {
            App.UseAdapter(deviceTypeNum);
            var protocol = new ParsedProtocol();
            protocol.InitCan();
            Assert.IsType(adapter, protocol._driver.CAN);
            Assert.True(protocol.Open());
            try
            {
                // The simulated BMS answers this frame by echoing bytes 0 and 1, adding 0x01, then
                // bytes 2 and 3. The reply ID has 0x0020 added to its upper half, so 0x18710000
                // gives 0x18910000.
                Assert.True(protocol._driver.Write(new CanStruct { Id = 0x18710000, Data = new byte[] { 0x30, 0, 5, 6, 0, 0, 0, 0 } }));
                var seen = new List<CanStruct>();
                var end = DateTime.Now.AddSeconds(3);
                // Requiring two 0x18FF1000 frames shows that periodic frames keep arriving, not
                // just one.
                while (DateTime.Now < end && !(seen.Any(p => p.Id == 0x18910000) && seen.Count(p => p.Id == 0x18FF1000) > 1))
                {
                    seen.AddRange(protocol.ReadCanStructs());
                    Thread.Sleep(20);
                }
                Assert.Equal(new byte[] { 0x30, 0, 1, 5, 6, 0, 0, 0 }, seen.First(p => p.Id == 0x18910000).Data);
                Assert.Equal(new byte[] { 2, 8, 0xFF, 0x83, 3, 0x52, 3, 0x20 }, seen.First(p => p.Id == 0x18FF1000).Data);
            }
            finally
            {
                protocol.Close();
                var zlg = protocol._driver.CAN as ZlgCan;
                SpinWait.SpinUntil(() => zlg == null || !zlg.IsOpen, 2000);
            }
        }

        [Fact]
        public void ZlgCanOpensFromItsArgumentsAndAgainAfterASecondOpenClosedIt()
        {
            var zlg = new ZlgCan();
            Assert.True(zlg.Open(Device.VCI_USBCAN2, 0, 0, Baud.BaudRate_500K));
            // A second Open on the open adapter returns true but leaves it closed; the third call
            // reopens it.
            Assert.True(zlg.Open());
            Assert.False(zlg.IsOpen);
            Assert.True(zlg.Open());
            try
            {
                Assert.True(zlg.Write(new CanStruct { Id = 0x18710000, Data = new byte[8] }));
            }
            finally
            {
                zlg.Close();
                SpinWait.SpinUntil(() => !zlg.IsOpen, 2000);
                // The written frame draws a reply, which is dropped here so it cannot reach a
                // later test.
                Stubs.SimulatedBms.ClearReceived();
            }
        }
    }
}

/*
 * Links the static Protocol to a TcpListener on loopback and plays the far side with the accepted
 * TcpClient. Packets that Protocol raises through PacketArrived are queued in a
 * BlockingCollection, which the tests wait on with timeouts. Each test must call Link before
 * Write, Read or Next, and Dispose unhooks the handler and closes the socket. ProtocolStateTests
 * needs no link: it checks Protocol's static detector-type and group tables.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace VirtualPanelLib.Tests
{
    /// <summary>
    /// Protocol against a far side of the test's own on 127.0.0.1.
    /// </summary>
    public class ProtocolTests : IDisposable
    {
        /// <summary>
        /// Events may be raised off the test thread, so a blocking queue is used and waited on with
        /// a timeout.
        /// </summary>
        private readonly BlockingCollection<List<byte>> arrived = new BlockingCollection<List<byte>>();
        private TcpClient farSide;

        public ProtocolTests()
        {
            // xunit makes a fresh instance per test, so each test has its own queue. Dispose
            // removes an equal delegate, so later tests don't feed this one.
            Protocol.PacketArrived += this.arrived.Add;
        }

        public void Dispose()
        {
            Protocol.PacketArrived -= this.arrived.Add;
            this.farSide.Close();
        }

        [Fact]
        public void AnAskLeavesAsOneWellFormedPacket()
        {
            this.Link();

            Protocol.SendAskDetectorName(5, 2);

            // Nine bytes, the same as the length byte expected in the header.
            byte[] packet = this.Read(9);
            Assert.Equal(new byte[] { Protocol.STX, 9, Protocol.ADDRESS, 0, (byte)PanelCode.CODE_CP_DET_NAME, 0, 5, 2 }, packet.Take(8));
            // All nine bytes, checksum included, must sum to a multiple of 256: if the first eight
            // summed to 300 (44 mod 256), the checksum would be 212.
            Assert.Equal(0, packet.Sum(b => b) % 256);
        }

        [Fact]
        public void PacketsAreCutFromTheStreamWhole()
        {
            this.Link();
            byte[] time = Protocol.BuildPacket(1, PanelCode.CODE_CP_TIME, 26, 12, 14, 8, 30, 0);
            byte[] language = Protocol.BuildPacket(1, PanelCode.CODE_CP_LANGUAGE, 3);

            // Two packets in one write: the reader must split them by their length byte, not treat
            // one read as one packet.
            this.Write(time.Concat(language).ToArray());
            Assert.Equal(time, this.Next());
            Assert.Equal(language, this.Next());

            // One packet in two writes, 5 bytes and then the rest, with NoDelay and a pause so
            // they likely land in separate reads; the head must be held until the tail comes.
            this.Write(time.Take(5).ToArray());
            Thread.Sleep(100);
            this.Write(time.Skip(5).ToArray());
            Assert.Equal(time, this.Next());
            this.AssertNoMore();
        }

        [Fact]
        public void APacketWithABadChecksumIsDroppedAndTheNextArrives()
        {
            this.Link();
            byte[] bad = Protocol.BuildPacket(1, PanelCode.CODE_CP_LANGUAGE, 1);
            // Bumping the last byte breaks the sum but keeps the length, so framing still finds
            // where the good packet starts.
            bad[bad.Length - 1]++;
            byte[] good = Protocol.BuildPacket(1, PanelCode.CODE_CP_LANGUAGE, 2);

            this.Write(bad.Concat(good).ToArray());

            Assert.Equal(good, this.Next());
            this.AssertNoMore();
        }

        [Fact]
        public void PacketsArriveThroughTheContextCurrentAtConnect()
        {
            CountingContext context = new CountingContext();
            this.Link(context);

            this.Write(Protocol.BuildPacket(1, PanelCode.CODE_CP_OK));

            Assert.NotNull(this.Next());
            // Exactly one Post: delivery went through the context current during Connect, even
            // though Link restored the previous one straight after.
            Assert.Equal(1, context.Posts);
        }

        /// <summary>
        /// Connects with the given context current; none by default, since xunit's own posts to the
        /// thread pool in no fixed order.
        /// </summary>
        private void Link(SynchronizationContext context = null)
        {
            // Port 0 lets the system choose a free port, read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SynchronizationContext before = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Protocol.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            }
            finally
            {
                // Restored in finally so a failing Connect cannot leave the test context current
                // on this thread.
                SynchronizationContext.SetSynchronizationContext(before);
            }
            // Accepted after Connect returns; the connection waits in the listener's backlog, so
            // this blocking call does not hang.
            this.farSide = listener.AcceptTcpClient();
            this.farSide.NoDelay = true;
            // A missing reply fails Read after 5 s instead of hanging the test run.
            this.farSide.GetStream().ReadTimeout = 5000;
            listener.Stop();
        }

        private void Write(byte[] bytes)
        {
            this.farSide.GetStream().Write(bytes, 0, bytes.Length);
        }

        private byte[] Read(int count)
        {
            byte[] bytes = new byte[count];
            // A stream Read may return fewer bytes than asked, so it loops until count bytes are
            // in.
            for (int done = 0; done < count;)
            {
                done += this.farSide.GetStream().Read(bytes, done, count - done);
            }
            return bytes;
        }

        private List<byte> Next()
        {
            List<byte> packet;
            Assert.True(this.arrived.TryTake(out packet, 5000), "no packet arrived");
            return packet;
        }

        private void AssertNoMore()
        {
            List<byte> packet;
            // 200 ms without a packet counts as none.
            Assert.False(this.arrived.TryTake(out packet, 200), "an extra packet arrived");
        }

        private class CountingContext : SynchronizationContext
        {
            public int Posts;

            public override void Post(SendOrPostCallback callback, object state)
            {
                // Interlocked, since Post may run on Protocol's receiving thread while the test
                // reads Posts.
                Interlocked.Increment(ref this.Posts);
                // The base Post queues the callback to the thread pool, so the event still fires.
                base.Post(callback, state);
            }
        }
    }

    /// <summary>
    /// These change Protocol's static state and rely on parallel tests being disabled for the
    /// assembly.
    /// </summary>
    public class ProtocolStateTests
    {
        [Fact]
        public void GetDetectorTypeKeyGivesBackTheTypeOfEachText()
        {
            // Each culture rebuilds the list in its language. Every text must then map back to its
            // enum value, so texts must differ within a culture.
            foreach (string culture in new[] { "en", "nl", "fr" })
            {
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(culture);
                Protocol.FillDetectorTypeList();

                foreach (KeyValuePair<DetectorDevice, string> type in Protocol.DetectorDeviceTypes)
                {
                    Assert.Equal((byte)type.Key, Protocol.GetDetectorTypeKey(type.Value));
                }
            }
        }

        [Fact]
        public void AnyGroupInAlarmLooksAtEveryGroup()
        {
            // Every group is cleared first, so alarms left by earlier code cannot make the false
            // check pass or fail.
            foreach (GroupStatus group in Protocol.Groups)
            {
                group.Alarm = false;
            }
            Assert.False(Protocol.AnyGroupInAlarm());

            // Index 63 shows the scan reaches the high groups, not just the first. It is reset
            // afterwards so the shared state is left clear.
            Protocol.Groups[63].Alarm = true;
            Assert.True(Protocol.AnyGroupInAlarm());
            Protocol.Groups[63].Alarm = false;
        }
    }
}

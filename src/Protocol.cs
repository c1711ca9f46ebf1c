// The console's link to the panel: TCP, one packet per message, both ways.
//
// Framing of every packet:
//   byte 0      STX (0x02)
//   byte 1      length of the whole packet, checksum included: 7..255
//   byte 2      ADDRESS, the console's bus address (the panel answers with it)
//   byte 3      0, reserved
//   byte 4      the code (PanelCode)
//   byte 5      0, reserved
//   bytes 6..   the data, laid out per code (see PanelCode)
//   last byte   checksum: the two's complement of the sum of all bytes before it, so that all
//               bytes of a packet add up to 0 (mod 256)
//
// A reader thread cuts packets from the stream. One that does not start with STX, has a length
// below 7 or a wrong checksum is reported through GeneralFunctions.ReportCommError and dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VirtualPanelLib
{
    public static class Protocol
    {
        #region Framing

        /// <summary>
        /// Start byte of every packet.
        /// </summary>
        public const byte STX = 0x02;

        /// <summary>
        /// Offset of the data in a packet.
        /// </summary>
        public const int DataOffset = 6;

        /// <summary>
        /// Header and checksum, a packet without data.
        /// </summary>
        private const int MinLength = DataOffset + 1;

        /// <summary>
        /// Builds one packet for the address and code around the data.
        /// </summary>
        public static byte[] BuildPacket(byte address, PanelCode code, params byte[] data)
        {
            byte[] packet = new byte[MinLength + data.Length];
            packet[0] = STX;
            packet[1] = (byte)packet.Length;
            packet[2] = address;
            packet[4] = (byte)code;
            data.CopyTo(packet, DataOffset);
            packet[packet.Length - 1] = Checksum(packet, packet.Length - 1);
            return packet;
        }

        /// <summary>
        /// Reads from the link until it closes, handing on each good packet whole.
        /// </summary>
        public static void ReadPackets(Stream link, PacketArrivedDelegate arrived)
        {
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[256];
            try
            {
                int count;
                while ((count = link.Read(chunk, 0, chunk.Length)) > 0)
                {
                    buffer.AddRange(chunk.Take(count));
                    List<byte> packet;
                    while ((packet = CutPacket(buffer)) != null)
                    {
                        arrived(packet);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Takes the next good packet, whole, from the front of the received bytes. Bad packets and
        /// stray bytes before a start byte are reported and dropped. Returns null when the buffer
        /// holds no complete packet yet.
        /// </summary>
        private static List<byte> CutPacket(List<byte> buffer)
        {
            while (buffer.Count > 0)
            {
                if (buffer[0] != STX)
                {
                    int stray = buffer.IndexOf(STX);
                    if (stray < 0)
                    {
                        stray = buffer.Count;
                    }
                    GeneralFunctions.ReportCommError("no start byte", buffer.GetRange(0, stray).ToArray());
                    buffer.RemoveRange(0, stray);
                    continue;
                }
                if (buffer.Count < 2)
                {
                    return null;
                }
                int length = buffer[1];
                if (length < MinLength)
                {
                    GeneralFunctions.ReportCommError("bad length", buffer.GetRange(0, 2).ToArray());
                    buffer.RemoveAt(0);
                    continue;
                }
                if (buffer.Count < length)
                {
                    return null;
                }
                List<byte> packet = buffer.GetRange(0, length);
                buffer.RemoveRange(0, length);
                if (Checksum(packet, length - 1) == packet[length - 1])
                {
                    return packet;
                }
                GeneralFunctions.ReportCommError("bad checksum", packet.ToArray());
            }
            return null;
        }

        private static byte Checksum(IList<byte> packet, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += packet[i];
            }
            return (byte)-sum;
        }

        #endregion

        #region Link

        /// <summary>
        /// Raised with each good packet from the panel, header included, through the
        /// SynchronizationContext that was current at Connect, or on the reader thread when there
        /// was none.
        /// </summary>
        public static event PacketArrivedDelegate PacketArrived;

        private static readonly object sendLock = new object();
        private static TcpClient client;
        private static NetworkStream stream;

        /// <summary>
        /// Opens the link to the panel at host and port, in place of any link before it, and starts
        /// reading packets from it.
        /// </summary>
        public static void Connect(string host, int port)
        {
            TcpClient newClient = new TcpClient();
            newClient.Connect(host, port);
            NetworkStream newStream = newClient.GetStream();
            SynchronizationContext context = SynchronizationContext.Current;
            lock (sendLock)
            {
                if (client != null)
                {
                    client.Close();
                }
                client = newClient;
                stream = newStream;
            }
            Thread reader = new Thread(() => ReadPackets(newStream, packet =>
            {
                if (context != null)
                {
                    context.Post(state => RaisePacketArrived(packet), null);
                }
                else
                {
                    RaisePacketArrived(packet);
                }
            }));
            reader.IsBackground = true;
            reader.Start();
        }

        private static void RaisePacketArrived(List<byte> packet)
        {
            PacketArrivedDelegate handler = PacketArrived;
            if (handler != null)
            {
                handler(packet);
            }
        }

        /// <summary>
        /// Builds one packet from ADDRESS, the code and the data, reports it and writes it. Nothing
        /// is written before Connect; a failed write is reported.
        /// </summary>
        private static void Send(PanelCode code, params byte[] data)
        {
            byte[] packet = BuildPacket(ADDRESS, code, data);
            GeneralFunctions.ReportOutgoing(code.ToString(), packet);
            lock (sendLock)
            {
                if (stream == null)
                {
                    return;
                }
                try
                {
                    stream.Write(packet, 0, packet.Length);
                }
                catch (IOException)
                {
                    GeneralFunctions.ReportCommError("write failed", packet);
                }
            }
        }

        /// <summary>
        /// The text as length ASCII bytes, cut off or padded with NUL.
        /// </summary>
        internal static byte[] Text(string text, int length)
        {
            byte[] bytes = new byte[length];
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, length), bytes, 0);
            return bytes;
        }

        internal static byte Flag(bool on)
        {
            return on ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// The time as year (two digits), month, day, hour, minute and second.
        /// </summary>
        internal static byte[] TimeBytes(DateTime time)
        {
            return new[] { (byte)(time.Year % 100), (byte)time.Month, (byte)time.Day, (byte)time.Hour, (byte)time.Minute, (byte)time.Second };
        }

        #endregion

        #region Panel state

        /// <summary>
        /// The console's bus address: byte 2 of what it sends, and of the packets it acknowledges.
        /// </summary>
        public static byte ADDRESS = 0x01;
        /// <summary>
        /// Set once the first packet has arrived; that one is acknowledged whatever its address.
        /// </summary>
        public static bool FirstPacketSend;
        public static byte CurrentCentralId;
        public static string CurrentCentralName = string.Empty;
        public static byte Slave1;
        public static byte Slave2;
        public static byte Slave3;
        public static bool BackBeep;

        /// <summary>
        /// The 64 groups: group n is Groups[n - 1].
        /// </summary>
        public static readonly GroupStatus[] Groups = Enumerable.Range(0, 64).Select(i => new GroupStatus()).ToArray();

        /// <summary>
        /// Each detector type with its text in the current culture.
        /// </summary>
        public static Dictionary<DetectorDevice, string> DetectorDeviceTypes;

        static Protocol()
        {
            FillDetectorTypeList();
        }

        public static bool AnyGroupInAlarm()
        {
            return Groups.Any(group => group.Alarm);
        }

        /// <summary>
        /// Rebuilds DetectorDeviceTypes for the current culture.
        /// </summary>
        public static void FillDetectorTypeList()
        {
            Dictionary<DetectorDevice, string> types = new Dictionary<DetectorDevice, string>();
            foreach (DetectorDevice device in Enum.GetValues(typeof(DetectorDevice)))
            {
                types[device] = GeneralFunctions.GetUIString(device.ToString());
            }
            DetectorDeviceTypes = types;
        }

        /// <summary>
        /// The type byte of the detector type shown as text.
        /// </summary>
        public static byte GetDetectorTypeKey(string text)
        {
            return (byte)DetectorDeviceTypes.First(type => type.Value == text).Key;
        }

        #endregion

        #region Sends

        public static void SendAcknowledgement(byte[] packet)
        {
            Send(PanelCode.CODE_ACKN, packet[4]);
        }

        public static void SendVirtConsole(bool on)
        {
            Send(PanelCode.CODE_VIRT_CONSOLE, Flag(on));
        }

        public static void SendAskCentralName(byte central)
        {
            Send(PanelCode.CODE_CP_CENTR_NAME, central);
        }

        public static void SendAskZoneName(byte zone)
        {
            Send(PanelCode.CODE_CP_ZONE_NAME, zone);
        }

        public static void SendAskGroupName(byte group)
        {
            Send(PanelCode.CODE_CP_GROUP_NAME, group);
        }

        public static void SendAskDetectorName(byte detector, byte zone)
        {
            Send(PanelCode.CODE_CP_DET_NAME, detector, zone);
        }

        public static void SendAskDetectorZoneName(byte detector, byte zone)
        {
            Send(PanelCode.CODE_CP_DET_ZONE_NAME, detector, zone);
        }

        public static void SendAskServiceTestState(byte detector, byte zone)
        {
            Send(PanelCode.CODE_CP_ST_STATE, detector, zone);
        }

        public static void SendAskGroupItem(LogbookItinerary itinerary, byte group)
        {
            Send(PanelCode.CODE_GROUP_ITEM, (byte)itinerary, group);
        }

        public static void SendAskNextPreviousDetectorST(byte detector, byte zone, DetectorShiftState shift)
        {
            Send(PanelCode.CODE_CP_NP_DET_ST, detector, zone, (byte)shift);
        }

        /// <summary>
        /// Service On puts in service, Off out of service; Test On puts in test. Detector 0 means
        /// the whole zone or group.
        /// </summary>
        public static void SendServiceTestState(DGZitem item, TestOrServiceItem testOrService, OnOff state, byte detector, byte zoneOrGroup)
        {
            Send(PanelCode.CODE_SERVICE_TEST, (byte)item, (byte)testOrService, (byte)state, detector, zoneOrGroup);
        }

        public static void SendSetDetectorInTest(byte on, byte zone)
        {
            Send(PanelCode.CODE_DETECTOR_IN_TEST, on, zone);
        }

        public static void SendAskZoneAnalogueValue(byte zone)
        {
            Send(PanelCode.CODE_CP_ZONE_ANVAL, zone);
        }

        public static void SendAskLogbookItem(LogbookItinerary itinerary, LogbookSelection selection)
        {
            Send(PanelCode.CODE_CP_LOG_ITEM, (byte)itinerary, (byte)selection);
        }

        public static void SendAskTime()
        {
            Send(PanelCode.CODE_CP_TIME);
        }

        public static void SendNewTime(DateTime date)
        {
            Send(PanelCode.CODE_NEW_TIME, TimeBytes(date));
        }

        public static void SendAskEvacDirect()
        {
            Send(PanelCode.CODE_CP_EVAC_DIRECT);
        }

        public static void SendSetEvacDirectTime(byte hours, byte minutes)
        {
            Send(PanelCode.CODE_SET_EVAC_DIRECT, hours, minutes);
        }

        public static void SendAskVersion()
        {
            Send(PanelCode.CODE_CP_CVERSION);
        }

        public static void SendVersion()
        {
            Send(PanelCode.CODE_VERSION, (byte)VirtualPanel.VersionNumberMajor, (byte)VirtualPanel.VersionNumberMinor);
        }

        public static void SendAskPeriferals(PeriferalType type)
        {
            Send(PanelCode.CODE_CP_PERIPH, (byte)type);
        }

        public static void SendAskTokenControlStatus()
        {
            Send(PanelCode.CODE_CP_TKN_CNTRL_STAT);
        }

        public static void SendSetTokenControlStatus(bool on)
        {
            Send(PanelCode.CODE_SET_TKN_CNTRL, Flag(on));
        }

        public static void SendAskAccessCode(AccessLevels level)
        {
            Send(level == AccessLevels.Techn ? PanelCode.CODE_CP_ACCESS_CODE : PanelCode.CODE_CP_ACCESS_CODE_NIV1);
        }

        public static void SendSetAccessCode(string code, AccessLevels level)
        {
            Send(PanelCode.CODE_SET_ACCESS_CODE, new[] { (byte)level }.Concat(Text(code, 6)).ToArray());
        }

        public static void SendSetLanguage(WeldeNixLanguage language)
        {
            Send(PanelCode.CODE_SET_LANGUAGE, (byte)language);
        }

        public static void SendSetDetectorName(byte detector, byte zone, string name)
        {
            Send(PanelCode.CODE_SET_DET_NAME, new[] { detector, zone }.Concat(Text(name, 50)).ToArray());
        }

        public static void SendSetDetectorType(byte detector, byte zone, byte type)
        {
            Send(PanelCode.CODE_SET_DET_TYPE, detector, zone, type);
        }

        public static void SendAskRelaisState(byte board)
        {
            Send(PanelCode.CODE_CP_RELAIS_STATE, board);
        }

        public static void SendSilence(bool withAccess)
        {
            Send(PanelCode.CODE_SILENCE, Flag(withAccess));
        }

        public static void SendReset()
        {
            Send(PanelCode.CODE_RESET);
        }

        public static void SendEvacDelay()
        {
            Send(PanelCode.CODE_EVAC_DELAY);
        }

        public static void SendEvacuationStatus(bool on)
        {
            Send(PanelCode.CODE_EVACUATION, Flag(on));
        }

        public static void SendSireneService()
        {
            Send(PanelCode.CODE_SIRENE_SERVICE);
        }

        public static void SendTechnicianMode(TechnicianMode mode)
        {
            Send(PanelCode.CODE_TECHNICIAN_MODE, (byte)mode);
        }

        #endregion
    }
}

// Stand-in panel (a device that isn't here): a small state of its own, its answers to the
// console's requests (../shared/panel.md, PanelCode) and the reports of the events that a real
// panel raises by itself, typed as commands on its standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VirtualPanelLib;

namespace Panel
{
    /// <summary>
    /// Plays the panel end of the link for one console at a time, from a fixed set of zones, groups
    /// and detectors that it builds at start. Serve stores the console's stream, and
    /// Protocol.ReadPackets hands each good packet to Answer, which switches on byte 4 and writes
    /// replies through Send. Command runs the typed events on the stdin thread, while Tick runs on
    /// a timer thread. All three take the same gate before touching the shared state, and Send
    /// writes nothing while no console is stored. The clock is the machine's time plus clockOffset,
    /// and every state change is appended to the logbook list that WalkLogbook walks by index.
    /// </summary>
    internal class StandInPanel
    {
        private const byte CentralId = 1;
        private const string CentralName = "Stand-in panel";
        private const string Version = "1.0.0";
        /// <summary>
        /// Answered in place of a detector or logbook item when there is none that way.
        /// </summary>
        private const byte NoneThatWay = 127;

        /// <summary>
        /// Guards the state and the link: console requests and typed commands come from two threads.
        /// </summary>
        private readonly object gate = new object();

        private readonly SortedDictionary<byte, Zone> zones = new SortedDictionary<byte, Zone>();
        private readonly SortedDictionary<byte, Group> groups = new SortedDictionary<byte, Group>();
        private readonly List<LogEntry> logbook = new List<LogEntry>();
        private readonly HashSet<byte> zoneFaults = new HashSet<byte>();
        private readonly HashSet<Generalfault> generalFaults = new HashSet<Generalfault>();
        private readonly Dictionary<PeriferalType, byte[]> periferals = new Dictionary<PeriferalType, byte[]>();

        private TimeSpan clockOffset;
        /// <summary>
        /// The minute of the clock in the last CODE_CP_TIME sent.
        /// </summary>
        private DateTime sentMinute;
        /// <summary>
        /// Looks once a second whether the minute of the clock has changed.
        /// </summary>
        private readonly Timer minuteTimer;
        private byte evacHours = 24;
        private byte evacMinutes;
        private bool evacDelayOn;
        private bool evacuation;
        private bool sirensOutOfService;
        private bool sirensSounding;
        private bool tokenControl;
        private WeldeNixLanguage language = WeldeNixLanguage.Engels;
        private string userCode = "1111";
        private string technicianCode = "2222";
        /// <summary>
        /// The zone in walk test, 0 for none.
        /// </summary>
        private byte walkTestZone;
        private int logCursor = -1;
        private int groupCursor;

        private Stream console;
        private byte address = Protocol.ADDRESS;

        internal StandInPanel()
        {
            this.AddZone(1, "Ground floor", DetectorType.XP);
            this.AddZone(2, "First floor", DetectorType.XP);
            this.AddZone(4, "Basement", DetectorType.MD);
            this.AddGroup(1, "Offices");
            this.AddGroup(2, "Stairwell");
            this.AddGroup(5, "Technical rooms");
            this.AddDetector(1, 1, "Entrance hall", DetectorDevice.Optical, 1, 23);
            this.AddDetector(1, 2, "Reception", DetectorDevice.Optical, 1, 25);
            this.AddDetector(1, 3, "Main exit", DetectorDevice.MCP, 2, 16);
            this.AddDetector(1, 4, "Kitchen", DetectorDevice.TVC, 0, 20);
            this.AddDetector(2, 1, "Office 101", DetectorDevice.Multi, 1, 24);
            this.AddDetector(2, 2, "Office 102", DetectorDevice.Multi, 1, 22);
            this.AddDetector(2, 3, "Stairs level 1", DetectorDevice.Optical, 2, 26);
            this.AddDetector(4, 1, "Boiler room", DetectorDevice.Thermal90, 5, 18);
            this.AddDetector(4, 2, "Server room", DetectorDevice.Optical, 5, 27);

            this.periferals[PeriferalType.LCD_CP_RP] = Slots(16, 1);
            this.periferals[PeriferalType.REL] = Slots(15, 1, 2);
            this.periferals[PeriferalType.PR] = Slots(8, 1);
            this.periferals[PeriferalType.PSG] = Slots(8, 1);
            this.periferals[PeriferalType.REDUN] = Slots(1);
            this.periferals[PeriferalType.ZONE] = Slots(16, this.zones.Keys.Select(zone => (int)zone).ToArray());
            this.minuteTimer = new Timer(state => this.Tick(), null, 1000, 1000);
        }

        #region Link

        /// <summary>
        /// Serves one console until its link closes.
        /// </summary>
        internal void Serve(Stream link)
        {
            lock (this.gate)
            {
                this.console = link;
            }
            Protocol.ReadPackets(link, packet =>
            {
                lock (this.gate)
                {
                    this.Answer(packet.ToArray());
                }
            });
            lock (this.gate)
            {
                this.console = null;
            }
        }

        private void Send(PanelCode code, params byte[] data)
        {
            if (this.console == null)
            {
                return;
            }
            byte[] packet = Protocol.BuildPacket(this.address, code, data);
            try
            {
                this.console.Write(packet, 0, packet.Length);
            }
            catch (IOException)
            {
            }
        }

        private void Absent(byte number)
        {
            this.Send(PanelCode.CODE_ABSENT, number);
        }

        #endregion

        #region Requests

        private void Answer(byte[] request)
        {
            // In this stub, replies carry whatever address the last request had at byte 2.
            // CODE_CP_START_UPLOAD_BACKUP and CODE_CP_STOP_UPLOAD_BACKUP, which PanelCode gives
            // for changing the console's address, are never sent.
            this.address = request[2];
            Detector detector;
            Zone zone;
            Group group;
            switch ((PanelCode)request[4])
            {
                case PanelCode.CODE_VIRT_CONSOLE:
                    if (request[6] == 1)
                    {
                        this.SendGenInfo();
                        this.Send(PanelCode.CODE_CP_LANGUAGE, (byte)this.language);
                        this.SendTime();
                        this.SendGroupsInUse();
                        this.SendLedState();
                    }
                    break;
                case PanelCode.CODE_CP_CENTR_NAME:
                    if (request[6] == CentralId)
                    {
                        // In this stub, only central 1 has a name; any other central id is
                        // answered CODE_ABSENT.
                        this.Send(PanelCode.CODE_CP_CENTR_NAME, new Fields(27).Put(6, CentralId).Text(7, 20, CentralName).Data);
                    }
                    else
                    {
                        this.Absent(request[6]);
                    }
                    break;
                case PanelCode.CODE_CP_ZONE_NAME:
                    if (this.zones.TryGetValue(request[6], out zone))
                    {
                        this.SendName(PanelCode.CODE_CP_ZONE_NAME, zone.Number, zone.Name, zone.Detectors);
                    }
                    else
                    {
                        this.Absent(request[6]);
                    }
                    break;
                case PanelCode.CODE_CP_GROUP_NAME:
                    if (this.groups.TryGetValue(request[6], out group))
                    {
                        this.SendName(PanelCode.CODE_CP_GROUP_NAME, group.Number, group.Name, group.Detectors);
                    }
                    else
                    {
                        this.Absent(request[6]);
                    }
                    break;
                case PanelCode.CODE_CP_DET_NAME:
                    detector = this.AskedDetector(request);
                    if (detector != null)
                    {
                        this.Send(PanelCode.CODE_CP_DET_NAME, new Fields(59).Put(6, detector.Number, detector.Zone).Text(8, 50, detector.Name).Put(58, (byte)detector.Type).Data);
                    }
                    break;
                case PanelCode.CODE_CP_DET_ZONE_NAME:
                    detector = this.AskedDetector(request);
                    if (detector != null)
                    {
                        this.Send(PanelCode.CODE_CP_DET_ZONE_NAME, new Fields(125).Put(6, detector.Number, detector.Zone).Text(8, 50, detector.Name)
                            .Text(58, 32, this.zones[detector.Zone].Name).Text(92, 32, this.GroupName(detector.Group)).Put(124, detector.Group).Data);
                    }
                    break;
                case PanelCode.CODE_CP_ST_STATE:
                    detector = this.AskedDetector(request);
                    if (detector != null)
                    {
                        this.SendServiceTestState(detector);
                    }
                    break;
                case PanelCode.CODE_GROUP_ITEM:
                    this.WalkGroup((LogbookItinerary)request[6], request[7]);
                    break;
                case PanelCode.CODE_CP_NP_DET_ST:
                    this.FindInState(request[6], request[7], (DetectorShiftState)request[8]);
                    break;
                case PanelCode.CODE_SERVICE_TEST:
                    this.SetServiceTest((DGZitem)request[6], (TestOrServiceItem)request[7], (OnOff)request[8] == OnOff.On, request[9], request[10]);
                    break;
                case PanelCode.CODE_DETECTOR_IN_TEST:
                    this.walkTestZone = request[6] == 1 ? request[7] : (byte)0;
                    this.Log(LogbookSelection.ServiceAndTest, request[6] == 1 ? "Walk test on" : "Walk test off", "Zone " + request[7]);
                    break;
                case PanelCode.CODE_CP_ZONE_ANVAL:
                    if (!this.zones.TryGetValue(request[6], out zone))
                    {
                        this.Absent(request[6]);
                        break;
                    }
                    Fields values = new Fields(134).Put(6, zone.Number, (byte)zone.Type);
                    foreach (Detector each in zone.Detectors)
                    {
                        values.Put(7 + each.Number, each.AnalogueValue);
                    }
                    this.Send(PanelCode.CODE_CP_ZONE_ANVAL, values.Data);
                    break;
                case PanelCode.CODE_CP_LOG_ITEM:
                    this.WalkLogbook((LogbookItinerary)request[6], (LogbookSelection)request[7]);
                    break;
                case PanelCode.CODE_CP_TIME:
                    this.SendTime();
                    break;
                case PanelCode.CODE_NEW_TIME:
                    this.clockOffset = new DateTime(2000 + request[6], request[7], request[8], request[9], request[10], request[11]) - DateTime.Now;
                    this.Log(LogbookSelection.All, "Time set", string.Empty);
                    this.SendTime();
                    break;
                case PanelCode.CODE_CP_EVAC_DIRECT:
                    this.Send(PanelCode.CODE_CP_EVAC_DIRECT, this.evacHours, this.evacMinutes);
                    break;
                case PanelCode.CODE_SET_EVAC_DIRECT:
                    this.evacHours = request[6];
                    this.evacMinutes = request[7];
                    break;
                case PanelCode.CODE_CP_CVERSION:
                    this.Send(PanelCode.CODE_CP_CVERSION, new Fields(11).Text(6, 5, Version).Data);
                    break;
                case PanelCode.CODE_VERSION:
                    Console.WriteLine("Console version {0}.{1}", request[6], request[7]);
                    break;
                case PanelCode.CODE_CP_PERIPH:
                    byte[] slots;
                    if (this.periferals.TryGetValue((PeriferalType)request[6], out slots))
                    {
                        this.Send(PanelCode.CODE_CP_PERIPH, slots);
                    }
                    else
                    {
                        this.Absent(request[6]);
                    }
                    break;
                case PanelCode.CODE_CP_TKN_CNTRL_STAT:
                    this.Send(PanelCode.CODE_CP_TKN_CNTRL_STAT, Protocol.Flag(this.tokenControl));
                    break;
                case PanelCode.CODE_SET_TKN_CNTRL:
                    this.tokenControl = request[6] == 1;
                    break;
                case PanelCode.CODE_CP_ACCESS_CODE_NIV1:
                    this.Send(PanelCode.CODE_CP_ACCESS_CODE_NIV1, new Fields(12).Text(6, 6, this.userCode).Data);
                    break;
                case PanelCode.CODE_CP_ACCESS_CODE:
                    this.Send(PanelCode.CODE_CP_ACCESS_CODE, new Fields(12).Text(6, 6, this.technicianCode).Data);
                    break;
                case PanelCode.CODE_SET_ACCESS_CODE:
                    string code = GeneralFunctions.ParseName(request, 7, 6);
                    if ((AccessLevels)request[6] == AccessLevels.Techn)
                    {
                        this.technicianCode = code;
                    }
                    else if ((AccessLevels)request[6] == AccessLevels.User)
                    {
                        this.userCode = code;
                    }
                    break;
                case PanelCode.CODE_SET_LANGUAGE:
                    this.language = (WeldeNixLanguage)request[6];
                    this.Send(PanelCode.CODE_CP_LANGUAGE, (byte)this.language);
                    break;
                case PanelCode.CODE_SET_DET_NAME:
                    detector = this.AskedDetector(request);
                    if (detector != null)
                    {
                        detector.Name = GeneralFunctions.ParseName(request, 8, 50);
                        this.Send(PanelCode.CODE_ACKN);
                    }
                    break;
                case PanelCode.CODE_SET_DET_TYPE:
                    detector = this.AskedDetector(request);
                    if (detector != null)
                    {
                        detector.Type = (DetectorDevice)request[8];
                        this.Send(PanelCode.CODE_ACKN);
                    }
                    break;
                case PanelCode.CODE_CP_RELAIS_STATE:
                    this.SendRelaisState(request[6]);
                    break;
                case PanelCode.CODE_SILENCE:
                    this.sirensSounding = false;
                    this.Log(LogbookSelection.All, "Silenced", string.Empty);
                    this.Send(PanelCode.CODE_CP_SILENCE);
                    this.SendLedState();
                    break;
                case PanelCode.CODE_RESET:
                    this.Reset();
                    break;
                case PanelCode.CODE_EVAC_DELAY:
                    this.evacDelayOn = !this.evacDelayOn;
                    this.Send(this.evacDelayOn ? PanelCode.CODE_CP_EVAC_DELAY_ON : PanelCode.CODE_CP_EVAC_DELAY_OFF);
                    break;
                case PanelCode.CODE_EVACUATION:
                    this.evacuation = request[6] == 1;
                    this.Log(LogbookSelection.All, this.evacuation ? "Evacuation" : "Evacuation stopped", string.Empty);
                    if (this.evacuation)
                    {
                        // In this stub, the target byte is always 0 (whole building). The
                        // PanelCode layout also allows a group 1..64 or 0x7f for the groups in
                        // alarm.
                        this.Send(PanelCode.CODE_CP_EVACUATION_ON, 0);
                    }
                    else
                    {
                        this.Send(PanelCode.CODE_CP_EVACUATION_OFF);
                    }
                    break;
                case PanelCode.CODE_SIRENE_SERVICE:
                    this.sirensOutOfService = !this.sirensOutOfService;
                    this.sirensSounding &= !this.sirensOutOfService;
                    this.Log(LogbookSelection.ServiceAndTest, this.sirensOutOfService ? "Sirens out of service" : "Sirens in service", string.Empty);
                    this.SendLedState();
                    break;
                case PanelCode.CODE_TECHNICIAN_MODE:
                    Console.WriteLine("Technician mode {0}", (TechnicianMode)request[6]);
                    this.Send(PanelCode.CODE_ACKN);
                    break;
            }
        }

        /// <summary>
        /// The detector a request asks for at bytes 6 and 7; when there is none, the request is
        /// answered CODE_ABSENT.
        /// </summary>
        private Detector AskedDetector(byte[] request)
        {
            Detector detector = this.FindDetector(request[6], request[7]);
            if (detector == null)
            {
                this.Absent(request[6]);
            }
            return detector;
        }

        /// <summary>
        /// Start gives the group's first detector, Next and Previous step from the last one given,
        /// round the group.
        /// </summary>
        private void WalkGroup(LogbookItinerary itinerary, byte number)
        {
            Group group;
            if (!this.groups.TryGetValue(number, out group) || group.Detectors.Count == 0)
            {
                this.Absent(number);
                return;
            }
            int count = group.Detectors.Count;
            switch (itinerary)
            {
                case LogbookItinerary.Start:
                    this.groupCursor = 0;
                    break;
                case LogbookItinerary.Next:
                    this.groupCursor = (this.groupCursor + 1) % count;
                    break;
                case LogbookItinerary.Previous:
                    this.groupCursor = (this.groupCursor + count - 1) % count;
                    break;
            }
            this.SendServiceTestState(group.Detectors[this.groupCursor % count]);
        }

        /// <summary>
        /// The zone's next detector after, or previous one before, the given number that is out of
        /// service or in test as the shift asks.
        /// </summary>
        private void FindInState(byte number, byte zoneNumber, DetectorShiftState shift)
        {
            bool inTest = shift == DetectorShiftState.NextDetectorInTest || shift == DetectorShiftState.PreviousDetectorInTest;
            bool next = shift == DetectorShiftState.NextDetectorOutOfService || shift == DetectorShiftState.NextDetectorInTest;
            Zone zone;
            IEnumerable<Detector> inState = this.zones.TryGetValue(zoneNumber, out zone)
                ? zone.Detectors.Where(detector => inTest ? detector.InTest : !detector.InService)
                : Enumerable.Empty<Detector>();
            Detector found = next
                ? inState.Where(detector => detector.Number > number).OrderBy(detector => detector.Number).FirstOrDefault()
                : inState.Where(detector => detector.Number < number).OrderByDescending(detector => detector.Number).FirstOrDefault();
            if (found == null)
            {
                this.Send(PanelCode.CODE_CP_NP_DET_ST, number, NoneThatWay);
            }
            else
            {
                this.Send(PanelCode.CODE_CP_NP_DET_ST, found.Number, found.Zone);
            }
        }

        /// <summary>
        /// Puts a detector, or with detector 0 a whole zone or group, in or out of service or test,
        /// and reports each change.
        /// </summary>
        private void SetServiceTest(DGZitem item, TestOrServiceItem testOrService, bool on, byte number, byte zoneOrGroup)
        {
            Zone zone = null;
            Group group = null;
            List<Detector> targets = null;
            if (number != 0)
            {
                Detector detector = this.FindDetector(number, zoneOrGroup);
                targets = detector == null ? null : new List<Detector> { detector };
            }
            else if (item == DGZitem.Group ? this.groups.TryGetValue(zoneOrGroup, out group) : this.zones.TryGetValue(zoneOrGroup, out zone))
            {
                targets = group != null ? group.Detectors : zone.Detectors;
            }
            if (targets == null)
            {
                this.Absent(number != 0 ? number : zoneOrGroup);
                return;
            }

            this.Send(PanelCode.CODE_ACKN);
            bool test = testOrService == TestOrServiceItem.Test;
            DetectorState state = test
                ? (on ? DetectorState.DetectorInTest : DetectorState.DetectorUitTest)
                : (on ? DetectorState.DetectorInDienst : DetectorState.DetectorUitDienst);
            string text = test ? (on ? "In test" : "Out of test") : (on ? "In service" : "Out of service");
            List<Detector> changed = targets.Where(detector => (test ? detector.InTest : detector.InService) != on).ToList();
            foreach (Detector detector in changed)
            {
                if (test)
                {
                    detector.InTest = on;
                }
                else
                {
                    detector.InService = on;
                }
                this.Log(LogbookSelection.ServiceAndTest, text, DetectorText(detector));
                this.SendDetectorReport(detector, state, text);
            }
            foreach (byte changedGroup in changed.Select(detector => detector.Group).Where(groupNumber => groupNumber != 0).Distinct())
            {
                this.SendGroupStatus(this.groups[changedGroup]);
            }
            if (zone != null)
            {
                this.SendName(PanelCode.CODE_CP_ZONE_NAME, zone.Number, zone.Name, zone.Detectors);
            }
            if (group != null)
            {
                this.SendName(PanelCode.CODE_CP_GROUP_NAME, group.Number, group.Name, group.Detectors);
            }
            this.SendLedState();
        }

        /// <summary>
        /// Start gives the newest entry the selection shows, Next the one before it, Previous the
        /// one after it.
        /// </summary>
        private void WalkLogbook(LogbookItinerary itinerary, LogbookSelection selection)
        {
            int found = -1;
            switch (itinerary)
            {
                case LogbookItinerary.Start:
                    found = this.logbook.FindLastIndex(entry => entry.Shows(selection));
                    break;
                case LogbookItinerary.Next:
                    found = this.logCursor > 0 ? this.logbook.FindLastIndex(this.logCursor - 1, entry => entry.Shows(selection)) : -1;
                    break;
                case LogbookItinerary.Previous:
                    found = this.logbook.FindIndex(this.logCursor + 1, entry => entry.Shows(selection));
                    break;
            }
            if (found < 0)
            {
                this.Send(PanelCode.CODE_CP_LOG_ITEM, NoneThatWay);
                return;
            }
            this.logCursor = found;
            LogEntry item = this.logbook[found];
            this.Send(PanelCode.CODE_CP_LOG_ITEM, new Fields(150).Put(6, CentralId).Text(7, 21, CentralName).Put(29, Protocol.TimeBytes(item.Time))
                .Text(38, 20, item.Event).Text(91, 59, item.Info).Data);
        }

        /// <summary>
        /// Board 1 drives four relays: fire, fault, sirens sounding and evacuation.
        /// </summary>
        private void SendRelaisState(byte board)
        {
            byte[] boards = this.periferals[PeriferalType.REL];
            if (board < 1 || board > boards.Length || boards[board - 1] != (byte)PeriferalResult.PRESENT)
            {
                this.Absent(board);
                return;
            }
            byte relays = board == 1 ? (byte)(Bit(0, this.AllDetectors().Any(detector => detector.Alarm)) | Bit(1, this.AnyFault())
                                              | Bit(2, this.sirensSounding) | Bit(3, this.evacuation)) : (byte)0;
            // In this stub, only board 1 carries relay bits, in the low four bits of byte 6. Bytes
            // 7..9, and all bytes for any other present board, stay 0.
            this.Send(PanelCode.CODE_CP_RELAIS_STATE, relays, 0, 0, 0);
        }

        private void Reset()
        {
            foreach (Detector detector in this.AllDetectors())
            {
                detector.Alarm = false;
                detector.Fault = false;
            }
            this.zoneFaults.Clear();
            this.generalFaults.Clear();
            this.sirensSounding = false;
            this.evacuation = false;
            this.Log(LogbookSelection.All, "Reset", string.Empty);
            this.Send(PanelCode.CODE_CP_RESET);
            this.SendLedState();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs one typed command; returns what was wrong with it, or null.
        /// </summary>
        internal string Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }
            byte first;
            byte second;
            Generalfault fault;
            lock (this.gate)
            {
                switch (words[0])
                {
                    case "alarm":
                    case "fault":
                        if (words.Length == 3 && byte.TryParse(words[1], out first) && byte.TryParse(words[2], out second))
                        {
                            return this.Trigger(first, second, words[0] == "alarm");
                        }
                        break;
                    case "zone":
                    case "zoneext":
                        if (words.Length == 2 && byte.TryParse(words[1], out first))
                        {
                            return this.ZoneFault(first, words[0] == "zoneext");
                        }
                        break;
                    case "general":
                        if (words.Length == 2 && Enum.TryParse(words[1], out fault))
                        {
                            this.generalFaults.Add(fault);
                            this.Log(LogbookSelection.AlertsAndErrors, "General fault", fault.ToString());
                            this.Send(PanelCode.CODE_CP_REPORT_GEN, new Fields(79).Put(6, CentralId).Text(7, 20, CentralName).Put(27, (byte)fault)
                                .Text(28, 19, "General fault").Text(47, 32, fault.ToString()).Data);
                            this.SendLedState();
                            return null;
                        }
                        break;
                    case "message":
                        string text = line.Trim().Substring("message".Length).Trim();
                        this.Log(LogbookSelection.All, "Message", text);
                        // In this stub, a typed message is always sent as
                        // ConsoleMessage.GeneralMessage, and clear always sends
                        // ResetGeneralMessage.
                        this.Send(PanelCode.CODE_CP_MESS, new Fields(47).Put(6, (byte)ConsoleMessage.GeneralMessage).Text(7, 40, text).Data);
                        return null;
                    case "clear":
                        this.Log(LogbookSelection.All, "Message cleared", string.Empty);
                        this.Send(PanelCode.CODE_CP_MESS, (byte)ConsoleMessage.ResetGeneralMessage);
                        return null;
                    case "present":
                        this.Send(PanelCode.CODE_CP_PRESENT);
                        return null;
                }
            }
            return "unknown command: " + line;
        }

        /// <summary>
        /// An alarm or a fault of a detector; an alarm in the zone under walk test is reported as
        /// a walk test report only.
        /// </summary>
        private string Trigger(byte zone, byte number, bool alarm)
        {
            Detector detector = this.FindDetector(number, zone);
            if (detector == null)
            {
                return string.Format("no detector {0} in zone {1}", number, zone);
            }
            if (alarm && zone == this.walkTestZone)
            {
                this.Log(LogbookSelection.ServiceAndTest, "Walk test", DetectorText(detector));
                this.Send(PanelCode.CODE_CP_REPORT_DET_TEST, new Fields(94).Put(6, detector.Number).Text(8, 50, detector.Name).Put(58, detector.Group)
                    .Text(59, 32, this.GroupName(detector.Group)).Text(91, 3, AnalogueText(detector)).Data);
                return null;
            }
            if (alarm)
            {
                detector.Alarm = true;
                this.sirensSounding |= !this.sirensOutOfService;
                this.Log(LogbookSelection.Alerts, "Fire alarm", DetectorText(detector));
                this.SendDetectorReport(detector, DetectorState.Alarm1, "Fire alarm");
            }
            else
            {
                detector.Fault = true;
                this.Log(LogbookSelection.AlertsAndErrors, "Fault", DetectorText(detector));
                // In this stub, every typed fault is reported with DetectorState.Open and the text
                // "Open circuit".
                this.SendDetectorReport(detector, DetectorState.Open, "Open circuit");
            }
            this.SendLedState();
            return null;
        }

        private string ZoneFault(byte number, bool withName)
        {
            Zone zone;
            if (!this.zones.TryGetValue(number, out zone))
            {
                return "no zone " + number;
            }
            this.zoneFaults.Add(number);
            this.Log(LogbookSelection.AlertsAndErrors, "Zone fault", "Zone " + number + " " + zone.Name);
            Fields report = new Fields(withName ? 100 : 68).Put(6, CentralId).Text(7, 20, CentralName).Text(28, 19, "Zone " + number)
                .Text(47, 20, "Line fault").Put(67, number);
            if (withName)
            {
                report.Text(68, 32, zone.Name);
            }
            this.Send(withName ? PanelCode.CODE_CP_REPORT_ZONE_EXT : PanelCode.CODE_CP_REPORT_ZONE, report.Data);
            this.SendLedState();
            return null;
        }

        #endregion

        #region Packets

        private void SendGenInfo()
        {
            // In this stub, bytes 28..30 (slaves 1..3) and byte 31 (back-beep) stay 0, although
            // the PanelCode layout carries them.
            this.Send(PanelCode.CODE_CP_GEN_INFO, new Fields(32).Put(6, CentralId).Text(7, 20, CentralName).Data);
        }

        private void SendTime()
        {
            DateTime now = this.Clock();
            this.sentMinute = Minute(now);
            this.Send(PanelCode.CODE_CP_TIME, Protocol.TimeBytes(now));
        }

        /// <summary>
        /// Sends the time by itself, while a console is connected, each time the minute of the
        /// clock changes.
        /// </summary>
        private void Tick()
        {
            lock (this.gate)
            {
                if (this.console != null && Minute(this.Clock()) != this.sentMinute)
                {
                    this.SendTime();
                }
            }
        }

        private void SendGroupsInUse()
        {
            Fields inUse = new Fields(22);
            foreach (byte number in this.groups.Keys)
            {
                int offset = 6 + ((number - 1) / 4);
                inUse.Put(offset, (byte)(inUse.Data[offset - Protocol.DataOffset] | Bit((number - 1) % 4, true)));
            }
            this.Send(PanelCode.CODE_CP_SET_GRP_IN_USE, inUse.Data);
        }

        private void SendLedState()
        {
            Fields leds = new Fields(73).Put(6, CentralId);
            foreach (Group group in this.groups.Values)
            {
                // In this stub, bit 4 (warning) of a group's status byte is never set. Groups that
                // are not in use keep a 0 byte.
                leds.Put(6 + group.Number, (byte)(Bit(0, group.Detectors.Any(detector => detector.Alarm)) | Bit(1, group.Detectors.Any(detector => detector.Fault))
                                                  | Bit(2, group.Detectors.Any(detector => !detector.InService)) | Bit(3, group.Detectors.Any(detector => detector.InTest))));
            }
            List<Detector> all = this.AllDetectors();
            byte flag1 = (byte)(Bit(0, all.Any(detector => !detector.InService)) | Bit(1, all.Any(detector => detector.InTest))
                                | Bit(2, this.sirensOutOfService) | Bit(4, this.sirensSounding));
            byte flag2 = (byte)(Bit(0, all.Any(detector => detector.Alarm)) | Bit(1, this.evacuation) | Bit(2, this.AnyFault())
                                | Bit(3, this.generalFaults.Contains(Generalfault.SysteemFout)));
            this.Send(PanelCode.CODE_CP_LED_STATE, leds.Put(71, flag1, flag2).Data);
        }

        /// <summary>
        /// A zone or group name with its flags: bit 0 when all its detectors are out of service,
        /// bit 1 when all are in test.
        /// </summary>
        private void SendName(PanelCode code, byte number, string name, List<Detector> detectors)
        {
            bool any = detectors.Count > 0;
            byte flags = (byte)(Bit(0, any && detectors.All(detector => !detector.InService)) | Bit(1, any && detectors.All(detector => detector.InTest)));
            this.Send(code, new Fields(40).Put(6, number).Text(7, 32, name).Put(39, flags).Data);
        }

        private void SendServiceTestState(Detector detector)
        {
            this.Send(PanelCode.CODE_CP_ST_STATE, new Fields(96).Put(6, detector.Number, detector.Zone).Text(8, 50, detector.Name).Put(58, detector.Group)
                .Text(59, 32, this.GroupName(detector.Group)).Put(91, Protocol.Flag(detector.InService), Protocol.Flag(detector.InTest)).Text(93, 3, AnalogueText(detector)).Data);
        }

        private void SendDetectorReport(Detector detector, DetectorState state, string message)
        {
            this.Send(PanelCode.CODE_CP_REPORT_DET_EXT, new Fields(132).Put(6, CentralId).Text(7, 20, CentralName).Put(27, (byte)state).Text(28, 19, message)
                .Put(47, detector.Number).Text(48, 50, detector.Name).Put(98, detector.Zone, detector.Group).Text(100, 32, this.GroupName(detector.Group)).Data);
        }

        private void SendGroupStatus(Group group)
        {
            this.Send(PanelCode.CODE_CP_GROUP_STATUS, new Fields(65).Put(6, CentralId).Text(7, 21, CentralName).Put(28, group.Number).Text(29, 33, group.Name)
                .Put(62, (byte)group.Detectors.Count(detector => detector.InTest), (byte)group.Detectors.Count(detector => !detector.InService), (byte)group.Detectors.Count).Data);
        }

        /// <summary>
        /// The data of one packet, written at packet offsets.
        /// </summary>
        private class Fields
        {
            internal readonly byte[] Data;

            /// <summary>
            /// Data up to the packet offset end.
            /// </summary>
            internal Fields(int end)
            {
                this.Data = new byte[end - Protocol.DataOffset];
            }

            internal Fields Put(int offset, params byte[] values)
            {
                values.CopyTo(this.Data, offset - Protocol.DataOffset);
                return this;
            }

            /// <summary>
            /// ASCII text, cut to length, NUL padded.
            /// </summary>
            internal Fields Text(int offset, int length, string text)
            {
                return this.Put(offset, Protocol.Text(text, length));
            }
        }

        #endregion

        #region State

        private void AddZone(byte number, string name, DetectorType type)
        {
            this.zones.Add(number, new Zone { Number = number, Name = name, Type = type });
        }

        private void AddGroup(byte number, string name)
        {
            this.groups.Add(number, new Group { Number = number, Name = name });
        }

        private void AddDetector(byte zone, byte number, string name, DetectorDevice type, byte group, byte analogueValue)
        {
            Detector detector = new Detector { Zone = zone, Number = number, Name = name, Type = type, Group = group, AnalogueValue = analogueValue };
            this.zones[zone].Detectors.Add(detector);
            if (group != 0)
            {
                this.groups[group].Detectors.Add(detector);
            }
        }

        private Detector FindDetector(byte number, byte zoneNumber)
        {
            Zone zone;
            return this.zones.TryGetValue(zoneNumber, out zone) ? zone.Detectors.FirstOrDefault(detector => detector.Number == number) : null;
        }

        private List<Detector> AllDetectors()
        {
            return this.zones.Values.SelectMany(zone => zone.Detectors).ToList();
        }

        private bool AnyFault()
        {
            return this.AllDetectors().Any(detector => detector.Fault) || this.zoneFaults.Count > 0 || this.generalFaults.Count > 0;
        }

        private string GroupName(byte number)
        {
            Group group;
            return this.groups.TryGetValue(number, out group) ? group.Name : string.Empty;
        }

        /// <summary>
        /// The panel's clock: the machine's time plus the offset SendNewTime set.
        /// </summary>
        private DateTime Clock()
        {
            return DateTime.Now + this.clockOffset;
        }

        private void Log(LogbookSelection kind, string text, string info)
        {
            this.logbook.Add(new LogEntry { Time = this.Clock(), Kind = kind, Event = text, Info = info });
        }

        private static string DetectorText(Detector detector)
        {
            return string.Format("Zone {0} detector {1} {2}", detector.Zone, detector.Number, detector.Name);
        }

        private static string AnalogueText(Detector detector)
        {
            return detector.AnalogueValue.ToString("000");
        }

        private static byte[] Slots(int count, params int[] present)
        {
            byte[] slots = new byte[count];
            foreach (int slot in present)
            {
                slots[slot - 1] = (byte)PeriferalResult.PRESENT;
            }
            return slots;
        }

        private static DateTime Minute(DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
        }

        private static int Bit(int bit, bool on)
        {
            return on ? 1 << bit : 0;
        }

        #endregion
    }
}

/*
 * Shows a console window that mirrors a remote central's state. Protocol.PacketArrived hands each
 * packet to Protocol_PacketArrived, which dispatches on byte 4 to a Parse method. That method
 * updates LEDs, side buttons, header texts or the Protocol group table, or adds an Alert to the
 * Messages page; the packet is then acknowledged when addressed to this console. Pages live in a
 * static dictionary keyed by PageEnum, and SetPage swaps them into the single content control. A
 * BackgroundWorker loop ticks about every 200 ms and, after roughly a minute without user
 * activity, drops access to None and shows the default page. Side button clicks send commands
 * through Protocol when access is above None, and otherwise open the access code page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VirtualPanelLib.Pages;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;
using System.Text;
using System.Globalization;

namespace VirtualPanelLib
{
    public partial class VirtualPanel : Window
    {
        /// <summary>
        /// Public and static, so other code can read the version without a window instance; nothing
        /// in this class reads these fields.
        /// </summary>
        public static int VersionNumberMajor = 2;
        public static int VersionNumberMinor = 2;
        public static int VersionNumberRevision = 0;
        public static int VersionNumberMajorCentral = 2;
        public static int VersionNumberMinorCentral = 2;

        /// <summary>
        /// Shared by all instances and filled once by InitPages. Dictionary.Add throws on an
        /// existing key, so constructing a second VirtualPanel in the same process would throw
        /// inside InitPages.
        /// </summary>
        static Dictionary<PageEnum, IBasePage> mPages = new Dictionary<PageEnum, IBasePage>();
        /// <summary>
        /// Only SetPage changes this. The report parsers read it and do not switch to the Messages
        /// page while it is AnVal.
        /// </summary>
        static PageEnum mCurrentPage = PageEnum.Home;
        /// <summary>
        /// Inactivity limit, counted in worker ticks. The counter first exceeds the limit at 301,
        /// so the timeout fires after about 301 × 200 ms ≈ 60 s without activity, plus the time
        /// each completion takes.
        /// </summary>
        const uint MaxUserActiveCounter = 300;

        /// <summary>
        /// Set elsewhere to mark activity. Each tick that finds it true clears it and restarts the
        /// count, so it must be set again for every new activity.
        /// </summary>
        internal static bool UserActive;
        static BackgroundWorker worker;
        static uint UserActiveCounter;

        /// <summary>
        /// Assigned mPage in the constructor. SetPage depends on it, so calling SetPage before any
        /// window exists would throw NullReferenceException.
        /// </summary>
        static ContentControl cc;
        internal static bool SilenceInOutService;
        /// <summary>
        /// Set by CODE_CP_RESET and consumed by the next ParseLedState, which then leaves the fire,
        /// evacuation and general fault LEDs untouched for that one packet.
        /// </summary>
        internal static bool SkipIndicatorsReset;

        internal static PageEnum DefaultPage
        {
            get
            {
                // With pending messages the Messages page is chosen, and AutoSetTab is called on
                // it first, so reading this property has a side effect.
                if (Messages.MessageCount > 0)
                {
                    ((Messages)mPages[PageEnum.Messages]).AutoSetTab();
                    return PageEnum.Messages;
                }
                else
                {
                    return PageEnum.Home;
                }
            }
        }
        /// <summary>
        /// Returns default(T), which is null for reference types, when the page is not registered.
        /// A registered page of another type makes the cast throw InvalidCastException.
        /// </summary>
        public static T GetPage<T>(PageEnum page)
        {
            if (mPages.ContainsKey(page))
            {
                return (T)mPages[page];
            }
            else
            {
                return default(T);
            }
        }

        public VirtualPanel()
        {
            // Order matters here: the pages must exist and cc must point at mPage before
            // SetPage(Home) runs.
            InitializeComponent();
            InitPages();
            mMessages.Content = string.Empty;
            mDateTime.Content = string.Empty;
            // Every LED border must hold a TextBlock as its Child, because SetLed casts Child to
            // TextBlock.
            SetLed(mLedFire, false);
            SetLed(mLedEvacuation, false);
            SetLed(mLedGenFault, false);
            SetLed(mLedSystemFault, false);
            SetLed(mLedSirene, false);
            SetLed(mLedOutService, false);
            SetLed(mLedInTest, false);
            mBtnSirenes.Visibility = System.Windows.Visibility.Hidden;

            // The handler is attached before SendVirtConsole(true) goes out, so any packet
            // arriving after the send reaches Protocol_PacketArrived.
            Protocol.PacketArrived += new PacketArrivedDelegate(Protocol_PacketArrived);
            Protocol.SendVirtConsole(true);
            cc = mPage;
            SetPage(PageEnum.Home);

            AccessCode.OnAccessChanged += new AccessChanged(AccessCode_OnAccessChanged);
            AccessCode.Level = AccessLevels.None;
            
            UserActive = false;
            SkipIndicatorsReset = false;
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            UserActiveCounter = 0;
            // The worker only sleeps. RunWorkerCompleted does the inactivity counting and then
            // restarts the worker, so this loop ticks about every 200 ms until the window closes.
            worker.RunWorkerAsync();
        }

        void AccessCode_OnAccessChanged(AccessLevels newLevel)
        {
            // Reads AccessCode.Level rather than the newLevel argument. User and Techn enable the
            // three guarded side buttons, None disables them, and any other level leaves the
            // current styles in place.
            switch (AccessCode.Level)
            {
                case AccessLevels.None:
                    mBtnReset.Style = (Style)FindResource("SideButtonDisabled");
                    mBtnEvacDelay.Style = (Style)FindResource("SideButtonDisabled");
                    mBtnEvacuation.Style = (Style)FindResource("SideButtonDisabled");
                    break;
                case AccessLevels.User:
                case AccessLevels.Techn:
                    mBtnReset.Style = (Style)FindResource("SideButtonEnabled");
                    mBtnEvacDelay.Style = (Style)FindResource("SideButtonEnabled");
                    mBtnEvacuation.Style = (Style)FindResource("SideButtonEnabled");
                    break;
            }
        }

        /// <summary>
        /// Runs after each 200 ms sleep. RunWorkerCompleted is raised on the thread that started
        /// the worker, here the UI thread, so access and pages can be changed directly.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (UserActive)
            {
                UserActiveCounter = 0;
                UserActive = false;
            }
            else
            {
                // The count is capped and never passes 301, so it cannot overflow while the loop
                // keeps running.
                if (UserActiveCounter <= MaxUserActiveCounter)
                {
                    UserActiveCounter++;
                }
            }

            if (UserActiveCounter > MaxUserActiveCounter)
            {
                // On timeout, access drops to None and the default page is shown: Messages when
                // messages are pending, otherwise Home. Counting then starts over from zero.
                AccessCode.Level = AccessLevels.None;
                SetPage(DefaultPage);
                UserActiveCounter = 0;
            }
            // Restarting from the completion handler keeps exactly one run in flight. IsBusy is
            // already false when RunWorkerCompleted is raised, so RunWorkerAsync does not throw
            // here.
            worker.RunWorkerAsync();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(200);
        }

        private void InitPages()
        {
            // Each PageEnum key maps to one page instance that lives as long as the process.
            // SetPage and GetPage look pages up here, and an enum value missing from this list
            // makes SetPage throw KeyNotFoundException.
            mPages.Add(PageEnum.AccessCode, new AccessCode());
            mPages.Add(PageEnum.AnVal, new AnVal());
            mPages.Add(PageEnum.AnValGrid, new AnValGrid());
            mPages.Add(PageEnum.Home, new Home());
            mPages.Add(PageEnum.Messages, new Messages());
            mPages.Add(PageEnum.DateTime, new Pages.DateTime());
            mPages.Add(PageEnum.InfoEvacDirect, new InfoEvacDirect());
            mPages.Add(PageEnum.Logbook, new Logbook());
            mPages.Add(PageEnum.DetectorTest, new DetectorTest());
            mPages.Add(PageEnum.Periferals, new Periferals());
            mPages.Add(PageEnum.DetectorName, new DetectorName());          
            mPages.Add(PageEnum.Keypad, new Keypad());
            mPages.Add(PageEnum.DetectorKind, new DetectorKind());
            mPages.Add(PageEnum.DetectorTypeList, new DetectorTypeList());
            mPages.Add(PageEnum.GroupNet, new GroupNet());
            mPages.Add(PageEnum.Extra, new Extra());
            mPages.Add(PageEnum.MessageInfo, new MessageInfo());
            mPages.Add(PageEnum.Version, new Pages.Version());
        }

        private void SetLed(Border control, bool visible)
        {
            // When on, the border takes the TextBlock's own background as its lit colour and the
            // text shows. When off, the border goes transparent and the text is hidden but keeps
            // its layout space.
            TextBlock tb = (TextBlock)control.Child;
            if (visible)
            {
                control.Background = tb.Background;
                tb.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                control.Background = Brushes.Transparent;
                tb.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Sends SendVirtConsole(false), the counterpart of the constructor's
            // SendVirtConsole(true), before closing proceeds.
            Protocol.SendVirtConsole(false);
            base.OnClosing(e);
        }

        /// <summary>
        /// Lets go of the static events and stops the inactivity loop, so the closed window is
        /// released.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Protocol.PacketArrived -= Protocol_PacketArrived;
            AccessCode.OnAccessChanged -= AccessCode_OnAccessChanged;
            worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
            base.OnClosed(e);
        }

        void Protocol_PacketArrived(List<byte> packet)
        {
            // Byte 2 carries the address and byte 4 the code. Shorter packets are dropped and get
            // no acknowledgement.
            if (packet == null || packet.Count < 5)
            {
                return;
            }
            // A packet is acknowledged when it is addressed to Protocol.ADDRESS, or when
            // FirstPacketSend is still false. Example: with ADDRESS 1, a first packet for address
            // 3 is acknowledged, but a second one for address 3 is not.
            bool mustAck = packet[2] == Protocol.ADDRESS || !Protocol.FirstPacketSend;
            Protocol.FirstPacketSend = true;

            switch (packet[4])
            {
                case (byte)PanelCode.CODE_CP_START_UPLOAD_BACKUP:
                    GeneralFunctions.ReportIncoming("CODE_CP_START_UPLOAD_BACKUP", packet);
                    // The upload commands adopt the sender's byte 2 as this console's address.
                    // mustAck was already computed from the old address, so the new one applies
                    // from the next packet on.
                    Protocol.ADDRESS = packet[2];
                    break;
                case (byte)PanelCode.CODE_CP_STOP_UPLOAD_BACKUP:
                    GeneralFunctions.ReportIncoming("CODE_CP_STOP_UPLOAD_BACKUP", packet);
                    Protocol.ADDRESS = packet[2];
                    break;
                case (byte)PanelCode.CODE_CP_TIME:
                    GeneralFunctions.ReportIncoming("CODE_CP_TIME", packet);
                    ParseDateTime(packet);
                    break;
                case (byte)PanelCode.CODE_CP_OK:
                    GeneralFunctions.ReportIncoming("CODE_CP_OK", packet);
                    break;
                case (byte)PanelCode.CODE_CP_GEN_INFO:
                    GeneralFunctions.ReportIncoming("CODE_CP_GEN_INFO", packet);
                    ParseGenInfo(packet);
                    break;
                case (byte)PanelCode.CODE_CP_LANGUAGE:
                    GeneralFunctions.ReportIncoming("CODE_CP_LANGUAGE", packet);
                    // The language code sits in byte 6. A packet of 6 bytes is logged and
                    // acknowledged but changes nothing.
                    if (packet.Count > 6)
                    {
                        ParseLanguage(packet[6]);
                    }
                    break;
                case (byte)PanelCode.CODE_CP_SET_GRP_IN_USE:
                    GeneralFunctions.ReportIncoming("CODE_CP_SET_GRP_IN_USE", packet);
                    ParseGroupsInUse(packet);
                    break;
                case (byte)PanelCode.CODE_CP_EVACUATION_OFF:
                    GeneralFunctions.ReportIncoming("CODE_CP_EVACUATION_OFF", packet);
                    SetLed(mLedEvacuation, false);
                    break;
                case (byte)PanelCode.CODE_CP_REPORT_GEN:
                    GeneralFunctions.ReportIncoming("CODE_CP_REPORT_GEN", packet);
                    GeneralFunctions.ReportPacket(packet.ToArray());
                    ParseGeneralReport(packet);
                    break;
                case (byte)PanelCode.CODE_CP_EVACUATION_ON:
                    GeneralFunctions.ReportIncoming("CODE_CP_EVACUATION_ON", packet);
                    ParseEvacuationOn(packet);
                    break;
                case (byte)PanelCode.CODE_CP_EVAC_DELAY_ON:
                    GeneralFunctions.ReportIncoming("CODE_CP_EVAC_DELAY_ON", packet);
                    EvacDelayed(true);
                    break;
                case (byte)PanelCode.CODE_CP_EVAC_DELAY_OFF:
                    GeneralFunctions.ReportIncoming("CODE_CP_EVAC_DELAY_OFF", packet);
                    EvacDelayed(false);
                    break;
                case (byte)PanelCode.CODE_CP_REPORT_ZONE_EXT:
                    GeneralFunctions.ReportIncoming("CODE_CP_REPORT_ZONE_EXT", packet);
                    ParseZoneReportExt(packet);
                    break;
                case (byte)PanelCode.CODE_CP_REPORT_DET_EXT:
                    // Detector reports whose state is a service or test change (DetectorInDienst
                    // to DetectorUitTest) are neither shown nor logged, and neither are packets
                    // too short to contain byte 27.
                    if (packet.Count > 27 && packet[27] != (byte)DetectorState.DetectorInDienst)
                    {
                        if (packet[27] != (byte)DetectorState.DetectorUitDienst)
                        {
                            if (packet[27] != (byte)DetectorState.DetectorInTest)
                            {
                                if (packet[27] != (byte)DetectorState.DetectorUitTest)
                                {
                                    GeneralFunctions.ReportIncoming("CODE_CP_REPORT_DET_EXT", packet);
                                    GeneralFunctions.ReportPacket(packet.ToArray());
                                    ParseDetectorReport(packet);
                                }
                            }
                        }
                    }
                    break;
                case (byte)PanelCode.CODE_CP_REPORT_ZONE:
                    GeneralFunctions.ReportIncoming("CODE_CP_REPORT_ZONE", packet);
                    GeneralFunctions.ReportPacket(packet.ToArray());
                    ParseZoneReport(packet);
                    break;
                case (byte)PanelCode.CODE_CP_LED_STATE:
                    GeneralFunctions.ReportIncoming("CODE_CP_LED_STATE", packet);
                    ParseLedState(packet);
                    break;
                case (byte)PanelCode.CODE_CP_GROUP_STATUS:
                    GeneralFunctions.ReportIncoming("CODE_CP_GROUP_STATUS", packet);
                    GeneralFunctions.ReportPacket(packet.ToArray());
                    ParseGroupStatus(packet);
                    break;
                case (byte)PanelCode.CODE_CP_MESS:
                    GeneralFunctions.ReportIncoming("CODE_CP_MESS", packet);
                    ParseConsoleMessage(packet);
                    break;
                case (byte)PanelCode.CODE_CP_RESET:
                    GeneralFunctions.ReportIncoming("CODE_CP_RESET", packet);
                    SkipIndicatorsReset = true;
                    mMessages.Content = string.Empty;
                    mDateTime.Content = string.Empty;
                    // Unlike the constructor, the reset also turns off the in-use LED and restores
                    // the Silence button style. It then empties the Messages page and returns to
                    // Home.
                    SetLed(mLedInUse, false);
                    SetLed(mLedFire, false);
                    SetLed(mLedEvacuation, false);
                    SetLed(mLedGenFault, false);
                    SetLed(mLedSystemFault, false);
                    SetLed(mLedSirene, false);
                    SetLed(mLedOutService, false);
                    SetLed(mLedInTest, false);
                    mBtnSirenes.Visibility = System.Windows.Visibility.Hidden;
                    mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
                    VirtualPanel.GetPage<Messages>(PageEnum.Messages).Reset();
                    SetPage(PageEnum.Home);
                    break;
                case (byte)PanelCode.CODE_CP_SILENCE:
                    // CODE_CP_SILENCE only turns the Silence button yellow. It is still
                    // acknowledged below when addressed to us.
                    mBtnSilence.Style = (Style)FindResource("SideButtonYellow");
                    break;
                default:
                    // Unknown codes are logged with the code in hex, for example 0x2a as "2a".
                    // They are still acknowledged when mustAck holds.
                    GeneralFunctions.ReportIncoming(string.Format("UNKNOWN CODE : {0:x}", packet[4]), packet);
                    break;
            }

            if (mustAck)
            {
                // Handled, filtered and unknown packets are all acknowledged alike; only packets
                // shorter than 5 bytes skip this step.
                Protocol.SendAcknowledgement(packet.ToArray());
            }
        }

        /// <summary>
        /// Hides the page currently shown in cc, installs the new one, records it in mCurrentPage
        /// and then calls Show. Anything placed in cc must implement IBasePage. Choosing the page
        /// already shown hides it and shows it again.
        /// </summary>
        public static void SetPage(PageEnum page)
        {
            if (cc.Content != null)
            {
                ((IBasePage)cc.Content).Hide();
            }
            cc.Content = mPages[page];
            mCurrentPage = page;
            mPages[page].Show();

        }
        private void ParseEvacuationOn(List<byte> packet)
        {
            if (packet.Count < 7)
            {
                return;
            }
            // Byte 6 selects the target. 0x00 lights the LED unconditionally, and 0x7f lights it
            // only when Protocol reports a group in alarm. Values 1–64 light it only when that
            // group is in use, via Groups[n - 1]; for example, 5 checks Groups[4]. Values 65–126
            // and 128–255 leave the LED unchanged.
            switch (packet[6])
            {
                case 0x00:
                    SetLed(mLedEvacuation, true);
                    break;
                case 0x7f:
                    if (Protocol.AnyGroupInAlarm())
                    {
                        SetLed(mLedEvacuation, true);
                    }
                    break;
                default:
                    if ((packet[6] > 0) && (packet[6] < 65) && Protocol.Groups[packet[6] - 1].InUse)
                    {
                        SetLed(mLedEvacuation, true);
                    }
                    break;
            }
        }

        public void ParseDetectorReport(List<byte> data)
        {
            // Layout: 6 central id, 7–26 central name, 27 state, 28–46 message, 47 detector
            // number, 48–97 detector name, 98 zone, 99 group number, 100–131 group name. That
            // makes 132 bytes the minimum.
            if (data.Count < 132)
            {
                return;
            }
            byte[] packet = data.ToArray();
            Alert al = new Alert();
            al.CentralID = packet[6];
            al.CentralName = Encoding.ASCII.GetString(packet, 7, 20).TrimEnd(GeneralFunctions.TrimChars());
            // When byte 47 is 0, the text is the group name, then the localized Group label with
            // the group number and the group name again. Otherwise it is the group name, then the
            // detector number and detector name.
            if (packet[47] == 0)
            {
                al.Description = string.Format("{2}\n{0} nr {1} : {2}",
                                                GeneralFunctions.GetUIString("Group"),
                                                packet[99],
                                                Encoding.ASCII.GetString(packet, 100, 32).TrimEnd(GeneralFunctions.TrimChars()));
            }
            else
            {
                al.Description = string.Format("{0}\n{1} : {2}",
                                                Encoding.ASCII.GetString(packet, 100, 32).TrimEnd(GeneralFunctions.TrimChars()),
                                                packet[47],
                                                Encoding.ASCII.GetString(packet, 48, 50).TrimEnd(GeneralFunctions.TrimChars()));
            }
            
            al.Message = Encoding.ASCII.GetString(packet, 28, 19).TrimEnd(GeneralFunctions.TrimChars());
            al.ZoneID = packet[98];
            al.DetectorID = packet[47];
            al.GroupID = packet[99];
            al.GroupName = GeneralFunctions.ParseName(packet, 100, 32);
            // Only the EvacuatieSleutel state turns off the detail link. This switch compares the
            // whole state byte, while the alarm test below uses only its low six bits.
            switch ((DetectorState)packet[27])
            {
                case DetectorState.EvacuatieSleutel:
                    al.DetailClickable = false;
                    break;
            }

            // Masking with 63 drops bits 6 and 7 before IsAlarm, so for example 0x41 and 0x01 are
            // classified alike.
            bool alarm = GeneralFunctions.IsAlarm((DetectorState)(packet[27] & 63));
            // Alarm reports light the fire LED and go to the Alarm tab; all other reports light
            // the general fault LED and go to the Fault tab.
            if (alarm)
            {
                SetLed(mLedFire, true);
                mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
                ((Messages)mPages[PageEnum.Messages]).AddReport(al, Tabs.Alarm);
            }
            else
            {
                SetLed(mLedGenFault, true);
                mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
                ((Messages)mPages[PageEnum.Messages]).AddReport(al, Tabs.Fault); 
            }
            mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
            if (mCurrentPage != PageEnum.AnVal)
            {
                SetPage(PageEnum.Messages);
            }
        }

        public void ParseZoneReport(List<byte> data)
        {
            // Needs bytes up to 67: description at 28–46, message at 47–66 and zone at 67. The LED
            // and the page change happen before the alert is built.
            if (data.Count < 68)
            {
                return;
            }
            mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
            SetLed(mLedGenFault, true);
            if (mCurrentPage != PageEnum.AnVal)
            {
                SetPage(PageEnum.Messages);
            }
            byte[] packet = data.ToArray();
            Alert al = new Alert();
            al.CentralID = packet[6];
            al.CentralName = Encoding.ASCII.GetString(packet, 7, 20).TrimEnd(GeneralFunctions.TrimChars());
            al.ZoneID = data[67];
            al.Description = Encoding.ASCII.GetString(packet, 28, 19).TrimEnd(GeneralFunctions.TrimChars());
            al.Message = Encoding.ASCII.GetString(packet, 47, 20).TrimEnd(GeneralFunctions.TrimChars());

            mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
            ((Messages)mPages[PageEnum.Messages]).AddReport(al, Tabs.GenFault); 
            SetLed(mLedGenFault, true);
        }

        public void ParseZoneReportExt(List<byte> data)
        {
            // Adds a 32-byte zone name at 68–99 to the zone report layout, so 100 bytes are
            // needed. Unlike ParseZoneReport, it leaves the general fault LED as it is.
            if (data.Count < 100)
            {
                return;
            }
            byte[] packet = data.ToArray();
            Alert al = new Alert();
            al.CentralID = packet[6];
            al.Description = Encoding.ASCII.GetString(packet, 28, 19).TrimEnd(GeneralFunctions.TrimChars());
            al.CentralName = Encoding.ASCII.GetString(packet, 7, 20).TrimEnd(GeneralFunctions.TrimChars());
            al.Message = Encoding.ASCII.GetString(packet, 47, 20).TrimEnd(GeneralFunctions.TrimChars());
            al.ZoneName = Encoding.ASCII.GetString(packet, 68, 32).TrimEnd(GeneralFunctions.TrimChars());
            al.ZoneID = packet[67];
            
            if (mCurrentPage != PageEnum.AnVal)
            {
                SetPage(PageEnum.Messages);
            }
            mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
            ((Messages)mPages[PageEnum.Messages]).AddReport(al, Tabs.GenFault);
        }

        public void ParseGeneralReport(List<byte> data)
        {
            // The message here spans 32 bytes, 47–78, which sets the 79-byte minimum. Byte 27
            // becomes GenFault through a plain enum cast.
            if (data.Count < 79)
            {
                return;
            }
            byte[] packet = data.ToArray();
            SetLed(mLedGenFault, true);

            Alert al = new Alert();
            al.CentralID = data[6];
            al.CentralName = Encoding.ASCII.GetString(packet, 7, 20).TrimEnd(GeneralFunctions.TrimChars());
            al.GenFault = (Generalfault)data[27];
            al.Description = Encoding.ASCII.GetString(packet, 28, 19).TrimEnd(GeneralFunctions.TrimChars());
            al.Message = Encoding.ASCII.GetString(packet, 47, 32).TrimEnd(GeneralFunctions.TrimChars());
            if (mCurrentPage != PageEnum.AnVal)
            {
                SetPage(PageEnum.Messages);
            }
            mBtnSilence.Style = (Style)FindResource("SideButtonEnabled");
            ((Messages)mPages[PageEnum.Messages]).AddReport(al, Tabs.GenFault);
        }

        

        public void ParseGenInfo(List<byte> data)
        {
            // Reads the central id at 6, the central name at 7–26, three slave bytes at 28–30 and
            // the back beep at 31. Back beep counts as on only when it is exactly 1. Byte 27 is
            // not read.
            if (data.Count < 32)
            {
                return;
            }
            Protocol.CurrentCentralId = data[6];
            Protocol.CurrentCentralName = Encoding.ASCII.GetString(data.ToArray(), 7, 20).TrimEnd(GeneralFunctions.TrimChars());
            Protocol.Slave1 = data[28];
            Protocol.Slave2 = data[29];
            Protocol.Slave3 = data[30];
            Protocol.BackBeep = data[31] == 1;
        }

        public void ParseLanguage(byte languagecode)
        {
            // Unknown language codes fall back to Dutch ("nl"), the same culture as the Nederlands
            // code.
            switch (languagecode)
            {
                case (byte)WeldeNixLanguage.Nederlands:
                    WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("nl");
                    break;
                case (byte)WeldeNixLanguage.Frans:
                    WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("fr");
                    break;
                case (byte)WeldeNixLanguage.Engels:
                    WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("en");
                    break;
                default:
                    WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo("nl");
                    break;
            }
            // Both detector type lists are refilled after the new culture is set.
            Protocol.FillDetectorTypeList();
            DetectorTypeList.FillDetectorTypeList();
        }

        public void ParseGroupsInUse(List<byte> data)
        {
            if (data.Count < 22)
            {
                return;
            }
            // Bytes 6–21 carry 64 groups, four per byte in the low nibble; the high nibble is
            // ignored. Example: byte 7 = 0x05 marks groups 4 and 6 (zero-based) in use and groups
            // 5 and 7 not in use.
            for (int byteCount = 0; byteCount < 16; byteCount++)
            {
                for (int bitCount = 0; bitCount < 4; bitCount++)
                {
                    // Math.Pow yields 1, 2, 4 and 8 here. These doubles are exact, so the byte
                    // cast keeps their value.
                    byte flag = (byte)Math.Pow(2, bitCount);
                    Protocol.Groups[(byteCount * 4) + bitCount].InUse = ((data[byteCount + 6] & flag) == flag);
                }
            }
        }


        public void EvacDelayed(bool enabled)
        {
            // The button text shows the current mode: EvacDelay while the delay is on, EvacDirect
            // otherwise.
            if (enabled)
            {
                mBtnEvacDelay.Content = GeneralFunctions.GetUIString("EvacDelay");
            }
            else
            {
                mBtnEvacDelay.Content = GeneralFunctions.GetUIString("EvacDirect");
            }
        }

        /// <summary>
        /// Byte 6 is the central id and bytes 7–70 are one status byte per group: bit 0 alarm, 1
        /// error, 2 out of service, 3 in test, 4 warning. Bytes 71 and 72 hold the panel-wide
        /// flags, so at least 73 bytes are needed.
        /// </summary>
        public void ParseLedState(List<byte> data)
        {
            if (data.Count < 73)
            {
                return;
            }
            Protocol.CurrentCentralId = data[6];
            for (int groupCount = 0; groupCount < 64; groupCount++)
            {
                // Group n's status byte is data[7 + n]. For example, 0x05 at index 7 marks group 0
                // as in alarm and out of service.
                Protocol.Groups[groupCount].Alarm = ((data[7 + groupCount]) & 0x01) == 1;
                Protocol.Groups[groupCount].Error = ((data[7 + groupCount]) & 0x02) == 2;
                Protocol.Groups[groupCount].OutOfService = ((data[7 + groupCount]) & 0x04) == 4;
                Protocol.Groups[groupCount].InTest = ((data[7 + groupCount]) & 0x08) == 8;
                Protocol.Groups[groupCount].Warning = ((data[7 + groupCount]) & 0x10) == 16;
            }
            byte flag1 = data[71];
            byte flag2 = data[72];

            // Skipped for one packet after CODE_CP_RESET. The flag is cleared right after, whether
            // or not it was set.
            if (!VirtualPanel.SkipIndicatorsReset)
            {
                SetLed(mLedFire, (flag2 & 0x01) == 1);
                SetLed(mLedEvacuation, (flag2 & 0x02) == 2);
                SetLed(mLedGenFault, (flag2 & 0x04) == 4);
            }
            VirtualPanel.SkipIndicatorsReset = false;
            SetLed(mLedSystemFault, (flag2 & 0x08) == 8);
            SetLed(mLedInTest, (flag1 & 0x02) == 2);
            // Bit 0 of flag1 means out of service, so the in-use LED always shows its opposite.
            SetLed(mLedInUse, !((flag1 & 0x01) == 1));
            SetLed(mLedOutService, (flag1 & 0x01) == 1);
            // Sirens out of service (bit 2) take precedence over siren fault (bit 3). With neither
            // bit set, the siren LED and its text are cleared.
            if ((flag1 & 0x04) == 4)
            {
                tbSirene.Text = GeneralFunctions.GetUIString("SirOutService");
                SetLed(mLedSirene, true);
            }
            else
            {
                if ((flag1 & 0x08) == 8)
                {
                    tbSirene.Text = GeneralFunctions.GetUIString("SirFault");
                    SetLed(mLedSirene, true);
                }
                else
                {
                    tbSirene.Text = string.Empty;
                    SetLed(mLedSirene, false);
                }
            }
            // With bit 4 set, the Sirenes button is shown in red with the SirenesOff text. Without
            // it, the button gets the enabled style and the SirenesOn text. Nothing here hides the
            // button; only CODE_CP_RESET and the constructor do.
            if ((flag1 & 0x10) == 16)
            {
                mBtnSirenes.Visibility = System.Windows.Visibility.Visible;
            }
            mBtnSirenes.Style = (Style)((flag1 & 0x10) == 16 ? FindResource("SideButtonRed") : FindResource("SideButtonEnabled"));
            mBtnSirenes.Content = (flag1 & 0x10) == 16 ? GeneralFunctions.GetUIString("SirenesOff") : GeneralFunctions.GetUIString("SirenesOn");

        }

        public void ParseConsoleMessage(List<byte> data)
        {
            if (data.Count < 7)
            {
                return;
            }
            byte[] packet = data.ToArray();
            // Byte 6 is the message type. The boot messages and any type not listed change
            // nothing.
            switch ((ConsoleMessage)packet[6])
            {
                case ConsoleMessage.GeneralMessage:
                case ConsoleMessage.GeneralMessageWithBackbeep:
                    if (packet.Length < 47)
                    {
                        break;
                    }
                    // The text is 40 bytes at 7–46, hence the 47-byte check. Extra's Token becomes
                    // false while the message contains "tokencontrole" in any letter case, and
                    // becomes true again on ResetGeneralMessage.
                    string s = GeneralFunctions.ParseName(packet, 7, 40);
                    mMessages.Content = s;
                    VirtualPanel.GetPage<Extra>(PageEnum.Extra).Token = !s.ToLower().Contains("tokencontrole");
                    break;
                case ConsoleMessage.ResetGeneralMessage:
                    mMessages.Content = string.Empty;
                    VirtualPanel.GetPage<Extra>(PageEnum.Extra).Token = true;
                    break;
                case ConsoleMessage.BootMessage1:
                case ConsoleMessage.BootMessage2:
                case ConsoleMessage.BootMessage3:
                case ConsoleMessage.BootMessage4:
                    break;
            }
        }

        public void ParseGroupStatus(List<byte> data)
        {
            // Layout: 6 central id, 7–27 central name (21 bytes here), 28 group number, 29–61
            // group name, 62 in-test count, 63 out-of-service count, 64 total. That makes 65 bytes
            // the minimum.
            if (data.Count < 65)
            {
                return;
            }
            byte[] packet = data.ToArray();

            byte testCount = packet[62];
            byte outServiceCount = packet[63];
            byte testtotal = packet[64];
            byte gnr = packet[28];

            // Earlier messages for this group are removed first, so each status packet replaces
            // the previous one. With both counts at 0 only the removal happens, but the page still
            // switches.
            VirtualPanel.GetPage<Messages>(PageEnum.Messages).CleanPreviousGroupMessages(gnr);

            if (testCount > 0)
            {
                Alert al = new Alert();

                al.CentralID = packet[6];
                al.GroupID = gnr;
                al.CentralName = Encoding.ASCII.GetString(packet, 7, 21).TrimEnd(GeneralFunctions.TrimChars());
                al.Description = string.Format("{0} nr {1}: {2}", 
                                                GeneralFunctions.GetUIString("Group"), 
                                                packet[28], 
                                                Encoding.ASCII.GetString(packet, 29, 33).TrimEnd(GeneralFunctions.TrimChars()));
                // Example: 10 of 10 in test gives GroupInTest, and 3 of 10 gives "Amount : 3/10".
                // A total of 0 always gives the count form, such as "Amount : 2/0".
                if ((testCount == testtotal) && (testtotal != 0))
                {
                    al.Message = GeneralFunctions.GetUIString("GroupInTest");
                }
                else
                {
                    al.Message = string.Format("{0} : {1}/{2}",
                                               GeneralFunctions.GetUIString("Amount"),
                                               testCount.ToString(),
                                               testtotal.ToString());
                }
                VirtualPanel.GetPage<Messages>(PageEnum.Messages).AddReport(al, Tabs.InTest);
            }

            if (outServiceCount > 0)
            {
                Alert al = new Alert();
                al.CentralID = packet[6];
                al.GroupID = gnr;
                al.CentralName = Encoding.ASCII.GetString(packet, 7, 21).TrimEnd(GeneralFunctions.TrimChars());
                al.Description = string.Format("{0} nr {1}: {2}",
                                                GeneralFunctions.GetUIString("Group"),
                                                packet[28],
                                                Encoding.ASCII.GetString(packet, 29, 33).TrimEnd(GeneralFunctions.TrimChars()));
                // Same rule as the in-test alert, applied to the out-of-service count. One packet
                // can add both alerts.
                if ((outServiceCount == testtotal) && (testtotal != 0))
                {
                    al.Message = GeneralFunctions.GetUIString("GroupOutService");
                }
                else
                {
                    al.Message = string.Format("{0} : {1}/{2}",
                                               GeneralFunctions.GetUIString("Amount"),
                                               outServiceCount.ToString(),
                                               testtotal.ToString());
                }
                VirtualPanel.GetPage<Messages>(PageEnum.Messages).AddReport(al, Tabs.OutService);
            }

            if (mCurrentPage != PageEnum.AnVal)
            {
                SetPage(PageEnum.Messages);
            }
        }

        public void ParseDateTime(List<byte> data)
        {
            if (data.Count < 12)
            {
                return;
            }
            byte[] packet = data.ToArray();
            // Bytes 6–11 are year, month, day, hour, minute and second, used exactly as given.
            // Values outside DateTime's ranges, such as month 0, make the constructor throw
            // ArgumentOutOfRangeException.
            Pages.DateTime.Clock = new System.DateTime(packet[6], packet[7], packet[8], packet[9], packet[10], packet[11]);

            // Day and month names come from the localization culture, so they follow the language
            // set by ParseLanguage.
            DateTimeFormatInfo nfi = DateTimeFormatInfo.GetInstance(WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture);

            StringBuilder s = new StringBuilder();
            s.Append(nfi.GetDayName(Pages.DateTime.Clock.DayOfWeek));
            s.Append(" ");
            s.Append(Pages.DateTime.Clock.Day.ToString());
            s.Append(" ");
            s.Append(nfi.GetMonthName(Pages.DateTime.Clock.Month));
            s.Append(" '");
            s.Append(Pages.DateTime.Clock.Year.ToString());
            s.Append(" - ");

            string hour, minutes;
            {
                // Hour and minute are padded to two digits, so 7 and 5 give "07:05". The full line
                // reads "<day name> <day> <month name> '<year> - HH:mm".
                hour = Pages.DateTime.Clock.Hour.ToString().Trim();
                if (hour.Length < 2)
                    hour = string.Format("0{0}", hour);
                minutes = Pages.DateTime.Clock.Minute.ToString().Trim();
                if (minutes.Length < 2)
                    minutes = string.Format("0{0}", minutes);
                s.Append(hour);
                s.Append(":");
                s.Append(minutes);
                mDateTime.Content = s.ToString();
            }
        }

        private void Silence_Clicked(object sender, RoutedEventArgs e)
        {
            // The button turns yellow at once, and silence is sent either way. The flag passed to
            // SendSilence tells Protocol whether access is above None.
            mBtnSilence.Style = (Style)FindResource("SideButtonYellow");
            if (AccessCode.Level > AccessLevels.None)
            {
                Protocol.SendSilence(true);
            }
            else
            {
                Protocol.SendSilence(false);
            }
        }

        /// <summary>
        /// The guarded side buttons share one pattern: with access above None they send their
        /// command, and without it they request User level and open the access code page.
        /// </summary>
        private void Restart_Clicked(object sender, RoutedEventArgs e)
        {
            if (AccessCode.Level > AccessLevels.None)
            {
                Protocol.SendReset();
            }
            else
            {
                AccessCode.RequestedLevel = AccessLevels.User;
                SetPage(PageEnum.AccessCode);
            }
        }

        private void EvacDelayed_Clicked(object sender, RoutedEventArgs e)
        {
            if (AccessCode.Level > AccessLevels.None)
            {
                Protocol.SendEvacDelay();
            }
            else
            {
                AccessCode.RequestedLevel = AccessLevels.User;
                SetPage(PageEnum.AccessCode);
            }
        }

        private void Evacuatie_Clicked(object sender, RoutedEventArgs e)
        {
            if (AccessCode.Level > AccessLevels.None)
            {
                Protocol.SendEvacuationStatus(true);
            }
            else
            {
                AccessCode.RequestedLevel = AccessLevels.User;
                SetPage(PageEnum.AccessCode);
            }
        }

        private void SirenesOff_Clicked(object sender, RoutedEventArgs e)
        {
            if (AccessCode.Level > AccessLevels.None)
            {
                Protocol.SendSireneService();
            }
            else
            {
                AccessCode.RequestedLevel = AccessLevels.User;
                SetPage(PageEnum.AccessCode);
            }
        }
    }
}

/*
 * Shows one detector of a central, zone or group, lets the user step through zones and detectors,
 * and toggles the out-of-service and test states of a detector. Show asks for the zone name. The
 * zone-name reply triggers a service/test state request for the current detector, and that reply
 * fills the detector fields. The request field records what was last asked, so a CODE_ABSENT reply
 * updates the zone row or the detector row. The selected IDs are static, so the selection survives
 * between showings. The toggles need an access level above None; otherwise they send the user to
 * the AccessCode page, which returns here.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// Interaction logic for MessageInfo.xaml
    /// </summary>
    public partial class MessageInfo : UserControl, IBasePage
    {
        #region Static

        /// <summary>
        /// Kept across instances and showings. Zone and detector numbers start at 1, and 0 means
        /// none chosen yet; Show and the zone-name reply replace 0 with 1.
        /// </summary>
        internal static byte CentralID = 0;
        internal static byte ZoneID = 0;
        internal static byte GroupID = 0;
        internal static byte DetectorID = 0;
        internal static string CentralName = string.Empty;
        internal static string ZoneName = string.Empty;
        /// <summary>
        /// Set by Show when no zone was chosen; while true, each detector reply shows the detector
        /// stepping buttons.
        /// </summary>
        internal static bool IterateDetectors = false;

        #endregion

        public MessageInfo()
        {
            InitializeComponent();

            this.packetDelegate = new PacketArrivedDelegate(Protocol_PacketArrived);
            // request starts at Central, the state in which Back leaves the page.
            this.request = RequestType.Central;

            IterateDetectors = false;
        }

        #region IBasePage Members

        public void Show()
        {
            Protocol.PacketArrived += this.packetDelegate;

            this.Clear();

            // Any access level other than None styles them enabled; the buttons stay clickable
            // when styled disabled and then route to the access code page instead.
            if (AccessCode.Level > AccessLevels.None)
            {
                this.mSetOutService.Style = (Style)this.FindResource("SideButtonEnabled");
                this.mSetInTest.Style = (Style)this.FindResource("SideButtonEnabled");
            }
            else
            {
                this.mSetOutService.Style = (Style)this.FindResource("SideButtonDisabled");
                this.mSetInTest.Style = (Style)this.FindResource("SideButtonDisabled");
            }

            this.mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(CentralID);
            this.mCentralName.Text = CentralName;

            this.ShowZoneButtons(true);

            // Decided before ZoneID is defaulted: with no zone and no group chosen, the detector
            // parts stay hidden until the first detector reply arrives.
            bool showDetector = (ZoneID != 0) || (GroupID != 0);

            this.ShowDetectorCaption(showDetector);
            this.ShowDetectorData(showDetector);
            this.ShowDetectorShiftButtons(showDetector);

            // For example, a first visit with ZoneID 0 asks for zone 1 and turns on detector
            // stepping.
            if (ZoneID == 0)
            {
                ZoneID = 1;

                IterateDetectors = true;
            }

            // Setting request before sending lets a CODE_ABSENT reply be applied to the zone row.
            this.request = RequestType.Zone;
            Protocol.SendAskZoneName(ZoneID);
        }

        public void Hide()
        {
            Protocol.PacketArrived -= this.packetDelegate;
        }

        #endregion

        #region Private methods

        private void Protocol_PacketArrived(List<byte> packet)
        {
            byte[] data = packet.ToArray();

            // Byte 4 is the packet code, and byte 6 holds the zone or detector number the reply
            // refers to.
            switch (data[4])
            {
                case (byte)PanelCode.CODE_ABSENT:
                    GeneralFunctions.ReportIncoming("CODE_ABSENT", packet);

                    // An absent zone keeps zone selection open and hides all detector parts. An
                    // absent detector keeps stepping available but hides its data and state
                    // buttons.
                    switch (this.request)
                    {
                        case RequestType.Zone:
                            this.mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(data[6]);
                            this.mZoneName.Text = GeneralFunctions.GetUIString("Absent");

                            this.ShowZoneButtons(true);
                            this.ShowDetectorShiftButtons(false);
                            this.ShowDetectorCaption(false);
                            this.ShowDetectorData(false);
                            break;
                        case RequestType.Detector:
                            this.mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(data[6]);
                            this.mDetectorName.Text = GeneralFunctions.GetUIString("Absent");

                            this.ShowDetectorShiftButtons(true);
                            this.ShowDetectorCaption(true);
                            this.ShowDetectorData(false);
                            break;
                    }

                    break;
                case (byte)PanelCode.CODE_CP_ZONE_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_ZONE_NAME", packet);

                    this.mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(data[6]);
                    // The name is cached in ZoneName so later detector replies for a plain zone
                    // can show it.
                    this.mZoneName.Text = ZoneName = GeneralFunctions.ParseName(data, 7, 32);

                    // Once the zone is known, zone selection is hidden and the page moves to
                    // detector requests, starting at detector 1 when none was chosen.
                    this.ShowZoneButtons(false);

                    this.request = RequestType.Detector;

                    if (DetectorID == 0)
                    {
                        DetectorID = 1;
                    }

                    Protocol.SendAskServiceTestState(DetectorID, ZoneID);

                    break;
                case (byte)PanelCode.CODE_CP_ST_STATE:
                    GeneralFunctions.ReportIncoming("CODE_CP_ST_STATE", packet);

                    // Stepping buttons appear only when Show found no zone chosen.
                    this.ShowDetectorShiftButtons(IterateDetectors);

                    this.ShowDetectorData(true);
                    this.ShowDetectorCaption(true);

                    // DetectorID follows the detector the panel reports, so the next step starts
                    // from it.
                    DetectorID = data[6];

                    // A nonzero byte 58 is a group number. The zone row then shows the group and
                    // its 32-byte name from byte 59, and the detector number gets the zone from
                    // byte 7 in parentheses. Otherwise byte 7 is shown as the zone with the cached
                    // zone name.
                    if (data[58] != 0)
                    {
                        this.mZoneNumber.Text = GeneralFunctions.ParseGroupNumber(data[58]);
                        this.mZoneName.Text = GeneralFunctions.ParseName(data, 59, 32);

                        this.mDetectorNumber.Text = string.Format("{0} ({1} {2})",
                            GeneralFunctions.ParseDetectorNumber(data[6]),
                            GeneralFunctions.GetUIString("Zone"),
                            data[7].ToString());
                    }
                    else
                    {
                        this.mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(data[7]);
                        this.mZoneName.Text = ZoneName;

                        this.mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(data[6]);
                    }

                    // The detector name is 50 bytes from byte 8. Byte 91 is zero when the detector
                    // is out of service, and byte 92 is nonzero when it is in test. Each status
                    // label shows the state, and its button names the action that reverses it; for
                    // example, byte 91 = 0 gives Yes and InService. Three characters from byte 93
                    // go to mAnVal.
                    this.mDetectorName.Text = GeneralFunctions.ParseName(data, 8, 50);

                    this.mOutService.Content = GeneralFunctions.GetUIString(data[91] == 0 ? "Yes" : "No");
                    this.mSetOutService.Content = GeneralFunctions.GetUIString(data[91] == 0 ? "InService" : "OutService");

                    this.mInTest.Content = GeneralFunctions.GetUIString(data[92] == 0 ? "No" : "Yes");
                    this.mSetInTest.Content = GeneralFunctions.GetUIString(data[92] == 0 ? "InTest" : "OutTest");

                    this.mAnVal.Content = GeneralFunctions.ParseName(data, 93, 3);

                    break;
                case (byte)PanelCode.CODE_ST_STATE:
                    // Unlike CODE_CP_ST_STATE, this reply updates only one pair of status label
                    // and button, chosen by the detector state in byte 27, and it is not passed to
                    // ReportIncoming.
                    switch ((DetectorState)data[27])
                    {
                        case DetectorState.DetectorInDienst:
                            this.mSetOutService.Content = GeneralFunctions.GetUIString("OutService");
                            this.mOutService.Content = GeneralFunctions.GetUIString("No");
                            break;
                        case DetectorState.DetectorUitDienst:
                            this.mSetOutService.Content = GeneralFunctions.GetUIString("InService");
                            this.mOutService.Content = GeneralFunctions.GetUIString("Yes");
                            break;
                        case DetectorState.DetectorInTest:
                            this.mSetInTest.Content = GeneralFunctions.GetUIString("OutTest");
                            this.mInTest.Content = GeneralFunctions.GetUIString("Yes");
                            break;
                        case DetectorState.DetectorUitTest:
                            this.mSetInTest.Content = GeneralFunctions.GetUIString("InTest");
                            this.mInTest.Content = GeneralFunctions.GetUIString("No");
                            break;
                    }

                    break;
            }
        }
        /// <summary>
        /// Empties the text fields but leaves button captions and visibility, which Show sets next.
        /// </summary>
        internal void Clear()
        {
            this.mCentralNumber.Text = string.Empty;
            this.mCentralName.Text = string.Empty;

            this.mZoneNumber.Text = string.Empty;
            this.mZoneName.Text = string.Empty;

            this.mDetectorNumber.Text = string.Empty;
            this.mDetectorName.Text = string.Empty;

            this.mOutService.Content = string.Empty;
            this.mInTest.Content = string.Empty;
            this.mAnVal.Content = string.Empty;
        }

        /// <summary>
        /// The visibility helpers use Hidden, so the layout keeps its space when these parts
        /// disappear.
        /// </summary>
        internal void ShowZoneButtons(bool show)
        {
            if (show)
            {
                this.mBtnZoneMin.Visibility = Visibility.Visible;
                this.mBtnZonePlus.Visibility = Visibility.Visible;
                this.mBtnSetZone.Visibility = Visibility.Visible;
            }
            else
            {
                this.mBtnZoneMin.Visibility = Visibility.Hidden;
                this.mBtnZonePlus.Visibility = Visibility.Hidden;
                this.mBtnSetZone.Visibility = Visibility.Hidden;
            }
        }
        internal void ShowDetectorShiftButtons(bool show)
        {
            if (show)
            {
                this.mBtnDetectorMin.Visibility = Visibility.Visible;
                this.mBtnDetectorPlus.Visibility = Visibility.Visible;

                this.mBtnDetectorMin10.Visibility = Visibility.Visible;
                this.mBtnDetectorPlus10.Visibility = Visibility.Visible;
            }
            else
            {
                this.mBtnDetectorMin.Visibility = Visibility.Hidden;
                this.mBtnDetectorPlus.Visibility = Visibility.Hidden;

                this.mBtnDetectorMin10.Visibility = Visibility.Hidden;
                this.mBtnDetectorPlus10.Visibility = Visibility.Hidden;
            }
        }
        internal void ShowDetectorCaption(bool show)
        {
            if (show)
            {
                this.mDetectorNumber.Visibility = Visibility.Visible;
                this.mDetectorName.Visibility = Visibility.Visible;
            }
            else
            {
                this.mDetectorNumber.Visibility = Visibility.Hidden;
                this.mDetectorName.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Covers the status grid and both action buttons, so hiding it also removes the service
        /// and test toggles.
        /// </summary>
        internal void ShowDetectorData(bool show)
        {
            if (show)
            {
                this.mDetGrid.Visibility = Visibility.Visible;
                this.mSetOutService.Visibility = Visibility.Visible;
                this.mSetInTest.Visibility = Visibility.Visible;
            }
            else
            {
                this.mDetGrid.Visibility = Visibility.Hidden;
                this.mSetOutService.Visibility = Visibility.Hidden;
                this.mSetInTest.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Event handlers

        private void Back(object sender, RoutedEventArgs e)
        {
            // From the detector view, Back returns to zone selection without leaving the page;
            // from any other state it goes to the default page.
            switch (this.request)
            {
                case RequestType.Detector:
                    this.ShowDetectorCaption(false);
                    this.ShowDetectorData(false);
                    this.ShowDetectorShiftButtons(false);
                    this.ShowZoneButtons(true);

                    // request becomes Central, so a second Back leaves the page.
                    this.request = RequestType.Central;

                    break;
                default:
                    VirtualPanel.SetPage(VirtualPanel.DefaultPage);

                    break;
            }
        }
        /// <summary>
        /// ZoneID is a byte: from 1, a step down gives 0, which becomes 16, and from 0 it wraps to
        /// 255, which also becomes 16. Zone steps only change the ID; SetZone sends the request.
        /// </summary>
        private void DecrementZone(object sender, RoutedEventArgs e)
        {
            ZoneID--;

            if (ZoneID < 1 || ZoneID > 16)
            {
                ZoneID = 16;
            }
        }
        /// <summary>
        /// From 16, a step up gives 17, which wraps to 1.
        /// </summary>
        private void IncrementZone(object sender, RoutedEventArgs e)
        {
            ZoneID++;

            if (ZoneID < 1 || ZoneID > 16)
            {
                ZoneID = 1;
            }
        }
        private void SetZone(object sender, RoutedEventArgs e)
        {
            this.request = RequestType.Zone;

            Protocol.SendAskZoneName(ZoneID);
        }
        /// <summary>
        /// Detector numbers run from 1 to 126, and each step immediately asks for the state of the
        /// new detector.
        /// </summary>
        private void DecrementDetector(object sender, RoutedEventArgs e)
        {
            DetectorID--;

            if (DetectorID < 1 || DetectorID > 126)
            {
                DetectorID = 126;
            }

            Protocol.SendAskServiceTestState(DetectorID, ZoneID);
        }
        private void IncrementDetector(object sender, RoutedEventArgs e)
        {
            DetectorID++;

            if (DetectorID < 1 || DetectorID > 126)
            {
                DetectorID = 1;
            }

            Protocol.SendAskServiceTestState(DetectorID, ZoneID);
        }
        /// <summary>
        /// Byte arithmetic wraps: from 5, subtracting 10 gives 251, which is out of range and
        /// becomes 126 rather than 121.
        /// </summary>
        private void Decrement10Detector(object sender, RoutedEventArgs e)
        {
            DetectorID -= 10;

            if (DetectorID < 1 || DetectorID > 126)
            {
                DetectorID = 126;
            }

            Protocol.SendAskServiceTestState(DetectorID, ZoneID);
        }
        /// <summary>
        /// From 120, adding 10 gives 130, which is out of range and becomes 1.
        /// </summary>
        private void Increment10Detector(object sender, RoutedEventArgs e)
        {
            DetectorID += 10;

            if (DetectorID < 1 || DetectorID > 126)
            {
                DetectorID = 1;
            }

            Protocol.SendAskServiceTestState(DetectorID, ZoneID);
        }
        private void SetOutService(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;

            // Any level above None is enough. Without one, the request is recorded for the
            // AccessCode page and the user is sent there, returning here after a correct code.
            if (AccessCode.Level > AccessLevels.None)
            {
                // The requested state is the opposite of the displayed one: "No" out of service
                // sends Off, which takes the detector out of service. The check compares localized
                // text, so it depends on the label being set from the same UI string.
                Protocol.SendServiceTestState(DGZitem.Detector, TestOrServiceItem.Service,
                    this.mOutService.Content.ToString() == GeneralFunctions.GetUIString("No") ? OnOff.Off : OnOff.On, DetectorID, ZoneID);
            }
            else
            {
                AccessCode.RequestedLevel = AccessLevels.User;
                AccessCode.CallerPage = PageEnum.MessageInfo;

                VirtualPanel.SetPage(PageEnum.AccessCode);
            }
        }
        private void SetInTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;

            if (AccessCode.Level > AccessLevels.None)
            {
                // Here a No in-test label sends On, which puts the detector into test; any other
                // label sends Off.
                Protocol.SendServiceTestState(DGZitem.Detector, TestOrServiceItem.Test,
                    this.mInTest.Content.ToString() == GeneralFunctions.GetUIString("No") ? OnOff.On : OnOff.Off, DetectorID, ZoneID);
            }
            else
            {
                AccessCode.RequestedLevel = AccessLevels.User;
                AccessCode.CallerPage = PageEnum.MessageInfo;

                VirtualPanel.SetPage(PageEnum.AccessCode);
            }
        }

        #endregion

        /// <summary>
        /// request tracks what the page last asked for and selects how CODE_ABSENT and Back behave.
        /// </summary>
        PacketArrivedDelegate packetDelegate;
        RequestType request;
    }
}

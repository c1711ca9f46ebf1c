/*
 * Lets the user walk a panel from central to zone or group to detector, showing one detector's
 * service, test and analog state and toggling its test or service flag. Show subscribes to
 * Protocol.PacketArrived and asks for the central name. Each later step is a request sent through
 * Protocol and a reply routed through Protocol_PacketArrived, which updates the view and often
 * sends the next request. The selection lives in static fields that outlive the page, and the
 * request field records what was last asked so an absent reply is labelled at the right level.
 * Flags set before Show choose zones or groups, plain stepping or panel-side searches for
 * detectors out of service or in test, or a hand-off to AnValGrid.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace VirtualPanelLib.Pages
{
    public partial class AnVal : UserControl, IBasePage
    {
        #region Members

        /// <summary>
        /// Static, so the chosen zone, group, detector and their names outlive the page instance
        /// and are what Show restores; CurrentZone or CurrentDetector at 0 means nothing is
        /// selected.
        /// </summary>
        internal static byte CurrentZone = 0;
        internal static byte CurrentGroup = 0;
        internal static byte CurrentDetector = 0;
        internal static string CurrentCentralName = string.Empty;
        internal static string CurrentDetectorName = string.Empty;
        internal static string CurrentGroupName = string.Empty;

        /// <summary>
        /// Mode flags read throughout the page. Group swaps zones 1 to 16 for groups 1 to 64. ByNet
        /// makes the select button open AnValGrid. ByOutOfService and ByInTest turn detector
        /// stepping into a search by the panel. CanEdit reveals the test and service buttons.
        /// </summary>
        internal static bool CanEdit = false,
                             Group = false,
                             ByNet = false,
                             ByOutOfService = false,
                             ByInTest = false;

        /// <summary>
        /// Which toggle was sent last; ParseAckn uses it to decide which flag an acknowledgement
        /// confirms.
        /// </summary>
        private TestOrServiceItem tos;
        private PacketArrivedDelegate packetDelegate;
        /// <summary>
        /// Level of the last request (central, zone or detector), so ParseAbsent knows which labels
        /// to mark absent.
        /// </summary>
        private RequestType request;
        /// <summary>
        /// Search kind set by SetZone; ParseNextPreviousServiceTest uses it to choose the "none
        /// found" text.
        /// </summary>
        private DetectorShiftState shiftstate;
        /// <summary>
        /// State of the shown detector, taken from the last state reply or acknowledged toggle;
        /// SetInTest and SetOutService read it to send the opposite setting.
        /// </summary>
        internal static bool OutOfService = false, InTest = false;
        #endregion

        public AnVal()
        {
            InitializeComponent();

            // Kept in a field so Hide removes the same delegate instance that Show added.
            this.packetDelegate = new PacketArrivedDelegate(Protocol_PacketArrived);
        }

        private void Back(object sender, RoutedEventArgs e)
        {
            // In normal mode the detector grid shows which level is active. In filtered modes the
            // zone buttons are the indicator instead, since ParseNextPreviousServiceTest hides the
            // grid and the step buttons when it reaches the end of the list.
            if (!ByOutOfService && !ByInTest)
            {
                if (this.mDetGrid.Visibility == Visibility.Hidden)
                {
                    // Clearing zone and detector makes the next Show skip restoring a selection,
                    // because it needs both to be above 0.
                    ResetFields();
                    CurrentZone = 0;
                    CurrentDetector = 0;
                    VirtualPanel.SetPage(VirtualPanel.DefaultPage);
                }
                else
                {
                    // Steps back from the detector view to zone selection without leaving the
                    // page.
                    ShowDetectorSingleShiftButtons(false);
                    ShowDetectorDecaShiftButtons(false);
                    ShowDetectorData(false);
                    ShowZoneButtons(true);
                    ShowZoneSelectButton(true);
                }
            }
            else{
                if (this.mBtnZoneMin.Visibility == Visibility.Visible)
                {
                    ResetFields();
                    CurrentZone = 0;
                    CurrentDetector = 0;
                    VirtualPanel.SetPage(VirtualPanel.DefaultPage);
                }
                else
                {
                    ShowDetectorSingleShiftButtons(false);
                    ShowDetectorDecaShiftButtons(false);
                    ShowDetectorData(false);
                    ShowZoneButtons(true);
                    ShowZoneSelectButton(true);
                }
            }
        }

        #region Interface IBasePage

        public void Show()
        {
            // Show and Hide must alternate. Each Show without a Hide adds another subscription,
            // and every packet is then handled once per subscription.
            Protocol.PacketArrived += this.packetDelegate;
            ResetFields();
            // Both values must be non-zero for the labels to be refilled from the static fields;
            // the text appears at once, before any reply arrives.
            if (CurrentZone > 0 && CurrentDetector > 0)
            {
                ShowZoneButtons(true);
                request = RequestType.Central;
                mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(Protocol.CurrentCentralId);
                mCentralName.Text = CurrentCentralName;
                // In group mode the zone line shows the group number instead.
                mZoneNumber.Text = Group ? GeneralFunctions.ParseGroupNumber(CurrentGroup) : GeneralFunctions.ParseZoneNumber(CurrentZone);
                mZoneName.Text = CurrentGroupName;
                mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(CurrentDetector);
                mDetectorName.Text = CurrentDetectorName;
            }
            else
            {
                ShowZoneButtons(false);
                request = RequestType.Central;
            }
            ShowDetectorSingleShiftButtons(false);
            ShowDetectorDecaShiftButtons(false);
            ShowDetectorData(false);
            // The reply starts the chain: the CODE_CP_CENTR_NAME handler moves to zone or group 1
            // and asks for its name, so a restored zone is replaced at that point.
            Protocol.SendAskCentralName(Protocol.CurrentCentralId);
        }

        private void Protocol_PacketArrived(System.Collections.Generic.List<byte> packet)
        {
            // Byte 4 holds the panel code, and the parsers read their payload from byte 6 on;
            // codes not listed here are ignored.
            switch ((PanelCode)packet[4])
            {
                case PanelCode.CODE_ABSENT:
                    GeneralFunctions.ReportIncoming("CODE_ABSENT", packet);
                    ParseAbsent(packet);
                    break;

                case PanelCode.CODE_ACKN: // ACK
                    GeneralFunctions.ReportIncoming("CODE_ACKN", packet);
                    ParseAckn(packet);
                    break;

                case PanelCode.CODE_CP_NP_DET_ST:
                    GeneralFunctions.ReportIncoming("CODE_CP_NP_DET_ST", packet);
                    // Search results are stepped one match at a time, so the ten-step buttons are
                    // hidden.
                    ShowDetectorDecaShiftButtons(false);
                    ParseNextPreviousServiceTest(packet);
                    break;

                case PanelCode.CODE_CP_CENTR_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_CENTR_NAME", packet);
                    // The formatted central number goes both on screen and into
                    // Protocol.CurrentCentralName.
                    Protocol.CurrentCentralName = mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(packet[6]);
                    mCentralName.Text = GeneralFunctions.ParseName(packet.ToArray(), 7, 20);
                    this.request = RequestType.Zone;
                    // Every central-name reply restarts at zone 1 and group 1. Because request is
                    // now Zone, an absent reply to the following name request is shown at zone or
                    // group level.
                    CurrentZone = 1;
                    CurrentGroup = 1;
                    ShowZoneButtons(true);
                    if (!Group)
                        Protocol.SendAskZoneName(CurrentZone);
                    else
                        Protocol.SendAskGroupName(CurrentGroup);
                    break;

                case PanelCode.CODE_CP_ZONE_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_ZONE_NAME", packet);
                    // Zone names are ignored in group mode and group names outside it, so only the
                    // kind matching Group writes the shared zone label fields.
                    if (Group) break;
                    mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(packet[6]);
                    mZoneName.Text = GeneralFunctions.ParseName(packet.ToArray(), 7, 32);
                    ShowZoneSelectButton(true);
                    break;

                case PanelCode.CODE_CP_GROUP_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_GROUP_NAME", packet);
                    if (!Group) break;
                    mZoneNumber.Text = GeneralFunctions.ParseGroupNumber(packet[6]);
                    mZoneName.Text = GeneralFunctions.ParseName(packet.ToArray(), 7, 32);
                    ShowZoneSelectButton(true);
                    break;

                case PanelCode.CODE_CP_ST_STATE:
                    GeneralFunctions.ReportIncoming("CODE_CP_ST_STATE", packet);
                    // A state reply switches from zone selection to the detector view; the
                    // ten-step buttons appear only in plain stepping mode.
                    ShowZoneButtons(false);
                    ShowZoneSelectButton(false);
                    ShowDetectorData(true);
                    ShowDetectorSingleShiftButtons(true);
                    if (!ByOutOfService && !ByInTest)
                        ShowDetectorDecaShiftButtons(true);
                    ParseServiceTestState(packet);
                    break;
            }
        }

        public void Hide()
        {
            Protocol.PacketArrived -= this.packetDelegate;
        }
        #endregion

        #region Interactions

        private void DecrementZone(object sender, RoutedEventArgs e)
        {
            if (!Group)
            {
                // Zones cycle over 1 to 16: zone 1 minus one gives 0, which is out of range and
                // becomes 16.
                if (--CurrentZone < 1 || CurrentZone > 16) CurrentZone = 16;
                Protocol.SendAskZoneName(CurrentZone);
            }
            else
            {
                // Groups wrap the same way over 1 to 64; group 1 minus one becomes 64.
                if (--CurrentGroup < 1 || CurrentGroup > 64) CurrentGroup = 64;
                Protocol.SendAskGroupName(CurrentGroup);
            }
            this.request = RequestType.Zone;
        }

        private void IncrementZone(object sender, RoutedEventArgs e)
        {
            if (!Group)
            {
                // Zone 16 plus one gives 17, which wraps to 1; groups wrap from 64 to 1.
                if (++CurrentZone < 1 || CurrentZone > 16) CurrentZone = 1;
                Protocol.SendAskZoneName(CurrentZone);
            }
            else
            {
                if (++CurrentGroup < 1 || CurrentGroup > 64) CurrentGroup = 1;
                Protocol.SendAskGroupName(CurrentGroup);
            }
            this.request = RequestType.Zone;
        }

        private void IncrementDetector(object sender, RoutedEventArgs e)
        {
            if (!ByOutOfService && !ByInTest)
            {
                // Detectors cycle over 1 to 126, so 126 plus one wraps to 1. In group mode the
                // counter still moves, but the panel is asked for the group's next item instead.
                // ParseServiceTestState then overwrites CurrentDetector from the reply.
                if (++CurrentDetector < 1 || CurrentDetector > 126) CurrentDetector = 1;
                this.request = RequestType.Detector;
                if (!Group)
                    Protocol.SendAskServiceTestState(CurrentDetector, CurrentZone);
                else
                    Protocol.SendAskGroupItem(LogbookItinerary.Next, CurrentGroup);
            }
            else
            {
                // In search modes the panel looks for the next matching detector after the current
                // one in the current zone; ParseNextPreviousServiceTest handles the reply.
                if (ByOutOfService)
                    Protocol.SendAskNextPreviousDetectorST(CurrentDetector, CurrentZone, DetectorShiftState.NextDetectorOutOfService);
                else if (ByInTest)
                    Protocol.SendAskNextPreviousDetectorST(CurrentDetector, CurrentZone, DetectorShiftState.NextDetectorInTest);
            }
        }

        private void DecrementDetector(object sender, RoutedEventArgs e)
        {
            if (!ByOutOfService && !ByInTest)
            {
                // Detector 1 minus one gives 0, which is out of range and becomes 126.
                if (--CurrentDetector < 1 || CurrentDetector > 126) CurrentDetector = 126;
                this.request = RequestType.Detector;
                if (!Group)
                    Protocol.SendAskServiceTestState(CurrentDetector, CurrentZone);
                else
                    Protocol.SendAskGroupItem(LogbookItinerary.Previous, CurrentGroup);
            }
            else
            {
                if (ByOutOfService)
                    Protocol.SendAskNextPreviousDetectorST(CurrentDetector, CurrentZone, DetectorShiftState.PreviousDetectorOutOfService);
                else if (ByInTest)
                    Protocol.SendAskNextPreviousDetectorST(CurrentDetector, CurrentZone, DetectorShiftState.PreviousDetectorInTest);
            }
        }

        private void Increment10Detector(object sender, RoutedEventArgs e)
        {
            if (!Group)
            {
                // A ten-step past the end restarts at 1 instead of carrying the remainder:
                // detector 120 plus 10 is 130, so detector 1 is requested. In group mode nothing
                // is sent.
                if ((CurrentDetector += 10) < 1 || CurrentDetector > 126) CurrentDetector = 1;
                Protocol.SendAskServiceTestState(CurrentDetector, CurrentZone);
            }
            this.request = RequestType.Detector;
        }

        private void Decrement10Detector(object sender, RoutedEventArgs e)
        {
            if (!Group)
            {
                // Stepping below the start leaves the byte outside 1 to 126, so the result is 126:
                // detector 5 minus 10 wraps to 251 as a byte, then becomes 126.
                if ((CurrentDetector -= 10) < 1 || CurrentDetector > 126) CurrentDetector = 126;
                Protocol.SendAskServiceTestState(CurrentDetector, CurrentZone);
            }
            this.request = RequestType.Detector;
        }

        private void SetZone(object sender, RoutedEventArgs e)
        {
            // With ByNet the zone is handed to AnValGrid, which takes over instead of this page's
            // detector view.
            if (ByNet)
            {
                AnValGrid.CurrentZone = CurrentZone;
                VirtualPanel.SetPage(PageEnum.AnValGrid);
            }
            else
            {
                if (ByOutOfService)
                {
                    // Search modes start from detector 0 in the chosen zone and record the search
                    // kind for the "none found" text.
                    this.ShowDetectorDecaShiftButtons(false);
                    shiftstate = DetectorShiftState.NextDetectorOutOfService;
                    Protocol.SendAskNextPreviousDetectorST(0, CurrentZone, shiftstate);
                }
                else if (ByInTest)
                {
                    this.ShowDetectorDecaShiftButtons(false);
                    shiftstate = DetectorShiftState.NextDetectorInTest;
                    Protocol.SendAskNextPreviousDetectorST(0, CurrentZone, shiftstate);
                }
                else
                {
                    // Plain mode always starts at detector 1 of the zone.
                    CurrentDetector = 1;
                    if (!Group)
                    {
                        Protocol.SendAskServiceTestState(CurrentDetector, CurrentZone);
                        this.request = RequestType.Detector;
                    }
                    else
                    {
                        // Groups are entered through the panel's own item order, and request stays
                        // Zone so an absent reply marks the whole group absent.
                        Protocol.SendAskGroupItem(LogbookItinerary.Start, CurrentGroup);
                        this.request = RequestType.Zone;
                    }
                }
            }
        }

        private void SetInTest(object sender, RoutedEventArgs e)
        {
            // tos is set before sending so that the matching acknowledgement flips the right flag.
            tos = TestOrServiceItem.Test;
            // Asks for the opposite of the current test state: Off when the detector is in test,
            // On otherwise.
            Protocol.SendServiceTestState(DGZitem.Detector,
                                          TestOrServiceItem.Test,
                                          InTest ? OnOff.Off : OnOff.On,
                                          CurrentDetector,
                                          CurrentZone);
        }

        private void SetOutService(object sender, RoutedEventArgs e)
        {
            tos = TestOrServiceItem.Service;
            // Sends On when the detector is out of service and Off when it is in service, the
            // reverse of SetInTest's mapping.
            Protocol.SendServiceTestState(DGZitem.Detector,
                                          TestOrServiceItem.Service,
                                          OutOfService ? OnOff.On : OnOff.Off,
                                          CurrentDetector,
                                          CurrentZone);
        }
        #endregion

        #region GUI

        /// <summary>
        /// Shows or hides the zone step buttons together with the select button;
        /// ShowZoneSelectButton controls the select button alone.
        /// </summary>
        private void ShowZoneButtons(bool show)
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

        private void ShowZoneSelectButton(bool show)
        {
            this.mBtnSetZone.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        private void ShowDetectorData(bool show)
        {
            if (show)
            {
                this.mDetectorName.Visibility = Visibility.Visible;
                this.mDetectorNumber.Visibility = Visibility.Visible;
                this.mDetGrid.Visibility = Visibility.Visible;
                // The test and service toggles appear only when CanEdit is set, and hiding always
                // hides them.
                this.mSetInTest.Visibility = CanEdit ? Visibility.Visible : Visibility.Hidden;
                this.mSetOutService.Visibility = CanEdit ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                this.mDetectorName.Visibility = Visibility.Hidden;
                this.mDetectorNumber.Visibility = Visibility.Hidden;
                this.mDetGrid.Visibility = Visibility.Hidden;
                this.mSetInTest.Visibility = Visibility.Hidden;
                this.mSetOutService.Visibility = Visibility.Hidden;
            }
        }

        private void ShowDetectorSingleShiftButtons(bool show)
        {
            this.mBtnDetectorMin.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            this.mBtnDetectorPlus.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        private void ShowDetectorDecaShiftButtons(bool show)
        {
            // The ten-step buttons never show in group mode, whatever show says.
            if (show && !Group)
            {
                this.mBtnDetectorMin10.Visibility = Visibility.Visible;
                this.mBtnDetectorPlus10.Visibility = Visibility.Visible;
            }
            else
            {
                this.mBtnDetectorMin10.Visibility = Visibility.Hidden;
                this.mBtnDetectorPlus10.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Clears every label and value but leaves visibility to the Show helpers.
        /// </summary>
        private void ResetFields()
        {
            mCentralNumber.Text = string.Empty;
            mCentralName.Text = string.Empty;
            mZoneNumber.Text = string.Empty;
            mZoneName.Text = string.Empty;
            mDetectorNumber.Text = string.Empty;
            mDetectorName.Text = string.Empty;
            mOutService.Content = string.Empty;
            mInTest.Content = string.Empty;
            mAnVal.Content = string.Empty;
        }

        /// <summary>
        /// Reads one detector's state reply. The detector number is at byte 6 and the zone at byte
        /// 7. The name is read from byte 8 with length 50, and the group is at byte 58. The service
        /// byte is 91, the test byte is 92, and a three-character ASCII analog value sits at bytes
        /// 93 to 95.
        /// </summary>
        private void ParseServiceTestState(System.Collections.Generic.List<byte> packet)
        {
            byte[] bytes = packet.ToArray();

            this.mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(bytes[6]);
            this.mDetectorName.Text = GeneralFunctions.ParseName(bytes, 8, 50);

            // Byte 91 equal to 0 means out of service, while byte 92 equal to 1 means in test; any
            // other value counts as the opposite state.
            OutOfService = bytes[91] == 0;
            this.mOutService.Content = OutOfService ? GeneralFunctions.GetUIString("Yes") : GeneralFunctions.GetUIString("No");
            this.mSetOutService.Content = OutOfService ? GeneralFunctions.GetUIString("InService") : GeneralFunctions.GetUIString("OutService");

            InTest = bytes[92] == 1;
            this.mInTest.Content = InTest ? GeneralFunctions.GetUIString("Yes") : GeneralFunctions.GetUIString("No");
            this.mSetInTest.Content = InTest ? GeneralFunctions.GetUIString("OutTest") : GeneralFunctions.GetUIString("InTest");

            // Only the end of the three characters is trimmed, using GeneralFunctions.TrimChars.
            this.mAnVal.Content = Encoding.ASCII.GetString(bytes, 93, 3).TrimEnd(GeneralFunctions.TrimChars());

            // The selection follows the reply, so later stepping starts from the detector the
            // panel returned, not the one requested.
            CurrentGroup = packet[58];
            CurrentZone = packet[7];
            CurrentDetector = packet[6];
            if (ByOutOfService || ByInTest)
            {
                // Search results with a non-zero group byte show that group on the zone line and
                // add byte 7 as a net number. For example, detector 5 with byte 7 equal to 3 reads
                // as the detector number followed by "(Net 3)".
                if (packet[58] > 0)
                {
                    mZoneNumber.Text = GeneralFunctions.ParseGroupNumber(packet[58]);
                    mZoneName.Text = GeneralFunctions.ParseName(bytes, 59, 32);
                    mDetectorNumber.Text = string.Format("{0} (Net {1})", GeneralFunctions.ParseDetectorNumber(bytes[6]), packet[7].ToString());
                }
            }
        }

        private void ParseAbsent(System.Collections.Generic.List<byte> packet)
        {
            // The missing item is reported at the level of the last request.
            switch (request)
            {
                case RequestType.Central:
                    mCentralNumber.Text = string.Format("{0} {1}", GeneralFunctions.GetUIString("Central"), Protocol.CurrentCentralId);
                    mCentralName.Text = GeneralFunctions.GetUIString("Absent");
                    break;

                case RequestType.Zone:
                    if (Group)
                    {
                        mZoneNumber.Text = string.Format("{0} {1}", GeneralFunctions.GetUIString("Group"), CurrentGroup);
                        mZoneName.Text = GeneralFunctions.GetUIString("Absent");
                    }
                    else
                    {
                        mZoneNumber.Text = string.Format("{0} {1}", GeneralFunctions.GetUIString("Zone"), CurrentZone);
                        mZoneName.Text = GeneralFunctions.GetUIString("Absent");
                    }
                    // An absent zone or group cannot be entered, so its select button and all
                    // detector controls are hidden.
                    ShowZoneSelectButton(false);
                    ShowDetectorData(false);
                    ShowDetectorSingleShiftButtons(false);
                    ShowDetectorDecaShiftButtons(false);
                    break;

                case RequestType.Detector:
                    mDetectorNumber.Text = string.Format("{0} {1}", GeneralFunctions.GetUIString("Detector"), CurrentDetector);
                    mDetectorName.Text = GeneralFunctions.GetUIString("Absent");
                    // For an absent detector only the number and name lines stay visible. The step
                    // buttons are left as they are, so the user can move past it.
                    ShowDetectorData(false);
                    this.mDetectorName.Visibility = Visibility.Visible;
                    this.mDetectorNumber.Visibility = Visibility.Visible;
                    break;
                default: 
                    break;

            }
        }

        private void ParseAckn(System.Collections.Generic.List<byte> packet)
        {
            // Every acknowledgement is taken as confirming the last toggle sent and flips that
            // flag locally, so the labels stay correct only if each toggle gets exactly one ACK.
            if (tos == TestOrServiceItem.Test)
            {
                InTest = !InTest;
                this.mInTest.Content = InTest ? GeneralFunctions.GetUIString("Yes") : GeneralFunctions.GetUIString("No");
                this.mSetInTest.Content = InTest ? GeneralFunctions.GetUIString("OutTest") : GeneralFunctions.GetUIString("InTest");
            }
            else
            {
                OutOfService = !OutOfService;
                this.mSetOutService.Content = OutOfService ? GeneralFunctions.GetUIString("InService") : GeneralFunctions.GetUIString("OutService");
                this.mOutService.Content = OutOfService ? GeneralFunctions.GetUIString("Yes") : GeneralFunctions.GetUIString("No");
            }
        }

        private void ParseNextPreviousServiceTest(System.Collections.Generic.List<byte> packet)
        {
            // The returned detector becomes current even when the search reports the end.
            CurrentDetector = packet[6];

            // Byte 7 equal to 127 is treated as the end of the search. The grid and step buttons
            // are hidden, and only the name line remains, showing the message for the search kind.
            if (packet[7] == 127)
            {
                ShowDetectorSingleShiftButtons(false);
                ShowDetectorData(false);
                this.mDetectorName.Visibility = Visibility.Visible;
                switch (shiftstate)
                {
                    case DetectorShiftState.NextDetectorInTest:
                        mDetectorName.Text = GeneralFunctions.GetUIString("NoDetsInTest");
                        break;
                    case DetectorShiftState.NextDetectorOutOfService:
                        mDetectorName.Text = GeneralFunctions.GetUIString("NoDetsOutService");
                        break;
                    case DetectorShiftState.PreviousDetectorInTest:
                        mDetectorName.Text = GeneralFunctions.GetUIString("NoDetsInTest");
                        break;
                    case DetectorShiftState.PreviousDetectorOutOfService:
                        mDetectorName.Text = GeneralFunctions.GetUIString("NoDetsOutService");
                        break;
                }
            }
            else
                Protocol.SendAskServiceTestState(CurrentDetector, CurrentZone);
        }
        #endregion
    }
}

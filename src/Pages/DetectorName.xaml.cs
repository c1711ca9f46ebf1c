/*
 * A WPF page that walks the panel's naming data step by step, from the central, to a zone, to a
 * detector, showing each name the panel sends back. Show attaches Protocol_PacketArrived to
 * Protocol.PacketArrived and asks for the central name. A central reply automatically triggers the
 * zone request, and SetZone starts the detector request. The request field records which level was
 * asked last, so that a CODE_ABSENT reply, which names no level, is shown in the right fields. The
 * step buttons move the zone through 1..16 and the detector through 1..126 with wrap-around,
 * sending a new request on each step, and Hide detaches the handler.
 */
namespace VirtualPanelLib.Pages
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for DetectorName.xaml
    /// </summary>
    public partial class DetectorName : UserControl, IBasePage
    {
        /// <summary>
        /// Zone counter kept in 1..16 by the zone buttons; Show and ClearFields do not reset it, so
        /// the page reopens on the zone chosen before.
        /// </summary>
        private byte currentZone = 1;
        /// <summary>
        /// Detector counter kept in 1..126 by the detector buttons; like the zone it survives Show,
        /// and SetZone reuses it for the newly chosen zone.
        /// </summary>
        private byte currentDetector = 1;
        /// <summary>
        /// Held in a field so Show and Hide add and remove the same handler on the static
        /// Protocol.PacketArrived event.
        /// </summary>
        private PacketArrivedDelegate packetDelegate;
        /// <summary>
        /// Level of the last request; the CODE_ABSENT branch and Back both read it to decide what
        /// to do.
        /// </summary>
        private RequestType request;

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectorName" /> class.
        /// </summary>
        public DetectorName()
        {
            this.InitializeComponent();
            this.packetDelegate = new PacketArrivedDelegate(this.Protocol_PacketArrived);
            this.request = RequestType.Central;
        }

        /// <summary>
        /// Processing packet received
        /// </summary>
        /// <param name="packet">Packet received</param>
        private void Protocol_PacketArrived(List<byte> packet)
        {
            // Byte 4 holds the reply code and byte 6 the central, zone or detector number, so the
            // packet must hold at least five bytes before the switch and seven for the branches
            // that read byte 6.
            byte[] data = packet.ToArray();
            byte code = data[4];
            switch (code)
            {
                case (byte)PanelCode.CODE_CP_CENTR_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_CENTR_NAME", packet);
                    // The chained assignment stores the same parsed number both as the protocol's
                    // current central name and in the text box.
                    Protocol.CurrentCentralName = this.mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(data[6]);
                    this.mCentralName.Text = GeneralFunctions.ParseName(data, 7, 20);
                    // Switching to Zone before sending makes a CODE_ABSENT answer to the zone
                    // request land in the zone branch; this reply is what carries the page from
                    // the central to the zone level.
                    this.request = RequestType.Zone;
                    Protocol.SendAskZoneName(this.currentZone);
                    break;

                case (byte)PanelCode.CODE_CP_ZONE_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_ZONE_NAME", packet);
                    // Zone buttons appear only once a zone reply arrives; after an absent central
                    // they stay hidden, so the chain stops there.
                    this.ShowZoneButtons(true);
                    this.mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(data[6]);
                    this.mZoneName.Text = GeneralFunctions.ParseName(data, 7, 32);
                    break;

                case (byte)PanelCode.CODE_ABSENT:
                    GeneralFunctions.ReportIncoming("CODE_ABSENT", packet);
                    // The absent reply has no level of its own, so the level last requested
                    // decides which fields show "Absent".
                    switch (this.request)
                    {
                        case RequestType.Central:
                            this.mCentralNumber.Text = string.Empty;
                            this.mCentralName.Text = GeneralFunctions.GetUIString("Absent");
                            break;

                        case RequestType.Zone:
                            // The reply has no usable number here, so the number shown comes from
                            // the local counter.
                            this.mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(this.currentZone);
                            this.mZoneName.Text = GeneralFunctions.GetUIString("Absent");
                            break;

                        // The page still switches to detector mode so the user can step to another
                        // detector number.
                        case RequestType.Detector:
                            this.mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(this.currentDetector);
                            this.mDetectorName.Text = GeneralFunctions.GetUIString("Absent");
                            this.ShowZoneButtons(false);
                            this.ShowDetectorControls(true);
                            // Must follow ShowDetectorControls(true), which has just made the edit
                            // button visible; hiding it again keeps an absent detector from being
                            // opened in the keypad.
                            this.mBtnEditName.Visibility = Visibility.Hidden;
                            break;
                    }

                    break;

                case (byte)PanelCode.CODE_CP_DET_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_DET_NAME", packet);
                    this.mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(data[6]);
                    // Unlike the central and zone names, the detector name is read from offset 8,
                    // so byte 7 is skipped.
                    this.mDetectorName.Text = GeneralFunctions.ParseName(data, 8, 50);
                    this.ShowZoneButtons(false);
                    this.ShowDetectorControls(true);
                    break;
            }
        }

        /// <summary>
        /// Show page
        /// </summary>
        public void Show()
        {
            // The handler is attached before the central request is sent, so it is in place when
            // the reply is processed.
            Protocol.PacketArrived += this.packetDelegate;
            this.ClearFields();
            this.ShowZoneButtons(false);
            this.ShowDetectorControls(false);
            // Resets the level because the previous visit may have ended at Zone or Detector.
            this.request = RequestType.Central;
            Protocol.SendAskCentralName(Protocol.CurrentCentralId);
        }

        /// <summary>
        /// Hide page
        /// </summary>
        public void Hide()
        {
            // Without this the static event would keep delivering packets to this page after it is
            // left.
            Protocol.PacketArrived -= this.packetDelegate;
        }

        /// <summary>
        /// Show zone buttons
        /// </summary>
        /// <param name="show">true - show buttons, false - hide buttons</param>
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

        /// <summary>
        /// Show detector controls
        /// </summary>
        /// <param name="show">true - show controls, false - hide controls</param>
        private void ShowDetectorControls(bool show)
        {
            if (show)
            {
                this.mBtnDetectorMin.Visibility = Visibility.Visible;
                this.mBtnDetectorMin10.Visibility = Visibility.Visible;
                this.mBtnDetectorPlus.Visibility = Visibility.Visible;
                this.mBtnDetectorPlus10.Visibility = Visibility.Visible;
                this.mDetectorNumber.Visibility = Visibility.Visible;
                this.mDetectorName.Visibility = Visibility.Visible;
                this.mBtnEditName.Visibility = Visibility.Visible;
            }
            else
            {
                this.mBtnDetectorMin.Visibility = Visibility.Hidden;
                this.mBtnDetectorMin10.Visibility = Visibility.Hidden;
                this.mBtnDetectorPlus.Visibility = Visibility.Hidden;
                this.mBtnDetectorPlus10.Visibility = Visibility.Hidden;
                this.mDetectorNumber.Visibility = Visibility.Hidden;
                this.mDetectorName.Visibility = Visibility.Hidden;
                this.mBtnEditName.Visibility = Visibility.Hidden;
            }
        }
        
        /// <summary>
        /// Decrement zone number
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void DecrementZone(object sender, RoutedEventArgs e)
        {
            // Example: at 1 the byte drops to 0, fails the < 1 test and wraps to 16.
            this.currentZone--;
            if ((this.currentZone < 1) || (this.currentZone > 16))
            {
                this.currentZone = 16;
            }

            // Sets the level so that an absent reply for this zone clears the zone fields and not
            // the detector fields.
            this.request = RequestType.Zone;
            Protocol.SendAskZoneName(this.currentZone);
        }

        /// <summary>
        /// Increment zone number
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void IncrementZone(object sender, RoutedEventArgs e)
        {
            // Example: at 16 the byte rises to 17, fails the > 16 test and wraps to 1.
            this.currentZone++;
            if ((this.currentZone < 1) || (this.currentZone > 16))
            {
                this.currentZone = 1;
            }

            this.request = RequestType.Zone;
            Protocol.SendAskZoneName(this.currentZone);
        }
        
        /// <summary>
        /// Set zone number
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void SetZone(object sender, RoutedEventArgs e)
        {
            // Asks for the detector currently held in the counter within the chosen zone; the
            // detector controls only appear once that reply or an absent reply arrives.
            this.request = RequestType.Detector;
            Protocol.SendAskDetectorName(this.currentDetector, this.currentZone);
        }

        /// <summary>
        /// Decrement detector number
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void DecrementDetector(object sender, RoutedEventArgs e)
        {
            // The request level is left unchanged, so an absent reply goes to the detector branch
            // only while the level is still Detector from SetZone.
            this.currentDetector--;
            if ((this.currentDetector < 1) || (this.currentDetector > 126))
            {
                this.currentDetector = 126;
            }

            Protocol.SendAskDetectorName(this.currentDetector, this.currentZone);
        }

        /// <summary>
        /// Increment detector number
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void IncrementDetector(object sender, RoutedEventArgs e)
        {
            this.currentDetector++;
            if ((this.currentDetector < 1) || (this.currentDetector > 126))
            {
                this.currentDetector = 1;
            }

            Protocol.SendAskDetectorName(this.currentDetector, this.currentZone);
        }

        /// <summary>
        /// Decrement detector number by 10
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void DecrementDetector10(object sender, RoutedEventArgs e)
        {
            // Byte arithmetic wraps under C#'s default unchecked context, so 5 - 10 gives 251,
            // which fails the > 126 test and becomes 126 rather than 121.
            this.currentDetector -= 10;
            if ((this.currentDetector < 1) || (this.currentDetector > 126))
            {
                this.currentDetector = 126;
            }

            Protocol.SendAskDetectorName(this.currentDetector, this.currentZone);
        }

        /// <summary>
        /// Increment detector number by 10
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void IncrementDetector10(object sender, RoutedEventArgs e)
        {
            // Example: 120 + 10 gives 130, which is out of range and restarts at 1, not at 4.
            this.currentDetector += 10;
            if ((this.currentDetector < 1) || (this.currentDetector > 126))
            {
                this.currentDetector = 1;
            }

            Protocol.SendAskDetectorName(this.currentDetector, this.currentZone);
        }

        /// <summary>
        /// Return to previous page
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void Back(object sender, RoutedEventArgs e)
        {
            // In detector mode Back returns to zone selection without sending a request; at the
            // central or zone level it leaves the page.
            switch (this.request)
            {
                case RequestType.Detector:
                    this.ShowDetectorControls(false);
                    this.ShowZoneButtons(true);
                    // Restoring Zone lets a later absent reply for a zone step update the zone
                    // fields again.
                    this.request = RequestType.Zone;
                    break;

                default:
                    VirtualPanel.SetPage(VirtualPanel.DefaultPage);
                    break;
            }
        }

        /// <summary>
        /// Open the keypad on the shown detector
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Event params</param>
        private void EditName(object sender, RoutedEventArgs e)
        {
            // The detector is handed over through static fields, so they must be set before the
            // page switch.
            Keypad.CurrentDetectorName = this.mDetectorName.Text;
            // The counters, not the displayed number text, are passed, so the keypad gets the
            // numeric zone and detector.
            Keypad.CurrentDetectorNumber = this.currentDetector;
            Keypad.CurrentZoneNumber = this.currentZone;
            VirtualPanel.SetPage(PageEnum.Keypad);
        }

        /// <summary>
        /// Clear all fields
        /// </summary>
        private void ClearFields()
        {
            // Clears only the text; the counters and the control visibility are left to the
            // caller.
            this.mCentralNumber.Text = string.Empty;
            this.mCentralName.Text = string.Empty;
            this.mZoneNumber.Text = string.Empty;
            this.mZoneName.Text = string.Empty;
            this.mDetectorNumber.Text = string.Empty;
            this.mDetectorName.Text = string.Empty;
        }
    }
}

/*
 * Lets the user browse the central, then a zone, then a detector of the panel, and see that
 * detector's name and type. Show subscribes to incoming packets and asks for the central name.
 * Each reply fills its fields and may send the next question: a central reply asks for the current
 * zone, and SetZone asks for the current detector. The request field follows these steps, so Back
 * and a bare CODE_ABSENT reply know which level is active. Hide must be called to unsubscribe, and
 * EditType hands the selected detector to DetectorTypeList before switching page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// Interaction logic for DetectorKind.xaml
    /// </summary>
    public partial class DetectorKind : UserControl, IBasePage
    {
        /// <summary>
        /// Kept in a field so that Hide removes the same delegate instance that Show added.
        /// </summary>
        private PacketArrivedDelegate packetDelegate;

        /// <summary>
        /// Zone being browsed, kept within 1 to 16 by the zone steppers. Show does not reset it, so
        /// the page reopens on the last zone used.
        /// </summary>
        private byte currentZone = 1;
        /// <summary>
        /// Detector being browsed, kept within 1 to 126 by the detector steppers and, like the
        /// zone, kept across Show calls.
        /// </summary>
        private byte currentDetector = 1;
        /// <summary>
        /// Raw type byte from the last CODE_CP_DET_NAME reply, passed on by EditType.
        /// </summary>
        private byte currentDetectorType;

        /// <summary>
        /// Records which question was sent last, so a bare CODE_ABSENT reply can be shown
        /// against the central, the zone or the detector.
        /// </summary>
        private RequestType request;

        public DetectorKind()
        {
            InitializeComponent();
            // The handler is only created here; it receives packets between Show and Hide.
            packetDelegate = new PacketArrivedDelegate(Protocol_PacketArrived);
            request = RequestType.Central;
        }

        #region IBasePage Members

        public void Show()
        {
            // Each Show adds the handler once, so without a matching Hide a later Show would make
            // every packet be handled twice.
            Protocol.PacketArrived += packetDelegate;
            ClearFields();
            ShowZoneButtons(false);
            ShowDetectorControls(false);
            ShowEditButton(false);
            // The first question is for the central, so an absent reply at this point blanks the
            // central fields.
            request = RequestType.Central;
            Protocol.SendAskCentralName(Protocol.CurrentCentralId);
        }

        public void Hide()
        {
            // Removes the handler so the page stops reacting to packets while another page is
            // shown.
            Protocol.PacketArrived -= packetDelegate; 
        }

        #endregion

        #region Code behind
        /// <summary>
        /// Handles each reply by its code byte and ignores codes not listed here.
        /// </summary>
        private void Protocol_PacketArrived(List<byte> packet)
        {
            byte[] bytes = packet.ToArray();
            switch (bytes[4])
            {
                case (byte)PanelCode.CODE_CP_CENTR_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_CENTR_NAME", packet);
                    // Byte 6 holds the central number, and the parsed text is also stored on
                    // Protocol as the current central name.
                    Protocol.CurrentCentralName = mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(bytes[6]);
                    mCentralName.Text = GeneralFunctions.ParseName(bytes, 7, 20);
                    // A central reply moves the page on to the zone step and asks at once for the
                    // current zone.
                    request = RequestType.Zone;
                    Protocol.SendAskZoneName(currentZone);
                    break;
                case (byte)PanelCode.CODE_CP_ZONE_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_ZONE_NAME", packet);
                    // The zone steppers and the set button appear only once a zone reply has
                    // arrived.
                    ShowZoneButtons(true);
                    mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(bytes[6]);
                    mZoneName.Text = GeneralFunctions.ParseName(bytes, 7, 32);
                    break;
                case (byte)PanelCode.CODE_CP_DET_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_DET_NAME", packet);
                    mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(bytes[6]);
                    // The detector name starts at offset 8, after the detector number in byte 6.
                    mDetectorName.Text = GeneralFunctions.ParseName(bytes, 8, 50);
                    // The type sits at byte 58, after the name field, and is shown through the
                    // Protocol.DetectorDeviceTypes lookup.
                    currentDetectorType = bytes[58];
                    mDetectorType.Text = Protocol.DetectorDeviceTypes[(DetectorDevice)currentDetectorType];
                    ShowEditButton(true);
                    // Moving to detector view hides the zone controls, so the zone can only be
                    // changed again after Back.
                    ShowZoneButtons(false);
                    ShowDetectorControls(true);
                    break;
                case (byte)PanelCode.CODE_ABSENT:
                    GeneralFunctions.ReportIncoming("CODE_ABSENT", packet);
                    // CODE_ABSENT carries no number, so the number that was asked for is shown
                    // from local state.
                    switch (request)
                    {
                        case RequestType.Central:
                            mCentralNumber.Text = string.Empty;
                            mCentralName.Text = GeneralFunctions.GetUIString("Absent");
                            break;
                        case RequestType.Zone:
                            mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(currentZone);
                            mZoneName.Text = GeneralFunctions.GetUIString("Absent");
                            break;
                        case RequestType.Detector:
                            mDetectorNumber.Text = GeneralFunctions.ParseDetectorNumber(currentDetector);
                            mDetectorName.Text = GeneralFunctions.GetUIString("Absent");
                            mDetectorType.Text = string.Empty;
                            // The edit button is hidden for an absent detector, so EditType only
                            // runs after a real detector reply has set currentDetectorType.
                            ShowEditButton(false);
                            ShowZoneButtons(false);
                            ShowDetectorControls(true);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the buttons' layout space, so the page does not shift
        /// when they appear.
        /// </summary>
        private void ShowZoneButtons(bool show)
        {
            if (show)
            {
                mBtnZoneMin.Visibility = Visibility.Visible;                
                mBtnZonePlus.Visibility = Visibility.Visible;
                mBtnSetZone.Visibility = Visibility.Visible;
            }
            else
            {
                mBtnZoneMin.Visibility = Visibility.Hidden;                
                mBtnZonePlus.Visibility = Visibility.Hidden;
                mBtnSetZone.Visibility = Visibility.Hidden;
            }
        }

        private void ShowDetectorControls(bool show)
        {
            if (show)
            {
                mBtnDetectorMin.Visibility = Visibility.Visible;
                mBtnDetectorMin10.Visibility = Visibility.Visible;
                mBtnDetectorPlus.Visibility = Visibility.Visible;
                mBtnDetectorPlus10.Visibility = Visibility.Visible;
                mDetectorNumber.Visibility = Visibility.Visible;
                mDetectorName.Visibility = Visibility.Visible;
                mDetectorType.Visibility = Visibility.Visible;
            }
            else
            {                
                mBtnDetectorMin.Visibility = Visibility.Hidden;
                mBtnDetectorMin10.Visibility = Visibility.Hidden;
                mBtnDetectorPlus.Visibility = Visibility.Hidden;
                mBtnDetectorPlus10.Visibility = Visibility.Hidden;
                mDetectorNumber.Visibility = Visibility.Hidden;
                mDetectorName.Visibility = Visibility.Hidden;
                mDetectorType.Visibility = Visibility.Hidden;
            }
        }

        private void ShowEditButton(bool show)
        {
            mBtnEditName.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Wraps below 1: stepping down from zone 1 gives 0, which fails the range check and
        /// becomes 16.
        /// </summary>
        private void DecrementZone(object sender, RoutedEventArgs e)
        {
            currentZone--;
            if (currentZone < 1 || currentZone > 16)
            {
                currentZone = 16;
            }
            request = RequestType.Zone;
            Protocol.SendAskZoneName(currentZone);
        }

        /// <summary>
        /// Wraps above 16: stepping up from zone 16 gives 17, which becomes 1.
        /// </summary>
        private void IncrementZone(object sender, RoutedEventArgs e)
        {
            currentZone++;
            if (currentZone < 1 || currentZone > 16)
            {
                currentZone = 1;
            }
            request = RequestType.Zone;
            Protocol.SendAskZoneName(currentZone);            
        }

        /// <summary>
        /// Enters the detector step; from now on Back returns to the zone step and an absent reply
        /// is shown against the detector.
        /// </summary>
        private void SetZone(object sender, RoutedEventArgs e)
        {
            request = RequestType.Detector;
            Protocol.SendAskDetectorName(currentDetector, currentZone);
        }

        /// <summary>
        /// Leaves request as SetZone set it, so an absent reply is still shown against the
        /// detector. Stepping down from 1 gives 0, which becomes 126.
        /// </summary>
        private void DecrementDetector(object sender, RoutedEventArgs e)
        {
            currentDetector--;
            if (currentDetector < 1 || currentDetector > 126)
            {
                currentDetector = 126;
            }
            Protocol.SendAskDetectorName(currentDetector, currentZone);            
        }

        /// <summary>
        /// Stepping up from 126 gives 127, which becomes 1.
        /// </summary>
        private void IncrementDetector(object sender, RoutedEventArgs e)
        {
            currentDetector++;
            if (currentDetector < 1 || currentDetector > 126)
            {
                currentDetector = 1;
            }
            Protocol.SendAskDetectorName(currentDetector, currentZone);
        }

        private void DecrementDetector10(object sender, RoutedEventArgs e)
        {
            // Byte arithmetic wraps here, so 5 minus 10 gives 251 in an unchecked context; the
            // range check then turns it into 126.
            currentDetector -= 10;
            if (currentDetector < 1 || currentDetector > 126)
            {
                currentDetector = 126;
            }
            Protocol.SendAskDetectorName(currentDetector, currentZone);
        }

        private void IncrementDetector10(object sender, RoutedEventArgs e)
        {
            // Any overshoot goes back to 1 rather than carrying the remainder, so 120 plus 10
            // gives 130, which becomes 1 and not 4.
            currentDetector += 10;
            if (currentDetector < 1 || currentDetector > 126)
            {
                currentDetector = 1;
            }
            Protocol.SendAskDetectorName(currentDetector, currentZone);
        }

        /// <summary>
        /// At the detector step, Back returns to the zone step without any new request. At any
        /// other step it leaves for the default page.
        /// </summary>
        private void Back(object sender, RoutedEventArgs e)
        {
            switch (request)
            {
                case RequestType.Detector:
                    ShowDetectorControls(false);
                    ShowEditButton(false);
                    ShowZoneButtons(true);
                    request = RequestType.Zone;
                    break;
                default:
                    VirtualPanel.SetPage(VirtualPanel.DefaultPage);
                    break;
            }
        }

        /// <summary>
        /// Hands zone, detector and type to DetectorTypeList through its static members before
        /// switching, because the new page reads them from there.
        /// </summary>
        private void EditType(object sender, RoutedEventArgs e)
        {
            DetectorTypeList.CurrentZone = currentZone;
            DetectorTypeList.CurrentDetector = currentDetector;
            DetectorTypeList.CurrentDetectorType = currentDetectorType;
            VirtualPanel.SetPage(PageEnum.DetectorTypeList);
        }

        /// <summary>
        /// Blanks only the text; the controls' visibility is set separately by the Show helpers.
        /// </summary>
        private void ClearFields()
        {
            mCentralNumber.Text = string.Empty;
            mCentralName.Text = string.Empty;
            mZoneNumber.Text = string.Empty;
            mZoneName.Text = string.Empty;
            mDetectorNumber.Text = string.Empty;
            mDetectorName.Text = string.Empty;
            mDetectorType.Text = string.Empty;
        }
        #endregion        
    }
}

/*
 * Runs a detector test on one zone and lets the user browse the reports that come back. Show
 * subscribes to packets and asks for the central name, and the central reply in turn asks for the
 * current zone. A zone reply enables Start and Stop; Start puts the zone into test, and each
 * CODE_CP_REPORT_DET_TEST packet is added to a report list. The newest report is shown at once,
 * and Previous and Next move through the list. While a test runs, the zone steppers and Back are
 * hidden, so Stop has to be pressed before the zone can be changed or the page left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// Interaction logic for DetectorTest.xaml
    /// </summary>
    public partial class DetectorTest : UserControl, IBasePage
    {
        /// <summary>
        /// Stored so that Hide removes the exact delegate added by Show.
        /// </summary>
        private PacketArrivedDelegate packetDelegate;

        /// <summary>
        /// Static, so the value is shared by every instance; the constructor sets it back to 1.
        /// </summary>
        internal static byte CurrentZoneNumber;
        /// <summary>
        /// A 1-based index into reports, where 0 means none is shown.
        /// </summary>
        private static int CurrentReportnumber;

        /// <summary>
        /// Grows by one entry per report packet; the shown code never clears it, so reports stay
        /// for the life of the page instance.
        /// </summary>
        private List<DetectorReport> reports;

        public DetectorTest()
        {
            InitializeComponent();
            packetDelegate = new PacketArrivedDelegate(Protocol_PacketArrived);
            // Setting the statics here means that creating a new page resets the shared zone and
            // report position.
            CurrentZoneNumber = 1;
            CurrentReportnumber = 0;
            reports = new List<DetectorReport>();
        }

        #region Code Behind
        private void Protocol_PacketArrived(List<byte> packet)
        {
            byte[] bytes = packet.ToArray();
            // The code byte sits at offset 4; packet and bytes hold the same values.
            switch (packet[4])
            {
                case (byte)PanelCode.CODE_CP_CENTR_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_CENTR_NAME", packet);
                    Protocol.CurrentCentralName = mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(bytes[6]);
                    mCentralName.Text = GeneralFunctions.ParseName(bytes, 7, 20);
                    // Unlike DetectorKind, no request state is tracked here. CODE_ABSENT is always
                    // taken to mean the zone is absent.
                    Protocol.SendAskZoneName(CurrentZoneNumber);                    
                    break;
                case (byte)PanelCode.CODE_CP_ZONE_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_ZONE_NAME", packet);
                    mNetNumber.Text = GeneralFunctions.ParseZoneNumber(bytes[6]);
                    mNetName.Text = GeneralFunctions.ParseName(bytes, 7, 32);
                    // Start and Stop appear only once the zone is known to exist, and are hidden
                    // again by an absent reply.
                    btnStart.Visibility = System.Windows.Visibility.Visible;
                    btnStop.Visibility = System.Windows.Visibility.Visible;
                    break;
                case (byte)PanelCode.CODE_CP_REPORT_DET_TEST:
                    GeneralFunctions.ReportIncoming("CODE_CP_REPORT_DET_TEST", packet);
                    // Offsets in the report: detector number at 6, name from 8, group number at
                    // 58, group name from 59, and the analogue value in the three bytes 91 to 93.
                    reports.Add(new DetectorReport(GeneralFunctions.ParseDetectorNumber(bytes[6]), 
                                                   GeneralFunctions.ParseName(bytes, 8, 50),
                                                   GeneralFunctions.ParseGroupNumber(bytes[58]),
                                                   GeneralFunctions.ParseName(bytes, 59, 32),
                                                   GeneralFunctions.ParseAnalogueValue(new byte[] { bytes[91], bytes[92], bytes[93] })));
                    // Jumps to the newest report, so each arriving result replaces what is on
                    // screen even while the user is browsing older ones.
                    CurrentReportnumber = reports.Count;
                    UpdateReports();
                    ShowDetectorData(true);
                    break;
                case (byte)PanelCode.CODE_ABSENT:
                    GeneralFunctions.ReportIncoming("CODE_ABSENT", packet);
                    ShowDetectorData(false);
                    // The reply has no zone number, so the number is taken from the static current
                    // zone.
                    mNetNumber.Text = GeneralFunctions.ParseZoneNumber(DetectorTest.CurrentZoneNumber);
                    mNetName.Text = GeneralFunctions.GetUIString("Absent");
                    btnStart.Visibility = System.Windows.Visibility.Hidden;
                    btnStop.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        public void Show()
        {
            Protocol.PacketArrived += packetDelegate;
            // Zone steppers and Back are available again, and report fields stay hidden until a
            // report arrives.
            ShowNetIncrementors(true);
            ShowRunning(false);
            ShowDetectorData(false);
            Protocol.SendAskCentralName(Protocol.CurrentCentralId);
        }

        public void Hide()
        {
            Protocol.PacketArrived -= packetDelegate;
        }
        
        private void ShowNetIncrementors(bool show)
        {
            if (show)
            {
                btnDecrementNet.Visibility = Visibility.Visible;
                btnIncrementNet.Visibility = Visibility.Visible;
            }
            else
            {
                btnDecrementNet.Visibility = Visibility.Hidden;
                btnIncrementNet.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Changes the button styles and the visibility of Back. Hiding Back during a test keeps
        /// the page open until Stop is pressed.
        /// </summary>
        private void ShowRunning(bool running)
        {
            if (running)
            {
                btnStart.Style = (Style)FindResource("SideButtonDisabled");
                btnStop.Style = (Style)FindResource("SideButtonRed");
                mBtnBack.Visibility = Visibility.Hidden;
            }
            else
            {
                btnStart.Style = (Style)FindResource("SideButtonEnabled");
                btnStop.Style = (Style)FindResource("SideButtonDisabled");
                mBtnBack.Visibility = Visibility.Visible;
            }
        }

        private void ShowDetectorData(bool show)
        {
            if (show)
            {
                btnPrevious.Visibility = Visibility.Visible;
                btnNext.Visibility = Visibility.Visible;
                lblDetNumber.Visibility = Visibility.Visible;
                mDetectorName.Visibility = Visibility.Visible;
                mDetectorNumber.Visibility = Visibility.Visible;
                mGroupNumber.Visibility = Visibility.Visible;
                mGroupName.Visibility = Visibility.Visible;
                mDetectorValue.Visibility = Visibility.Visible;
            }
            else
            {
                btnPrevious.Visibility = Visibility.Hidden;
                btnNext.Visibility = Visibility.Hidden;
                lblDetNumber.Visibility = Visibility.Hidden;
                mDetectorName.Visibility = Visibility.Hidden;
                mDetectorNumber.Visibility = Visibility.Hidden;
                mGroupNumber.Visibility = Visibility.Hidden;
                mGroupName.Visibility = Visibility.Hidden;
                mDetectorValue.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only reachable when no test is running, since Start hides the steppers. Zone 1 steps
        /// down to 0, which becomes 16.
        /// </summary>
        private void DecrementNet(object sender, RoutedEventArgs e)
        {
            ShowRunning(false);
            ShowDetectorData(false);
            CurrentZoneNumber--;
            if (CurrentZoneNumber < 1 || CurrentZoneNumber > 16)
            {
                CurrentZoneNumber = 16;
            }
            Protocol.SendAskZoneName(CurrentZoneNumber);
        }

        /// <summary>
        /// Zone 16 steps up to 17, which becomes 1.
        /// </summary>
        private void IncrementNet(object sender, RoutedEventArgs e)
        {
            ShowRunning(false);
            ShowDetectorData(false);
            CurrentZoneNumber++;
            if (CurrentZoneNumber < 1 || CurrentZoneNumber > 16)
            {
                CurrentZoneNumber = 1;
            }
            Protocol.SendAskZoneName(CurrentZoneNumber);
        }

        /// <summary>
        /// Sends 1 with the current zone and hides the zone steppers, so the zone cannot change
        /// mid-test.
        /// </summary>
        private void Start(object sender, RoutedEventArgs e)
        {
            ShowNetIncrementors(false);
            ShowRunning(true);
            Protocol.SendSetDetectorInTest(1, CurrentZoneNumber);
        }

        private void Stop(object sender, RoutedEventArgs e)
        {
            ShowRunning(false);
            ShowNetIncrementors(true);
            // Sends 0 with zone 0 to end the test and brings the zone steppers back.
            Protocol.SendSetDetectorInTest(0, 0);
        }

        private void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }

        /// <summary>
        /// Stops at the last report; with 3 reports and report 3 shown, the position stays at 3.
        /// </summary>
        private void NextDetectorReport(object sender, RoutedEventArgs e)
        {
            if (CurrentReportnumber < reports.Count)
            {
                CurrentReportnumber++;
            }
            UpdateReports();
        }

        /// <summary>
        /// Stops at the first report, so the position never drops from 1 to 0 once a report has
        /// been shown.
        /// </summary>
        private void PreviousDetectorReport(object sender, RoutedEventArgs e)
        {
            if (CurrentReportnumber > 1)
            {
                CurrentReportnumber--;
            }
            UpdateReports();
        }

        /// <summary>
        /// The position is 1-based, so 0 returns early instead of reading index -1; report 1 is
        /// read from reports[0].
        /// </summary>
        private void UpdateReports()
        {
            if (CurrentReportnumber == 0)
            {
                return;
            }
            mDetectorNumber.Text = reports[CurrentReportnumber - 1].DetectorNumber;
            mDetectorName.Text = reports[CurrentReportnumber - 1].DetectorName;
            mGroupNumber.Text = reports[CurrentReportnumber - 1].GroupNumber;
            mGroupName.Text = reports[CurrentReportnumber - 1].GroupName;
            mDetectorValue.Text = reports[CurrentReportnumber - 1].AnVal;
        }
        #endregion
    }
}

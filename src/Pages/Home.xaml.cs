/*
 * Home menu page of the virtual panel. Its handlers set static options on other pages or on
 * AccessCode and then switch pages through VirtualPanel.SetPage, or they send panel requests
 * through Protocol. Between Show and Hide it listens to Protocol.PacketArrived and turns three
 * reply codes into message boxes, so the answers to the detector-name, relay-state and
 * detector-zone-name menu items only appear while this page is shown. SetAccessLevel hides or
 * shows the advanced and programming menus by AccessCode.Level, and it runs again whenever a code
 * toggle logs out. Most handlers also set VirtualPanel.UserActive.
 */
namespace VirtualPanelLib.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : UserControl, IBasePage
    {
        /// <summary>
        /// Built once so the very same delegate instance is added in Show and removed in Hide.
        /// </summary>
        private PacketArrivedDelegate packetDelegate;

        public Home()
        {
            InitializeComponent();

            this.packetDelegate = Protocol_PacketArrived;
        }

        public void Show()
        {
            // Subscribes on every Show, so Hide must run before the next Show; otherwise the
            // handler is attached twice and each reply opens two message boxes.
            Protocol.PacketArrived += this.packetDelegate;

            SetAccessLevel();
            // Hidden, not Collapsed, so the messages item keeps its place in the layout when there
            // are no messages.
            this.mMessages.Visibility = Messages.MessageCount > 0 ? Visibility.Visible : Visibility.Hidden;

            // Shows whatever name Protocol holds at this moment; it is not refreshed until the
            // next Show.
            this.mCentralName.Text = Protocol.CurrentCentralName;
        }

        /// <summary>
        /// Codes other than the three below are ignored. The packet must be long enough for the
        /// highest index read for its code: 59 bytes for a detector name, 10 for relay state and
        /// 125 for a zone name, or the List indexer throws.
        /// </summary>
        private void Protocol_PacketArrived(List<byte> packet)
        {
            // Byte 4 is the reply code; the detector name, relay state and detector zone name
            // replies are each shown in a message box.
            byte code = packet[4];

            switch (code)
            {
                case (byte)PanelCode.CODE_CP_DET_NAME:
                    StringBuilder detectorNameText = new StringBuilder();
                    detectorNameText.Append(GeneralFunctions.GetUIString("Detector"));
                    // Byte 6 is the detector number, appended straight after the label text.
                    detectorNameText.AppendLine(packet[6].ToString());

                    // Bytes 8 up to 57 hold the name, and byte 58, just after it, the detector type.
                    detectorNameText.AppendLine(GeneralFunctions.ParseName(packet.ToArray(), 8, 50));
                    detectorNameText.Append(packet[58]);

                    MessageBox.Show(detectorNameText.ToString(), string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                case (byte)PanelCode.CODE_CP_RELAIS_STATE:
                    StringBuilder relaisStateText = new StringBuilder();
                    relaisStateText.Append(GeneralFunctions.GetUIString("RelaisState"));
                    relaisStateText.Append(" : ");
                    // AppendLine of a newline string leaves one blank line between the header and
                    // the relay list.
                    relaisStateText.AppendLine(Environment.NewLine);

                    // Bytes 6 to 9 each carry four relays in their low four bits, giving relays 1
                    // to 16, and the high four bits are not read. Example: packet[7] = 0x05 gives
                    // j = 1, so relays 5 and 7 are On and 6 and 8 are Off.
                    for (int j = 0; j < 4; j++)
                    {
                        relaisStateText.Append("relais nr. ");
                        relaisStateText.Append((j * 4 + 1).ToString());
                        relaisStateText.Append(" ");
                        relaisStateText.AppendLine((packet[6 + j] & 0x01) == 0x01 ? GeneralFunctions.GetUIString("On") : GeneralFunctions.GetUIString("Off"));
                        relaisStateText.Append("relais nr. ");
                        relaisStateText.Append((j * 4 + 2).ToString());
                        relaisStateText.Append(" ");
                        relaisStateText.AppendLine((packet[6 + j] & 0x02) == 0x02 ? GeneralFunctions.GetUIString("On") : GeneralFunctions.GetUIString("Off"));
                        relaisStateText.Append("relais nr. ");
                        relaisStateText.Append((j * 4 + 3).ToString());
                        relaisStateText.Append(" ");
                        relaisStateText.AppendLine((packet[6 + j] & 0x04) == 0x04 ? GeneralFunctions.GetUIString("On") : GeneralFunctions.GetUIString("Off"));
                        relaisStateText.Append("relais nr. ");
                        relaisStateText.Append((j * 4 + 4).ToString());
                        relaisStateText.Append(" ");
                        relaisStateText.AppendLine((packet[6 + j] & 0x08) == 0x08 ? GeneralFunctions.GetUIString("On") : GeneralFunctions.GetUIString("Off"));
                    }

                    MessageBox.Show(relaisStateText.ToString(), GeneralFunctions.GetUIString("RelaisState"), MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                case (byte)PanelCode.CODE_CP_DET_ZONE_NAME:
                    StringBuilder detectorZoneNameText = new StringBuilder();
                    detectorZoneNameText.Append(GeneralFunctions.GetUIString("Detector"));
                    detectorZoneNameText.Append(" ");
                    detectorZoneNameText.AppendLine(packet[6].ToString());

                    // Converted once and reused for all three ParseName calls.
                    byte[] data = packet.ToArray();
                    detectorZoneNameText.AppendLine(GeneralFunctions.ParseName(data, 8, 50));
                    // Lines come out as detector number, 50-byte name, byte 124 as a plain number,
                    // then the two 32-byte names at offsets 58 and 92.
                    detectorZoneNameText.AppendLine(packet[124].ToString());

                    detectorZoneNameText.AppendLine(GeneralFunctions.ParseName(data, 58, 32));
                    detectorZoneNameText.AppendLine(GeneralFunctions.ParseName(data, 92, 32));

                    MessageBox.Show(detectorZoneNameText.ToString(), GeneralFunctions.GetUIString("Detector"), MessageBoxButton.OK, MessageBoxImage.Information);

                    break;
            }
        }

        public void Hide()
        {
            Protocol.PacketArrived -= this.packetDelegate;
        }

        /// <summary>
        /// Collapsed frees the space of hidden entries. None hides both the advanced and
        /// programming items, User shows only the advanced ones, and Techn shows all four; any
        /// other level leaves the current visibility as it is.
        /// </summary>
        internal void SetAccessLevel()
        {
            switch (AccessCode.Level)
            {
                case AccessLevels.None:
                    this.mAdvanced.Visibility = Visibility.Collapsed;
                    this.mAdvancedLine.Visibility = Visibility.Collapsed;
                    this.mProgram.Visibility = Visibility.Collapsed;
                    this.mProgrammingLine.Visibility = Visibility.Collapsed;
                    break;
                case AccessLevels.User:
                    this.mAdvanced.Visibility = Visibility.Visible;
                    this.mAdvancedLine.Visibility = Visibility.Visible;
                    this.mProgram.Visibility = Visibility.Collapsed;
                    this.mProgrammingLine.Visibility = Visibility.Collapsed;
                    break;
                case AccessLevels.Techn:
                    this.mAdvanced.Visibility = Visibility.Visible;
                    this.mAdvancedLine.Visibility = Visibility.Visible;
                    this.mProgram.Visibility = Visibility.Visible;
                    this.mProgrammingLine.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every AnVal entry point sets all seven static options before SetPage, so a flag left by
        /// another entry, such as ByNet from ShowAnValByNet, never carries over. This entry opens a
        /// read-only view (CanEdit false) starting at zone 0 and detector 0.
        /// </summary>
        private void ShowAnVal(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;

            AnVal.CurrentZone = 0;
            AnVal.CurrentDetector = 0;
            AnVal.CanEdit = false;
            AnVal.Group = false;
            AnVal.ByNet = false;
            AnVal.ByOutOfService = false;
            AnVal.ByInTest = false;

            VirtualPanel.SetPage(PageEnum.AnVal);
        }

        /// <summary>
        /// Same as ShowAnVal except that ByNet is true.
        /// </summary>
        private void ShowAnValByNet(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;

            AnVal.CurrentZone = 0;
            AnVal.CurrentDetector = 0;
            AnVal.CanEdit = false;
            AnVal.Group = false;
            AnVal.ByNet = true;
            AnVal.ByOutOfService = false;
            AnVal.ByInTest = false;

            VirtualPanel.SetPage(PageEnum.AnVal);
        }

        private void ShowMessages(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(PageEnum.Messages);
        }

        /// <summary>
        /// LogbookType is set before SetPage so the selection is in place when the page is
        /// switched; the next three handlers differ only in that value.
        /// </summary>
        private void ShowLogbookAlarm(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Logbook.LogbookType = LogbookSelection.Alerts;
            VirtualPanel.SetPage(PageEnum.Logbook);
        }

        private void ShowLogbookFault(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Logbook.LogbookType = LogbookSelection.AlertsAndErrors;
            VirtualPanel.SetPage(PageEnum.Logbook);
        }

        private void ShowLogbookServiceTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Logbook.LogbookType = LogbookSelection.ServiceAndTest;
            VirtualPanel.SetPage(PageEnum.Logbook);
        }

        private void ShowLogbookAll(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Logbook.LogbookType = LogbookSelection.All;
            VirtualPanel.SetPage(PageEnum.Logbook);
        }

        /// <summary>
        /// Editable decides whether InfoEvacDirect shows its edit button; this entry allows
        /// editing, and HideInfoEvacDirect opens the same page read-only.
        /// </summary>
        private void ShowInfoEvacDirect(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            InfoEvacDirect.Editable = true;
            VirtualPanel.SetPage(PageEnum.InfoEvacDirect);
        }

        private void HideInfoEvacDirect(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            InfoEvacDirect.Editable = false;
            VirtualPanel.SetPage(PageEnum.InfoEvacDirect);
        }

        private void ShowVersion(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            VirtualPanel.SetPage(PageEnum.Version);
        }

        /// <summary>
        /// The clicked MenuItem's Name picks the language, so this handler must be attached to a
        /// MenuItem; any name other than the three listed sends Nederlands.
        /// </summary>
        private void SetLanguage(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            WeldeNixLanguage language;
            switch ((sender as MenuItem).Name)
            {
                case "mDutch":
                    language = WeldeNixLanguage.Nederlands;
                    break;
                case "mFrench":
                    language = WeldeNixLanguage.Frans;
                    break;
                case "mEnglish":
                    language = WeldeNixLanguage.Engels;
                    break;
                default:
                    language = WeldeNixLanguage.Nederlands;
                    break;
            }

            // Only sends the request; the page does not change.
            Protocol.SendSetLanguage(language);
        }

        /// <summary>
        /// Acts as a toggle. With no access it asks for the user code through the AccessCode page;
        /// with user or technician access it logs out to None and refreshes the menus at once.
        /// </summary>
        private void ShowUserCode(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            switch (AccessCode.Level)
            {
                case AccessLevels.None:
                    AccessCode.RequestedLevel = AccessLevels.User;
                    VirtualPanel.SetPage(PageEnum.AccessCode);
                    break;
                case AccessLevels.User:
                case AccessLevels.Techn:
                    AccessCode.Level = AccessLevels.None;
                    this.SetAccessLevel();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Like ShowUserCode but for the technician level: None and User both request Techn, and
        /// only Techn logs out.
        /// </summary>
        private void ShowTechnCode(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            switch (AccessCode.Level)
            {
                case AccessLevels.None:
                case AccessLevels.User:
                    AccessCode.RequestedLevel = AccessLevels.Techn;
                    VirtualPanel.SetPage(PageEnum.AccessCode);
                    break;
                case AccessLevels.Techn:
                    AccessCode.Level = AccessLevels.None;
                    this.SetAccessLevel();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens AnVal as editable for single detectors; ShowDetGroupServiceTest differs only in
        /// that Group is true.
        /// </summary>
        private void ShowDetServiceTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            AnVal.CanEdit = true;
            AnVal.Group = false;
            AnVal.CurrentZone = 0;
            AnVal.CurrentDetector = 0;
            AnVal.ByNet = false;
            AnVal.ByOutOfService = false;
            AnVal.ByInTest = false;
            VirtualPanel.SetPage(PageEnum.AnVal);
        }

        private void ShowDetGroupServiceTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            AnVal.CanEdit = true;
            AnVal.Group = true;
            AnVal.CurrentZone = 0;
            AnVal.CurrentDetector = 0;
            AnVal.ByNet = false;
            AnVal.ByOutOfService = false;
            AnVal.ByInTest = false;
            VirtualPanel.SetPage(PageEnum.AnVal);
        }

        /// <summary>
        /// GroupNet.Group picks group handling (true) or zone handling (false) on the shared
        /// GroupNet page.
        /// </summary>
        private void ShowGroupServiceTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            GroupNet.Group = true;
            VirtualPanel.SetPage(PageEnum.GroupNet);
        }

        private void ShowZoneServiceTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            GroupNet.Group = false;
            VirtualPanel.SetPage(PageEnum.GroupNet);
        }

        private void SetSirService(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;

            // Sends the request and stays on this page.
            Protocol.SendSireneService();
        }

        private void ShowDateTime(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            VirtualPanel.SetPage(PageEnum.DateTime);
        }

        /// <summary>
        /// Editable AnVal views, filtered by ByOutOfService here and by ByInTest in ShowInfoInTest;
        /// the other options are reset as in ShowAnVal.
        /// </summary>
        private void ShowInfoOutService(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            AnVal.CurrentZone = 0;
            AnVal.CurrentDetector = 0;
            AnVal.CanEdit = true;
            AnVal.Group = false;
            AnVal.ByNet = false;
            AnVal.ByOutOfService = true;
            AnVal.ByInTest = false;
            VirtualPanel.SetPage(PageEnum.AnVal);
        }

        private void ShowInfoInTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            AnVal.CurrentZone = 0;
            AnVal.CurrentDetector = 0;
            AnVal.CanEdit = true;
            AnVal.Group = false;
            AnVal.ByNet = false;
            AnVal.ByOutOfService = false;
            AnVal.ByInTest = true;
            VirtualPanel.SetPage(PageEnum.AnVal);
        }

        /// <summary>
        /// The four technician-mode handlers send the mode at once and do not change the page.
        /// </summary>
        private void SetTechModeGlobal(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Protocol.SendTechnicianMode(TechnicianMode.Token);
        }

        private void SetTechModeLocal(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Protocol.SendTechnicianMode(TechnicianMode.LocalCentral);
        }

        private void SetTechModeSprinkler(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Protocol.SendTechnicianMode(TechnicianMode.Sprinkler);
        }

        private void SetTechModeOff(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            Protocol.SendTechnicianMode(TechnicianMode.Off);
        }

        /// <summary>
        /// Zone is asked first and detector second, but SendAskDetectorName takes them as detector,
        /// then zone. The reply is shown later by Protocol_PacketArrived.
        /// </summary>
        private void AskDetName(object sender, RoutedEventArgs e)
        {
            byte zone = ShowByteDialog("Zone nr");
            byte detector = ShowByteDialog("Detector nr");
            Protocol.SendAskDetectorName(detector, zone);
        }

        /// <summary>
        /// Asks for one relay board number; the reply is shown by the CODE_CP_RELAIS_STATE case
        /// above.
        /// </summary>
        private void GetRelState(object sender, RoutedEventArgs e)
        {
            byte boardnr = ShowByteDialog("Relais kaart");
            Protocol.SendAskRelaisState(boardnr);
        }

        private void AskDetZoneName(object sender, RoutedEventArgs e)
        {
            byte zone = ShowByteDialog("Zone nr");
            byte detector = ShowByteDialog("Detector nr");
            Protocol.SendAskDetectorZoneName(detector, zone);
        }

        /// <summary>
        /// Builds a small modal window at run time. ShowDialog blocks until the OK button or the
        /// window's close box closes it, and the text is read only afterwards, so closing with the
        /// close box still returns the parsed text. Input is trimmed and parsed as a byte: " 12 "
        /// gives 12, while empty text, letters or "300" fail TryParse and give 0.
        /// </summary>
        public static byte ShowByteDialog(string text)
        {
            Window prompt = new Window();
            prompt.Width = 500;
            prompt.Height = 150;
            prompt.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Label lbl = new Label
            {
                Content = text
            };

            TextBox inputTextBox = new TextBox();

            Button confirmation = new Button
            {
                Content = "OK"
            };

            confirmation.Click += (sender, e) =>
            {
                prompt.Close();
            };

            StackPanel stk = new StackPanel();
            stk.Children.Add(lbl);
            stk.Children.Add(inputTextBox);
            stk.Children.Add(confirmation);
            prompt.Content = stk;
            prompt.ShowDialog();

            byte uitkomst = 0;
            byte.TryParse(inputTextBox.Text.Trim(), out uitkomst);
            return uitkomst;
        }

        private void ShowDetectorTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            VirtualPanel.SetPage(PageEnum.DetectorTest);
        }

        private void ShowPeriferieTest(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            VirtualPanel.SetPage(PageEnum.Periferals);
        }

        private void ShowExtra(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            VirtualPanel.SetPage(PageEnum.Extra);
        }

        private void ShowDetectorName(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            VirtualPanel.SetPage(PageEnum.DetectorName);
        }

        private void ShowDetectorType(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
            VirtualPanel.SetPage(PageEnum.DetectorKind);
        }

        /// <summary>
        /// Mouse movement over the menu counts as user activity.
        /// </summary>
        private void menu1_MouseMove(object sender, MouseEventArgs e)
        {
            VirtualPanel.UserActive = true;
        }
    }
}

/*
 * Page with two switches. One is token control, whose state is read from and written to the panel.
 * The other is silence during in/out service, which is only stored in
 * VirtualPanel.SilenceInOutService. Show subscribes to panel packets, hides the address controls
 * and asks the panel for the token status, and the reply sets the checkbox. Only a user click on
 * the token box sends a new status, while every change to either box marks the user as active.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// Interaction logic for Extra.xaml
    /// </summary>
    public partial class Extra : UserControl, IBasePage
    {
        public Extra()
        {
            InitializeComponent();

            this.packetDelegate = new PacketArrivedDelegate(this.Protocol_PacketArrived);
        }

        #region Properties

        /// <summary>
        /// Reads the checkbox and treats an indeterminate (null) state as false.
        /// </summary>
        internal bool Token
        {
            get { return this.chkToken.IsChecked ?? false;  }
            set { this.chkToken.IsChecked = value; }
        }

        #endregion

        #region Event handlers

        private void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }

        #endregion

        #region IBasePage Members

        public void Show()
        {
            Protocol.PacketArrived += this.packetDelegate;

            // The address label and its navigation and enter buttons start hidden on every
            // showing; ShowAddress(true) reveals them.
            ShowAddress(false);

            Protocol.SendAskTokenControlStatus();

            // The silence box is refreshed from the shared setting on each showing rather than
            // kept from the last visit.
            this.chkSilence.IsChecked = VirtualPanel.SilenceInOutService;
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

            // Byte 4 is the packet code. For the token status reply, byte 6 equal to 0x01 means on
            // and anything else means off. Setting IsChecked here raises Checked or Unchecked but
            // not Click, so the reply is not sent back to the panel.
            switch (data[4])
            {
                case (byte)PanelCode.CODE_CP_TKN_CNTRL_STAT:
                    GeneralFunctions.ReportIncoming("CODE_CP_TKN_CNTRL_STAT", packet);

                    this.chkToken.IsChecked = (data[6] == 0x01);
                    break;
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the layout space of these five controls while they
        /// are invisible.
        /// </summary>
        public void ShowAddress(bool show)
        {
            if (show)
            {
                this.lblAddress.Visibility = Visibility.Visible;
                this.btnPrevious.Visibility = Visibility.Visible;
                this.lblTitle.Visibility = Visibility.Visible;
                this.btnNext.Visibility = Visibility.Visible;
                this.btnEnter.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblAddress.Visibility = Visibility.Hidden;
                this.btnPrevious.Visibility = Visibility.Hidden;
                this.lblTitle.Visibility = Visibility.Hidden;
                this.btnNext.Visibility = Visibility.Hidden;
                this.btnEnter.Visibility = Visibility.Hidden;
            }
        }

        private void SilenceService(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SilenceInOutService = (bool)this.chkSilence.IsChecked;
        }
        /// <summary>
        /// Click fires only for user interaction, so this handler sends the new state of the box
        /// only when the user changes it.
        /// </summary>
        private void chkToken_Click(object sender, RoutedEventArgs e)
        {
            Protocol.SendSetTokenControlStatus(this.chkToken.IsChecked ?? false);
        }
        /// <summary>
        /// These handlers run for user changes and for changes made by code, so a token status
        /// reply from the panel also sets UserActive.
        /// </summary>
        private void chkToken_Checked(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
        }
        private void chkToken_Unchecked(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
        }
        private void chkSilence_Checked(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
        }
        private void chkSilence_Unchecked(object sender, RoutedEventArgs e)
        {
            VirtualPanel.UserActive = true;
        }

        #endregion

        PacketArrivedDelegate packetDelegate;
    }
}

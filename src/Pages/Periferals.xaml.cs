/*
 * Asks the panel which peripherals it has and shows the answer as colored labels, one group at a
 * time. Show subscribes to Protocol.PacketArrived, hides every label group and sends the request
 * for the first group. Each CODE_CP_PERIPH reply is read according to currentPeriferalType, which
 * is the only state shared between requests and replies. The handler colors and reveals that
 * group, moves the state on and sends the next request, so six groups are fetched one after
 * another. Hide unsubscribes, and replies that arrive after that are not handled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VirtualPanelLib.Pages
{
    public partial class Periferals : UserControl, IBasePage
    {
        #region [Members]
        /// <summary>
        /// The same delegate instance is added in Show and removed in Hide, so each Hide takes away
        /// the subscription its Show made.
        /// </summary>
        private PacketArrivedDelegate packetDelegate;
        /// <summary>
        /// Names the group that the next CODE_CP_PERIPH reply is parsed as. The packet itself is
        /// never checked for this, so the field alone ties a reply to the request that caused it.
        /// </summary>
        private PeriferalType currentPeriferalType;
        #endregion

        #region [Ctor]
        /// <summary>
        /// The first group is set here and set again in Show, so the handler has a valid state even
        /// before any request goes out.
        /// </summary>
        public Periferals()
        {
            InitializeComponent();
            packetDelegate = Protocol_PacketArrived;
            currentPeriferalType = PeriferalType.LCD_CP_RP;
        }
        #endregion

        #region [Private methods]
        private void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }

        #region [IBasePage members]
        public void Show()
        {
            // Each Show adds one subscription. Calling Show twice without a Hide in between would
            // run the handler twice for every packet, and each request would be sent twice.
            Protocol.PacketArrived += packetDelegate;
            // Every group starts hidden so that colors left from an earlier visit stay out of
            // sight until their own reply arrives. Hidden keeps each label's layout slot, so the
            // grid does not shift as groups appear.
            ShowLCDs(false);
            ShowControlPanels(false);
            ShowRepeaterPanels(false);
            ShowRelaisCards(false);
            ShowPrinters(false);
            ShowPowerSupplyGuards(false);
            ShowRedundancy(false);
            ShowNets(false);
            // Starts the chain LCD_CP_RP, REL, PR, PSG, REDUN, ZONE from its first group, also
            // when the page was hidden mid-way. Each reply handler sends the next request.
            currentPeriferalType = PeriferalType.LCD_CP_RP;
            Protocol.SendAskPeriferals(currentPeriferalType);
        }

        public void Hide()
        {
            // After this, a reply to a request that is still pending goes unhandled. The chain
            // then stops at whatever group it had reached.
            Protocol.PacketArrived -= packetDelegate;
        }
        #endregion

        #region [Protocol handlers]
        /// <summary>
        /// Runs once per incoming packet and acts only on the two codes below. Any other code falls
        /// through the switch and does nothing.
        /// </summary>
        private void Protocol_PacketArrived(List<byte> packet)
        {
            // The packet is copied to an array so that the parser can index it directly.
            byte[] data = packet.ToArray();

            // Byte 4 holds the packet code. A packet shorter than 5 bytes makes this index throw
            // IndexOutOfRangeException.
            switch (data[4])
            {
                case (byte)PanelCode.CODE_CP_PERIPH:
                    GeneralFunctions.ReportIncoming("CODE_CP_PERIPH", packet);

                    // The reply is assumed to answer the most recent request. If a reply arrived
                    // out of turn, its bytes would be drawn into the wrong group.
                    switch (currentPeriferalType)
                    {
                        case PeriferalType.LCD_CP_RP:
                            // The LCD labels are not colored from the reply but from this local
                            // array. With offset 5, labels 1 to 8 read indices 6 to 13, which is
                            // why the array needs exactly 14 bytes. As a result, lblLCD1 always
                            // gets value 1 and lblLCD2 to lblLCD8 get value 0.
                            byte[] lcdStates = new byte[14];
                            lcdStates[6] = 1;
                            ParsePeriferalByte("lblLCD", lcdStates, 5, 8);
                            ShowLCDs(true);
                            // One reply carries two groups. The control panels use data[6] to
                            // data[13], and the repeaters below, at offset 13, use data[14] to
                            // data[21], so this reply must hold at least 22 bytes.
                            ParsePeriferalByte("lblControlPanel", data, 5, 8);
                            ShowControlPanels(true);
                            ParsePeriferalByte("lblRepeater", data, 13, 8);
                            ShowRepeaterPanels(true);

                            // The state is set before the request goes out, so the reply to it is
                            // parsed as the new group.
                            currentPeriferalType = PeriferalType.REL;
                            Protocol.SendAskPeriferals(currentPeriferalType);
                            break;

                        case PeriferalType.REL:
                            // The relais group has 15 labels, read from data[6] to data[20], which
                            // matches the 15 labels that ShowRelaisCards toggles.
                            ParsePeriferalByte("lblRelais", data, 5, 15);
                            ShowRelaisCards(true);

                            currentPeriferalType = PeriferalType.PR;
                            Protocol.SendAskPeriferals(currentPeriferalType);
                            break;

                        case PeriferalType.PR:
                            // The printers use 8 bytes, data[6] to data[13], the same layout as
                            // the control panel bytes in the first reply.
                            ParsePeriferalByte("lblPrinter", data, 5, 8);
                            ShowPrinters(true);

                            currentPeriferalType = PeriferalType.PSG;
                            Protocol.SendAskPeriferals(currentPeriferalType);
                            break;

                        case PeriferalType.PSG:
                            // The power supply guards also use 8 bytes, data[6] to data[13].
                            ParsePeriferalByte("lblPSGuard", data, 5, 8);
                            ShowPowerSupplyGuards(true);

                            currentPeriferalType = PeriferalType.REDUN;
                            Protocol.SendAskPeriferals(currentPeriferalType);
                            break;

                        case PeriferalType.REDUN:
                            // There is a single redundancy label, so only data[6] is read.
                            ParsePeriferalByte("lblRedundancy", data, 5, 1);
                            ShowRedundancy(true);

                            currentPeriferalType = PeriferalType.ZONE;
                            Protocol.SendAskPeriferals(currentPeriferalType);
                            break;

                        case PeriferalType.ZONE:
                            // The zones use 16 labels, data[6] to data[21], which matches the 16
                            // labels in ShowNets.
                            ParsePeriferalByte("lblZones", data, 5, 16);
                            ShowNets(true);
                            // The state returns to the first group but no request is sent. The
                            // chain ends here until the next Show starts it again.
                            currentPeriferalType = PeriferalType.LCD_CP_RP;
                            break;
                    }
                    break;

                // CODE_CP_PRESENT is answered only by requesting the version. The periphery chain
                // is not touched.
                case (byte)PanelCode.CODE_CP_PRESENT:
                    GeneralFunctions.ReportIncoming("CODE_CP_PRESENT", packet);
                    Protocol.SendVersion();
                    break;
            }
        }

        /// <summary>
        /// Each Show helper switches a whole group between Visible and Hidden. The labels it names
        /// must match the ones ParsePeriferalByte finds through the same stem and a 1-based index.
        /// </summary>
        private void ShowLCDs(bool show)
        {
            if (show)
            {
                lblLCD1.Visibility = System.Windows.Visibility.Visible; lblLCD2.Visibility = System.Windows.Visibility.Visible;
                lblLCD3.Visibility = System.Windows.Visibility.Visible; lblLCD4.Visibility = System.Windows.Visibility.Visible;
                lblLCD5.Visibility = System.Windows.Visibility.Visible; lblLCD6.Visibility = System.Windows.Visibility.Visible;
                lblLCD7.Visibility = System.Windows.Visibility.Visible; lblLCD8.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblLCD1.Visibility = System.Windows.Visibility.Hidden; lblLCD2.Visibility = System.Windows.Visibility.Hidden;
                lblLCD3.Visibility = System.Windows.Visibility.Hidden; lblLCD4.Visibility = System.Windows.Visibility.Hidden;
                lblLCD5.Visibility = System.Windows.Visibility.Hidden; lblLCD6.Visibility = System.Windows.Visibility.Hidden;
                lblLCD7.Visibility = System.Windows.Visibility.Hidden; lblLCD8.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void ShowControlPanels(bool show)
        {
            if (show)
            {
                lblControlPanel1.Visibility = System.Windows.Visibility.Visible; lblControlPanel2.Visibility = System.Windows.Visibility.Visible;
                lblControlPanel3.Visibility = System.Windows.Visibility.Visible; lblControlPanel4.Visibility = System.Windows.Visibility.Visible;
                lblControlPanel5.Visibility = System.Windows.Visibility.Visible; lblControlPanel6.Visibility = System.Windows.Visibility.Visible;
                lblControlPanel7.Visibility = System.Windows.Visibility.Visible; lblControlPanel8.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblControlPanel1.Visibility = System.Windows.Visibility.Hidden; lblControlPanel2.Visibility = System.Windows.Visibility.Hidden;
                lblControlPanel3.Visibility = System.Windows.Visibility.Hidden; lblControlPanel4.Visibility = System.Windows.Visibility.Hidden;
                lblControlPanel5.Visibility = System.Windows.Visibility.Hidden; lblControlPanel6.Visibility = System.Windows.Visibility.Hidden;
                lblControlPanel7.Visibility = System.Windows.Visibility.Hidden; lblControlPanel8.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void ShowRepeaterPanels(bool show)
        {
            if (show)
            {
                lblRepeater1.Visibility = System.Windows.Visibility.Visible; lblRepeater2.Visibility = System.Windows.Visibility.Visible;
                lblRepeater3.Visibility = System.Windows.Visibility.Visible; lblRepeater4.Visibility = System.Windows.Visibility.Visible;
                lblRepeater5.Visibility = System.Windows.Visibility.Visible; lblRepeater6.Visibility = System.Windows.Visibility.Visible;
                lblRepeater7.Visibility = System.Windows.Visibility.Visible; lblRepeater8.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblRepeater1.Visibility = System.Windows.Visibility.Hidden; lblRepeater2.Visibility = System.Windows.Visibility.Hidden;
                lblRepeater3.Visibility = System.Windows.Visibility.Hidden; lblRepeater4.Visibility = System.Windows.Visibility.Hidden;
                lblRepeater5.Visibility = System.Windows.Visibility.Hidden; lblRepeater6.Visibility = System.Windows.Visibility.Hidden;
                lblRepeater7.Visibility = System.Windows.Visibility.Hidden; lblRepeater8.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// This is the largest group of 8 or more labels. The 15 labels here must match the count
        /// of 15 passed for REL.
        /// </summary>
        private void ShowRelaisCards(bool show)
        {
            if (show)
            {
                lblRelais1.Visibility = System.Windows.Visibility.Visible; lblRelais2.Visibility = System.Windows.Visibility.Visible;
                lblRelais3.Visibility = System.Windows.Visibility.Visible; lblRelais4.Visibility = System.Windows.Visibility.Visible;
                lblRelais5.Visibility = System.Windows.Visibility.Visible; lblRelais6.Visibility = System.Windows.Visibility.Visible;
                lblRelais7.Visibility = System.Windows.Visibility.Visible; lblRelais8.Visibility = System.Windows.Visibility.Visible;
                lblRelais9.Visibility = System.Windows.Visibility.Visible; lblRelais10.Visibility = System.Windows.Visibility.Visible;
                lblRelais11.Visibility = System.Windows.Visibility.Visible; lblRelais12.Visibility = System.Windows.Visibility.Visible;
                lblRelais13.Visibility = System.Windows.Visibility.Visible; lblRelais14.Visibility = System.Windows.Visibility.Visible;
                lblRelais15.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblRelais1.Visibility = System.Windows.Visibility.Hidden; lblRelais2.Visibility = System.Windows.Visibility.Hidden;
                lblRelais3.Visibility = System.Windows.Visibility.Hidden; lblRelais4.Visibility = System.Windows.Visibility.Hidden;
                lblRelais5.Visibility = System.Windows.Visibility.Hidden; lblRelais6.Visibility = System.Windows.Visibility.Hidden;
                lblRelais7.Visibility = System.Windows.Visibility.Hidden; lblRelais8.Visibility = System.Windows.Visibility.Hidden;
                lblRelais9.Visibility = System.Windows.Visibility.Hidden; lblRelais10.Visibility = System.Windows.Visibility.Hidden;
                lblRelais11.Visibility = System.Windows.Visibility.Hidden; lblRelais12.Visibility = System.Windows.Visibility.Hidden;
                lblRelais13.Visibility = System.Windows.Visibility.Hidden; lblRelais14.Visibility = System.Windows.Visibility.Hidden;
                lblRelais15.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void ShowPrinters(bool show)
        {
            if (show)
            {
                lblPrinter1.Visibility = System.Windows.Visibility.Visible; lblPrinter2.Visibility = System.Windows.Visibility.Visible;
                lblPrinter3.Visibility = System.Windows.Visibility.Visible; lblPrinter4.Visibility = System.Windows.Visibility.Visible;
                lblPrinter5.Visibility = System.Windows.Visibility.Visible; lblPrinter6.Visibility = System.Windows.Visibility.Visible;
                lblPrinter7.Visibility = System.Windows.Visibility.Visible; lblPrinter8.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblPrinter1.Visibility = System.Windows.Visibility.Hidden; lblPrinter2.Visibility = System.Windows.Visibility.Hidden;
                lblPrinter3.Visibility = System.Windows.Visibility.Hidden; lblPrinter4.Visibility = System.Windows.Visibility.Hidden;
                lblPrinter5.Visibility = System.Windows.Visibility.Hidden; lblPrinter6.Visibility = System.Windows.Visibility.Hidden;
                lblPrinter7.Visibility = System.Windows.Visibility.Hidden; lblPrinter8.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void ShowPowerSupplyGuards(bool show)
        {
            if (show)
            {
                lblPSGuard1.Visibility = System.Windows.Visibility.Visible; lblPSGuard2.Visibility = System.Windows.Visibility.Visible;
                lblPSGuard3.Visibility = System.Windows.Visibility.Visible; lblPSGuard4.Visibility = System.Windows.Visibility.Visible;
                lblPSGuard5.Visibility = System.Windows.Visibility.Visible; lblPSGuard6.Visibility = System.Windows.Visibility.Visible;
                lblPSGuard7.Visibility = System.Windows.Visibility.Visible; lblPSGuard8.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblPSGuard1.Visibility = System.Windows.Visibility.Hidden; lblPSGuard2.Visibility = System.Windows.Visibility.Hidden;
                lblPSGuard3.Visibility = System.Windows.Visibility.Hidden; lblPSGuard4.Visibility = System.Windows.Visibility.Hidden;
                lblPSGuard5.Visibility = System.Windows.Visibility.Hidden; lblPSGuard6.Visibility = System.Windows.Visibility.Hidden;
                lblPSGuard7.Visibility = System.Windows.Visibility.Hidden; lblPSGuard8.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// The redundancy group has a single label, matching the count of 1 passed for REDUN.
        /// </summary>
        private void ShowRedundancy(bool show)
        {
            lblRedundancy1.Visibility = show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The 16 zone labels must match the count of 16 passed for ZONE. Adding a label means
        /// changing both places.
        /// </summary>
        private void ShowNets(bool show)
        {
            if (show)
            {
                lblZones1.Visibility = System.Windows.Visibility.Visible; lblZones2.Visibility = System.Windows.Visibility.Visible;
                lblZones3.Visibility = System.Windows.Visibility.Visible; lblZones4.Visibility = System.Windows.Visibility.Visible;
                lblZones5.Visibility = System.Windows.Visibility.Visible; lblZones6.Visibility = System.Windows.Visibility.Visible;
                lblZones7.Visibility = System.Windows.Visibility.Visible; lblZones8.Visibility = System.Windows.Visibility.Visible;
                lblZones9.Visibility = System.Windows.Visibility.Visible; lblZones10.Visibility = System.Windows.Visibility.Visible;
                lblZones11.Visibility = System.Windows.Visibility.Visible; lblZones12.Visibility = System.Windows.Visibility.Visible;
                lblZones13.Visibility = System.Windows.Visibility.Visible; lblZones14.Visibility = System.Windows.Visibility.Visible;
                lblZones15.Visibility = System.Windows.Visibility.Visible; lblZones16.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblZones1.Visibility = System.Windows.Visibility.Hidden; lblZones2.Visibility = System.Windows.Visibility.Hidden;
                lblZones3.Visibility = System.Windows.Visibility.Hidden; lblZones4.Visibility = System.Windows.Visibility.Hidden;
                lblZones5.Visibility = System.Windows.Visibility.Hidden; lblZones6.Visibility = System.Windows.Visibility.Hidden;
                lblZones7.Visibility = System.Windows.Visibility.Hidden; lblZones8.Visibility = System.Windows.Visibility.Hidden;
                lblZones9.Visibility = System.Windows.Visibility.Hidden; lblZones10.Visibility = System.Windows.Visibility.Hidden;
                lblZones11.Visibility = System.Windows.Visibility.Hidden; lblZones12.Visibility = System.Windows.Visibility.Hidden;
                lblZones13.Visibility = System.Windows.Visibility.Hidden; lblZones14.Visibility = System.Windows.Visibility.Hidden;
                lblZones15.Visibility = System.Windows.Visibility.Hidden; lblZones16.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Colors labels stemname1 to stemname&lt;count&gt; from arr[offset + 1] to arr[offset +
        /// count]. For example, stem "lblPrinter" with offset 5 and count 8 colors lblPrinter1 from
        /// arr[6] and lblPrinter8 from arr[13]. The array must hold at least offset + count + 1
        /// bytes, or the read throws IndexOutOfRangeException.
        /// </summary>
        private void ParsePeriferalByte(string stemname, byte[] arr, int offset, int count)
        {
            // The index starts at 1 because the labels are numbered from 1. The same index also
            // skips arr[offset] itself.
            for (int i = 1; i <= count; i++)
            {
                // The lookup uses the names declared in the control's XAML. The cast expects each
                // name to be a Label.
                Label label = (Label)FindName(String.Format("{0}{1}", stemname, i));
                // A byte that matches none of the four results leaves the label's background as it
                // was. A color from an earlier reply would then stay on screen.
                switch ((PeriferalResult)arr[offset + i])
                {
                    case PeriferalResult.ABSENT:                label.Background = System.Windows.Media.Brushes.White; break;
                    case PeriferalResult.PRESENT:               label.Background = System.Windows.Media.Brushes.LightGreen; break;
                    case PeriferalResult.NO_RESPONSE:           label.Background = System.Windows.Media.Brushes.Red; break;
                    case PeriferalResult.SYNOPTIC_PRESENT:      label.Background = System.Windows.Media.Brushes.LightBlue; break;
                }
            }
        }
        #endregion
        #endregion
    }
}

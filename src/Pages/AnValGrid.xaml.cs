/*
 * Shows a grid of analogue values for one zone: Show subscribes to protocol packets and requests
 * values for CurrentZone, and the packet handler fills the grid cells from the reply. Hide must
 * unsubscribe so the handler stops writing to the page once it is hidden.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VirtualPanelLib.Pages
{
    public partial class AnValGrid : UserControl, IBasePage
    {
        #region Fields
        private readonly PacketArrivedDelegate packetDelegate;
        private static DetectorType DetType;
        /// <summary>
        /// Shared by all instances and reset to 1 by each constructor; Show requests values for
        /// this zone.
        /// </summary>
        internal static byte CurrentZone;
        #endregion

        #region ctor
        public AnValGrid()
        {
            InitializeComponent();
            packetDelegate = Protocol_PacketArrived;
            CurrentZone = 1; /* MainZone */
            DetType = DetectorType.MD;
        }
        #endregion

        #region Events
        void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(PageEnum.AnVal);            
        }
        #endregion

        #region IBasePage Members

        public void Show()
        {
            Protocol.PacketArrived += packetDelegate;
            Protocol.SendAskZoneAnalogueValue(CurrentZone);
        }

        public void Hide()
        {
            Protocol.PacketArrived -= packetDelegate;
        }

        #endregion

        private void Protocol_PacketArrived(List<byte> packet)
        {
            var hdrCommand = packet[4];

            switch (hdrCommand)
            {
                case (byte)PanelCode.CODE_CP_ZONE_ANVAL:
                    // packet[7] selects the detector type; any value other than XP falls back to
                    // MD.
                    DetType = packet[7] == (byte)DetectorType.XP ? DetectorType.XP : DetectorType.MD;
                    ((TextBlock) grdMatrix.Children[0]).Text = string.Empty;
                    ((TextBlock) grdMatrix.Children[128]).Text = string.Empty;
                    ((TextBlock) grdMatrix.Children[129]).Text = string.Empty;
                    // Cell i shows packet[i + 7]; for MD the byte is doubled, so a byte of 40
                    // shows as 80.
                    for (var i = 1; i <= 126; i++)
                    {
                        ((TextBlock) grdMatrix.Children[i]).Text = 
                            DetType == DetectorType.MD ? 
                            (packet[i + 7] * 2).ToString() : 
                            packet[i + 7].ToString();
                    }
                    break;

                default:
                    break;
            }
        }
    }
}

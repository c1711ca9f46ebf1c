/*
 * Shows the application's own version next to the central unit's version. Show subscribes to
 * packets, writes the local major.minor, clears the central field and asks the panel for its
 * version. The reply packet fills the central field, and Hide drops the subscription.
 */
#region USINGS

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace VirtualPanelLib.Pages
{
    #region Class: Version

    public partial class Version: IBasePage
    {
        #region Members

        private PacketArrivedDelegate packetDelegate;

        #endregion


        public Version()
        {
            InitializeComponent();
            packetDelegate = Protocol_PacketArrived;
        }

        #region IBasePage Members

        public void Show()
        {
            Protocol.PacketArrived += packetDelegate;
            // Cleared so that a value from an earlier visit is not shown before the new reply
            // arrives.
            mVersionCentral.Text = string.Empty;
            // With major 2 and minor 5 this shows "2.5".
            mVersionLCD.Text = string.Format("{0}.{1}",
                                             VirtualPanel.VersionNumberMajor,
                                             VirtualPanel.VersionNumberMinor);
            Protocol.SendAskVersion();
        }

        public void Hide()
        {
            Protocol.PacketArrived -= packetDelegate;
        }

        #endregion

        private void Back(object sender,
                          RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }

        private void Protocol_PacketArrived(List<byte> packet)
        {
            var data = packet.ToArray();

            // Byte 4 holds the packet code; all other codes are ignored.
            switch (data[4])
            {
                case (byte)PanelCode.CODE_CP_CVERSION:
                    GeneralFunctions.ReportIncoming("CODE_CP_CVERSION",
                                                    packet);
                    // Replaced by the text GeneralFunctions.ParseName reads from the reply bytes,
                    // so the field stays empty if no reply comes.
                    mVersionCentral.Text = GeneralFunctions.ParseName(data,
                                                                      6,
                                                                      5);
                    break;
            }
        }
    }

    #endregion
}

/*
 * Lets the user pick a device type for one detector and send it to the panel. Show subscribes to
 * incoming packets, rebuilds the type list and preselects the name of the current type. Enter
 * sends the chosen type for the static CurrentDetector and CurrentZone, and the page goes back to
 * the DetectorKind page only once an acknowledgement packet arrives; Cancel goes back at once
 * without sending. The constructor stores the list box in a static field, so the static
 * FillDetectorTypeList works only after an instance exists. Show and Hide must be called in pairs
 * to keep exactly one packet subscription.
 */
#region USINGS

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace VirtualPanelLib.Pages
{
    #region Class: DetectorTypeList

    public partial class DetectorTypeList: IBasePage
    {
        #region Members

        /// <summary>
        /// Kept in a field so that Hide removes the same delegate that Show added to
        /// Protocol.PacketArrived.
        /// </summary>
        private PacketArrivedDelegate packetDelegate;
        /// <summary>
        /// Static selection state read by Show and Enter and shared by every instance; the defaults
        /// are zone 1, detector 1 and type 0.
        /// </summary>
        internal static byte CurrentZone = 1;
        internal static byte CurrentDetector = 1;
        internal static byte CurrentDetectorType = 0;
        /// <summary>
        /// Static handle to the page's list box, set by the constructor, so the static
        /// FillDetectorTypeList can reach it.
        /// </summary>
        internal static ListBox listbox;

        #endregion


        public DetectorTypeList()
        {
            InitializeComponent();
            packetDelegate = Protocol_PacketArrived;
            listbox = lstDetectorTypes;
        }

        #region IBasePage Members

        public void Show()
        {
            // Each Show adds one handler, so calling it twice without Hide in between would handle
            // each packet twice.
            Protocol.PacketArrived += packetDelegate;
            FillDetectorTypeList();
            // The text comes from Protocol.DetectorDeviceTypes while the list items come from
            // GetUIString, so preselection works only where both give an identical string; if none
            // matches, IndexOf returns -1 and the list is left with no selection.
            mDetectorType.Text = Protocol.DetectorDeviceTypes[
                                                              (
                                                               DetectorDevice
                                                               )
                                                                  CurrentDetectorType
                                                              ];
            lstDetectorTypes.SelectedIndex = lstDetectorTypes.Items.IndexOf(
                                                                            mDetectorType
                                                                                .Text
                );
        }

        public void Hide()
        {
            Protocol.PacketArrived -= packetDelegate;
        }

        #endregion

        private void Protocol_PacketArrived(List<byte> packet)
        {
            // The packet must hold at least five bytes for the code at index 4 to be read.
            var data = packet.ToArray();
            // Byte 4 is the packet code; only CODE_ACKN, an acknowledgement, is handled and
            // everything else is ignored.
            switch (data[4])
            {
                case (byte)PanelCode.CODE_ACKN:
                    GeneralFunctions.ReportIncoming("CODE_ACKN",
                                                    packet);
                    // Any acknowledgement received while the page is shown leaves the page, and
                    // this is how a successful Enter finishes.
                    VirtualPanel.SetPage(PageEnum.DetectorKind);
                    break;
            }
        }

        internal static void FillDetectorTypeList()
        {
            // Clearing first keeps repeated Show calls from stacking duplicate entries.
            listbox.Items.Clear();
            // Adds 28 fixed entries, each the UI string for one DetectorDevice name; this sequence
            // is the display order and need not follow the enum values.
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.MD.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Ionic.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Optical.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.TVC.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Thermal90.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Multi.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.MCP.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Miniswitch.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.MiniswitchBeam.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.QuadReadModule.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.IntelReflectorBeam.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.DualTripleFlame.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.ZoneMonitor.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.CO.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.OutputUnit.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.IOUnit.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.IOUnit3Channel.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.QuadIOModule.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.SounderControlUnit.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Sounder100dB.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.IntelSounder.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.IntegralBaseSounder.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.LoopPowerBeacon.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.LoopPowerSoundBeacon.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.MultiToneSoundBeacon.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.WirelessInterface.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Miscellaneous.ToString()));
            listbox.Items.Add(GeneralFunctions.GetUIString(
                DetectorDevice.Virtual.ToString()));
        }

        private void Enter(object sender,
                           RoutedEventArgs e)
        {
            // With nothing selected, Enter sends nothing and the page stays.
            if (listbox.SelectedValue == null)
            {
                return;
            }
            // Protocol.GetDetectorTypeKey turns the selected display text back into a type key, so
            // every entry added by FillDetectorTypeList must be a string it recognises; the
            // detector comes before the zone in the argument order.
            Protocol.SendSetDetectorType(CurrentDetector,
                                         CurrentZone,
                                         Protocol.GetDetectorTypeKey(
                                                                     listbox.SelectedValue
                                                                            .ToString()
                                                                     )
                );
        }

        private void Cancel(object sender,
                            RoutedEventArgs e)
        {
            // Leaves without sending anything to the panel.
            VirtualPanel.SetPage(PageEnum.DetectorKind);
        }

        private void lstDetectorTypes_SelectionChanged(object sender,
                                                       SelectionChangedEventArgs
                                                           e)
        {
            // Any change of selection marks the user as active.
            VirtualPanel.UserActive = true;
        }
    }

    #endregion
}

/*
 * Shows the state of one zone or one group of the current central; the static Group flag chooses
 * which. Show subscribes to packets, hides the detail controls and asks the panel for the selected
 * item's name. Name replies fill in the number, name and the out-of-service and in-test flags,
 * then show the controls. An absent reply shows only the number and an "Absent" text. The arrow
 * buttons step through zones 1 to 16 or groups 1 to 64 and request each new item. The action
 * buttons ask the panel to switch the test or service state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WPFLocalizeExtension.Engine;
using System.Collections.Generic;

namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// Código de interação lógica para GroupNet.xaml
    /// </summary>

    public partial class GroupNet : UserControl, IBasePage
    {
        public GroupNet()
        {
            // Required to initialize variables
            InitializeComponent();
            // Created once and kept, so Show and Hide add and remove the same delegate instance.
            packetDelegate = new PacketArrivedDelegate(Protocol_PacketArrived);
            CurrentCentralName = string.Empty;
            CurrentZoneName = string.Empty;
            CurrentZoneNumber = 1;
            CurrentGroupNumber = 1;
            CurrentGroupName = string.Empty;
            Group = false;
            OutOfService = false;
            InTest = false;
            CanEdit = true;
        }

        #region IBasePage Members

        private PacketArrivedDelegate packetDelegate;
        /// <summary>
        /// These fields are static, so the selection and the last received state persist across
        /// page instances and across Hide and Show.
        /// </summary>
        internal static string CurrentCentralName;
        internal static byte CurrentZoneNumber;
        internal static string CurrentZoneName;
        internal static bool OutOfService;
        internal static bool InTest;
        internal static bool Group;
        internal static byte CurrentGroupNumber;
        internal static string CurrentGroupName;
        /// <summary>
        /// Controls only whether the test and service buttons appear when the details are shown.
        /// </summary>
        internal static bool CanEdit;

        public void Show()
        {
            Protocol.PacketArrived += packetDelegate;
            // Details stay hidden until a reply arrives, so stale flags from an earlier item are
            // not offered for editing.
            ShowControls(false);
            FillFields();
            if (Group)
            {
                Protocol.SendAskGroupName(CurrentGroupNumber);
            }
            else
            {
                Protocol.SendAskZoneName(CurrentZoneNumber);
            }
        }

        public void Hide()
        {
            Protocol.PacketArrived -= packetDelegate;
        }
        #endregion

        /// <summary>
        /// Analisa os pacotes recebidos para atualizar as informações desta página
        /// </summary>
        /// <param name="packet"></param>
        void Protocol_PacketArrived(List<byte> packet)
        {
            byte[] msg = packet.ToArray();
            switch (msg[4])
            {
                case (byte)PanelCode.CODE_CP_ZONE_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_ZONE_NAME", packet);
                    // The reply carries its own item number in byte 6, a 32-byte name starting at
                    // byte 7, and flags in byte 39: bit 0 means out of service and bit 1 means in
                    // test.
                    CurrentZoneNumber = msg[6];
                    CurrentZoneName = GeneralFunctions.ParseName(msg, 7, 32);
                    OutOfService = ((msg[39] & 1) == 1);
                    InTest = ((msg[39] & 2) == 2);
                    FillFields();
                    ShowControls(true);
                    break;
                case (byte)PanelCode.CODE_CP_GROUP_NAME:
                    GeneralFunctions.ReportIncoming("CODE_CP_GROUP_NAME", packet);
                    CurrentGroupNumber = msg[6];
                    CurrentGroupName = GeneralFunctions.ParseName(msg, 7, 32);
                    OutOfService = ((msg[39] & 1) == 1);
                    InTest = ((msg[39] & 2) == 2);
                    FillFields();
                    ShowControls(true);
                    break;
                case (byte)PanelCode.CODE_ABSENT:
                    GeneralFunctions.ReportIncoming("CODE_ABSENT", packet);
                    ShowControls(false);
                    if (Group)
                    {
                        // The number field still shows the requested item, so the user can see
                        // which one is absent.
                        mZoneNumber.Text = GeneralFunctions.ParseGroupNumber(CurrentGroupNumber);           
                    }
                    else
                    {
                        mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(CurrentZoneNumber);
                    }
                    mZoneName.Text = GeneralFunctions.GetUIString("Absent");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Habilita ou desabilita a exibição de alguns controles
        /// </summary>
        private void ShowControls(bool show)
        {
            if (show)
            {
                mDetGrid.Visibility = Visibility.Visible;
                mSetInTest.Visibility = (CanEdit ? Visibility.Visible : Visibility.Hidden);
                mSetOutService.Visibility = (CanEdit ? Visibility.Visible : Visibility.Hidden);
            }
            else
            {
                mDetGrid.Visibility = Visibility.Hidden;
                mSetInTest.Visibility = Visibility.Hidden;
                mSetOutService.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Exibe o próximo grupo/zona conforme os parametros do sistema
        /// </summary>
        private void IncrementZone(object sender, RoutedEventArgs e)
        {
            if (Group)
            {
                CurrentGroupNumber += 1;
                // Zone and group numbers are bytes; stepping past the top, to 65 or 17, wraps back
                // to 1.
                if ((CurrentGroupNumber < 1) || (CurrentGroupNumber > 64))
                {
                    CurrentGroupNumber = 1;
                }
                Protocol.SendAskGroupName(CurrentGroupNumber);
            }
            else
            {
                CurrentZoneNumber += 1;
                if ((CurrentZoneNumber < 1) || (CurrentZoneNumber > 16))
                {
                    CurrentZoneNumber = 1;
                }
                Protocol.SendAskZoneName(CurrentZoneNumber);
            }
        }

        /// <summary>
        /// Exibe o grupo/zona anterior conforme os parametros do sistema
        /// </summary>
        private void DecrementZone(object sender, RoutedEventArgs e)
        {
            if (Group)
            {
                CurrentGroupNumber -= 1;
                // Decrementing 1 gives 0, which falls outside the range and wraps to the top: 64
                // for groups.
                if ((CurrentGroupNumber < 1) || (CurrentGroupNumber > 64))
                {
                    CurrentGroupNumber = 64;
                }
                Protocol.SendAskGroupName(CurrentGroupNumber);
            }
            else
            {
                CurrentZoneNumber -= 1;
                // For zones, the wrap from 1 goes to 16.
                if ((CurrentZoneNumber < 1) || (CurrentZoneNumber > 16))
                {
                    CurrentZoneNumber = 16;
                }
                Protocol.SendAskZoneName(CurrentZoneNumber);
            }
        }

        private void FillFields()
        {
            mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(Protocol.CurrentCentralId);
            mCentralName.Text = CurrentCentralName;
            if (Group)
            {
                mZoneNumber.Text = GeneralFunctions.ParseGroupNumber(CurrentGroupNumber);
                mZoneName.Text = CurrentGroupName;
            }
            else
            {
                mZoneNumber.Text = GeneralFunctions.ParseZoneNumber(CurrentZoneNumber);
                mZoneName.Text = CurrentZoneName;
            }
            mOutService.Content = GeneralFunctions.GetUIString(OutOfService ? "Yes" : "No");
            mInTest.Content = GeneralFunctions.GetUIString(InTest ? "Yes" : "No");
            // The action buttons name the opposite of the current state: while out of service the
            // button offers "InService", and while in test it offers "OutTest".
            mSetOutService.Content = GeneralFunctions.GetUIString(OutOfService ? "InService" : "OutService");
            mSetInTest.Content = GeneralFunctions.GetUIString(InTest ? "OutTest" : "InTest");

        }

        private void SetInTest(object sender, RoutedEventArgs e)
        {
            // Toggles the test state: Off when the item is in test, otherwise On. The local flags
            // are not changed here; they change only when a later name reply is parsed.
            Protocol.SendServiceTestState(Group ? DGZitem.Group : DGZitem.Zone, TestOrServiceItem.Test, InTest ? OnOff.Off : OnOff.On, 0, Group ? CurrentGroupNumber : CurrentZoneNumber);
        }

        private void SetOutService(object sender, RoutedEventArgs e)
        {
            // For the service state the value is inverted relative to the flag: On is sent while
            // the item is out of service and Off while it is in service.
            Protocol.SendServiceTestState(Group ? DGZitem.Group : DGZitem.Zone, TestOrServiceItem.Service, OutOfService ? OnOff.On : OnOff.Off, 0, Group ? CurrentGroupNumber : CurrentZoneNumber);
        }

        private void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }
    }
}

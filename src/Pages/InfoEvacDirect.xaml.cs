/*
 * Shows and sets the evacuation-direct time kept by the panel. Show clears the display and sends
 * an ask, and the CODE_CP_EVAC_DIRECT reply fills the hour and minute fields and labels, with hour
 * 24 shown as none. When Editable was set beforehand, the edit button opens an editor whose up and
 * down buttons wrap the fields. The set and disable handlers send a new time and ask again, so the
 * reply redraws the page and closes the editor. Hide ends the subscription.
 */
namespace VirtualPanelLib.Pages
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for InfoEvacDirect.xaml
    /// </summary>
    public partial class InfoEvacDirect : UserControl, IBasePage
    {
        private PacketArrivedDelegate packetDelegate;
        /// <summary>
        /// Static, and set by Home before switching here. The constructor resets it to false, and
        /// Show reads it to show or hide btnEdit.
        /// </summary>
        internal static bool Editable;
        /// <summary>
        /// Last reported or edited time. The arrow handlers keep it in the ranges 0–23 and 0–59,
        /// and it is reset to 0 when the panel reports hour 24.
        /// </summary>
        private int hour;
        private int minutes;

        public InfoEvacDirect()
        {
            InitializeComponent();

            this.packetDelegate = Protocol_PacketArrived;

            Editable = false;
            this.hour = 0;
            this.minutes = 0;
        }

        public void Show()
        {
            // Cleared so that no stale value is shown until the reply arrives; the hour and minute
            // labels still show the last known values.
            this.mEvacDirect.Content = string.Empty;

            // A method-group subscribe here and unsubscribe in Hide compare equal as delegates, so
            // Hide removes this handler; Show must not run twice without a Hide in between.
            Protocol.PacketArrived += Protocol_PacketArrived;

            Protocol.SendAskEvacDirect();

            this.btnEdit.Visibility = Editable ? Visibility.Visible : Visibility.Hidden;

            this.ShowTimeEditor(false);

            this.lblHour.Content = this.hour.ToString();
            this.lblMinutes.Content = this.minutes.ToString();
        }

        /// <summary>
        /// Uses Hidden so the page layout does not shift when the editor is toggled.
        /// </summary>
        private void ShowTimeEditor(bool show)
        {
            if (show)
            {
                this.lblHour.Visibility = Visibility.Visible;
                this.lblMinutes.Visibility = Visibility.Visible;
                this.lblTitleHour.Visibility = Visibility.Visible;
                this.lblTitleMinutes.Visibility = Visibility.Visible;
                this.btnHourUp.Visibility = Visibility.Visible;
                this.btnHourDown.Visibility = Visibility.Visible;
                this.btnMinutesUp.Visibility = Visibility.Visible;
                this.btnMinutesDown.Visibility = Visibility.Visible;
                this.btnEnter.Visibility = Visibility.Visible;
                this.btnDisable.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblHour.Visibility = Visibility.Hidden;
                this.lblMinutes.Visibility = Visibility.Hidden;
                this.lblTitleHour.Visibility = Visibility.Hidden;
                this.lblTitleMinutes.Visibility = Visibility.Hidden;
                this.btnHourUp.Visibility = Visibility.Hidden;
                this.btnHourDown.Visibility = Visibility.Hidden;
                this.btnMinutesUp.Visibility = Visibility.Hidden;
                this.btnMinutesDown.Visibility = Visibility.Hidden;
                this.btnEnter.Visibility = Visibility.Hidden;
                this.btnDisable.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only CODE_CP_EVAC_DIRECT is handled; other codes fall through unchanged. Byte 4 holds
        /// the reply code, and the hour and minutes are read from bytes 6 and 7.
        /// </summary>
        private void Protocol_PacketArrived(List<byte> packet)
        {
            byte code = packet[4];

            switch (code)
            {
                case (byte)PanelCode.CODE_CP_EVAC_DIRECT:
                    GeneralFunctions.ReportIncoming("CODE_CP_EVAC_DIRECT", packet);

                    // Hour 24 is the value DisableEvacDirectTime sends. It is shown as none, and
                    // the fields are cleared to 0:00.
                    if (packet[6] == 24)
                    {
                        this.mEvacDirect.Content = GeneralFunctions.GetUIString("None");
                        this.hour = 0;
                        this.minutes = 0;
                    }
                    else
                    {
                        this.hour = packet[6];
                        this.minutes = packet[7];

                        this.mEvacDirect.Content = string.Format(
                            "{0}h:{1}m",
                            this.hour,
                            this.minutes);
                    }

                    this.lblHour.Content = this.hour.ToString();
                    this.lblMinutes.Content = this.minutes.ToString();

                    // Closes the editor so that any unsent edits give way to the value the panel
                    // reports.
                    this.ShowTimeEditor(false);

                    break;
            }
        }

        public void Hide()
        {
            Protocol.PacketArrived -= Protocol_PacketArrived;
        }

        private void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }

        /// <summary>
        /// The labels hold the field values as decimal text from 0 to 255, so byte.Parse succeeds.
        /// Thread.Sleep blocks the UI thread for 10 ms between the set and the follow-up ask, whose
        /// reply refreshes the page.
        /// </summary>
        private void SetNewEvacDirectTime(object sender, RoutedEventArgs e)
        {
            Protocol.SendSetEvacDirectTime(
                byte.Parse(this.lblHour.Content.ToString()),
                byte.Parse(this.lblMinutes.Content.ToString()));

            System.Threading.Thread.Sleep(10);
            Protocol.SendAskEvacDirect();
        }

        /// <summary>
        /// Hour 24 with minutes 0 switches the time off, matching the reply check for 24.
        /// </summary>
        private void DisableEvacDirectTime(object sender, RoutedEventArgs e)
        {
            Protocol.SendSetEvacDirectTime(24, 0);

            System.Threading.Thread.Sleep(10);
            Protocol.SendAskEvacDirect();
        }

        /// <summary>
        /// Wraps around: 23 goes to 0, and HourDown takes 0 to 23. Minutes wrap the same way at 59
        /// and 0.
        /// </summary>
        private void HourUp(object sender, RoutedEventArgs e)
        {
            if (this.hour < 23)
            {
                this.hour++;
            }
            else
            {
                this.hour = 0;
            }

            this.lblHour.Content = this.hour.ToString();
        }

        private void HourDown(object sender, RoutedEventArgs e)
        {
            if (this.hour == 0)
            {
                this.hour = 23;
            }
            else
            {
                this.hour--;
            }

            this.lblHour.Content = this.hour.ToString();
        }

        private void MinuteUp(object sender, RoutedEventArgs e)
        {
            if (this.minutes < 59)
            {
                this.minutes++;
            }
            else
            {
                this.minutes = 0;
            }

            this.lblMinutes.Content = this.minutes.ToString();
        }

        private void MinuteDown(object sender, RoutedEventArgs e)
        {
            if (this.minutes == 0)
            {
                this.minutes = 59;
            }
            else
            {
                this.minutes--;
            }

            this.lblMinutes.Content = this.minutes.ToString();
        }

        private void EditEvacDirect(object sender, RoutedEventArgs e)
        {
            this.ShowTimeEditor(true);
        }
    }
}

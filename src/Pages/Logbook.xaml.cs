/*
 * Pages through logbook entries one at a time. Show subscribes to Protocol.PacketArrived and asks
 * for the first entry of the type in LogbookType; the Previous and Next buttons ask for
 * neighbouring entries. Each CODE_CP_LOG_ITEM reply is either formatted into the text area or,
 * when it carries no entry, ends paging in that direction. currentMessageID is a local position
 * counter kept in step with those replies, not a number read from the panel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace VirtualPanelLib.Pages
{
    public partial class Logbook : UserControl, IBasePage
    {
        #region Members
        /// <summary>
        /// Static, so the entry type can be set before Show; each new Logbook instance resets it to
        /// All.
        /// </summary>
        internal static LogbookSelection LogbookType;
        /// <summary>
        /// Position of the shown entry, counting from 1 at Start; it is displayed as the message
        /// number.
        /// </summary>
        private int currentMessageID;

        public Logbook()
        {
            InitializeComponent();
            LogbookType = LogbookSelection.All;
        }
        #endregion

        #region IBasePage Members
        public void Show()
        {
            this.mCentralTitle.Text = GeneralFunctions.GetUIString("Logbook");
            this.mCentralNumber.Text = string.Empty;
            this.mCentralName.Text  = string.Empty;
            this.mMessageNumber.Text = string.Empty;
            this.mLog.Text = GeneralFunctions.GetUIString("NoMessages");
            Protocol.PacketArrived += new PacketArrivedDelegate(Protocol_PacketArrived);
            Protocol.SendAskLogbookItem(LogbookItinerary.Start, LogbookType);
            // Start is position 1, so Previous stays disabled until the user has moved forward.
            currentMessageID = 1;
            ShowPreviousButton(false);
        }

        private void Protocol_PacketArrived(System.Collections.Generic.List<byte> packet)
        {
            byte[] data = packet.ToArray();
            // Only CODE_CP_LOG_ITEM replies are handled; other codes pass through.
            switch (packet[4])
            {
                case (byte)PanelCode.CODE_CP_LOG_ITEM:
                    // A value of 127 in the central byte means no item in that direction. The
                    // counter steps back to the last item reached, and Previous leads back from it.
                    if (data[6] == 127)
                    {
                        this.mLog.Text = GeneralFunctions.GetUIString("NoMessages");
                        ShowNextButton(false);
                        // The guard keeps the counter at least 1. An empty log at Start stays at 1
                        // with both buttons disabled, while a Next from 3 that finds nothing steps
                        // back from 4 to 3 and re-enables Previous.
                        if (currentMessageID > 1)
                        {
                            currentMessageID--;
                        }
                        ShowPreviousButton(currentMessageID > 1);
                    }
                    else 
                    {
                        ShowNextButton(true);
                        // Next is enabled for any real entry; only the 127 reply ends forward
                        // paging.
                        ShowPreviousButton(currentMessageID > 1);
                        this.mCentralNumber.Text = GeneralFunctions.ParseCentralNumber(data[6]);
                        this.mCentralName.Text = GeneralFunctions.ParseName(data, 7, 21);
                        this.mMessageNumber.Text = string.Format("{0} {1}", GeneralFunctions.GetUIString("Message"), currentMessageID.ToString());
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(GeneralFunctions.GetUIString("History"));
                        sb.AppendLine(GeneralFunctions.ParseName(data, 38, 20));
                        sb.AppendLine();
                        sb.AppendLine(this.mCentralNumber.Text);
                        sb.AppendLine(GeneralFunctions.ParseName(data, 7, 21));
                        sb.AppendLine();
                        sb.AppendLine(GeneralFunctions.GetUIString("Info"));
                        sb.AppendLine(GeneralFunctions.ParseName(data, 91, 59));
                        sb.AppendLine();
                        sb.AppendLine(GeneralFunctions.GetUIString("Time"));
                        // Built from bytes 29 to 34 as year, month, day, hour, minute and second.
                        // Any value outside DateTime's range, such as month 0, makes the
                        // constructor throw ArgumentOutOfRangeException.
                        System.DateTime dt = new System.DateTime(packet[29], packet[30], packet[31], packet[32], packet[33], packet[34]);
                        sb.AppendLine(dt.ToShortDateString());
                        sb.AppendLine(dt.ToShortTimeString());
                        this.mLog.Text = sb.ToString();
                    }
                    break;

            }

        }

        public void Hide()
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in Show.
            Protocol.PacketArrived -= new PacketArrivedDelegate(Protocol_PacketArrived);
        }
        #endregion

        #region Interactions
        private void PrevLog(object sender, RoutedEventArgs e)
        {
            // Both buttons stay disabled until the reply re-enables them, so no further step can
            // be sent before it arrives.
            ShowPreviousButton(false);
            ShowNextButton(false);
            currentMessageID--;
            Protocol.SendAskLogbookItem(LogbookItinerary.Previous, LogbookType);
        }

        private void NextLog(object sender, RoutedEventArgs e)
        {
            ShowPreviousButton(false);
            ShowNextButton(false);
            // The counter moves before the reply arrives; if the reply carries no entry, the 127
            // branch steps it back.
            currentMessageID++;
            Protocol.SendAskLogbookItem(LogbookItinerary.Next, LogbookType);

        }

        private void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }
        #endregion

        #region GUI
        private void ShowPreviousButton(bool show)
        {
            this.mPrevItem.IsEnabled = show;
        }

        private void ShowNextButton(bool show)
        {
            this.mNextItem.IsEnabled = show;
        }
        #endregion
    }
}

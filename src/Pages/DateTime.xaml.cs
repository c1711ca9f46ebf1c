/*
 * Shows and edits the panel's date and time. Show subscribes to incoming packets, asks the panel
 * for its time and displays the stored Clock right away. Time packets overwrite Clock only while
 * Edit is false. Any edit button sets Edit, changes one field of Clock with wrap-around and
 * redraws the labels. SetDate sends the value shown in the labels and Back discards the edit; both
 * clear Edit and return to the default page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WPFLocalizeExtension.Engine;


namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// Interaction logic for DateTime.xaml
    /// </summary>
    public partial class DateTime : UserControl, IBasePage
    {
        /// <summary>
        /// Keeps a month-to-length table so the day buttons can wrap inside the current month; the
        /// day buttons set the February entry again from the year being edited.
        /// </summary>
        public DateTime()
        {
            InitializeComponent();
            Edit = false;
            daysInAMonth = new Dictionary<int, int>();
            daysInAMonth.Add(1, 31);
            // The February entry set here is replaced in DayUp and DayDown before any lookup,
            // using the year being edited.
            if (IsLeapYear(System.DateTime.Now.Year))
            {
                daysInAMonth.Add(2, 29);
            }
            else
            {
                daysInAMonth.Add(2, 28);
            }
            daysInAMonth.Add(3, 31);
            daysInAMonth.Add(4, 30);
            daysInAMonth.Add(5, 31);
            daysInAMonth.Add(6, 30);
            daysInAMonth.Add(7, 31);
            daysInAMonth.Add(8, 31);
            daysInAMonth.Add(9, 30);
            daysInAMonth.Add(10, 31);
            daysInAMonth.Add(11, 30);
            daysInAMonth.Add(12, 31);
        }

        #region IBasePage Members
        /// <summary>
        /// Static, so the last received or edited time survives hiding the page and creating new
        /// instances, and Show can display it before the panel replies.
        /// </summary>
        internal static System.DateTime Clock;
        /// <summary>
        /// True from the first button press until SetDate or Back, so packets that arrive meanwhile
        /// do not wipe out the user's unsaved changes.
        /// </summary>
        internal static bool Edit;
        internal Dictionary<int, int> daysInAMonth;

        public void Show()
        {
            // The handler is removed in Hide; a new delegate for the same instance and method
            // compares equal, so the removal matches this subscription.
            Protocol.PacketArrived += new PacketArrivedDelegate(Protocol_PacketArrived);
            Protocol.SendAskTime();
            UpdateClock();
        }

        /// <summary>
        /// Analisa os pacotes recebidos para atualizar o tempo
        /// </summary>
        /// <param name="packet"></param>
        void Protocol_PacketArrived(List<byte> packet)
        {
            byte[] msg = packet.ToArray();
            // Byte 4 holds the packet code; other codes are ignored.
            switch (msg[4])
            {
                case (byte)PanelCode.CODE_CP_TIME:
                    if (!DateTime.Edit)
                    {
                        // Bytes 6 to 11 are taken as year, month, day, hour, minute and second,
                        // with the year byte used directly as the year number.
                        DateTime.Clock = new System.DateTime(msg[6], msg[7], msg[8], msg[9], msg[10], msg[11]);
                        UpdateClock();
                    }
                    break;
                default:
                    break;
            }
        }

        public void Hide()
        {
            Protocol.PacketArrived -= new PacketArrivedDelegate(Protocol_PacketArrived);
        }

        /// <summary>
        /// Atualiza a área de apresentação do tempo na central, para o valor que está na variável <c>Clock</c>
        /// </summary>
        void UpdateClock()
        {
            // Month names follow the culture chosen in the localization engine rather than the
            // thread culture.
            System.Globalization.DateTimeFormatInfo formatInfo = System.Globalization.DateTimeFormatInfo.GetInstance(LocalizeDictionary.Instance.Culture);
            // Numbers are written without padding, so 9:05 appears as hour "9" and minute "5";
            // SetDate parses these labels back.
            mDay.Content = Clock.Day.ToString();
            mMonth.Content = Clock.Month.ToString();
            mMonthText.Content = formatInfo.GetMonthName(Clock.Month);
            mYear.Content = Clock.Year.ToString();
            mHour.Content = Clock.Hour.ToString();
            mMinute.Content = Clock.Minute.ToString();
        }
        #endregion

        #region control events
        void DayUp(object sender, RoutedEventArgs e)
        {
            Edit = true;
            // DaysInMonth uses the real Gregorian rule for the edited year, so February is correct
            // even when that year differs from the current one.
            daysInAMonth[2] = System.DateTime.DaysInMonth(Clock.Year, 2);
            if (Clock.Day == daysInAMonth[Clock.Month])
            {
                // On the last day this goes back to day 1 of the same month, so the month never
                // changes: 30 April plus (1 - 30) days gives 1 April.
                Clock = Clock.AddDays(1 - daysInAMonth[Clock.Month]);
            }
            else
            {
                Clock = Clock.AddDays(1);
            }
            UpdateClock();
        }

        void DayDown(object sender, RoutedEventArgs e)
        {
            Edit = true;
            daysInAMonth[2] = System.DateTime.DaysInMonth(Clock.Year, 2);
            if (Clock.Day == 1)
            {
                // From day 1 this jumps to the last day of the same month: 1 February 2024 plus
                // (29 - 1) days gives 29 February.
                Clock = Clock.AddDays(daysInAMonth[Clock.Month] - 1);
            }
            else
            {
                Clock = Clock.AddDays(-1);
            }
            UpdateClock();
        }

        void MonthUp(object sender, RoutedEventArgs e)
        {
            Edit = true;
            if (Clock.Month == 12)
            {
                // December goes back to January of the same year instead of moving into the next
                // year. AddMonths clamps the day, so 31 January plus one month becomes the last
                // day of February.
                Clock = Clock.AddMonths(-11);
            }
            else
            {
                Clock = Clock.AddMonths(1);
            }
            UpdateClock();
        }

        void MonthDown(object sender, RoutedEventArgs e)
        {
            Edit = true;
            if (Clock.Month == 1)
            {
                Clock = Clock.AddMonths(11);
            }
            else
            {
                Clock = Clock.AddMonths(-1);
            }
            UpdateClock();
        }

        void YearUp(object sender, RoutedEventArgs e)
        {
            Edit = true;
            // The year cannot rise above 99; a Clock already past 99 does not change.
            if (Clock.Year < 99)
            {
                Clock = Clock.AddYears(1);
            }
            UpdateClock();
        }

        void YearDown(object sender, RoutedEventArgs e)
        {
            Edit = true;
            try
            {
                // AddYears throws ArgumentOutOfRangeException below year 1; the catch leaves Clock
                // unchanged at that limit.
                Clock = Clock.AddYears(-1);
            }
            catch { }
            UpdateClock();
        }

        void HourUp(object sender, RoutedEventArgs e)
        {
            Edit = true;
            if (Clock.Hour == 23)
            {
                // Going 23 down to 0 in the same day keeps the date fixed while the hour wraps.
                Clock = Clock.AddHours(-23);
            }
            else
            {
                Clock = Clock.AddHours(1);
            }
            UpdateClock();
        }

        void HourDown(object sender, RoutedEventArgs e)
        {
            Edit = true;
            if (Clock.Hour == 0)
            {
                Clock = Clock.AddHours(23);
            }
            else
            {
                Clock = Clock.AddHours(-1);
            }
            UpdateClock();
        }

        void MinuteUp(object sender, RoutedEventArgs e)
        {
            Edit = true;
            if (Clock.Minute == 59)
            {
                // Going back to minute 0 within the same hour keeps the hour fixed while the
                // minute wraps.
                Clock = Clock.AddMinutes(-59);
            }
            else
            {
                Clock = Clock.AddMinutes(1);
            }
            UpdateClock();
        }

        void MinuteDown(object sender, RoutedEventArgs e)
        {
            Edit = true;
            if (Clock.Minute == 0)
            {
                Clock = Clock.AddMinutes(59);
            }
            else
            {
                Clock = Clock.AddMinutes(-1);
            }
            UpdateClock();
        }

        void SetDate(object sender, RoutedEventArgs e)
        {
            // The time is rebuilt from the label texts rather than from Clock, with seconds set to
            // zero.
            System.DateTime date = new System.DateTime(int.Parse(mYear.Content.ToString()), int.Parse(mMonth.Content.ToString()), int.Parse(mDay.Content.ToString()), int.Parse(mHour.Content.ToString()), int.Parse(mMinute.Content.ToString()), 0);

            // Cleared before sending so the panel's next time packet is shown again.
            Edit = false;
            Protocol.SendNewTime(date);
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }

        void Back(object sender, RoutedEventArgs e)
        {
            Edit = false;
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }
        #endregion

        private bool IsLeapYear(int year)
        {
            return ((year % 4) == 0);
        }
    }
}

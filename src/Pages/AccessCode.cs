/*
 * Keeps the level of access shared by the whole process and lets the user raise it by typing a
 * six-digit code on an on-screen keypad, or change the code for the level they already hold. While
 * shown, the page listens for panel packets that carry the user and technician codes and caches
 * them per instance, and Enter compares the typed code against those caches. Pages such as
 * MessageInfo set RequestedLevel and CallerPage before navigating here. Show then asks the panel
 * for the matching code, and a correct entry returns to the caller.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// Interaction logic for AccessCode.xaml
    /// </summary>
    public partial class AccessCode : UserControl, IBasePage
    {
        #region Static

        /// <summary>
        /// Raised only when Level actually changes, and it passes the new value; assigning the same
        /// level again raises nothing.
        /// </summary>
        internal static event AccessChanged OnAccessChanged;
        /// <summary>
        /// Shared by all instances; other pages read it to decide whether protected actions are
        /// allowed.
        /// </summary>
        public static AccessLevels Level
        {
            get
            {
                return level;
            }
            set
            {
                if (value != level)
                {
                    level = value;

                    if (OnAccessChanged != null)
                    {
                        OnAccessChanged(level);
                    }
                }
            }
        }

        /// <summary>
        /// Set by a calling page to choose which code Show asks the panel for; Show acts only on
        /// User and Techn.
        /// </summary>
        internal static AccessLevels RequestedLevel;
        /// <summary>
        /// Page that Enter returns to after a code check; while it equals AccessCode, Enter stays
        /// on this page.
        /// </summary>
        internal static PageEnum CallerPage;

        #endregion

        public AccessCode()
        {
            InitializeComponent();

            this.packetDelegate = new PacketArrivedDelegate(this.Protocol_PacketArrived);

            // Each new instance resets the shared level to None, which raises OnAccessChanged if a
            // level had been granted. It also clears any caller, so Enter will not navigate away.
            Level = AccessLevels.None;
            CallerPage = PageEnum.AccessCode;
        }

        #region IBasePage Members

        public void Show()
        {
            this.mTxtAccessCode.Password = string.Empty;
            this.SetAccessLevelText();

            Protocol.PacketArrived += this.packetDelegate;

            // The panel is asked only when the code for the requested level is not cached yet. The
            // handler is subscribed just above, so the reply that Protocol_PacketArrived stores is
            // not missed.
            switch (AccessCode.RequestedLevel)
            {
                case AccessLevels.User:
                    if (this.ServiceCode == string.Empty)
                    {
                        Protocol.SendAskAccessCode(AccessLevels.User);
                    }

                    break;
                case AccessLevels.Techn:
                    if (this.TechnicianCode == string.Empty)
                    {
                        Protocol.SendAskAccessCode(AccessLevels.Techn);
                    }

                    break;
            }

            // Every showing starts in plain code entry and abandons any code change in progress.
            this.state = AccessScreenState.Code;

            this.lblTitle.Content = GeneralFunctions.GetUIString("AccessCode");
        }

        private void Protocol_PacketArrived(List<byte> packet)
        {
            // Byte 4 holds the packet code. For both code replies, the six ASCII characters start
            // at byte 6 and are trimmed with GeneralFunctions.TrimChars. The NIV1 reply fills
            // ServiceCode, which Enter grants as User; the other reply fills TechnicianCode, which
            // Enter grants as Techn.
            switch (packet[4])
            {
                case (byte)PanelCode.CODE_CP_ACCESS_CODE_NIV1:
                    GeneralFunctions.ReportIncoming("CODE_CP_ACCESS_CODE_NIV1", packet);

                    this.ServiceCode = System.Text.Encoding.ASCII.GetString(packet.ToArray(), 6, 6).Trim(GeneralFunctions.TrimChars());
                    break;
                case (byte)PanelCode.CODE_CP_ACCESS_CODE:
                    GeneralFunctions.ReportIncoming("CODE_CP_ACCESS_CODE", packet);

                    this.TechnicianCode = System.Text.Encoding.ASCII.GetString(packet.ToArray(), 6, 6).Trim(GeneralFunctions.TrimChars());
                    break;
            }
        }

        public void Hide()
        {
            Protocol.PacketArrived -= this.packetDelegate;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Shows the localized level name under an AccessLevel caption, and shows the change-code
        /// button only when some level is granted. A level outside the three cases leaves the name
        /// empty and the button as it was.
        /// </summary>
        private void SetAccessLevelText()
        {
            string levelText = string.Empty;

            switch (Level)
            {
                case AccessLevels.None:
                    levelText = GeneralFunctions.GetUIString("NoAccess");

                    this.mBtnChangeCode.Visibility = Visibility.Hidden;

                    break;
                case AccessLevels.User:
                    levelText = GeneralFunctions.GetUIString("User");

                    this.mBtnChangeCode.Visibility = Visibility.Visible;

                    break;
                case AccessLevels.Techn:
                    levelText = GeneralFunctions.GetUIString("Technician");

                    this.mBtnChangeCode.Visibility = Visibility.Visible;

                    break;
            }

            this.mAccessLevel.Text = string.Format("{0}:\n{1}", GeneralFunctions.GetUIString("AccessLevel"), levelText);
        }

        #endregion

        #region Event handlers

        private void Back(object sender, RoutedEventArgs e)
        {
            VirtualPanel.SetPage(VirtualPanel.DefaultPage);
        }
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Input stops at six characters, the length of the codes read from the panel; the
            // Content of each keypad button is appended as the digit.
            if (this.mTxtAccessCode.Password.Length < 6)
            {
                Button btn = (Button)sender;

                this.mTxtAccessCode.Password += (string)btn.Content;
            }
        }
        private void ChangeCode(object sender, RoutedEventArgs e)
        {
            // The title changes on every press, but the state advances only from Code, so pressing
            // again mid-change keeps the step already reached.
            this.lblTitle.Content = GeneralFunctions.GetUIString("AccessCodeNew");

            if (this.state == AccessScreenState.Code)
            {
                this.state = AccessScreenState.Change;
            }
        }
        private void Backspace(object sender, RoutedEventArgs e)
        {
            if (this.mTxtAccessCode.Password.Length > 0)
            {
                this.mTxtAccessCode.Password = this.mTxtAccessCode.Password.Substring(0, this.mTxtAccessCode.Password.Length - 1);
            }
        }
        private void Enter(object sender, RoutedEventArgs e)
        {
            // Enter works through three states: Code checks the entry, Change stores a new code,
            // and Confirm compares a second entry with it.
            switch (this.state)
            {
                case AccessScreenState.Code:
                    // The user code is checked first, so if both codes are equal the level becomes
                    // User. A wrong code leaves the current level unchanged. A code not loaded yet
                    // (empty) matches nothing.
                    if (this.ServiceCode != string.Empty && this.mTxtAccessCode.Password == this.ServiceCode)
                    {
                        Level = AccessLevels.User;
                    }
                    else if (this.TechnicianCode != string.Empty && this.mTxtAccessCode.Password == this.TechnicianCode)
                    {
                        Level = AccessLevels.Techn;
                    }

                    this.mTxtAccessCode.Password = string.Empty;

                    this.SetAccessLevelText();

                    // CallerPage is not cleared here, so every later Enter, right or wrong, also
                    // returns to the same page.
                    if (CallerPage != PageEnum.AccessCode)
                    {
                        VirtualPanel.SetPage(CallerPage);
                    }

                    break;
                case AccessScreenState.Change:
                    this.newCode = this.mTxtAccessCode.Password.Trim();
                    this.mTxtAccessCode.Password = string.Empty;

                    this.lblTitle.Content = GeneralFunctions.GetUIString("AccessCodeNewConfirm");
                    this.state = AccessScreenState.Confirm;
                    break;
                case AccessScreenState.Confirm:
                    this.newCodeConfirm = this.mTxtAccessCode.Password.Trim();
                    this.mTxtAccessCode.Password = string.Empty;

                    // On a mismatch nothing is sent and the state stays Confirm, so the next entry
                    // is again compared with the stored newCode. After a match the state also
                    // stays Confirm until Show resets it.
                    if (this.newCode == this.newCodeConfirm)
                    {
                        // The new code is sent for the current Level, so it replaces the code of
                        // whichever level the user holds.
                        Protocol.SendSetAccessCode(this.newCode, Level);

                        this.lblTitle.Content = GeneralFunctions.GetUIString("AccessCodeConfirmed");

                        // Clearing both caches makes the codes count as unknown until the panel
                        // answers again. The 250 ms sleep blocks the calling thread before the
                        // code of the current level is requested again.
                        this.TechnicianCode = string.Empty;
                        this.ServiceCode = string.Empty;

                        Thread.Sleep(250);

                        Protocol.SendAskAccessCode(Level);
                    }

                    break;
            }
        }

        #endregion

        /// <summary>
        /// Created once in the constructor, so Show and Hide add and remove the same handler.
        /// </summary>
        PacketArrivedDelegate packetDelegate;

        /// <summary>
        /// Current step of Enter; Show sets it to Code.
        /// </summary>
        private AccessScreenState state;
        /// <summary>
        /// Cached codes stay empty until the panel replies, and an empty cache matches no entry.
        /// </summary>
        private string ServiceCode = string.Empty;
        private string TechnicianCode = string.Empty;

        private string newCode = string.Empty;
        private string newCodeConfirm = string.Empty;

        private static AccessLevels level;
    }
}

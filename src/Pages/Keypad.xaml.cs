/*
 * An on-screen WPF keyboard lets the user type a new name for a detector and send it to the panel.
 * Show subscribes to Protocol.PacketArrived and fills the labels from the static
 * CurrentDetectorName, and Hide unsubscribes, so the two calls must come in pairs. A static state
 * picks which caption set from keymasks the 26 letter buttons display: Shift and Punctuate change
 * the state, and DisplayKeys redraws the buttons. Enter only sends the typed name; a CODE_ACKN
 * packet commits it to the shown name and returns to the DetectorName page, while Cancel discards
 * it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VirtualPanelLib.Pages {
    /// <summary>
    /// Interaction logic for Keypad.xaml
    /// </summary>
    public partial class Keypad : UserControl, IBasePage {

        /// <summary>
        /// Created once per page so that the same instance is added in Show and removed in Hide.
        /// </summary>
        private PacketArrivedDelegate packetDelegate;
        /// <summary>
        /// Static and rebuilt by every constructor call, so the latest Keypad instance replaces the
        /// list that all instances read.
        /// </summary>
        static List<KeypadMask> keymasks;
        /// <summary>
        /// Static state is shared across instances; Cancel and a CODE_ACKN reset it to Nominal.
        /// </summary>
        static KeypadState keypadstate;

        Style styleHighlighted;
        Style styleNominal;

        /// <summary>
        /// Static inputs set before the page is shown: Show displays the name, and Enter passes
        /// both numbers to SendSetDetectorName.
        /// </summary>
        internal static string CurrentDetectorName;
        internal static byte CurrentDetectorNumber;
        internal static byte CurrentZoneNumber;

        public Keypad() {
            InitializeComponent();

            packetDelegate = new PacketArrivedDelegate(Protocol_PacketArrived);

            InitKeyMasks();
            // DisplayKeys is not called here, so the button captions stay as the XAML sets them
            // until the first state change.
            keypadstate = KeypadState.Nominal;

            // FindResource throws when the key cannot be found from this control, so both styles
            // must be reachable from its resources.
            styleHighlighted = (Style)FindResource("SideButtonEnabled");
            styleNominal = (Style)FindResource("SideButtonDisabled");
        }

        // Callbacks
        public void Show() {
            // Subscribing here rather than in the constructor means only a shown page reacts to
            // CODE_ACKN; a second Show without a Hide in between would add the handler twice.
            Protocol.PacketArrived += packetDelegate;

            mNameTitle.Text = GeneralFunctions.GetUIString("Name");
            mName.Text = CurrentDetectorName;

            mNewNameTitle.Text = GeneralFunctions.GetUIString("NewName");
            // Every visit starts with an empty new name, but keypadstate is kept as it was left.
            mNewName.Text = string.Empty;
        }

        public void Hide() {
            Protocol.PacketArrived -= packetDelegate;
        }

        private void Protocol_PacketArrived(List<byte> packet) {
            // The packet type is read from index 4, so a packet shorter than five bytes throws
            // ArgumentOutOfRangeException here; types other than CODE_ACKN are ignored.
            byte type = packet[4];

            switch (type) {
                case (byte)PanelCode.CODE_ACKN: {
                        // The panel's CODE_ACKN ends the edit: the typed name becomes the shown
                        // name and the page returns to DetectorName.
                        keypadstate = KeypadState.Nominal;
                        DisplayKeys();

                        mName.Text = mNewName.Text;
                        mNewName.Text = string.Empty;

                        VirtualPanel.SetPage(PageEnum.DetectorName);
                    }
                    break;
                default: break;
            }
        }

        // Init
        private void InitKeyMasks() {
            // Order does not matter, because DisplayKeys finds each button by name. Each
            // ControlName must match an x:Name in the XAML; otherwise FindName returns null and
            // setting Content fails.
            keymasks = new List<KeypadMask>();

            // Captions are listed as lower case, upper case and punctuation, so btnA shows a, A or
            // 1 in the Nominal, Shift and Punctuation states.
            keymasks.Add(new KeypadMask("btnA", "a", "A", "1"));
            keymasks.Add(new KeypadMask("btnZ", "z", "Z", "2"));
            keymasks.Add(new KeypadMask("btnE", "e", "E", "3"));
            keymasks.Add(new KeypadMask("btnR", "r", "R", "4"));
            keymasks.Add(new KeypadMask("btnT", "t", "T", "5"));
            keymasks.Add(new KeypadMask("btnY", "y", "Y", "6"));
            keymasks.Add(new KeypadMask("btnU", "u", "U", "7"));
            keymasks.Add(new KeypadMask("btnI", "i", "I", "8"));
            keymasks.Add(new KeypadMask("btnO", "o", "O", "9"));
            keymasks.Add(new KeypadMask("btnP", "p", "P", "0"));
            keymasks.Add(new KeypadMask("btnQ", "q", "Q", "+"));
            keymasks.Add(new KeypadMask("btnS", "s", "S", "-"));
            keymasks.Add(new KeypadMask("btnD", "d", "D", "/"));
            keymasks.Add(new KeypadMask("btnF", "f", "F", "_"));
            keymasks.Add(new KeypadMask("btnG", "g", "G", "*"));
            keymasks.Add(new KeypadMask("btnH", "h", "H", "?"));
            keymasks.Add(new KeypadMask("btnJ", "j", "J", "."));
            keymasks.Add(new KeypadMask("btnK", "k", "K", "!"));
            keymasks.Add(new KeypadMask("btnL", "l", "L", "\""));
            keymasks.Add(new KeypadMask("btnM", "m", "M", "'"));
            keymasks.Add(new KeypadMask("btnW", "w", "W", "<"));
            keymasks.Add(new KeypadMask("btnX", "x", "X", ">"));
            keymasks.Add(new KeypadMask("btnC", "c", "C", "="));
            keymasks.Add(new KeypadMask("btnV", "v", "V", ":"));
            keymasks.Add(new KeypadMask("btnB", "b", "B", "("));
            keymasks.Add(new KeypadMask("btnN", "n", "N", ")"));
        }

        // UI
        private void DisplayKeys() {
            // Rewrites the Content of every letter button from the mask field that matches the
            // state, and highlights at most one of the two side buttons.
            switch (keypadstate) {
                case KeypadState.Nominal: {
                        foreach (KeypadMask mask in keymasks) {
                            Button button = (Button)this.FindName(mask.ControlName);

                            button.Content = mask.LowerCase;
                        }

                        btnShift.Style = styleNominal;
                        btnPunct.Style = styleNominal;
                    }
                    break;
                case KeypadState.Numeric: break;
                case KeypadState.Punctuation: {
                        foreach (KeypadMask mask in keymasks) {
                            Button button = (Button)this.FindName(mask.ControlName);

                            button.Content = mask.Digits;
                        }

                        btnPunct.Style = styleHighlighted;
                        btnShift.Style = styleNominal;
                    }
                    break;
                case KeypadState.Shift: {
                        foreach (KeypadMask mask in keymasks) {
                            Button button = (Button)this.FindName(mask.ControlName);

                            button.Content = mask.UpperCase;
                        }

                        btnShift.Style = styleHighlighted;
                        btnPunct.Style = styleNominal;
                    }
                    break;
            }
        }

        // Events
        private void Shift(object sender, RoutedEventArgs e) {
            // Shift toggles between Shift and Nominal, and from Punctuation it switches straight
            // to Shift, so the two modes are never on together.
            switch (keypadstate) {
                case KeypadState.Nominal: {
                        keypadstate = KeypadState.Shift;
                    }
                    break;
                case KeypadState.Numeric: break;
                case KeypadState.Punctuation: {
                        keypadstate = KeypadState.Shift;
                    }
                    break;
                case KeypadState.Shift: {
                        keypadstate = KeypadState.Nominal;
                    }
                    break;
                default: break;
            }

            // Redraws after every press so the captions and the side-button highlights follow the
            // new state.
            DisplayKeys();
        }

        private void Punctuate(object sender, RoutedEventArgs e) {
            // Mirror image of Shift: it toggles Punctuation against Nominal and replaces Shift
            // with Punctuation.
            switch (keypadstate) {
                case KeypadState.Nominal: {
                        keypadstate = KeypadState.Punctuation;
                    }
                    break;
                case KeypadState.Numeric: break;
                case KeypadState.Punctuation: {
                        keypadstate = KeypadState.Nominal;
                    }
                    break;
                case KeypadState.Shift: {
                        keypadstate = KeypadState.Punctuation;
                    }
                    break;
                default: break;
            }

            DisplayKeys();
        }

        private void Space(object sender, RoutedEventArgs e) {
            // Space and PressKey share the 50-character cap, and every caption is a single
            // character, so the new name never grows past 50.
            if (mNewName.Text.Length < 50) {
                mNewName.Text += " ";
            }
        }

        private void Enter(object sender, RoutedEventArgs e) {
            // Sends the text as it is, including an empty name. Page state changes only when a
            // CODE_ACKN comes back.
            Protocol.SendSetDetectorName(CurrentDetectorNumber, CurrentZoneNumber, mNewName.Text);
        }

        private void Cancel(object sender, RoutedEventArgs e) {
            // Reset so the next visit starts on lower-case keys, and redraw the captions to match.
            keypadstate = KeypadState.Nominal;
            DisplayKeys();
            mNewName.Text = string.Empty;
            VirtualPanel.SetPage(PageEnum.DetectorName);
        }

        private void PressKey(object sender, RoutedEventArgs e) {
            if (mNewName.Text.Length < 50) {
                // Appends the caption the button currently shows, so the same button adds 'a', 'A'
                // or '1' depending on the last drawn state; Shift stays on after a key press.
                mNewName.Text += ((Button)sender).Content.ToString();
            }
        }

        private void Backspace(object sender, RoutedEventArgs e) {
            // Drops the last character; when the name is empty, nothing happens.
            if (mNewName.Text.Length > 0) {
                mNewName.Text = mNewName.Text.Substring(0, mNewName.Text.Length - 1);
            }
        }
    }
}

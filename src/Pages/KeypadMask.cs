namespace VirtualPanelLib.Pages
{
    /// <summary>
    /// The captions of one keypad key in each keypad mode.
    /// </summary>
    internal class KeypadMask
    {
        /// <summary>
        /// x:Name of the key's button
        /// </summary>
        internal readonly string ControlName;
        /// <summary>
        /// Caption in the nominal mode
        /// </summary>
        internal readonly string LowerCase;
        /// <summary>
        /// Caption in the shift mode
        /// </summary>
        internal readonly string UpperCase;
        /// <summary>
        /// Caption in the punctuation mode
        /// </summary>
        internal readonly string Digits;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeypadMask" /> class.
        /// </summary>
        internal KeypadMask(string controlName, string lowerCase, string upperCase, string digits)
        {
            this.ControlName = controlName;
            this.LowerCase = lowerCase;
            this.UpperCase = upperCase;
            this.Digits = digits;
        }
    }
}

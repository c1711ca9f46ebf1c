// Stand-in for WPFLocalizeExtension's LocalizeDictionary (the package is not served here): it
// holds only the culture that LocExtension resolves its keys for.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// The one shared dictionary state: the culture lookups are made for.
    /// </summary>
    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        private LocalizeDictionary()
        {
            this.Culture = CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The culture that keys are resolved for; starts as the thread's UI culture.
        /// </summary>
        public CultureInfo Culture { get; set; }
    }
}

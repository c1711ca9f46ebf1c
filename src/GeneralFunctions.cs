/*
 * Static helpers turn panel bytes into display text and decide whether a detector state counts as
 * an alarm. GetUIString resolves a localized resource string. The Central, Zone, Group and
 * Detector parsers put that label before the byte in decimal, so a zone byte of 7 gives the Zone
 * label, a space and 7. ParseName decodes a fixed-width ASCII field and strips its padding, and
 * ParseAnalogueValue reuses it on a three-byte field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using VirtualPanelLib.Pages;
using WPFLocalizeExtension.Extensions;


namespace VirtualPanelLib {
    public static class GeneralFunctions {

        /// <summary>
        /// Prefixes the key with VirtualPanelLib:Resources: and lets WPFLocalizeExtension resolve
        /// it; the method returns whatever ResolveLocalizedValue writes to its out parameter.
        /// </summary>
        public static String GetUIString(string key) {
            string uiStr;
            LocExtension locExt = new LocExtension("VirtualPanelLib:Resources:" + key);
            locExt.ResolveLocalizedValue(out uiStr);
            return uiStr;
        }

        /// <summary>
        /// True only for the six states in the first group; the three in the second group share the
        /// default branch and, like any state not listed, give false.
        /// </summary>
        internal static bool IsAlarm(DetectorState dstate) {
            bool isAlarm = false;

            switch (dstate) {
                case DetectorState.Alarm1:
                case DetectorState.Alarm2:
                case DetectorState.AlarmSprinkler:
                case DetectorState.TechnischeMelding:
                case DetectorState.EvacuatieDrukknop:
                case DetectorState.EvacuatieSleutel:
                    isAlarm = true;
                    break;
                case DetectorState.Kort:
                case DetectorState.Sabotage:
                case DetectorState.StoringSprinkler:
                default:
                    break;
            }

            return isAlarm;
        }

        public static void ReportIncoming(string code, List<byte> packet) {
            StringBuilder info = new StringBuilder();
            foreach (byte b in packet) {
                info.Append(string.Format("[{0:x}]", b));
            }
        }

        public static void ReportOutgoing(string code, byte[] packet) {
            StringBuilder info = new StringBuilder();
            foreach (byte b in packet) {
                info.Append(string.Format("[{0:x}]", b));
            }
        }

        public static void ReportPacket(byte[] packet) {
        }

        public static void ReportCommError(string error, byte[] packet) {
            StringBuilder info = new StringBuilder();
            foreach (byte b in packet) {
                info.Append(string.Format("[{0:x}]", b));
            }
        }

        #region Parsing

        /// <summary>
        /// A new array is built on every call, so a caller may change the one it gets without
        /// affecting other callers.
        /// </summary>
        public static char[] TrimChars() {
            // Names are trimmed of both trailing NUL bytes and trailing spaces.
            return new char[] { '\0', ' ' };
        }

        public static string ParseCentralNumber(byte number) {
            return string.Format("{0} {1}", GetUIString("Central"), number);
        }

        public static string ParseZoneNumber(byte number) {
            return string.Format("{0} {1}", GetUIString("Zone"), number);
        }

        public static string ParseGroupNumber(byte number) {
            return string.Format("{0} {1}", GetUIString("Group"), number);
        }

        /// <summary>
        /// Under ASCII decoding, bytes above 127 come out as '?'. Only trailing NULs and spaces are
        /// removed, so bytes 'Z', '1', 0, 0 give "Z1" while leading spaces stay; throws when start
        /// and length run past the array.
        /// </summary>
        public static string ParseName(byte[] arr, int start, int length) {
            return Encoding.ASCII.GetString(arr, start, length).TrimEnd(GeneralFunctions.TrimChars());
        }

        public static string ParseDetectorNumber(byte number) {
            return string.Format("{0} {1}", GetUIString("Detector"), number);
        }

        /// <summary>
        /// Needs at least three bytes in anval, which are shown as text rather than as a number,
        /// after the AnValue label and a colon.
        /// </summary>
        public static string ParseAnalogueValue(byte[] anval) {
            return string.Format("{0} : {1}", GetUIString("AnValue"), ParseName(anval, 0, 3));
        }

        #endregion

    }
}

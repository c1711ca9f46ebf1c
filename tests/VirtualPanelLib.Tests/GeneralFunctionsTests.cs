/*
 * Tests three GeneralFunctions helpers: localized group text follows LocalizeDictionary's culture,
 * a name is cut from a byte packet at an offset with its padding trimmed, and IsAlarm tells alarm
 * states from others.
 */
using System.Globalization;
using System.Text;
using WPFLocalizeExtension.Engine;
using Xunit;

// Protocol and the culture are static state that every test shares.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VirtualPanelLib.Tests
{
    public class GeneralFunctionsTests
    {
        [Fact]
        public void GetUIStringReadsTheResourcesOfTheCurrentCulture()
        {
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("en");
            Assert.Equal("Group 3", GeneralFunctions.ParseGroupNumber(3));

            // Switching the culture with no other change must change the text, so the culture is
            // read on each call.
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("nl");
            Assert.Equal("Groep 3", GeneralFunctions.ParseGroupNumber(3));
        }

        [Fact]
        public void ParseNameTrimsNulAndSpacePadding()
        {
            // "Central 1" starts at index 2 and is followed by two spaces, two NULs, a space and a
            // NUL, ending at index 16. Offset 2 with 15 bytes covers exactly that span, and the
            // "xx"/"yy" outside it would show if the range were off.
            byte[] packet = Encoding.ASCII.GetBytes("xxCentral 1  \0\0 \0yy");

            Assert.Equal("Central 1", GeneralFunctions.ParseName(packet, 2, 15));
        }

        [Fact]
        public void IsAlarmTellsAlarmStatesFromFaultStates()
        {
            Assert.True(GeneralFunctions.IsAlarm(DetectorState.Alarm1));
            Assert.False(GeneralFunctions.IsAlarm(DetectorState.Kort));
        }
    }
}

/*
 * Checks that Alert.Clone gives back an object whose private instance fields all equal the
 * original's. The fields are found by reflection, so a new field is checked without editing the
 * test.
 */
using System.Reflection;
using Xunit;

namespace VirtualPanelLib.Tests
{
    public class AlertTests
    {
        [Fact]
        public void CloneCopiesEveryField()
        {
            // Most members get non-default values, so a field that Clone skips shows up as a
            // mismatch.
            Alert alert = new Alert
            {
                CentralID = 1,
                CentralName = "Central 1",
                ZoneID = 2,
                ZoneName = "Hall",
                GroupID = 5,
                GroupName = "Stairs",
                DetectorID = 7,
                GenFault = Generalfault.SysteemFout,
                Description = "Fault",
                Message = "Open line",
                DetailClickable = false
            };

            Alert clone = alert.Clone();

            // Auto-property backing fields are private instance fields, so values set through the
            // initializer are among those compared.
            foreach (FieldInfo field in typeof(Alert).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                Assert.Equal(field.GetValue(alert), field.GetValue(clone));
            }
        }
    }
}

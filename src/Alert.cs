/*
 * Holds one alert as plain fields: the central, zone, group and detector it belongs to, its fault
 * value, its text, and whether it can be opened for detail. Clone makes a member-by-member copy.
 */
namespace VirtualPanelLib
{
    internal class Alert
    {
        internal byte        CentralID;
        internal string      CentralName = string.Empty;
        internal byte        ZoneID;
        internal string      ZoneName = string.Empty;
        internal byte        GroupID;
        internal string      GroupName = string.Empty;
        internal byte        DetectorID;
        internal Generalfault  GenFault;
        internal string      Description = string.Empty;
        internal string      Message = string.Empty;
        internal bool        DetailClickable = true;

        /// <summary>
        /// Copies all eleven fields into a new instance, so reassigning a field on the copy leaves
        /// this instance unchanged.
        /// </summary>
        internal Alert Clone()
        {
            return new Alert
            {
                CentralID = this.CentralID,
                CentralName = this.CentralName,
                GenFault = this.GenFault,
                Description = this.Description,
                Message = this.Message,
                GroupID = this.GroupID,
                GroupName = this.GroupName,
                DetectorID = this.DetectorID,
                ZoneID = this.ZoneID,
                ZoneName = this.ZoneName,
                DetailClickable = this.DetailClickable
            };
        }
    }
}

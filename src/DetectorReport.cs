namespace VirtualPanelLib
{
    /// <summary>
    /// Detector report class
    /// </summary>
    internal class DetectorReport
    {
        /// <summary>
        /// Detector number
        /// </summary>
        internal string DetectorNumber = string.Empty;
        /// <summary>
        /// Detector name
        /// </summary>
        internal string DetectorName = string.Empty;
        /// <summary>
        /// Group number
        /// </summary>
        internal string GroupNumber = string.Empty;
        /// <summary>
        /// Group name
        /// </summary>
        internal string GroupName = string.Empty;
        /// <summary>
        /// Analog value
        /// </summary>
        internal string AnVal = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectorReport" /> class.
        /// </summary>
        internal DetectorReport() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectorReport" /> class.
        /// </summary>
        /// <param name="detectornumber">Detector number</param>
        /// <param name="detectorname">Detector name</param>
        /// <param name="groupnumber">Group number</param>
        /// <param name="groupname">Group name</param>
        /// <param name="anval">Analog value</param>
        internal DetectorReport(string detectornumber, string detectorname, string groupnumber, string groupname, string anval)
        {
            // The values are stored as given. Null arguments replace the empty defaults, and no
            // parsing or range check is done.
            this.DetectorNumber = detectornumber;
            this.DetectorName = detectorname;
            this.GroupNumber = groupnumber;
            this.GroupName = groupname;
            this.AnVal = anval;
        }
    }
}

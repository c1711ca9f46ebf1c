// Stand-in panel (a device that isn't here): the items it keeps.
using System;
using System.Collections.Generic;
using VirtualPanelLib;

namespace Panel
{
    /// <summary>
    /// One detector on a zone's loop.
    /// </summary>
    internal class Detector
    {
        internal byte Zone;
        internal byte Number;
        internal string Name;
        internal DetectorDevice Type;
        /// <summary>
        /// 0 when the detector is in no group.
        /// </summary>
        internal byte Group;
        internal byte AnalogueValue;
        internal bool InService = true;
        internal bool InTest;
        internal bool Alarm;
        internal bool Fault;
    }

    internal class Zone
    {
        internal byte Number;
        internal string Name;
        internal DetectorType Type;
        internal List<Detector> Detectors = new List<Detector>();
    }

    internal class Group
    {
        internal byte Number;
        internal string Name;
        internal List<Detector> Detectors = new List<Detector>();
    }

    internal class LogEntry
    {
        internal DateTime Time;
        /// <summary>
        /// The narrowest selection that shows the entry: Alerts for alarms, AlertsAndErrors for
        /// faults, ServiceAndTest for service and test changes, All for the rest.
        /// </summary>
        internal LogbookSelection Kind;
        internal string Event;
        internal string Info;

        internal bool Shows(LogbookSelection selection)
        {
            switch (selection)
            {
                case LogbookSelection.Alerts:
                    return this.Kind == LogbookSelection.Alerts;
                case LogbookSelection.AlertsAndErrors:
                    return this.Kind == LogbookSelection.Alerts || this.Kind == LogbookSelection.AlertsAndErrors;
                case LogbookSelection.ServiceAndTest:
                    return this.Kind == LogbookSelection.ServiceAndTest;
                default:
                    return true;
            }
        }
    }
}

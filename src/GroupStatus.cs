/*
 * Carries six independent status flags for one group; each starts false.
 */
namespace VirtualPanelLib
{
    public class GroupStatus
    {
        public bool InUse;
        public bool Alarm;
        public bool Error;
        public bool OutOfService;
        public bool InTest;
        public bool Warning;
    }
}

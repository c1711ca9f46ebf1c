/*
 * Defines four int-backed logbook categories with implicit values 0 through 3.
 */
namespace VirtualPanelLib.Pages
{
  public enum LogbookTypes
  {
    All,
    Alarm,
    Fault,
    ServiceTest
  }
}

namespace VirtualPanelLib
{
  /// <summary>
  /// Numbers are fixed explicitly, so they may be used as tab indexes; keep them in step with the
  /// tab order.
  /// </summary>
  public enum Tabs
  {
    Alarm = 0,
    Fault = 1,
    OutService = 2,
    InTest = 3,
    GenFault = 4
  }

  /// <summary>
  /// Order gives the implicit int values; adding members in the middle shifts every later value.
  /// </summary>
  public enum PageEnum
  {
    Home,
    AnVal,
    Messages,
    DateTime,
    AccessCode,
    MessageInfo,
    InfoEvacDirect,
    Logbook,
    AnValGrid,
    DetectorTest,
    Periferals,
    DetectorName,
    Keypad,
    DetectorKind,
    DetectorTypeList,
    GroupNet,
    Extra,
    Version
  }

  public enum KeypadState
  {
    Nominal,
    Shift,
    Punctuation,
    Numeric
  }

  /// <summary>
  /// State of the access code screen
  /// </summary>
  public enum AccessScreenState
  {
    /// <summary>
    /// Initial state when a code needs to be given
    /// </summary>
    Code,
    /// <summary>
    /// If a new code is possible the user will be given the option
    /// to change the current code
    /// </summary>
    Change,
    /// <summary>
    /// After giving a new code, the user will have to confirm the new code
    /// with the possibility to cancel this confirmation
    /// </summary>
    Confirm
  }

  /// <summary>
  /// Lowercase warning is a member name as written; renaming it changes any string lookup by name.
  /// </summary>
  public enum LedGroupStates
  {
    Alarm,
    Error,
    OutOfservice,
    InTest,
    warning
  }
}

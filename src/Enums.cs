/*
 * Defines fixed sets of named codes, mostly byte-backed with explicit hexadecimal values, and has
 * no behavior of its own. Values move between raw bytes and these types by casting, which C#
 * allows for any byte, so a cast never fails: a byte that matches no member yields an unnamed
 * value whose ToString is just the number. Several sets leave gaps in their numbering or have no
 * zero member, so callers that need a known member must check it, for example with Enum.IsDefined.
 */
namespace VirtualPanelLib
{
  public enum TechnicianMode : byte
  {
    /// <summary>
    /// Off is zero, which makes it the value of any uninitialized TechnicianMode field or array
    /// element.
    /// </summary>
    Off = 0,
    LocalCentral = 0x1,
    Sprinkler = 0x2,
    Token = 0x3,
  }

  /// <summary>
  /// Levels of access that can be reached dependent on
  /// the passed code which is checked
  /// </summary>
  public enum AccessLevels : byte
  {
    None = 0x0,
    User = 0x1,
    Techn = 0x2,
  }

  // The DGZ items used to determine the type of the searched device
  public enum DGZitem : byte
  {
    Detector = 0x0,
    Zone = 0x1,
    Group = 0x2,
  }

  /// <summary>
  /// No member is zero, so default(ZoneFault) is an unnamed value; the codes also jump from 0x4 to
  /// 0xA and from 0xD to 0x29, so a byte 5 cast here prints as "5".
  /// </summary>
  public enum ZoneFault : byte
  {
    LineFault = 0x1,
    SireneLoop1 = 0x2,
    SireneLoop2 = 0x3,
    ParConformityFault = 0x4,
    AC_220V_Fault = 0xA,
    BatteryFault = 0xB,
    DC_27_V_Fault = 0xC,
    GeneralPowerSupplyFault = 0xD,
    ZoneInService = 0x29,
    ZoneOutOfService = 0x2A,
    ZoneInTest = 0x2B,
    ZoneOutOfTest = 0x2C,
  }

  /// <summary>
  /// Has no explicit base type, so it is int-backed with implicit values 0, 1 and 2 in declaration
  /// order; inserting or reordering members renumbers them.
  /// </summary>
  public enum RequestType
  {
    Central,
    Zone,
    Detector
  }

  public enum TestOrServiceItem : byte
  {
    Test = 0x0,
    // service means out of service
    Service = 0x1,
  }

  public enum LogbookSelection : byte
  {
    All = 0x0,
    Alerts = 0x1,
    AlertsAndErrors = 0x2,
    ServiceAndTest = 0x3,
  }

  public enum LogbookItinerary : byte
  {
    Start = 0x0,
    Next = 0x1,
    Previous = 0x2,
  }

  public enum ConsoleMessage : byte
  {
    GeneralMessage = 0x01,
    GeneralMessageWithBackbeep = 0x02,
    ResetGeneralMessage = 0x03,
    BootMessage1 = 0x04,
    BootMessage2 = 0x05,
    BootMessage3 = 0x06,
    BootMessage4 = 0x07,
  }

  /// <summary>
  /// As with ZoneFault, zero is not a member, so an uninitialized DetectorState holds no named
  /// value.
  /// </summary>
  public enum DetectorState : byte
  {
    Open = 0x1,
    VA = 0x2,
    Alarm1 = 0x3,
    Alarm2 = 0x4,
    Kort = 0x5,
    Sabotage = 0x6,
    AlarmSprinkler = 0x7,
    StoringSprinkler = 0x8,
    TechnischeMelding = 0x9,
    TypeFout = 0xA,
    DualAddress = 0xB,
    SireneDefect = 0xC,
    FlitslichtDefect = 0xD,
    SpecialeFout = 0xE,
    EvacuatieDrukknop = 0x1F,
    EvacuatieSleutel = 0x20,
    NotActive = 0x26,
    DetectorInDienst = 0x29,
    DetectorUitDienst = 0x2A,
    DetectorInTest = 0x2B,
    DetectorUitTest = 0x2C,
    DraadlozeDetectorBatterijFout = 0x34,
    DraadlozeDetectorBatterijOntbreekt = 0x35,
    DraadlozeDetectorTamper = 0x36,
    DraadlozeDetectorKopOntbreekt = 0x37,
    DraadlozeSireneOntbreekt = 0x38,
    DraadlozeDetectorFoutSignaalsterkte = 0x39,
    SireneAudioFout = 0x3A,
    DraadlozeInterfaceRSSIBuitenBereik = 0x3B,
  }

  public enum DetectorDevice : byte
  {
    MD = 0x0,
    Ionic = 0x1,
    Optical = 0x2,
    TVC = 0x3,
    Multi = 0x4,
    MCP = 0x5,
    Miniswitch = 0x6,
    IntelReflectorBeam = 0x7,
    DualTripleFlame = 0x8,
    ZoneMonitor = 0xA,
    CO = 0xB,
    QuadReadModule = 0xC,
    Thermal90 = 0xD,
    OutputUnit = 0xF,
    IOUnit = 0x10,
    IOUnit3Channel = 0x11,
    SounderControlUnit = 0x12,
    Sounder100dB = 0x13,
    IntelSounder = 0x14,
    IntegralBaseSounder = 0x15,
    LoopPowerBeacon = 0x16,
    LoopPowerSoundBeacon = 0x17,
    MultiToneSoundBeacon = 0x18,
    WirelessInterface = 0x1F,
    Miscellaneous = 0x20,
    MiniswitchBeam = 0x21,
    QuadIOModule = 0x22,
    EvacKey = 0x23,
    Virtual = 0x24,
    /// <summary>
    /// 0x7F sits well apart from the other codes, so a range check such as value &lt;= Virtual does
    /// not include it.
    /// </summary>
    NoDetectorPresent = 0x7F,
  }

  public enum GroupSwitchState : byte
  {
    InService = 0x0,
    OutOfservice = 0x1,
    GroupInTest = 0x2,
    GroupOutOfTest = 0x3,
  }

  public enum DetectorShiftState : byte
  {
    NextDetectorOutOfService = 0x0,
    PreviousDetectorOutOfService = 0x1,
    NextDetectorInTest = 0x2,
    PreviousDetectorInTest = 0x3,
  }

  public enum DetectorType : byte
  {
    MD = 0x0,
    XP = 0x1,
  }

  public enum OnOff : byte
  {
    /// <summary>
    /// Implicit numbering gives Off the value 0 and On the value 1.
    /// </summary>
    Off, On
  }

  public enum Generalfault : byte
  {
    /// <summary>
    /// Zero is a member here, but 0x1 is not, so a byte 1 cast to Generalfault has no name.
    /// </summary>
    OnbekendeFout = 0x0,
    SysteemFout = 0x2,
    AlgemeneFout = 0x3,
    PeriferieFout = 0x4,
    CommunicatieFout = 0x5,
    ZoneCommunicatieFout = 0x6,
    TokenFout = 0x7,
    MasterGrAbsent = 0x8,
    SireneKringFout = 0x9,
    Voedingsfouten = 0xA,
    Redundantie = 0xB,
    PrinterFout = 0xC,
    ESPA = 0xD,
    UnknownSlave = 0xE,
    BatterijFout = 0xF,
    EAM = 0x1E,
    DprRemainOcc = 0x3C,
    DprZ80NotAlive = 0x3D,
  }

  /// <summary>
  /// Periferial types, retreived by the AlivePackage
  /// </summary>
  public enum PeriferalType : byte
  {
    LCD_CP_RP = 0x1,
    REL = 0x2,
    PSG = 0x3,
    PR = 0x4,
    REDUN = 0x5,
    WEB = 0x6,
    ZONE = 0xA,
  }

  public enum PeriferalResult : byte
  {
    ABSENT = 0x0,
    PRESENT = 0x1,
    NO_RESPONSE = 0x2,
    SYNOPTIC_PRESENT = 0x3,
  }
}

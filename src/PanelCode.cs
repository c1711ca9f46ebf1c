namespace VirtualPanelLib
{
  /// <summary>
  /// The code at byte 4 of every packet, both ways. Offsets below are packet offsets: the data
  /// starts at byte 6. An ask uses the code of its reply and carries the asked numbers from byte 6;
  /// a command without a reply code of its own has a code from 0x80 up. Texts are ASCII, padded
  /// with NUL or spaces.
  /// </summary>
  public enum PanelCode : byte
  {
    /// <summary>
    /// Console: acknowledges a panel packet, 6 the code acknowledged. Panel: a set is done, no data.
    /// </summary>
    CODE_ACKN = 0x01,
    /// <summary>
    /// Panel: the asked item is not there, 6 the asked number.
    /// </summary>
    CODE_ABSENT = 0x03,
    /// <summary>
    /// Panel: ok, no data.
    /// </summary>
    CODE_CP_OK = 0x05,
    /// <summary>
    /// Ask: no data. Reply: 6..11 year (1..99), month, day, hour, minute, second.
    /// </summary>
    CODE_CP_TIME = 0x10,
    /// <summary>
    /// Panel: a console is asked to present itself, no data; the console answers CODE_VERSION.
    /// </summary>
    CODE_CP_PRESENT = 0x12,
    /// <summary>
    /// Panel: 6 language (WeldeNixLanguage).
    /// </summary>
    CODE_CP_LANGUAGE = 0x14,
    /// <summary>
    /// Panel: 6 ConsoleMessage, 7..46 text.
    /// </summary>
    CODE_CP_MESS = 0x15,
    /// <summary>
    /// Panel: 6 central id, 7..26 central name, 28..30 slaves 1..3, 31 back-beep (1 on).
    /// </summary>
    CODE_CP_GEN_INFO = 0x18,
    /// <summary>
    /// Panel: as CODE_CP_REPORT_ZONE, with 68..99 zone name.
    /// </summary>
    CODE_CP_REPORT_ZONE_EXT = 0x1d,
    /// <summary>
    /// Panel: 6 central id, 7..26 central name, 27 DetectorState, 28..46 message, 47 detector (0 =
    /// whole group), 48..97 detector text, 98 zone, 99 group, 100..131 group name.
    /// </summary>
    CODE_CP_REPORT_DET_EXT = 0x1f,
    /// <summary>
    /// The detector report CODE_CP_REPORT_DET_EXT, read for its service and test states 0x29..0x2C.
    /// </summary>
    CODE_ST_STATE = 0x1f,
    /// <summary>
    /// Panel: 6 central id, 7..26 central name, 28..46 description, 47..66 message, 67 zone.
    /// </summary>
    CODE_CP_REPORT_ZONE = 0x21,
    /// <summary>
    /// Panel: 6 central id, 7..26 central name, 27 Generalfault, 28..46 description, 47..78 message.
    /// </summary>
    CODE_CP_REPORT_GEN = 0x22,
    /// <summary>
    /// Panel: a detector triggered in walk test, 6 detector, 8..57 name, 58 group, 59..90 group
    /// name, 91..93 analogue value.
    /// </summary>
    CODE_CP_REPORT_DET_TEST = 0x24,
    /// <summary>
    /// Panel: 6 central id, 7..27 central name, 28 group, 29..61 group name, 62 detectors in test,
    /// 63 out of service, 64 detectors in the group.
    /// </summary>
    CODE_CP_GROUP_STATUS = 0x25,
    /// <summary>
    /// Ask: 6 relay board. Reply: 6..9 four relays per byte in the low bits.
    /// </summary>
    CODE_CP_RELAIS_STATE = 0x29,
    /// <summary>
    /// Panel: 6 central id, 7..70 one status byte per group 1..64 (bit0 alarm, 1 error, 2 out of
    /// service, 3 in test, 4 warning), 71 flag1 (bit0 out of service, 1 in test, 2 sirens out of
    /// service, 3 sirens fault, 4 sirens sounding), 72 flag2 (bit0 fire, 1 evacuation, 2 fault,
    /// 3 system fault).
    /// </summary>
    CODE_CP_LED_STATE = 0x33,
    /// <summary>
    /// Ask: 6 zone. Reply: 7 DetectorType, 8..133 the values of detectors 1..126.
    /// </summary>
    CODE_CP_ZONE_ANVAL = 0x36,
    /// <summary>
    /// Panel: the sirens are silenced, no data.
    /// </summary>
    CODE_CP_SILENCE = 0x40,
    /// <summary>
    /// Panel: alarms and faults are reset, no data.
    /// </summary>
    CODE_CP_RESET = 0x41,
    /// <summary>
    /// Panel: evacuation delay off, no data.
    /// </summary>
    CODE_CP_EVAC_DELAY_OFF = 0x42,
    /// <summary>
    /// Panel: evacuation delay on, no data.
    /// </summary>
    CODE_CP_EVAC_DELAY_ON = 0x43,
    /// <summary>
    /// Panel: evacuation stopped, no data.
    /// </summary>
    CODE_CP_EVACUATION_OFF = 0x46,
    /// <summary>
    /// Panel: evacuation started, 6 target (0 whole building, 1..64 a group, 0x7f groups in alarm).
    /// </summary>
    CODE_CP_EVACUATION_ON = 0x47,
    /// <summary>
    /// Ask: 6 detector, 7 zone. Reply: 6 detector, 7 zone, 8..57 name, 58 group (0 none), 59..90
    /// group name, 91 service (0 = out of service), 92 test (1 = in test), 93..95 analogue value.
    /// </summary>
    CODE_CP_ST_STATE = 0x50,
    /// <summary>
    /// Ask: 6 central id. Reply: 6 central id, 7..26 name.
    /// </summary>
    CODE_CP_CENTR_NAME = 0x51,
    /// <summary>
    /// Ask: 6 detector (0 = from the start), 7 zone, 8 DetectorShiftState. Reply: 6 detector, 7
    /// zone; 7 = 127 when no further detector is in that state.
    /// </summary>
    CODE_CP_NP_DET_ST = 0x52,
    /// <summary>
    /// Ask: 6 detector, 7 zone. Reply: 6 detector, 7 zone, 8..57 name, 58 DetectorDevice.
    /// </summary>
    CODE_CP_DET_NAME = 0x53,
    /// <summary>
    /// Ask: 6 zone. Reply: 6 zone, 7..38 name, 39 flags (bit0 out of service, bit1 in test).
    /// </summary>
    CODE_CP_ZONE_NAME = 0x55,
    /// <summary>
    /// Ask: 6 group. Reply: 6 group, 7..38 name, 39 flags (bit0 out of service, bit1 in test).
    /// </summary>
    CODE_CP_GROUP_NAME = 0x56,
    /// <summary>
    /// Ask: 6 LogbookItinerary, 7 LogbookSelection. Reply: 6 central (127 = no item that way),
    /// 7..27 central name, 29..34 year (1..99), month, day, hour, minute, second, 38..57 event
    /// text, 91..149 info text.
    /// </summary>
    CODE_CP_LOG_ITEM = 0x5a,
    /// <summary>
    /// Ask: no data. Reply: 6 hours (24 = none), 7 minutes.
    /// </summary>
    CODE_CP_EVAC_DIRECT = 0x5d,
    /// <summary>
    /// Ask: no data. Reply: 6..11 the user code.
    /// </summary>
    CODE_CP_ACCESS_CODE_NIV1 = 0x60,
    /// <summary>
    /// Ask: no data. Reply: 6..11 the technician code.
    /// </summary>
    CODE_CP_ACCESS_CODE = 0x61,
    /// <summary>
    /// Ask: 6 PeriferalType. Reply: one PeriferalResult byte per slot from 6.
    /// </summary>
    CODE_CP_PERIPH = 0x63,
    /// <summary>
    /// Ask: no data. Reply: 6..10 version text.
    /// </summary>
    CODE_CP_CVERSION = 0x65,
    /// <summary>
    /// Ask: no data. Reply: 6 = 1 when token control is on.
    /// </summary>
    CODE_CP_TKN_CNTRL_STAT = 0x68,
    /// <summary>
    /// Panel: 6..21, the low nibble of byte 6 + i holds groups i * 4 + 1 .. i * 4 + 4.
    /// </summary>
    CODE_CP_SET_GRP_IN_USE = 0x76,
    /// <summary>
    /// Panel: upload backup starts, byte 2 is the console's new address.
    /// </summary>
    CODE_CP_START_UPLOAD_BACKUP = 0x79,
    /// <summary>
    /// Panel: upload backup stops, byte 2 is the console's new address.
    /// </summary>
    CODE_CP_STOP_UPLOAD_BACKUP = 0x7a,
    /// <summary>
    /// Ask: 6 detector, 7 zone. Reply: 6 detector, 8..57 name, 58..89 zone name, 92..123 group
    /// name, 124 group.
    /// </summary>
    CODE_CP_DET_ZONE_NAME = 0x7e,
    /// <summary>
    /// Console: 6 = 1 when the console opens, 0 when it closes.
    /// </summary>
    CODE_VIRT_CONSOLE = 0x80,
    /// <summary>
    /// Console: 6 LogbookItinerary, 7 group; answered CODE_CP_ST_STATE.
    /// </summary>
    CODE_GROUP_ITEM = 0x81,
    /// <summary>
    /// Console: 6 DGZitem, 7 TestOrServiceItem, 8 OnOff, 9 detector (0 = the whole zone or group),
    /// 10 zone or group.
    /// </summary>
    CODE_SERVICE_TEST = 0x82,
    /// <summary>
    /// Console: 6 = 1 walk test on, 0 off, 7 zone.
    /// </summary>
    CODE_DETECTOR_IN_TEST = 0x83,
    /// <summary>
    /// Console: 6..11 year (1..99), month, day, hour, minute, second.
    /// </summary>
    CODE_NEW_TIME = 0x84,
    /// <summary>
    /// Console: 6 hours (24 = none), 7 minutes.
    /// </summary>
    CODE_SET_EVAC_DIRECT = 0x85,
    /// <summary>
    /// Console: 6 major, 7 minor version of the console.
    /// </summary>
    CODE_VERSION = 0x86,
    /// <summary>
    /// Console: 6 = 1 token control on.
    /// </summary>
    CODE_SET_TKN_CNTRL = 0x87,
    /// <summary>
    /// Console: 6 AccessLevels, 7..12 the new code.
    /// </summary>
    CODE_SET_ACCESS_CODE = 0x88,
    /// <summary>
    /// Console: 6 WeldeNixLanguage.
    /// </summary>
    CODE_SET_LANGUAGE = 0x89,
    /// <summary>
    /// Console: 6 detector, 7 zone, 8..57 name.
    /// </summary>
    CODE_SET_DET_NAME = 0x8a,
    /// <summary>
    /// Console: 6 detector, 7 zone, 8 DetectorDevice.
    /// </summary>
    CODE_SET_DET_TYPE = 0x8b,
    /// <summary>
    /// Console: 6 = 1 when sent with an access level.
    /// </summary>
    CODE_SILENCE = 0x8c,
    /// <summary>
    /// Console: reset, no data.
    /// </summary>
    CODE_RESET = 0x8d,
    /// <summary>
    /// Console: toggles the evacuation delay, no data.
    /// </summary>
    CODE_EVAC_DELAY = 0x8e,
    /// <summary>
    /// Console: 6 = 1 start evacuation, 0 stop.
    /// </summary>
    CODE_EVACUATION = 0x8f,
    /// <summary>
    /// Console: toggles the sirens out of service, no data.
    /// </summary>
    CODE_SIRENE_SERVICE = 0x90,
    /// <summary>
    /// Console: 6 TechnicianMode.
    /// </summary>
    CODE_TECHNICIAN_MODE = 0x91,
  }
}

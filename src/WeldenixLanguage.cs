namespace VirtualPanelLib
{
  /// <summary>
  /// Enumerator for the languages, id corresponds to the WELDENIX id extended with a local code
  /// </summary>
  public enum WeldeNixLanguage : byte
  {
    /// <summary>
    /// Values start at 1 with no member for 0, so a zero byte is no named language.
    /// </summary>
    Nederlands = 0x1,
    Frans = 0x2,
    Engels = 0x3,
    Italiaans = 0x4,
    Tsjechisch = 0x5,
  }
}

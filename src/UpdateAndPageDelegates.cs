/*
 * Declares two callback signatures: one receives a byte list, the other an AccessLevels value.
 */
using System.Collections.Generic;

namespace VirtualPanelLib
{
  public delegate void PacketArrivedDelegate(List<byte> packet);

  public delegate void AccessChanged(AccessLevels newLevel);
}

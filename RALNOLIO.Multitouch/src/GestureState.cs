using System;

namespace RALNOLIO.Multitouch
{
  /// <summary>
  /// Represents the current state of a gesture
  /// </summary>
  public enum GestureState
  {
    // Summary:
    //     Gesture just started
    Begin = 0,
    //
    // Summary:
    //     Gesture is changing
    Progress = 1,
    //
    // Summary:
    //     Gesture is completed
    End = 2
  }
}

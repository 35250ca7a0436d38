namespace SurfSense
{
  /// <summary>
  /// Receives the ID of the hotkey that fired, so one handler can serve several hotkeys.
  /// </summary>
  public delegate void HotkeyEventHandler(int HotKeyID);
}

/*
 * Converts a configured character and modifier choice into Windows Forms key values once, at
 * construction, and then checks each message handed to PreFilterMessage against them. A match
 * raises HotKeyPressed with the stored ID and returns true, so Windows Forms does not dispatch
 * that key press any further.
 */
using System.Windows.Forms;

namespace SurfSense
{
  public delegate void HotkeyEventHandler(int HotKeyID);

  /// <summary>
  /// The application's own hotkey: a message filter that watches WM_KEYDOWN for the key with
  /// exactly the given modifiers, raises HotKeyPressed with its ID and eats the message.
  /// </summary>
  public class HotKeyBase : IMessageFilter
  {
    private const int WM_KEYDOWN = 0x100;

    private int m_ID;
    private Keys m_Key;
    private Keys m_Modifiers;

    public event HotkeyEventHandler HotKeyPressed;

    public HotKeyBase(int id, char key, SettingsContainer.HotKeyModifier modifier)
    {
      m_ID = id;
      // Key codes for letters and digits equal the uppercase character codes, so 'a' becomes 'A'
      // (65), which is Keys.A, and the default '1' (49) becomes Keys.D1.
      m_Key = (Keys)char.ToUpper(key);
      m_Modifiers = GetModifierKeys(modifier);
    }

    internal static Keys GetModifierKeys(SettingsContainer.HotKeyModifier modifier)
    {
      switch (modifier)
      {
        case SettingsContainer.HotKeyModifier.ALT:          return Keys.Alt;
        case SettingsContainer.HotKeyModifier.CTRLALT:      return Keys.Control | Keys.Alt;
        case SettingsContainer.HotKeyModifier.CTRLSHIFT:    return Keys.Control | Keys.Shift;
        case SettingsContainer.HotKeyModifier.ALTSHIFT:     return Keys.Alt | Keys.Shift;
        case SettingsContainer.HotKeyModifier.CTRLALTSHIFT: return Keys.Control | Keys.Alt | Keys.Shift;
        // Covers CTRL and any value outside the enum, so an unrecognised modifier still maps to
        // Ctrl.
        default:                                            return Keys.Control;
      }
    }

    public bool PreFilterMessage(ref Message m)
    {
      // For WM_KEYDOWN, WParam holds the virtual key code. The modifiers must match exactly, so
      // with Ctrl+1 configured, pressing Ctrl+Shift+1 is not a match and the message passes
      // through.
      if (m.Msg != WM_KEYDOWN || (Keys)m.WParam.ToInt32() != m_Key || Control.ModifierKeys != m_Modifiers)
      {
        return false;
      }
      if (HotKeyPressed != null)
      {
        HotKeyPressed(m_ID);
      }
      // The message is consumed even when no handler is attached.
      return true;
    }
  }
}

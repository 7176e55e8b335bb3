using UnityEngine;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.XML;

namespace Lunar.UI
{
  /// <summary>
  /// Implements a radio button.
  /// They work the same as toggles but they work in groups.
  /// Only one radio at a time can be enabled.
  /// </summary>
  public class UIRadio : UIToggle
  {
    [SerializeField] private int _groupIndex = 0;

    /// <summary>
    /// The group number of this radio.
    /// Only one radio in the same group can be enabled.
    /// </summary>
    public int GroupIndex
    {
      get
      {
        return _groupIndex;
      }

      set
      {
        if (_groupIndex == value)
        {
          return;
        }

        _groupIndex = value;
        RequestChange();
      }
    }

    protected override string GetTargetSprite()
    {
      return "radio";
    }

    /// <summary>
    /// Once selected, a radio ignores every button; it is only cleared by selecting another radio
    /// in the same group.
    /// </summary>
    public override bool OnInput(InputButtonKind buttonKind)
    {
      if (this.Selected)
      {
        // This radio has already been selected.
        // Pressing 'A' will not de-select it, so do nothing

        return false;
      }

      if (buttonKind == InputButtonKind.PrimaryAction)
      {
        // The A button can select this radio

        canvas.PlaySFX("gui_toggle");

        float flashDuration = 0.15f;
        this.Brightness = 0;

        // Selection and the clearing of group members happen in the flash's finish callback, so
        // for 0.15 seconds no radio in the group has changed yet.
        this.Brightness_Ease.Transition(
          -2f,
          flashDuration)
        .SetCallback(TweenCallbackPhase.Finish, delegate () 
        {
          this.Brightness_Ease.Transition(0, flashDuration);
          this.Selected = true;

          // Disable other radios sharing the same group number

          foreach (UIWidget widget in this.Parent.Children)
          {
            if (widget == this)
            {
              continue;
            }
            
            if (widget is UIRadio)
            {
              var radio = (UIRadio)widget;

              if (radio._groupIndex == this._groupIndex)
              {
                radio.Selected = false;
              }
            }
          }
        });

        return true;
      }

      return false;
    }

    protected override void SaveProperties(XMLNode root)
    {
      base.SaveProperties(root);

      root.AddValue("groupIndex", this.GroupIndex);
    }
  }
}

using System;
using static Lunar.Graphics.Palette;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.XML;
using UnityEngine;

namespace Lunar.UI
{
  /// <summary>
  /// Represents the different layer above a skinned widget
  /// </summary>
  [Serializable]
  public class UISpriteLayer
  {
    [SerializeField] private string _name = "base";

    [NonSerialized] private UISprite owner;

    [SerializeField] private Layer _paletteLayer;

    [SerializeField] private bool _mirror;

    [SerializeField] private bool _flip;

    [SerializeField] private int _animationFrame = 0;

    [SerializeField] private float _animationDuration = 1f;

    [SerializeField] private UISpriteLayerSequenceMode _animationMode;

    [SerializeField] private string _animationSequence = string.Empty;

    [SerializeField] private UISpriteLayerAnimation _horizontalAnimation;

    [SerializeField] private UISpriteLayerAnimation _verticalAnimation;

    /// <summary>
    /// True if the palette defined in <see cref="Palette"/> should 
    /// be used instead of the one defined in the owner widget
    /// </summary>
    [SerializeField] private bool _overridePalette = false;

    /// <summary>
    /// If <see cref="OverridePalette"/> is true, this property
    /// defines the color scheme the layer should use instead of the owner's one
    /// </summary>
    [SerializeField] private SpriteColorScheme _palette;

    private EaseValue _alpha;

    [NonSerialized] public float current_offsetX;
    [NonSerialized] public float current_offsetY;
    [NonSerialized] public SpriteLayer reference;

    /// <summary>
    /// Creates a layer belonging to the given widget
    /// </summary>
    /// <param name="owner"></param>
    public UISpriteLayer(UISprite owner)
    {
      SetOwner(owner);
    }

    /// <summary>
    /// Layer name
    /// </summary>
    public string Name
    {
      get
      {
        return _name;
      }

      set
      {
        if (_name != null && value != null && _name == value)
        {
          return;
        }

        _name = value;
        // Renaming rebuilds the layers rather than only redrawing, because the name selects which
        // sprite layer is used.
        owner.RebuildLayers();
      }
    }

    /// <summary>
    /// Call this to make the UI refresh the affected layer
    /// </summary>
    public void RequestChange()
    {
      owner.RequestChange();
    }

    /// <summary>
    /// Ease for transitioning <see cref="Alpha"/>
    /// </summary>
    public EaseValue AlphaEase
    {
      get
      {
        if (_alpha == null)
        {
          // Created on first use because it needs the owner's clock, which is only available once
          // an owner is set.
          _alpha = new EaseValue(this.owner.clock, 1f, null);
        }

        return _alpha;
      }
    }

    /// <summary>
    /// Alpha transparency
    /// </summary>
    public float Alpha
    {
      get
      {
        return AlphaEase.Value;
      }

      set
      {
        if (this.Alpha == value)
        {
          return;
        }

        // Writes through _alpha directly; this works because the Alpha getter above has already
        // created it through AlphaEase.
        _alpha.Value = value;
      }
    }

    /// <summary>
    /// Defines how this widget palette layers should be combined
    /// </summary>
    public Layer PaletteLayer
    {
      get
      {
        return _paletteLayer;
      }

      set
      {
        if (_paletteLayer == value)
        {
          return;
        }

        _paletteLayer = value;
        owner.RequestChange();
      }
    }

    public bool Mirror
    {
      get
      {
        return _mirror;
      }

      set
      {
        if (_mirror == value)
        {
          return;
        }

        _mirror = value;
        owner.RequestChange();
      }
    }

    public bool Flip
    {
      get
      {
        return _flip;
      }

      set
      {
        if (_flip == value)
        {
          return;
        }

        _flip = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Defines a constant animation index
    /// </summary>
    public int AnimationFrame
    {
      get
      {
        return _animationFrame;
      }

      set
      {
        if (_animationFrame == value)
        {
          return;
        }

        _animationFrame = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Animation behavior
    /// </summary>
    public UISpriteLayerSequenceMode SequenceMode
    {
      get
      {
        return _animationMode;
      }

      set
      {
        if (_animationMode == value)
        {
          return;
        }

        _animationMode = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Total animation duration
    /// </summary>
    public float AnimationDuration
    {
      get
      {
        return _animationDuration;
      }

      set
      {
        if (_animationDuration == value)
        {
          return;
        }

        _animationDuration = value;
        owner.RequestChange();
      }
    }

    public string AnimationSequence
    {
      get
      {
        return _animationSequence;
      }

      set
      {
        if (_animationSequence != null && value != null && _animationSequence == value)
        {
          return;
        }

        _animationSequence = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Horizontal offset animation
    /// </summary>
    public UISpriteLayerAnimation HorizontalAnimation
    {
      get
      {
        if (_horizontalAnimation == null)
        {
          _horizontalAnimation = new UISpriteLayerAnimation(this);
        }

        return _horizontalAnimation;
      }

      set
      {
        // The current animation is created on first get, but this setter reads the field directly,
        // so it throws if the getter has never run.
        if (_horizontalAnimation.Equals(value))
        {
          return;
        }

        _horizontalAnimation = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Vertical offset animation
    /// </summary>
    public UISpriteLayerAnimation VerticalAnimation
    {
      get
      {
        if (_verticalAnimation == null)
        {
          _verticalAnimation = new UISpriteLayerAnimation(this);
        }

        return _verticalAnimation;
      }

      set
      {
        if (_verticalAnimation.Equals(value))
        {
          return;
        }

        _verticalAnimation = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// True if the palette defined in <see cref="Palette"/> should 
    /// be used instead of the one defined in the owner widget
    /// </summary>
    public bool OverridePalette
    {
      get
      {
        return _overridePalette;
      }

      set
      {
        if (_overridePalette == value)
        {
          return;
        }

        _overridePalette = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// If <see cref="OverridePalette"/> is true, this property
    /// defines the color scheme the layer should use instead of the owner's one
    /// </summary>
    public SpriteColorScheme Palette
    {
      get
      {
        return _palette;
      }

      set
      {
        if (_palette.Equals(value))
        {
          return;
        }

        _palette = value;
        owner.RequestChange();
      }
    }

    public override string ToString()
    {
      return "Layer: " + this.Name;
    }

    /// <summary>
    /// Sets the owner widget and creates missing data
    /// </summary>
    /// <param name="owner"></param>
    public void SetOwner(UISprite owner)
    {
      this.owner = owner;
      // Going through the getters creates any missing animations before re-linking them to this
      // layer.
      this.HorizontalAnimation.SetOwner(this);
      this.VerticalAnimation.SetOwner(this);
    }

    public XMLNode Save()
    {
      XMLNode result = new XMLNode("layer", string.Empty);

      result.AddValue("name", _name);
      result.AddValue("mirror", _mirror);
      result.AddValue("flip", _flip);
      result.AddValue("animationFrame", _animationFrame);
      result.AddValue("animationMode", _animationMode);
      result.AddValue("animationDuration", _animationDuration);
      result.AddValue("animationSequence", _animationSequence);
      result.AddNode(_horizontalAnimation.Save("horizontalAnimation"));
      result.AddNode(_verticalAnimation.Save("verticalAnimation"));
      result.AddValue("overridePalette", _overridePalette);

      // The palette is saved only when it is in use, so loading must treat a missing palette node
      // as "use the owner's".
      if (_overridePalette)
      {
        result.AddNode(_palette.Save("palette"));
      }

      return result;
    }
  }
}

using System;
using Lunar.Utils;
using Lunar.XML;
using UnityEngine;

namespace Lunar.UI
{
  /// <summary>
  /// Represents an animation which may be associated with a sprite layer
  /// </summary>
  [Serializable]
  public class UISpriteLayerAnimation
  {
    [NonSerialized] private UISpriteLayer owner;

    [SerializeField] private Lunar.UI.LayerAnimationMode _mode = LayerAnimationMode.None;

    [SerializeField] private float _baseOffset = 0f;

    [SerializeField] private float _speed = 0f;

    [SerializeField] private float _minOfs = 0f;

    [SerializeField] private float _maxOfs = 0f;

    [SerializeField] private EasingType _ease = EasingType.Linear;

    [SerializeField] private int _parentIndex = -1;

    /// <summary>
    /// Creates a default animation
    /// </summary>
    /// <param name="owner"></param>
    public UISpriteLayerAnimation(UISpriteLayer owner)
    {
      this.owner = owner;
    }

    public void SetOwner(UISpriteLayer owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// The animation mode
    /// </summary>
    public Lunar.UI.LayerAnimationMode Mode
    {
      get
      {
        return _mode;
      }

      set
      {
        if (_mode == value)
        {
          return;
        }

        _mode = value;
        // Every setter calls the owner, so a deserialized instance throws until SetOwner has been
        // called.
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Global offset added to the layer position.
    /// </summary>
    public float BaseOffset
    {
      get
      {
        return _baseOffset;
      }

      set
      {
        if (_baseOffset == value)
        {
          return;
        }

        _baseOffset = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Sets the base offset.
    /// This is just a wrapper for setting the base property before showing the widget in a UI.
    /// </summary>
    /// <param name="ofs"></param>
    public void SetOffset(float ofs)
    {
      this.BaseOffset = ofs;
    }

    /// <summary>
    /// True if this offset wraps around
    /// </summary>
    public bool Wrap
    {
      get
      {
        return _mode == LayerAnimationMode.Scroll;
      }
    }

    /// <summary>
    /// Animation speed.
    /// 1 equals to 1 pixel for every 0.1 seconds.
    /// </summary>
    public float Speed
    {
      get
      {
        return _speed;
      }

      set
      {
        if (_speed == value)
        {
          return;
        }

        _speed = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Minimum offset
    /// </summary>
    public float MinOfs
    {
      get
      {
        return _minOfs;
      }

      set
      {
        if (_minOfs == value)
        {
          return;
        }

        _minOfs = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Maximum offset
    /// </summary>
    public float MaxOfs
    {
      get
      {
        return _maxOfs;
      }

      set
      {
        if (_maxOfs == value)
        {
          return;
        }

        _maxOfs = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Easing function
    /// </summary>
    public EasingType Ease
    {
      get
      {
        return _ease;
      }

      set
      {
        if (_ease == value)
        {
          return;
        }

        _ease = value;
        owner.RequestChange();
      }
    }

    /// <summary>
    /// Index of the parent for picking offset
    /// </summary>
    public int ParentIndex
    {
      get
      {
        return _parentIndex;
      }

      set
      {
        if (_parentIndex == value)
        {
          return;
        }

        _parentIndex = value;
        owner.RequestChange();
      }
    }

    public XMLNode Save(string name)
    {
      XMLNode result = new XMLNode(name, string.Empty);

      result.AddValue("mode", _mode);
      result.AddValue("baseOffset", _baseOffset);
      result.AddValue("speed", _speed);
      result.AddValue("minOfs", _minOfs);
      result.AddValue("maxOfs", _maxOfs);
      result.AddValue("ease", _ease);
      result.AddValue("parentIndex", _parentIndex);

      return result;
    }

    /// <summary>
    /// Applies layer animation modes.
    /// </summary>
    /// <param name="currentOffset"></param>
    public float ApplyLayerAnimation(float currentOffset)
    {
      float computedOfs = this.BaseOffset + currentOffset;

      // A Tween period is Speed * 0.1 seconds.
      float period = this.Speed * 0.1f;

      switch (this.Mode)
      {
        case LayerAnimationMode.Scroll:
          // Scroll grows without bound; Wrap reports that the consumer is meant to wrap this
          // offset.
          // Speed 1 is 1 pixel per 0.1 seconds.
          return computedOfs + Time.time * this.Speed * 10f;

        case LayerAnimationMode.Tween:

          // Tween forward and backward based on time

          float t = MathUtils.Frac(Time.time / period);

          if (t >= 0.5f)
          {
            // Tween from 1 to 0
            t -= 0.5f;
            t *= 2f;
            t = 1f - t;
          }
          else
          {
            // Tween from 0 to 1
            t *= 2f;
          }

          t = Tweening.GetEase(t, this.Ease);
          // For example, minimum -4, maximum 4 and an eased t of 0.5 give computedOfs itself.
          return Mathf.Lerp(computedOfs + this.MinOfs, computedOfs + this.MaxOfs, t);

        default:
          return computedOfs;
      }
    }
  }
}

using System;
using UnityEngine;
using Lunar.XML;

namespace Lunar.UI
{
	/// <summary>
	/// A tab of a UIWindow: its caption, the scroll the window had on it, and the hit rect of its
	/// last render.
	/// </summary>
	[Serializable]
	public class UITab
	{
		[NonSerialized] public UIWindow owner;
		[NonSerialized] public TextRenderer Label;

		[SerializeField] private string _caption;

		public float scrollX;
		public float scrollY;

		public int x1;
		public int y1;
		public int x2;
		public int y2;

		public UITab(UIWindow owner)
		{
			this.owner = owner;
		}

		public string Caption
		{
			get { return _caption; }
			set
			{
				if (_caption == value)
					return;
				_caption = value;
				if (owner != null)
					owner.RequestChange();
			}
		}

		public void SetRect(int x1, int y1, int x2, int y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}

		/// <summary>
		/// Bounds are inclusive on all four edges, as for widgets.
		/// </summary>
		public bool Intersects(int x, int y)
		{
			return x >= x1 && x <= x2 && y >= y1 && y <= y2;
		}

		public XMLNode Save()
		{
			XMLNode result = new XMLNode("tab", string.Empty);
			result.AddValue("caption", _caption);
			return result;
		}
	}
}

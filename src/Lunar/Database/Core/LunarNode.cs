/*
 * Implements one node of a tree database: each node has a key, an ID, a version counter, a flag
 * byte, a parent and children, and holds one typed value (string, int, bool, timestamp, link or
 * file blob). Changes are reported to watchers. The node's own watcher hears about hide, show,
 * move and child add or remove, and the parent's watcher hears about value changes and visibility
 * changes. Save writes the ID, parent ID, key, flags and then the value, which may be compressed.
 * Load reads only from the flag byte onward, so its caller must first consume the ID, parent ID
 * and key.
 */
using System;
using System.Collections.Generic;
using Lunar.Utils;
using UnityEngine;
using System.IO;
using System.Globalization;

namespace Lunar.Database.Core
{
	public class LunarNode
	{
		/// <summary>
		/// Bit positions within _flags, used only through BitUtils.GetBit/SetBit, so the exact
		/// mapping onto the byte is decided there.
		/// </summary>
		private const int HiddenBit = 1;
		private const int PublicBit = 2;
		private const int GlobalBit = 3;
		private const int PositionalBit = 4;
		private const int LocalizableBit = 5;
		private const int SearchableBit = 6;
		private const int CompressedBit = 7;

		private LunarLibrary _library;

		private ulong _key;
		private byte _flags;
		private ulong _ID;
		private uint _version;
		/// <summary>
		/// The persisted link to the localization node; _localization below only caches the
		/// resolved node.
		/// </summary>
		private ulong _localizationID;

		private LunarNode _localization;
		private LunarNode _parent;

		private uint _searchID;

		private List<LunarNode>_children = new List<LunarNode>();
		private LunarValueKind _kind;
		/// <summary>
		/// _objValue holds the String, Link and File values; _intValue holds Int, Bool (0 or 1) and
		/// Timestamp; _linkValue keeps the linked node's ID, which is all that ReadValue restores
		/// for links.
		/// </summary>
		private object _objValue;
		private int _intValue;
		private ulong _linkValue;

		/// <summary>
		/// An ID of 0 asks the library for a fresh one. Attaching to the parent goes through
		/// AddChild, and this node has no Watcher yet, so only the parent's watcher hears about it.
		/// </summary>
		public LunarNode(LunarLibrary library, ulong key, ulong ID, LunarNode parent)
		{
			_library = library;

			_key = key;

			if (ID > 0)
			{
				_ID = ID;
			}
			else
			{
				_ID = _library.AllocID();
			}

			_version = 0;

			_parent = null;
			if (parent != null)
			{
				parent.AddChild(this);
			}
		}
		public LunarWatcher Watcher
		{
			get;
			set;
		}
		public ulong Key
		{
			get
			{
				return _key;
			}
			set
			{
				_key = value;
			}
		}
		public byte Flags
		{
			get 
			{
				return _flags;
			}
			set
			{
				_flags = value;
			}
		}
		public ulong ID
		{
			get
			{
				return _ID;
			}
		}

		public uint Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}
		public LunarNode Localization
		{
			get
			{
				// The cache is refreshed when it is empty or points at a node whose ID no longer
				// matches. If the lookup yields null, the lookup runs again on every read.
				if (_localization == null || _localization.ID != _localizationID)
				{
					_localization = _library.FindNode(_localizationID);
				}
				return _localization;
			}
			set
			{
				_localization = value;

				if (value != null)
				{
					// Assigning a node also switches on the localizable flag, which makes
					// ReadValue and WriteValue carry _localizationID.
					_localizationID = value.ID;
					isLocalizable = true;
				}
			}
		}

		/// <summary>
		/// Returns the ancestor sitting directly under the library root. With library root R above
		/// A above B, B.Root asks A, whose parent is R, so A is returned. A detached node returns
		/// itself.
		/// </summary>
		public LunarNode Root
		{
			get
			{
				if (Parent != null)
				{
					if (Parent == _library.Root) { return this; }
					return Parent.Root;
				}
				return this;
			}
		}

		public LunarNode Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				// Null detaches through the old parent's RemoveChild; any other value is handed to
				// AddChild, which also moves the node off its previous parent.
				if (value == null)
				{
					if (Parent != null)
					{
						Parent.RemoveChild(this);
					}
					_parent = null;
				}
				else
				{
					value.AddChild(this);
				}
			}
		}
		public bool isHidden
		{
			get 
			{
				return BitUtils.GetBit(_flags, HiddenBit);
			}
			set
			{
				// An unchanged value returns early, so watchers never receive a repeated hide or
				// show.
				if (this.isHidden == value)
				{
					return;
				}

				BitUtils.SetBit(ref _flags, HiddenBit, value);
				if (Watcher != null)
				{
					if (value)
					{
						Watcher.OnHide();
					}
					else
					{
						Watcher.OnShow();
					}
				}

				// The node stays in the parent's _children; to the parent's watcher, hiding looks
				// like a removal and showing looks like an addition.
				if (Parent != null && Parent.Watcher != null) { 
					if (value)
				    {
						Parent.Watcher.OnChildRemove(this);
					}
					else
					{
						Parent.Watcher.OnChildAdd(this);
					}
				}
			}
		}
		public bool isPublic
		{
			get
			{
				return BitUtils.GetBit(_flags, PublicBit);
			}
			set
			{
				BitUtils.SetBit(ref _flags, PublicBit, value);
			}
		}
		public bool isGlobal
		{
			get
			{
				return BitUtils.GetBit(_flags, GlobalBit);
			}
			set
			{
				BitUtils.SetBit(ref _flags, GlobalBit, value);
			}
		}

		public bool isPositional
		{
			get 
			{
				return BitUtils.GetBit(_flags, PositionalBit);
			}
			set
			{
				BitUtils.SetBit(ref _flags, PositionalBit, value);
			}
		}

		public bool isLocalizable
		{
			get
			{
				return BitUtils.GetBit(_flags, LocalizableBit);
			}
			set
			{
				BitUtils.SetBit(ref _flags, LocalizableBit, value);
			}
		}

		public bool isSearchable
		{
			get
			{
				return BitUtils.GetBit(_flags, SearchableBit);
			}
			set
			{
				BitUtils.SetBit(ref _flags, SearchableBit, value);
			}
		}

		public bool isCompressed
		{
			get
			{
				return BitUtils.GetBit(_flags, CompressedBit);
			}
			set
			{
				BitUtils.SetBit(ref _flags, CompressedBit, value);
			}
		}

		public uint SearchID
		{
			get { return _searchID; }
			set 
			{ 
				_searchID = value;
				// Only a positive ID turns the searchable flag on; setting 0 leaves the flag as it
				// was.
				if (value > 0)
				{
					this.isSearchable = true;
				}
			}
		}

		public IEnumerable<LunarNode> Children
		{
			get 
			{
				// This is the live list, so it reflects later AddChild and RemoveChild calls.
				return _children;
			}
		}
		public int ChildCount
		{
			get
			{
				return _children.Count;
			}
		}
		public bool HasChildren
		{
			get
			{
				return _children.Count > 0;
			}
		}
		public LunarNode FindChild(ulong key)
		{
			foreach (LunarNode n in _children)
			{
				if (n.Key == key)
				{
					return n;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the existing child with this key if there is one; otherwise the library creates
		/// a node with ID 0, so a fresh ID is allocated.
		/// </summary>
		public LunarNode CreateChild(ulong key)
		{
			LunarNode n = this.FindChild(key);
			if (n != null) { return n; }
			return _library.CreateNode (key, 0, this);
		}
		/// <summary>
		/// Uses one more than the largest existing key: children keyed 1 and 5 give 6, and no
		/// children give 1. Gaps are never reused.
		/// </summary>
		public LunarNode CreateChild()
		{
			ulong max = 0;
			foreach (LunarNode node in _children)
			{
				if (node.Key > max)
				{
					max = node.Key;
				}
			}
			max = max + 1;
			return this.CreateChild(max);
		}
		public void AddChild(LunarNode child)
		{
			// Re-adding a current child or adding the node to itself does nothing.
			if (child.Parent == this) { return; }
			if (child == this) { return; }

			// Removing from the old parent first keeps the node in only one child list and fires
			// that parent's OnChildRemove.
			if (child.Parent != null)
			{
				child.Parent.RemoveChild(child);
			}
			child._parent = this;
			_children.Add(child);

			if (Watcher != null)
			{
				Watcher.OnChildAdd(child);
			}
		}
		public void RemoveChild(LunarNode child)
		{
			// Null or a node parented elsewhere is ignored, so RemoveChild is safe to call
			// speculatively.
			if (child == null || child.Parent != this)
			{
				return;
			}

			child._parent = null;
			_children.Remove(child);

			if (Watcher != null)
			{
				Watcher.OnChildRemove(child);
			}
		}
		public LunarValueKind ValueKind
		{
			get
			{
				return _kind;
			}
		}
		/// <summary>
		/// Dispatches on T, or on the runtime type for links, blobs and the numeric types. Each
		/// branch returns early when the kind and value are unchanged, so _version and the parent's
		/// OnChildChange only follow a real change.
		/// </summary>
		public void SetValue<T>(T val)
		{
			if (typeof(T) == typeof(string))
			{
				if (_kind == LunarValueKind.String && _objValue != null && _objValue.Equals(val))
				{
					return;
				}

				_objValue = val;
				_kind = LunarValueKind.String;
			}
			else
				if (typeof(T) == typeof(int))
				{
					int tmp = (int)(object)val;

					if (_kind == LunarValueKind.Int && _intValue == tmp)
					{
						return;
					}

					_intValue = tmp;
					_kind = LunarValueKind.Int;
				}
				else
					if (typeof(T) == typeof(bool))
					{
						bool tmp = (bool)(object)val;

						if (_kind == LunarValueKind.Bool && (_intValue != 0) == tmp)
						{
							return;
						}

						_intValue = (tmp ? 1 : 0);
						_kind = LunarValueKind.Bool;
					}
					else
						if (typeof(T) == typeof(DateTime))
						{
							// The timestamp from TimeUtils is narrowed to int before it is stored
							// in _intValue.
							int tmp = (int)TimeUtils.ToUnixTimestamp((DateTime)(object)val);

							if (_kind == LunarValueKind.Timestamp && _intValue == tmp)
							{
								return;
							}

							_intValue = tmp;
							_kind = LunarValueKind.Timestamp;
						}
						else
							if (typeof(T) == typeof(LunarNode) || val is LunarNode)
							{
								if (_kind == LunarValueKind.Link && _objValue != null && _objValue.Equals(val))
								{
									return;
								}

								LunarNode lnode = (LunarNode)(object)val;

								_objValue = val;
								_linkValue = (lnode != null ? lnode.ID : 0);
								_kind = LunarValueKind.Link;
							}
							else
                                if (val is LunarBlob)
							    {
							        if (_kind == LunarValueKind.File && _objValue != null && _objValue.Equals(val))
							        {
							            return;
							        }

							        _objValue = val;
							        _kind = LunarValueKind.File;
							    }
                                else if (val is float || val is byte || val is uint || val is ulong || val is long || val is double || val is char)
                                {
                                    // No kind of their own: kept as invariant text, which GetValue parses back.
                                    this.SetValue<string>(Convert.ToString(val, CultureInfo.InvariantCulture));
                                    // The recursive string call has already bumped the version and
                                    // notified the parent, so returning here avoids doing it
                                    // twice.
                                    return;
                                }
                                else
							    {
							        throw new System.FormatException("Unsupported node type: " + typeof(T));
							    }

			// Reached only when a branch actually stored a new value.
			_version++;

			if (this.Parent != null && this.Parent.Watcher != null)
			{
				this.Parent.Watcher.OnChildChange(this);
			}
		}
		/// <summary>
		/// Converts the stored value to T. For example, Bool becomes "true" or "false", a Link to
		/// ID 42 becomes "[42]", and File becomes "{File}".
		/// </summary>
		public T GetValue<T>()
		{
			if (typeof(T) == typeof(string))
			{
				if (_kind == LunarValueKind.String)
				{
					return (T)_objValue;
				}

				string value = string.Empty;
				switch(_kind)
				{
					case LunarValueKind.Bool: value = (_intValue != 0 ? "true" : "false"); break;
					case LunarValueKind.Int: value = _intValue.ToString(); break;
					case LunarValueKind.Timestamp: value = TimeUtils.UnixTimeStampToDateTime((uint)_intValue).ToString(); break;
					case LunarValueKind.File: value = "{File}"; break;
					case LunarValueKind.Link: value = "[" + (_linkValue > 0 ? _linkValue.ToString() : "null") + "]"; break;
					default: value = null; break;
				}

				return (T)(object)value;
			}

			if (typeof(T) == typeof(int))
			{
				// Only the Int kind yields its number; Bool and Timestamp nodes read as 0 here.
				if (_kind != LunarValueKind.Int)
				{
					return (T)(object)0;
				}

				return (T)(object)_intValue;
			}

			if (typeof(T) == typeof(bool))
			{
				// Reads _intValue whatever the kind is, so a nonzero Int or Timestamp reads as
				// true.
				return (T)(object)(_intValue != 0);
			}

			if (typeof(T) == typeof(DateTime))
			{
				return (T)(object)TimeUtils.UnixTimeStampToDateTime((uint)_intValue);
			}

			if (typeof(T) == typeof(LunarBlob))
			{
				return (T)(object)_objValue;
			}

			if (typeof(T) == typeof(float) || typeof(T) == typeof(byte) || typeof(T) == typeof(uint) || typeof(T) == typeof(ulong) || typeof(T) == typeof(long) || typeof(T) == typeof(double) || typeof(T) == typeof(char))
			{
				// Parses the string form with the invariant culture, and null or empty text counts
				// as "0". SetValue(2.5f) stores "2.5", so GetValue<float>() returns 2.5 again.
				string text = GetValue<string>();
				return (T)Convert.ChangeType(string.IsNullOrEmpty(text) ? "0" : text, typeof(T), CultureInfo.InvariantCulture);
			}

			// Every other T resolves the stored link ID through the library, so links work after
			// Load even though the node object itself is not read back.
			LunarNode lnode = _library.FindNode(_linkValue);
			return (T)(object)lnode;
		}

		/// <summary>
		/// The read order must match WriteValue exactly. The flags must already be set, as Load
		/// does, because they decide whether the trailing search ID and localization ID are
		/// present.
		/// </summary>
		private void ReadValue(BinaryReader reader)
		{
            // read the value from specified stream
            _version = reader.ReadUInt32();
            _kind = (LunarValueKind)reader.ReadByte();

            switch (_kind)
            {
                case LunarValueKind.Bool: _intValue = (reader.ReadByte()); break;
                case LunarValueKind.Int: _intValue = (int)DataUtility.ReadVarInt(reader); break;
                case LunarValueKind.Timestamp: _intValue = (reader.ReadInt32()); break;
                case LunarValueKind.String: _objValue = (reader.ReadString()); break;
                case LunarValueKind.Link: _linkValue = (DataUtility.ReadVarInt(reader)); break;
                case LunarValueKind.File: 
					// The blob is stored as an Int32 length followed by the raw bytes.
					int len = reader.ReadInt32();
					byte[] data = reader.ReadBytes(len);

					_objValue = new LunarBlob(data);
					break;
            }

			if (this.isSearchable)
			{
				this.SearchID = reader.ReadUInt32();
			}
			if (this.isLocalizable)
			{
				this._localizationID = reader.ReadUInt64();
			}
		}
		/// <summary>
		/// Writes the version, the kind byte, a kind-specific payload, and then the optional search
		/// ID and localization ID. ReadValue reads them back in the same order.
		/// </summary>
		private void WriteValue(BinaryWriter writer)
		{
			// write the value to specified stream
			writer.Write(this.Version);
			writer.Write((byte)_kind);
			

			switch(_kind)
			{
				case LunarValueKind.Bool:
					{
						bool b = (_intValue != 0);
						writer.Write((byte)(b ? 1 : 0));
					}
					break;
				// A negative Int is written as the varint of its uint bit pattern, and ReadValue
				// casts it back to int.
				case LunarValueKind.Int: DataUtility.WriteVarInt(writer, (uint)_intValue); break;
				case LunarValueKind.String:
					{
						string val = (string)(_objValue);
						writer.Write(val != null ? val : string.Empty);
					}
					break;
				case LunarValueKind.File: 
					{
						LunarBlob b = (LunarBlob)_objValue;

						if (b != null && b.data != null)
						{
							writer.Write(b.data.Length);
							if (b.data.Length > 0)
							{
								writer.Write(b.data);
							}
						}
						else
						{
							// A missing blob is written as length 0, so it loads back as an empty
							// blob rather than null.
							writer.Write(0);
						}

					}
					break;
				case LunarValueKind.Link: DataUtility.WriteVarInt(writer, _linkValue); break;
				case LunarValueKind.Timestamp: writer.Write(_intValue); break;
			}

			if (this.isSearchable)
			{
				writer.Write(this.SearchID);
			}
			if (this.isLocalizable)
			{
				writer.Write(this._localizationID);
			}
		}

		private LunarPosition _position;
		public LunarPosition Position
		{
			get
			{
				return _position;
			}
			set
			{
				// OnMove fires only when X, Y or channel actually differs.
				if (_position.X != value.X || _position.Y != value.Y || _position.channel != value.channel)
				{
					_position = value;

					if (Watcher != null) { Watcher.OnMove(); }
				}
			}
		}

		public void Show()
		{
			this.isHidden = false;
		}
		public void Hide()
		{
			this.isHidden = true;
		}

		public void Load(BinaryReader reader)
		{
			this.Flags = reader.ReadByte();

			// This branch must mirror Save's compressed layout: a varint byte count, then the
			// compressed block holding exactly what WriteValue produced.
			if (this.isCompressed)
			{
                int len = (int)DataUtility.ReadVarInt(reader);
                byte[] buffer = reader.ReadBytes(len);
                buffer = DataUtility.Decompress(buffer, false);
                
                using (MemoryStream s = new MemoryStream(buffer))
                {
                    using (BinaryReader r = new BinaryReader(s))
                    {
                        this.ReadValue(r);
                    }
                }
            } 
            else
		    {
				this.ReadValue (reader);
			}
		}
		public void Save(BinaryWriter writer)
		{
			// The header stays uncompressed so that Load can read the flag byte before it knows
			// whether to decompress.
			DataUtility.WriteVarInt (writer, this.ID);
			DataUtility.WriteVarInt (writer, this.Parent != null ? this.Parent.ID : 0);
			DataUtility.WriteVarInt (writer, this.Key);

			writer.Write(this.Flags);

			if (this.isCompressed)
			{
                // The value is first written to memory so it can be compressed as one block and
                // prefixed with its compressed length.
                byte[] data;
                using (MemoryStream s = new MemoryStream())
                {
                    using (BinaryWriter w = new BinaryWriter(s))
                    {
                        this.WriteValue(w);
                    }
                    s.Flush();

                    data = s.ToArray();
                }

                data = DataUtility.Compress(data);
                uint len = (uint)data.Length;
                DataUtility.WriteVarInt(writer, len);
                writer.Write(data);
			}
			else
			{
				this.WriteValue(writer);
			}
		}

		/// <summary>
		/// Tries three labels in order: the localization child keyed by the library's language,
		/// then the parent watcher's label, then "#" followed by the key, for example "#7".
		/// </summary>
		public override string ToString()
		{
			if (this.isLocalizable && this.Localization != null)
			{
				LunarNode n = this.Localization.FindChild ((uint)_library.Language);
				if (n != null)
				{
					return n.GetValue<string>();
				}
			}

			if (Parent != null && Parent.Watcher != null)
			{
				string label = Parent.Watcher.GetLabelForNode(this);
				if (label != null)
				{
					return label;
				}
			}
			return string.Format("#{0}", _key);
		}
	}
}

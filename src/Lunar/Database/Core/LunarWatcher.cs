/*
 * Base observer bound to one node: the constructor installs it as that node's Watcher, replacing
 * any earlier one. LunarNode calls the hooks on hide, show, move and child changes, and asks for
 * labels in ToString. The base hooks do nothing, return a null label and key 0, and report a
 * node's value as its string form.
 */
using Lunar.Utils;

namespace Lunar.Database.Core
{
	public abstract class LunarWatcher
	{
		private LunarNode _targetNode;

		public LunarWatcher(LunarNode targetNode)
		{
			// A node has a single Watcher slot, so the most recently constructed watcher wins.
			targetNode.Watcher = this;
			_targetNode = targetNode;
		}

		public LunarNode TargetNode
		{
			get
			{
				return _targetNode;
			}
		}

		public override string ToString()
		{
			return _targetNode.ToString();
		}

		public virtual string GetLabelForNode(LunarNode node)
		{
			return null;
		}

		public virtual ulong GetKeyForLabel(string label)
		{
			return 0;
		}

		public virtual string GetValueForNode(LunarNode node)
		{
			return node.GetValue<string>();
		}

		public virtual void OnShow()
		{
		}
		public virtual void OnHide()
		{
		}

		public virtual void OnTrigger(LunarNode trigger)
		{

		}

		public virtual void OnMove()
		{
		}

		public virtual void OnChildAdd(LunarNode child)
		{
		}
		public virtual void OnChildRemove(LunarNode child)
		{
		}
		public virtual void OnChildChange(LunarNode child)
		{
		}
	}
}

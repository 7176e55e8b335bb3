/*
 * Keeps a fixed-size inventory of item slots and a bar of hotkeys over it. Inventory<Item> holds
 * capacity Slot objects, each an item and a quantity, and a caller-supplied nullItem marks an
 * empty slot; every lookup compares items with Equals. Add stacks onto the first slot holding an
 * equal item or fills the first empty one, and removal lowers the count and empties the slot at
 * zero. HotkeyCollection copies the items of the first slots once when it is built and then keeps
 * its own array, which SetAt rearranges.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Lunar.Gameplay
{
    /// <summary>
    /// Entries are copied from the inventory only in the constructor, so later changes to the
    /// inventory do not appear here. Indices at or past the inventory's capacity keep
    /// default(Item).
    /// </summary>
    public class HotkeyCollection<Item>
    {
        private Item[] _hotkeys;
        private Inventory<Item> _inventory;
        public HotkeyCollection(Inventory<Item> inventory, int size)
        {
            _inventory = inventory;
            _hotkeys = new Item[size];
            for (int i = 0; i < _hotkeys.Length; i++)
            {
                Inventory<Item>.Slot slot = inventory.GetSlot(i);
                if (slot != null)
                {
                    _hotkeys[i] = slot.item;
                }
            }

        }

        public int Count { get { return _hotkeys.Length; } }
        public Inventory<Item> inventory {  get { return _inventory; } }

        /// <summary>
        /// An out-of-range index returns the inventory's nullItem instead of throwing.
        /// </summary>
        public Item GetAt(int index)
        { 
            if(index<0 || index>=Count)
            {
                return inventory.nullItem;
            }
            return _hotkeys[index];
        }

        /// <summary>
        /// If the item already sits at another index, the two entries swap places. For example,
        /// [A,B,C] with SetAt(0,C) finds C at 2, puts A there and gives [C,B,A]. Returns false when
        /// the index already holds the item, and the index is not range-checked.
        /// </summary>
        public bool SetAt(int index, Item item)
        {
            if (_hotkeys[index].Equals(item))
            {
                return false;
            }
            for (int i = 0; i < Count; i++)
            {
                if (_hotkeys[i].Equals(item))
                {
                    _hotkeys[i] = _hotkeys[index];
                    break;
                }
            }
            _hotkeys[index] = item;
            return true;
        }

        /// <summary>
        /// Only the first four hotkeys are bound to an input button. Any other index returns None.
        /// </summary>
        public Input.InputButtonKind GetButtonForHotkey(int index)
        {
            switch(index)
            {
                case 0: return Input.InputButtonKind.SecondaryAction;
                case 1: return Input.InputButtonKind.TertiaryAction;
                case 2: return Input.InputButtonKind.Cancel;
                case 3: return Input.InputButtonKind.LeftTrigger;
            }
            return Input.InputButtonKind.None;
        }
    }

    public class Inventory <Item>
    {
        /// <summary>
        /// Slot is a mutable class, so a Slot obtained from GetSlot or Add reflects later changes
        /// made by the inventory.
        /// </summary>
        public class Slot
        {
            public Item item;
            public int quantity;

            public Slot(Item item, int quantity)
            {
                this.item = item;
                this.quantity = quantity;
            }
        }

        List<Slot> _slots;
        Item _nullItem;
        int _capacity;

        /// <summary>
        /// The list starts with capacity empty slots, and its length never changes afterwards;
        /// slots are only refilled, replaced or swapped.
        /// </summary>
        public Inventory(Item nullItem, int capacity = 99)
        {
            _nullItem = nullItem;
            _capacity = capacity;
            _slots = new List<Slot>(capacity);
            for (int i = 0; i < capacity; i++)
            {
                _slots.Add(new Slot(nullItem,0));
            }
        }

        public Item nullItem
        {
            get { return _nullItem; }
        }

        public int capacity
        {
            get { return _capacity; }
        }

        /// <summary>
        /// New Slot objects are made, so the two inventories share no slots. Only the smaller
        /// capacity is copied, and any further slots stay cleared.
        /// </summary>
        public void Copy(Inventory<Item> other)
        {
            Clear();
            for (int i = 0; i < other.capacity && i < _slots.Count; i++)
            {
                _slots[i] = new Slot(other._slots[i].item, other._slots[i].quantity);
            }

        }

        public void Clear()
        {
            for(int i = 0; i<_slots.Count;i++)
            {
                _slots[i].item = _nullItem;
                _slots[i].quantity = 0;
            }
        }

        /// <summary>
        /// An equal item already present is stacked without limit. Returns null for nullItem, a
        /// quantity of zero or less, or a full inventory. For example, with capacity 2 holding A×3
        /// and B×1, Add(A,2) gives A×5, while Add(C) returns null.
        /// </summary>
        public Slot Add(Item item, int quantity = 1)
        {
            if (item.Equals(_nullItem) || quantity<=0)
            {
                return null;
            }
            Slot targetSlot = FindSlot(item);
            if(targetSlot != null)
            {
                targetSlot.quantity += quantity;
                return targetSlot;
            }
            for(int i = 0; i<_slots.Count;i++)
            {
                if (_slots[i].item.Equals(_nullItem))
                {
                    targetSlot = _slots[i];
                    break;
                }
            }
            if (targetSlot == null)
            {
                return null;
            }
            targetSlot.item = item;
            targetSlot.quantity = quantity;

            return targetSlot;
        }

        /// <summary>
        /// The filter overload sums every matching slot. The item overload below returns only the
        /// first equal slot's quantity.
        /// </summary>
        public int GetAmmountOf(Func<Item, bool> filter)
        {
            int result = 0;
            for (int i = 0; i < _slots.Count; i++)
            {
                if (filter(_slots[i].item))
                {
                    result +=_slots[i].quantity;
                }
            }
            return result;
        }

        public int GetAmmountOf(Item item)
        {
            for (int i = 0; i < _slots.Count; i++)
            {
                if (_slots[i].item.Equals(item))
                {
                    return _slots[i].quantity;
                }
            }

            return 0;
        }

        public bool Contains(Func<Item, bool> filter)
        {
            return GetAmmountOf(filter) > 0;
        }

        public bool Contains(Item item)
        {
            return GetAmmountOf(item) > 0;
        }

        public Slot GetSlot(int index)
        {
            if (index < 0 || index>=_slots.Count)
            {
                return null;
            }
            return _slots[index];
        }

        /// <summary>
        /// Returns -1 when no slot holds the item. Passing nullItem finds the first empty slot.
        /// </summary>
        public int FindSlotIndex(Item item)
        {
            for (int i = 0; i < _slots.Count; i++)
            {
                if (_slots[i].item.Equals(item))
                {
                    return i;
                }
            }
            return -1;
        }

        public Slot FindSlot(Item item)
        {
            foreach(Slot slot in _slots)
            {
                if(slot.item.Equals(item))
                {
                    return slot;
                }
            }

            return null;
        }

        /// <summary>
        /// Slots are matched by reference. If either one is not in this inventory, nothing changes.
        /// </summary>
        public void SwapSlots(Slot slotA, Slot slotB)
        {
            int indexA=-1;
            int indexB=-1;
            for (int i = 0; i < _slots.Count; i++)
            {
                if (_slots[i] == slotA)
                {
                    indexA = i;
                }
                if (_slots[i] == slotB)
                {
                    indexB = i;
                }
            }
            if(indexA<0 || indexB<0)
            {
                return;
            }
            Slot swap = _slots[indexA];
            _slots[indexA] = _slots[indexB];
            _slots[indexB] = swap;

        }

        public Item RemoveItem(Item item, int quantity)
        {
            // An item that is not present gives index -1, so nullItem is returned.
            return RemoveAtIndex(FindSlotIndex(item), quantity);
        }

        /// <summary>
        /// Returns the item the slot held before removal. For example, on a slot of A×5, removing 2
        /// leaves A×3 and returns A; removing 7 empties the slot and still returns A.
        /// </summary>
        public Item RemoveAtIndex(int index, int quantity)
        {
            if (index < 0 || index >= _slots.Count)
            {
                return nullItem;
            }
            Slot slot = _slots[index];
            Item item = slot.item;
            if (slot.quantity > quantity)
            {
                slot.quantity -= quantity;
            }
            else
            {
                slot.quantity = 0;
                slot.item = nullItem;
            }
            _slots[index] = slot;
            return item;
        }

        public void Sort(Func<Item,Item,bool> comparator)
        {
            // comparator(x, y) being true means x is placed after y. When neither order holds, the
            // two slots count as equal. Empty slots take part in the comparison like any other
            // item.
            _slots.Sort(delegate (Slot x, Slot y) {
                if (x.item.Equals(y.item))
                {
                    return 0;
                }
                return comparator(x.item, y.item) ? 1 : comparator(y.item, x.item) ? -1 : 0;
            });
        }
    }


    /// <summary>
    /// Holds the item, the UI parts and the inventory slot for one hotkey, with no behaviour of its
    /// own.
    /// </summary>
    public class HotkeyWidget<Item>
    {
        public Item item;
        public UI.UISprite sprite;
        public UI.UIText number;
        public UI.UISprite key;
        public Inventory<Item>.Slot slot;
    }
}

/*
 * Binds a hotkey collection to a row of on-screen slot widgets and keeps them in step with the
 * inventory. The constructor clones the template widget "slot_0" into a 1 by hotkeys.Count grid,
 * wires each clone's key icon and quantity text, then calls Update. Each Update re-reads the
 * hotkey items, re-finds inventory slots when needed, and sets each slot's icon, disabled state
 * and count. Pressed state lives in the palette layer of each slot's layer 0, which IsKeyPressed
 * reads back.
 */
using System;
using System.Collections.Generic;
using Lunar.Core;
using Lunar.UI;
using Lunar.Graphics;

namespace Lunar.Gameplay {

	public class HotkeyRenderer<Item> {
	
		/// <summary>
		/// For a given item the caller returns the icon layer name to draw, whether a quantity is
		/// shown, and whether it is usable; unusable items show the "block" layer instead.
		/// </summary>
		public delegate void ItemInfoDelegate(Item item, out string spriteLayer, out bool isStackable, out bool isActive);

		private List<HotkeyWidget<Item>> _hotkeys = new List<HotkeyWidget<Item>>();
		private ItemInfoDelegate _fetchItemInfo;

		private PlayerInstance playerInstance;
		private PlayerState playerState;

		private GraphicCanvas Canvas;
		private HotkeyCollection<Item> hotkeys;

		public HotkeyRenderer(PlayerInstance playerInstance, HotkeyCollection<Item> hotkeys, ItemInfoDelegate itemInfoDelegate) {
			this._fetchItemInfo = itemInfoDelegate;
			this.hotkeys = hotkeys;
			this.playerInstance = playerInstance;
			
			// Without a player or player state no widgets are built and Canvas stays unset, so
			// Update returns at once.
			if (playerInstance == null)
				return;
			playerState = playerInstance.State;
			if (playerState == null)
				return;
			
			this.Canvas = playerInstance.Canvas;
			_hotkeys.Clear();
			UISprite baseSprite = this.Canvas.FindWidget<UISprite>("slot_0", true);
			WidgetUtils.CloneWidgetGrid<UISprite>(baseSprite, 1, hotkeys.Count, (UISprite widget) => {
				HotkeyWidget<Item> hw = new HotkeyWidget<Item>();
				hw.item = hotkeys.inventory.nullItem;
				hw.sprite = widget;
				hw.key = widget.FindWidget<UISprite>("key", true);
				hw.number = widget.FindWidget<UIText>("number", true);
				
				var layer = hw.key.GetLayer(0);
				// _hotkeys.Count is read before the Add below, so it equals the index of the clone
				// being built: the first callback labels hotkey 0, the second hotkey 1.
				layer.Name = playerInstance.Input.GetIconForKey(hotkeys.GetButtonForHotkey(_hotkeys.Count));
				
				_hotkeys.Add(hw);
			});
			Update();
		}
		
		public void Update() {
			if (playerState == null)
				return;
			
			for(int i=0; i < _hotkeys.Count; i++) {
				HotkeyWidget<Item> hw = _hotkeys[i];
				// Layer 2 holds the item icon; layer 0 carries the pressed palette.
				var spriteLayer = hw.sprite.GetLayer(2);

				Item item = hotkeys.GetAt(i);
				// The inventory slot is looked up again only when the item in the hotkey changes or
				// its slot no longer holds it, so a per-frame search is avoided.
				if (!item.Equals(hw.item) || hw.slot == null || !hw.slot.item.Equals(item)) {
					hw.item = item;
					hw.slot = hotkeys.inventory.FindSlot(item);
				}
				
				if (!item.Equals(hotkeys.inventory.nullItem)) {
					string spriteLayerName;
					bool isStackable, isActive;
					_fetchItemInfo(item, out spriteLayerName, out isStackable, out isActive);
					// An item not found in the inventory counts as quantity 0.
					int quantity = hw.slot != null ? hw.slot.quantity : 0;
				
					// Only stackable items grey out when empty; a non-stackable item stays enabled
					// even with no slot.
					hw.sprite.Disabled = isStackable && quantity <= 0;
					
					spriteLayer.Alpha = 1f;
					spriteLayer.Name = isActive ? spriteLayerName : "block";
					hw.number.Hidden = !isStackable;
					// "000" pads to three digits: 7 shows as "007", while 1234 keeps all four
					// digits.
					hw.number.Content = quantity.ToString("000");
				} else {
					// An empty hotkey hides its icon by alpha and leaves the layer name as it was.
					hw.sprite.Disabled = true;
					spriteLayer.Alpha = 0f;
					hw.number.Hidden = true;
				}
			}
		}
		
		public void PressKey(int index) {
			HotkeyWidget<Item> hw = _hotkeys[index];
			UISpriteLayer layer = hw.sprite.GetLayer(0);
			layer.PaletteLayer = Palette.Layer.B;
		}

		public void ReleaseKey(int index) {
			HotkeyWidget<Item> hw = _hotkeys[index];
			UISpriteLayer layer = hw.sprite.GetLayer(0);
			layer.PaletteLayer = Palette.Layer.A;
		}
		
		public bool IsKeyPressed(int index) {
			HotkeyWidget<Item> hw = _hotkeys[index];
			UISpriteLayer layer = hw.sprite.GetLayer(0);
			// Any palette layer other than A counts as pressed.
			return layer.PaletteLayer != Palette.Layer.A;
		}
		
		/// <summary>
		/// Finds the first hotkey holding the item and returns false when none does.
		/// </summary>
		public bool IsKeyPressed(Item item) {
			int index = -1;
			for(int i=0; i<hotkeys.Count; i++) {
				if (hotkeys.GetAt(i).Equals(item)) {
					index = i;
					break;
				}
			}
			if (index == -1)
				return false;
			return IsKeyPressed(index);
		}
		
		public void Show() {
			// slide in
			foreach(HotkeyWidget<Item> hw in _hotkeys) {
				hw.sprite.SlideInRight(1f, 0f);
			}
		}
		
		public void Hide() {
			foreach(HotkeyWidget<Item> hw in _hotkeys) {
				hw.sprite.SlideOutRight(1f, 0f);
			}
		}
	}
}

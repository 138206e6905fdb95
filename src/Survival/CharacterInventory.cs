/*
 * Keeps the character's item list and fills it with copies of database items. Weapons and armour
 * get one entry per unit, each with count 1; other items stack by ID into one entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival
{
	public class CharacterInventory : MonoBehaviour {
		
		public PlayerController character;
		public List<ITEM> items;

		void Awake()
		{
			// Built in Awake, so the list is empty and ready before any add call.
			items = new List<ITEM> ();
		}		

		public void AddItemFromDB(ITEM _item, int _count)
		{
			if (_item.type == ITEM.ITEM_TYPE.Weapon || _item.type == ITEM.ITEM_TYPE.Armour) {
				for (int i = 0; i < _count; i++) {
					ITEM newItem = _item.Clone ();
					newItem.count = 1;
					items.Add (newItem);
				}
			} else {
				bool isItemDuplicate = false;
				foreach (ITEM item in items) {
					if (item.ID == _item.ID) {
						// Stacking example: an existing entry with count 3 plus _count 2 becomes
						// 5, and no new entry is added.
						item.count += _count;
						isItemDuplicate = true;
						break;
					}
				}
				if (!isItemDuplicate) {
					ITEM newItem = _item.Clone ();
					newItem.count = _count;
					items.Add (newItem);
				}
			}
		}

		/// <summary>
		/// Finds the item by a linear ID search in ITEMS_DB and adds it the same way as
		/// AddItemFromDB. Returns the entry it changed: the last single copy, the grown stack, or
		/// the new stack.
		/// </summary>
		public ITEM AddItemFromDB_R(int _itemID, int _count)
		{
			ITEM item = null;
			for (int i = 0; i < ITEMS_DB.Instance.items.Length; i++) {
				if (_itemID == ITEMS_DB.Instance.items [i].item.ID) {
					item = ITEMS_DB.Instance.items [i].item;
					break;
				}
			}
			if (item.type == ITEM.ITEM_TYPE.Weapon || item.type == ITEM.ITEM_TYPE.Armour) {
				for (int i = 0; i < _count; i++) {
					ITEM newItem = item.Clone ();
					newItem.count = 1;
					items.Add (newItem);
					// Only the last of the copies is returned. If _count is zero or less, the loop
					// adds nothing and the method falls through to null.
					if (i == _count - 1) return newItem;
				}
			} else {
				bool isItemDuplicate = false;
				foreach (ITEM _item in items) {
					if (_item.ID == item.ID) {
						_item.count += _count;
						isItemDuplicate = true;
						return _item;
					}
				}
				if (!isItemDuplicate) {
					ITEM newItem = item.Clone ();
					newItem.count = _count;
					items.Add (newItem);
					return newItem;
				}
			}
			return null;
		}
	}
}

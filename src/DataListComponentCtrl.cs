/*
 * Keeps one prefab instance per option id under this object and reuses it on later SetData calls
 * instead of creating a new one. Clear and Remove only deactivate instances, so a later SetData
 * with the same id reactivates the same object.
 */
using System.Collections.Generic;
using UnityEngine;


public class DataListComponentOptions : UIBehaviourOptions {
	public UIBehaviour prefab;
	public List<UIBehaviourOptions> list;
}

public class DataListComponentCtrl : UIBehaviour {
	Dictionary<int, UIBehaviour> items;

	public void SetData(DataListComponentOptions data) {
		if (data == null) {
			return;
		}

		if (items == null) {
			items = new Dictionary<int, UIBehaviour>();
		}

		// Ids missing from the new list keep their current active state; a duplicated id gets
		// SetData twice and the last entry wins.
		for (int i = 0; i < data.list.Count; i++) {
			int itemId = data.list[i].id;
			UIBehaviour item = null;

			if (!items.ContainsKey(itemId)) {
				item = Utils.CreateInstance(data.prefab.gameObject, gameObject, true).GetComponent<UIBehaviour>();

				items.Add(itemId, item);
			} else {
				item = items[itemId];
			}

			// Shown before its SetData, so an item that looks among its children finds them all.
			item.gameObject.SetActive(true);
			item.SetData(data.list[i]);
		}
	}

	public void Clear() {
		if (items == null) {
			return;
		}

		foreach (var item in items) {
			item.Value.gameObject.SetActive(false);
		}
	}

	public void Remove(int itemId) {
		if (items != null && items.ContainsKey(itemId)) {
			items[itemId].gameObject.SetActive(false);
		}
	}

	public UIBehaviour GetItem(int itemId) {
		if (items != null && items.ContainsKey(itemId)) {
			return items[itemId];
		}

		return null;
	}
}

/*
 * Reuses instances of one prefab, and an inactive instance counts as free. Init creates
 * amountToPool copies. GetPooledItem activates the first free one, and when all are busy it grows
 * the pool by another amountToPool and tries again. ReturnPooledItem reparents an item under the
 * shared container and deactivates it. Init must run first when amountToPool is above zero.
 */
using UnityEngine;

[System.Serializable]
public class GameObjectPooler {

    public GameObject itemToPool;
    public int amountToPool;
    [HideInInspector]
    public int pooledCount;
    [HideInInspector]
    public GameObject[] pooledItems;

    public void Init() {
        pooledCount = amountToPool;
        pooledItems = new GameObject[amountToPool];
        for (int i = 0; i < amountToPool; i++) {
            GameObject go = Utils.CreateInstance(itemToPool, SceneController.instance.ArmaturePrefabsPoolContainer.gameObject);
            go.name = itemToPool.name;
            pooledItems[i] = go;
        }
    }

    public void Reset() {
        for (int i = 0; i < pooledCount; i++) {
            if (pooledItems[i].gameObject.activeSelf) {
                pooledItems[i].gameObject.SetActive(false);
            }
        }
    }
				
    public GameObject GetPooledItem() {
		// A pool size of zero turns pooling off: each call makes a new instance, and
		// ReturnPooledItem destroys it instead of keeping it.
		if ( amountToPool == 0 ) {
			GameObject go = Utils.CreateInstance(itemToPool, SceneController.instance.ArmaturePrefabsPoolContainer.gameObject, true);
			go.name = itemToPool.name;
			return go;
        }
        for (int i = 0; i < pooledCount; i++) {
            if (!pooledItems[i].activeSelf) {
                pooledItems[i].SetActive(true);
                return pooledItems[i];
            }
        }
        // Growing always adds inactive slots, so the retry finds one. For example, with 4 of 4
        // busy and amountToPool 4, the pool grows to 8 and the retry returns the fifth item.
        RescalePool();
        return GetPooledItem();
    }

    public void ReturnPooledItem(GameObject item) {
		if ( amountToPool == 0 ) {
			GameObject.Destroy(item);
			return;
        }
        item.transform.SetParent(SceneController.instance.ArmaturePrefabsPoolContainer.transform);
        item.SetActive(false);
    }

    public void RescalePool() {
        // Existing items keep their indexes, so the scan in GetPooledItem still checks them before
        // the new ones.
        int rescaleAmount = pooledCount + amountToPool;
        GameObject[] newPooledItems = new GameObject[rescaleAmount];

        for (int i = 0; i < rescaleAmount; i++) {
            if (i < pooledCount) {
                newPooledItems[i] = pooledItems[i];
            } else {
                GameObject go = Utils.CreateInstance(itemToPool, SceneController.instance.ArmaturePrefabsPoolContainer.gameObject);
                go.name = itemToPool.name;
                newPooledItems[i] = go;
            }
        }
        pooledCount = rescaleAmount;
        pooledItems = newPooledItems;
    }

}

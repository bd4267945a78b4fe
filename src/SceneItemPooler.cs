/*
 * Keeps reusable SceneItemBaseCtrl copies of one prefab under the scene item container. Init
 * creates amountToPool copies, GetPooledItem hands out the first copy whose GameObject is inactive
 * and grows the pool by amountToPool when every copy is active, and Reset kills, unloads and
 * deactivates the active ones.
 */
using UnityEngine;

[System.Serializable]
public class SceneItemPooler
{
    public SceneItemBaseCtrl itemToPool;
    public int amountToPool;

    [HideInInspector] public int pooledCount;
    [HideInInspector] public SceneItemBaseCtrl[] pooledItems;

    public void Init()
    {
        pooledCount = amountToPool;
        pooledItems = new SceneItemBaseCtrl[amountToPool];
        for (int n = 0; n < amountToPool; n++)
        {
            SceneItemBaseCtrl item = Utils.CreateInstance(
                itemToPool.gameObject, 
                SceneController.instance.SceneItemContainer.gameObject, 
                false
            ).GetComponent<SceneItemBaseCtrl>();
            item.name = itemToPool.name;
            pooledItems[n] = item;
        }
    }

    public void Reset()
    {
        for (int n = 0; n < pooledCount; n++)
        {
            if (pooledItems[n].gameObject.activeSelf)
            {
                pooledItems[n].Kill();
                pooledItems[n].Unload();
                pooledItems[n].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The item is returned without being activated, so the caller must activate it; until then
    /// later calls return the same item.
    /// </summary>
    public SceneItemBaseCtrl GetPooledItem()
    {
        for (int n = 0; n < pooledCount; n++)
        {
            if (!pooledItems[n].gameObject.activeSelf)
            {
                return pooledItems[n];
            }
        }
        // Example: amountToPool 5 with all 5 copies active grows the pool to 10, and the recursive
        // call scans again.
        RescalePool();
        return GetPooledItem();
    }
    /// <summary>
    /// Copies existing references in order and appends amountToPool new copies, so earlier indices
    /// keep the same items.
    /// </summary>
    public void RescalePool()
    {
        int newCount = pooledCount + amountToPool;
        SceneItemBaseCtrl[] newPooledItems = new SceneItemBaseCtrl[newCount];
        for (int n = 0; n < newCount; n++)
        {
            if (n < pooledCount)
            {
                newPooledItems[n] = pooledItems[n];
            }
            else
            {
                SceneItemBaseCtrl item = Utils.CreateInstance(
                    itemToPool.gameObject,
                    SceneController.instance.SceneItemContainer.gameObject, 
                    false
                ).GetComponent<SceneItemBaseCtrl>();
                item.name = itemToPool.name;
                newPooledItems[n] = item;
            }
        }
        
        pooledCount = newCount;
        pooledItems = newPooledItems;
    }
}

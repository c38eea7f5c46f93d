/*
 * Global registry of named pools. Initialize builds one ObjectPooling for each entry that has a
 * prefab, all parented under a new GameObject named Pool. GetObject finds a pool by exact name,
 * places the instance and activates it.
 */
using UnityEngine;

public static class PoolManager
{
  [System.Serializable]
  public struct PoolPart
  {
    public string name;
    public PoolObject prefab;
    public int count;
    public ObjectPooling pool;
  }

  static PoolPart[] pools;

  static GameObject objectsParent;

  public static void Initialize(PoolPart[] newPools)
  {
    pools = newPools;

    objectsParent = new GameObject();

    objectsParent.name = "Pool";

    for (int i = 0; i < pools.Length; i++)
    {       
      if (pools[i].prefab != null)
      {
        pools[i].pool = new ObjectPooling();
        pools[i].pool.Initialize(pools[i].count, pools[i].prefab, objectsParent.transform);
      }
    }      
  }

  /// <summary>
  /// Returns null when Initialize has not run or no entry has the given name; only the first
  /// matching entry is used.
  /// </summary>
  public static GameObject GetObject(string name, Vector3 position, Quaternion rotation)
  {
    GameObject result = null;

    if (pools != null)
    {
      for (int i = 0; i < pools.Length; i++)
      {
        if (string.Compare(pools[i].name, name) == 0)
        {         
          result = pools[i].pool.GetObject().gameObject;

          result.transform.position = position;

          result.transform.rotation = rotation;

          result.SetActive(true);

          return result;
        }
      }
    }

    return result;
  }
}

using System;
using UnityEngine;

/// <summary>
/// Spawns the prefab of each of its spawners, e.g. the parts a model carries.
/// </summary>
public class ObjectSpawn : MonoBehaviour
{
    [Serializable]
    public class Spawner
    {
        public GameObject oPrefab;
    }

    public Spawner[] Spawners;

    /// <summary>
    /// Instantiates each spawner's prefab under parent, or under this object when parent is null.
    /// Every spawner spawns, so force changes nothing here.
    /// </summary>
    public void SpawnObjects(Transform parent, bool force)
    {
        if (parent == null)
        {
            parent = transform;
        }

        for (int i = 0; i < Spawners.Length; i++)
        {
            GameObject go = Instantiate(Spawners[i].oPrefab);

            go.transform.SetParent(parent, false);
        }
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Takes objects back from the level: each is deactivated and kept under its name. Nothing takes
/// them out again here, so the most kept per name is the count kept under it.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    private Dictionary<string, List<GameObject>> _kept = new Dictionary<string, List<GameObject>>();

    public void PoolObject(GameObject go)
    {
        go.SetActive(false);

        if (_kept.ContainsKey(go.name) == false)
        {
            _kept.Add(go.name, new List<GameObject>());
        }

        _kept[go.name].Add(go);
    }

    public void DumpHighwaterMarks()
    {
        foreach (KeyValuePair<string, List<GameObject>> entry in _kept)
        {
            Debug.Log("Pool " + name + " high-water mark for " + entry.Key + ": " + entry.Value.Count);
        }
    }
}

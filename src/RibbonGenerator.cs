using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays the ribbon's first blocks, one copy of each Block prefab, side by side from x = 0.
/// </summary>
public class RibbonGenerator : MonoBehaviour
{
    public GameObject[] oBlocks;

    private List<Block> _spawned = new List<Block>();

    public void Reset()
    {
        for (int i = 0; i < _spawned.Count; i++)
        {
            Destroy(_spawned[i].gameObject);
        }

        _spawned.Clear();
    }

    public void SpawnInitialBlocks()
    {
        float left = 0.0f;

        for (int i = 0; i < oBlocks.Length; i++)
        {
            Block block = Instantiate(oBlocks[i]).GetComponent<Block>();
            block.transform.parent = transform;
            block.transform.localPosition = Vector3.right * left;
            block.Left = left;
            block.Randomize(0.0f);

            // The next block starts where this one ends.
            left = block.Left + block.Width;
            _spawned.Add(block);
        }
    }
}

using UnityEngine;

/// <summary>
/// Places the decorations under it at random along its block's width, on a ribbon of the given
/// height whose depth runs from TopDepth at the top to BottomDepth at the bottom.
/// </summary>
public class Randomizer : MonoBehaviour
{
    public float Height;
    public float TopDepth;
    public float BottomDepth;

    public void Randomize()
    {
        Block block = GetComponentInParent<Block>();
        Decoration[] decorations = GetComponentsInChildren<Decoration>();
        for ( int i = 0; i < decorations.Length; i++ )
        {
            decorations[i].Randomize(Random.value * block.Width, Height, TopDepth, BottomDepth);
        }
    }
}

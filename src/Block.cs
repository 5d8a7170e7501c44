using UnityEngine;

/* 
 * A base block that contains all the props
 */
public class Block : MonoBehaviour
{
    public float Left { get; set; }
    public float Width;

    public bool RequiresFlat;
    public bool RequiresHole;

    // Use this for initialization
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// maxZ is not used; only the first child Randomizer is run.
    /// </summary>
    public void Randomize(float maxZ)
    {
        Randomizer rand = GetComponentInChildren<Randomizer>();
        if ( rand != null )
        {
            rand.Randomize();
        }
    }
}

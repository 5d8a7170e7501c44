using UnityEngine;

/// <summary>
/// The scene's big pool: it takes back any object named after one of its prefabs.
/// </summary>
public class MainObjectPool : ObjectPool
{
    private static MainObjectPool _instance = null;

    public GameObject[] oPrefabs;

    public static MainObjectPool GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        // Enforce singleton
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    public bool IsObjectTypePooled(string name)
    {
        for (int i = 0; i < oPrefabs.Length; i++)
        {
            if (oPrefabs[i].name == name)
            {
                return true;
            }
        }

        return false;
    }
}

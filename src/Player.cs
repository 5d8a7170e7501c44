using UnityEngine;

/// <summary>
/// The doomwheel. While input is allowed and it lives, it rolls along x at its current velocity,
/// which rises from MinVelocity toward MaxVelocity by Acceleration per second; Reset brings it back
/// to life at MinVelocity.
/// </summary>
public class Player : MonoBehaviour
{
    private static Player _instance = null;

    public GameObject oVisuals;
    public ParticleSystem oDust;

    public float MinVelocity = 8.0f;
    public float MaxVelocity = 16.0f;
    public float Acceleration = 1.0f;

    public bool allowInput;

    private float _velocity;
    private bool _dead;

    public bool IsDead { get { return _dead; } }

    public static Player GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        // Enforce singleton
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        _instance = this;
    }

    void Update()
    {
        if ( !allowInput || _dead ) return;

        _velocity = Mathf.Clamp(_velocity + Acceleration * Time.deltaTime, MinVelocity, MaxVelocity);

        Vector3 pos = transform.position;
        pos.x += _velocity * Time.deltaTime;
        transform.position = pos;
    }

    public void Reset()
    {
        _dead = false;
        _velocity = MinVelocity;
    }

    /// <summary>
    /// Stops the wheel for good until the next Reset.
    /// </summary>
    public void Kill()
    {
        _dead = true;
        allowInput = false;
    }

    public float GetCurrentVelocity()
    {
        return _velocity;
    }

    /// <summary>
    /// The dust the wheel throws up takes the level's colour.
    /// </summary>
    public void SetDustColor(Color color)
    {
        if ( oDust == null ) return;

        ParticleSystem.MainModule m = oDust.main;
        ParticleSystem.MinMaxGradient x = m.startColor;
        x.colorMin = color;
        x.colorMax = color;
        m.startColor = x;
    }
}

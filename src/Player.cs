using UnityEngine;

/// <summary>
/// The doomwheel. While input is allowed, it rolls along x at its current velocity, which rises
/// from MinVelocity toward MaxVelocity by Acceleration per second; Reset brings it back to
/// MinVelocity. Dying is done by parts of the game not shipped here, so IsDead stays false.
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

    public bool IsDead { get { return false; } }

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
            return;
        }
        _instance = this;
    }

    void Update()
    {
        if ( !allowInput ) return;

        _velocity = Mathf.Clamp(_velocity + Acceleration * Time.deltaTime, MinVelocity, MaxVelocity);

        Vector3 pos = transform.position;
        pos.x += _velocity * Time.deltaTime;
        transform.position = pos;
    }

    public void Reset()
    {
        _velocity = MinVelocity;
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

        ParticleSystem.MainModule main = oDust.main;
        ParticleSystem.MinMaxGradient gradient = main.startColor;
        gradient.colorMin = color;
        gradient.colorMax = color;
        main.startColor = gradient;
    }
}

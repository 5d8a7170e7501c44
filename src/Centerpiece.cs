/*
 * Each frame sets this object's x to the player's x plus XOffset, and spins it about Y by RotSpeed
 * degrees per second while the player is alive.
 */
using UnityEngine;

/**
 * Component for centerpieces
 */
public class Centerpiece : MonoBehaviour
{
    public float XOffset;
    public float RotSpeed = -2.0f;

    void Update()
    {
        Vector3 pos = transform.position;
        pos.x = Player.GetInstance().transform.position.x + XOffset;
        transform.position = pos;

        if ( !Player.GetInstance().IsDead )
        {
            Vector3 euler = transform.rotation.eulerAngles;
            euler.y += RotSpeed * Time.deltaTime;
            transform.rotation = Quaternion.Euler(euler);
        }
    }
}

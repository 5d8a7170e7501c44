/*
 * Sets a rat model's spikes visibility, its shared body and spikes material, and its Animator
 * wheel speed.
 */
using UnityEngine;

public class WheelRat : MonoBehaviour
{
    public Renderer oBody, oSpikes;
    private Animator _animator;

    public WheelRat()
    {
    }

    private void Start()
    {
		_animator = GetComponent<Animator>();
    }

    public void SetSpikes(bool on)
    {
		oSpikes.gameObject.SetActive(on);
    }

	public void SetMaterial(Material mat)
    {
		oBody.material = mat;
		oSpikes.material = mat;
    }

	public void SetSpeed(float velocity)
    {
        // Start must have cached the Animator first; a velocity of 4 gives WheelSpeed 1.
        _animator.SetFloat("WheelSpeed", velocity * 0.25f);
    }
}

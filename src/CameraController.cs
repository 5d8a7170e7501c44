/*
 * Moves the camera in LateUpdate relative to a Player, using a small state machine. In FOLLOW it
 * eases toward an offset chosen by aspect ratio and blended by the player's speed.
 * PlayIntroSequence hands the transform to a CamSequence, and when that sequence stops the camera
 * blends back to the follow pose over TransitionTime. CameraShake arms a vertical noise shake that
 * is added after the pose is set. Reset, called from Start and SetTarget, picks the aspect bucket
 * and the fixed follow rotation.
 */
using UnityEngine;

/**
 * Camera Controller handles how the camera follows the main character
 **/
public class CameraController : MonoBehaviour
{
    public Player oDoomwheel;

    [Tooltip("The camera offset for different aspect ratios.")]
    public Vector3[] oOffsets;

    [Tooltip("The camera rotation for different aspect ratios.")]
    public Vector3[] oRotations;

    private const float SmoothTime = 0.05f;
    private const float TransitionTime = 0.5f;
    private float _transitionStart;
    public Vector3[] oBoostOffsets;
    private Vector3 _zoomVelocity;
    private Quaternion _rotation;

    private float _shakeEndTime;
    private float _shakeStartTime;
    private float _shakeMagnitude;
    private float _shakeRandomStart;
    private const float _maxShake = 0.15f;

    private OffsetType _offsetType;
    enum OffsetType
    {
        SIXTEEN_BY_NINE,
        SIXTEEN_BY_TEN,
        FOUR_BY_THREE,
        COUNT,
    }

    public float BottomEdge = -5.0f;

    [Tooltip("The speed at which to rotate the skybox.")]
    public float SkyboxSpeed = 1.0f;

    // Intro curves
    [Tooltip("The camera sequence to play when starting a level.")]
    public CamSequence oSequenceIntro;

    public enum State
    {
        FOLLOW,
        SEQUENCE,
        TRANSITIONTOFOLLOW,
    }
    public State _state;
    public State state { get { return _state; } }

    void Start()
    {
        Reset();
    }

    private void OnDestroy()
    {
        DebugLog("CameraController is destroyed!");
    }

    void Reset()
    {
        _zoomVelocity = Vector3.zero;
        _state = State.FOLLOW;
        _offsetType = OffsetType.FOUR_BY_THREE;
        // Example: aspect 1.33 stays FOUR_BY_THREE, 1.6 becomes SIXTEEN_BY_TEN, and 1.78 passes
        // both checks and ends as SIXTEEN_BY_NINE.
        if ( Device.aspectRatio >= 1.5f ) _offsetType = OffsetType.SIXTEEN_BY_TEN;
        if ( Device.aspectRatio >= 1.65f ) _offsetType = OffsetType.SIXTEEN_BY_NINE;

        _rotation = Quaternion.Euler( oRotations[(int)_offsetType] );
    }

    public void SetTarget(Player target)
    {
        oDoomwheel = target;
        Reset();
    }

	void LateUpdate()
	{
        // update skybox rotation
        Skybox skybox = GetComponent<Skybox>();
        // The skybox angle comes from Time.time, so skipping this while the player is dead freezes
        // the sky at its last angle.
        if ( skybox != null && skybox.material != null && oDoomwheel != null && !oDoomwheel.IsDead )
        {
            skybox.material.SetFloat("_Rotation", Time.time * SkyboxSpeed);
        }

        if ( oDoomwheel != null )
        {
            if ( _state == State.FOLLOW )
            {
                // stick to the doomwheel
                this.transform.position = GetFollowPos();
                this.transform.rotation = _rotation;
            }
            else if ( _state == State.SEQUENCE )
            {
                // In SEQUENCE the CamSequence's own Update moves the camera; this branch only
                // waits for it to finish.
                if ( !oSequenceIntro.IsPlaying )
                {
                    DebugLog("Current sequence is no longer playing, transition to follow!");
                    _state = State.TRANSITIONTOFOLLOW;
                    _transitionStart = Time.time;
                }
                else
                {
                    DebugLog("Current sequence is playing!");
                }
            }
            else if ( _state == State.TRANSITIONTOFOLLOW )
            {
                if ( Time.time >= _transitionStart + TransitionTime )
                {
                    DebugLog("Switch to follow!");
                    _state = State.FOLLOW;
                }
                else
                {
                    DebugLog("Transitioning to follow!");
                    // t runs from 0 to 1 over TransitionTime; 0.25 s into a 0.5 s transition gives
                    // t = 0.5, halfway between the two poses.
                    float t = (Time.time - _transitionStart) / TransitionTime;

                    // The start pose is the sequence's final keyed pose, recomputed each frame
                    // around the player's current position so the blend follows the moving player.
                    Vector3 fromPos = oSequenceIntro.GetPosAtTime( oSequenceIntro.MaxTime ) + oDoomwheel.transform.position;
                    Vector3 toPos   = GetFollowPos();

                    Quaternion fromRot = oSequenceIntro.GetRotAtTime( oSequenceIntro.MaxTime );
                    Quaternion toRot = _rotation;

                    this.transform.position = Vector3.Lerp(fromPos,toPos,t);
                    this.transform.rotation = Quaternion.Slerp(fromRot,toRot,t);
                }
            }

            // The shake runs last so it offsets whatever pose was just set, and it is skipped
            // while the game is paused at timeScale 0.
            if ( Time.timeScale > 0.0f && Time.time < _shakeEndTime )
            {
                ApplyShake();
            }
        }
	}

    private Vector3 GetFollowPos()
    {
        Vector3 zoomOffset = oOffsets[(int)_offsetType];
        Vector3 boostOffset = oBoostOffsets[(int)_offsetType];
        // Normalised speed. Example: with Min 10, Max 30 and velocity 20, t = 0.5, which puts the
        // target offset halfway between the zoom and boost offsets; Vector3.Lerp clamps t to 0..1.
        float t = (oDoomwheel.GetCurrentVelocity() - oDoomwheel.MinVelocity) / (oDoomwheel.MaxVelocity - oDoomwheel.MinVelocity);
        Vector3 lerpOffset = Vector3.Lerp(zoomOffset, boostOffset, t);

        // Smoothing the offset from the player, not the absolute position, lets the camera keep
        // pace with the player while only the zoom change eases in; _zoomVelocity holds
        // SmoothDamp's state and Reset zeroes it.
        Vector3 lastOffset = this.transform.position - oDoomwheel.gameObject.transform.position;
        Vector3 offset = Vector3.SmoothDamp(lastOffset,lerpOffset,ref _zoomVelocity, SmoothTime);

        // position the camera
        Vector3 camPos = oDoomwheel.gameObject.transform.position + offset;
        // Keeps the camera at least 4 units high, whatever the offset.
        camPos.y = Mathf.Max(camPos.y, 4.0f);

        return camPos;
    }

    public void PlayIntroSequence()
    {
        DebugLog("PlayIntroSequence!");

        _state = State.SEQUENCE;
        // The sequence positions the camera relative to the player's visuals and writes straight
        // to this transform.
        oSequenceIntro.oTarget = oDoomwheel.oVisuals.transform;
        oSequenceIntro.oCamera = this.transform;
        oSequenceIntro.PlaySequence();
    }
    public bool IsIntroPlaying()
    {
        return ( _state == State.SEQUENCE && oSequenceIntro.IsPlaying );
    }

    private void ApplyShake()
    {
        const float noiseFrequency = 1.0f;
        float noiseWave;

        Vector3 originalCamPos = this.transform.position;
        float t = (Time.time - _shakeStartTime);
        float tNorm = t / (_shakeEndTime - _shakeStartTime);
        // Full strength for the first half of the shake, then a linear fade to zero; for example
        // tNorm 0.75 gives falloff 0.5.
        float falloff = 1.0f - Mathf.Clamp(tNorm*2.0f-1.0f,0.0f,1.0f);
        float noiseOffset = _shakeRandomStart + noiseFrequency * tNorm;

        // PerlinNoise returns about 0..1, which is remapped to about -1..1; the random start picks
        // a different slice of noise for each shake.
        noiseWave = (Mathf.PerlinNoise(0, noiseOffset) * 2.0f - 1.0f);
        noiseWave *= _shakeMagnitude * falloff;
        // Caps the displacement at ±0.15, however much magnitude has built up.
        if ( Mathf.Abs(noiseWave) > _maxShake )
            noiseWave = Mathf.Sign(noiseWave) * _maxShake;

        float newX = 0.0f;
        float newY = noiseWave;
        float newZ = 0.0f;
        Vector3 posVariation = new Vector3( newX, newY, newZ );
        this.transform.position = originalCamPos + posVariation;
    }

    public void CameraShake(float duration, float magnitude)
    {
        // A new call after the last shake has ended starts fresh. A call during a shake restarts
        // the timer and adds half the new magnitude, so 0.2 followed by 0.2 gives 0.3.
        if ( Time.time > _shakeEndTime )
        {
            _shakeStartTime = Time.time;
            _shakeEndTime = Time.time+duration;
            _shakeMagnitude = magnitude;
            _shakeRandomStart = UnityEngine.Random.Range(-1000.0f,1000.0f);
        }
        else
        {
            _shakeStartTime = Time.time;
            _shakeMagnitude += magnitude*0.5f;
            _shakeEndTime = Time.time+duration;
            _shakeRandomStart = UnityEngine.Random.Range(-1000.0f,1000.0f);
        }
    }

    private void DebugLog(string message)
    {
    }
}

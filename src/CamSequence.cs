using UnityEngine;

/**
 * A camera sequence, which includes:
 *  how long the sequence is
 *  curves for the position and orientation 
 *  transforms for the subject and the camera
 *  
 * USAGE:
 * add the sequence to a camera
 * give the camera any transforms it needs
 * call Play()
 **/
public class CamSequence : MonoBehaviour
{
    public AnimationCurve xPos;
    public AnimationCurve yPos;
    public AnimationCurve zPos;

    public AnimationCurve xRot;
    public AnimationCurve yRot;
    public AnimationCurve zRot;

    public Transform oTarget;
    public Transform oCamera;

    private float _time;
    private bool _playing;
    private float _maxTime;

    public float TimeScale = 1.0f;

    public float MaxTime { get { return _maxTime; } }
    public bool IsPlaying { get { return _playing; } }

    /// <summary>
    /// Sequence length comes only from the position curves, so rotation keys later than the last
    /// position key are never reached.
    /// </summary>
    void Awake()
    {
        DebugLog("Awaken cam sequence");
        _playing = false;
        _time = 0.0f;

        // calculate the total time of the sequence: max of all the key times
        _maxTime = 0.0f;
        // An empty curve is skipped; with all three empty, the length stays 0 and a sequence ends
        // after one frame.
        if ( xPos.keys.Length > 0 ) _maxTime = Mathf.Max(xPos.keys[xPos.keys.Length-1].time, _maxTime);
        if ( yPos.keys.Length > 0 ) _maxTime = Mathf.Max(yPos.keys[yPos.keys.Length-1].time, _maxTime);
        if ( zPos.keys.Length > 0 ) _maxTime = Mathf.Max(zPos.keys[zPos.keys.Length-1].time, _maxTime);
    }

    private void OnDestroy()
    {
        DebugLog("CamSequence is destroyed!");
    }

    void Update()
    {
        if ( _playing )
        {
            // center the target position
            Vector3 centerPos = (oTarget == null) ? Vector3.zero : oTarget.transform.position;

            // get the current position and store it on the camera
            Vector3 newPos = GetPosAtTime(_time);
            // Curve positions are offsets from the target, or world positions when there is no
            // target.
            oCamera.transform.position = newPos + centerPos;

            // get the current orientation and store it on the camera
            Quaternion newRot = GetRotAtTime(_time);
            oCamera.transform.rotation = newRot;

            // update the sequence time
            _time += (Time.deltaTime * TimeScale);
            // The final frame may sample past the last key; Evaluate clamps to it under the
            // default wrap mode.
            if ( _time >= _maxTime )
            {
                _playing = false;
                DebugLog("End the sequence!");
            }
        }
        else
        {
            DebugLog("Sequence is not playing");
        }
    }

    public void PlaySequence()
    {
        DebugLog("Play camera sequence");
        _time = 0;
        _playing = true;
    }

    // Calculate the camera position based on the current time
    public Vector3 GetPosAtTime(float t)
    {
        return new Vector3( xPos.Evaluate(t), yPos.Evaluate(t), zPos.Evaluate(t) );
    }

    public Quaternion GetRotAtTime(float t)
    {
        return Quaternion.Euler( xRot.Evaluate(t), yRot.Evaluate(t), zRot.Evaluate(t) );
    }

    private void DebugLog(string message)
    {
    }

}

/*
 * Plays this object's AudioSource one second after the object starts.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour {
    private void Start() {
        AudioSource aud = GetComponent<AudioSource>();
        aud.PlayDelayed(1f);
    }
    private void Update() {
    }
}

// Stand-ins for Unity's AudioSource and AudioClip: no sound, only the playing state (a delayed play starts once its delay has passed).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        private bool _started;
        private bool _paused;
        private float _startTime;

        public bool isPlaying { get { return _started && !_paused && Time.unscaledTime >= _startTime; } }

        public void PlayDelayed(float delay)
        {
            _started = true;
            _paused = false;
            _startTime = Time.unscaledTime + delay;
        }

        public void Pause() { _paused = true; }

        public void UnPause() { _paused = false; }
    }
}

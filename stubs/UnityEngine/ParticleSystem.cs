// Stand-in for Unity's ParticleSystem: emits nothing; its main module's start colour is kept, and a module copy writes through to its system.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private MinMaxGradient _startColor;

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
        }
    }
}

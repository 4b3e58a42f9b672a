// Stand-in for UnityEngine.ParticleSystem, which keeps state and simulates no particles: playing
// state and the modules the game sets (main, emission, shape, velocityOverLifetime,
// textureSheetAnimation) as structs that write through to their system, and MinMaxCurve.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Curve modes and stop behaviors mirror Unity's enums. The system below keeps settings and a
    /// playing flag but no particles, so StopEmitting and StopEmittingAndClear end play alike, and
    /// a non-looping system stops on a timer rather than, as in Unity, when its last particle dies.
    /// </summary>
    public enum ParticleSystemCurveMode
    {
        Constant, Curve, TwoCurves, TwoConstants
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear, StopEmitting
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this() => (mode, constantMax) = (ParticleSystemCurveMode.Constant, constant);
            public MinMaxCurve(float min, float max) : this() => (mode, constantMin, constantMax) = (ParticleSystemCurveMode.TwoConstants, min, max);
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() => (mode, curveMultiplier, this.curve) = (ParticleSystemCurveMode.Curve, multiplier, curve);

            [field: SerializeField] public ParticleSystemCurveMode mode { get; set; }
            [field: SerializeField] public float constantMin { get; set; }
            [field: SerializeField] public float constantMax { get; set; }
            [field: SerializeField] public float curveMultiplier { get; set; }
            [field: SerializeField] public AnimationCurve curve { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }

            // What the modules' "...Multiplier" properties read and write: the constant(s) in constant modes.
            internal float Multiplier => mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants ? constantMax : curveMultiplier;

            internal MinMaxCurve WithMultiplier(float value)
            {
                MinMaxCurve c = this;
                if (mode == ParticleSystemCurveMode.TwoConstants)
                    c.constantMin = constantMax != 0f ? constantMin * value / constantMax : value;
                if (mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants)
                    c.constantMax = value;
                else
                    c.curveMultiplier = value;
                return c;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        internal sealed class Data
        {
            public float duration = 5f;
            public bool loop = true, playOnAwake = true, emission = true, velocity, sheet;
            public MinMaxGradient startColor = Color.white;
            public MinMaxCurve startLifetime = 5f, rateOverTime = 10f, velocityX, velocityY, frameOverTime = new MinMaxCurve(1f, AnimationCurve.Linear(0f, 0f, 1f, 1f));
            public float radius = 1f;
            public Vector3 shapeScale = Vector3.one;
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) => this.color = color;
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            private readonly Data d;
            internal MainModule(Data d) => this.d = d;
            public float duration { get => d.duration; set => d.duration = value; }
            public bool loop { get => d.loop; set => d.loop = value; }
            public bool playOnAwake { get => d.playOnAwake; set => d.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => d.startLifetime; set => d.startLifetime = value; }
            public MinMaxGradient startColor { get => d.startColor; set => d.startColor = value; }
            public float startLifetimeMultiplier { get => d.startLifetime.Multiplier; set => d.startLifetime = d.startLifetime.WithMultiplier(value); }
        }

        public struct EmissionModule
        {
            private readonly Data d;
            internal EmissionModule(Data d) => this.d = d;
            public bool enabled { get => d.emission; set => d.emission = value; }
            public MinMaxCurve rateOverTime { get => d.rateOverTime; set => d.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => d.rateOverTime.Multiplier; set => d.rateOverTime = d.rateOverTime.WithMultiplier(value); }
        }

        public struct ShapeModule
        {
            private readonly Data d;
            internal ShapeModule(Data d) => this.d = d;
            public float radius { get => d.radius; set => d.radius = value; }
            public Vector3 scale { get => d.shapeScale; set => d.shapeScale = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly Data d;
            internal VelocityOverLifetimeModule(Data d) => this.d = d;
            public bool enabled { get => d.velocity; set => d.velocity = value; }
            public MinMaxCurve x { get => d.velocityX; set => d.velocityX = value; }
            public MinMaxCurve y { get => d.velocityY; set => d.velocityY = value; }
            public float xMultiplier { get => d.velocityX.Multiplier; set => d.velocityX = d.velocityX.WithMultiplier(value); }
            public float yMultiplier { get => d.velocityY.Multiplier; set => d.velocityY = d.velocityY.WithMultiplier(value); }
        }

        public struct TextureSheetAnimationModule
        {
            private readonly Data d;
            internal TextureSheetAnimationModule(Data d) => this.d = d;
            public bool enabled { get => d.sheet; set => d.sheet = value; }
            public MinMaxCurve frameOverTime { get => d.frameOverTime; set => d.frameOverTime = value; }
        }

        [SerializeField] private Data m_Data = new Data();
        private bool playing;
        private float elapsed;
        public MainModule main => new MainModule(m_Data);
        public EmissionModule emission => new EmissionModule(m_Data);
        public ShapeModule shape => new ShapeModule(m_Data);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(m_Data);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(m_Data);
        public bool isPlaying => playing;
        public bool isStopped => !playing;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                if (!ps.playing)
                    (ps.playing, ps.elapsed) = (true, 0f);
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // The stopBehavior argument is ignored, where Unity clears live particles for
            // StopEmittingAndClear and lets them finish for StopEmitting.
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
                ps.playing = false;
        }

        internal override bool Ticks => true;

        internal override void EnableInternal()
        {
            if (m_Data.playOnAwake)
                Play(false);
        }

        internal override void DisableInternal() => playing = false;

        // A system that does not loop stops after its duration and its particles' lifetime.
        internal override void Tick(float deltaTime)
        {
            elapsed += deltaTime;
            // Only constantMax is read, so in curve modes the stop time ignores the lifetime
            // curve. With duration 5 and a constant lifetime of 5, a non-looping system stops once
            // elapsed reaches 10.
            if (playing && !m_Data.loop && elapsed >= m_Data.duration + m_Data.startLifetime.constantMax)
                playing = false;
        }
    }
}

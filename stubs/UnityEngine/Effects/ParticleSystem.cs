// Stand-in for Unity's ParticleSystem: module settings kept (modules are views that write through, as in Unity); play state,
// time and a particle count (emitted at the rate, living startLifetime) advance in AnimationWorld.Update. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemShapeType
    {
        Sphere = 0, SphereShell = 1, Hemisphere = 2, HemisphereShell = 3, Cone = 4, Box = 5, Mesh = 6, ConeShell = 7, ConeVolume = 8,
        ConeVolumeShell = 9, Circle = 10, CircleEdge = 11, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float minParticleSize { get; set; }
        public Mesh mesh { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            // As in Unity, the constant and the curve multiplier are one value.
            float scalar, minScalar;
            public ParticleSystemCurveMode mode { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public MinMaxCurve(float constant) : this() { scalar = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; minScalar = min; scalar = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; scalar = multiplier; curveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { mode = ParticleSystemCurveMode.TwoCurves; scalar = multiplier; curveMin = min; curveMax = max; }
            public float constant { get { return scalar; } set { scalar = value; } }
            public float constantMax { get { return scalar; } set { scalar = value; } }
            public float constantMin { get { return minScalar; } set { minScalar = value; } }
            public float curveMultiplier { get { return scalar; } set { scalar = value; } }
            public AnimationCurve curve { get { return curveMax; } set { curveMax = value; } }
            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(minScalar, scalar, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curveMax != null ? curveMax.Evaluate(time) * scalar : scalar;
                    case ParticleSystemCurveMode.TwoCurves:
                        return Mathf.Lerp(curveMin != null ? curveMin.Evaluate(time) : 0f, curveMax != null ? curveMax.Evaluate(time) : 0f, lerpFactor) * scalar;
                    default: return scalar;
                }
            }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public Color color { get { return colorMax; } set { colorMax = value; } }
            public Gradient gradient { get { return gradientMax; } set { gradientMax = value; } }
            public MinMaxGradient(Color color) : this() { colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public Color Evaluate(float time) { return Evaluate(time, 1f); }
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient: return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                    case ParticleSystemGradientMode.TwoGradients:
                        return Color.Lerp(gradientMin != null ? gradientMin.Evaluate(time) : Color.white, gradientMax != null ? gradientMax.Evaluate(time) : Color.white, lerpFactor);
                    default: return colorMax;
                }
            }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        // A struct, so that Instantiate's field copy gives the clone its own settings.
        struct Settings
        {
            public Settings() { }
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, prewarm, playOnAwake = true, emissionEnabled = true, shapeEnabled = true;
            public MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, gravityModifier = 0f;
            public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f, angle = 25f, arc = 360f, length = 5f;
            public Vector3 box = Vector3.one, scale = Vector3.one, position, rotation;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public float duration { get { return ps.settings.duration; } set { ps.settings.duration = value; } }
            public bool loop { get { return ps.settings.loop; } set { ps.settings.loop = value; } }
            public bool prewarm { get { return ps.settings.prewarm; } set { ps.settings.prewarm = value; } }
            public bool playOnAwake { get { return ps.settings.playOnAwake; } set { ps.settings.playOnAwake = value; } }
            public MinMaxCurve startDelay { get { return ps.settings.startDelay; } set { ps.settings.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return ps.settings.startLifetime; } set { ps.settings.startLifetime = value; } }
            public float startLifetimeMultiplier { get { return ps.settings.startLifetime.curveMultiplier; } set { ps.settings.startLifetime.curveMultiplier = value; } }
            public MinMaxCurve startSpeed { get { return ps.settings.startSpeed; } set { ps.settings.startSpeed = value; } }
            public float startSpeedMultiplier { get { return ps.settings.startSpeed.curveMultiplier; } set { ps.settings.startSpeed.curveMultiplier = value; } }
            public MinMaxCurve startSize { get { return ps.settings.startSize; } set { ps.settings.startSize = value; } }
            public float startSizeMultiplier { get { return ps.settings.startSize.curveMultiplier; } set { ps.settings.startSize.curveMultiplier = value; } }
            public MinMaxCurve startRotation { get { return ps.settings.startRotation; } set { ps.settings.startRotation = value; } }
            public MinMaxGradient startColor { get { return ps.settings.startColor; } set { ps.settings.startColor = value; } }
            public MinMaxCurve gravityModifier { get { return ps.settings.gravityModifier; } set { ps.settings.gravityModifier = value; } }
            public float simulationSpeed { get { return ps.settings.simulationSpeed; } set { ps.settings.simulationSpeed = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.settings.simulationSpace; } set { ps.settings.simulationSpace = value; } }
            public int maxParticles { get { return ps.settings.maxParticles; } set { ps.settings.maxParticles = Mathf.Max(0, value); } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem p) { ps = p; }
            public bool enabled { get { return ps.settings.emissionEnabled; } set { ps.settings.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.settings.rateOverTime; } set { ps.settings.rateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return ps.settings.rateOverTime.curveMultiplier; } set { ps.settings.rateOverTime.curveMultiplier = value; } }
            public MinMaxCurve rateOverDistance { get { return ps.settings.rateOverDistance; } set { ps.settings.rateOverDistance = value; } }
            public float rateOverDistanceMultiplier { get { return ps.settings.rateOverDistance.curveMultiplier; } set { ps.settings.rateOverDistance.curveMultiplier = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem p) { ps = p; }
            public bool enabled { get { return ps.settings.shapeEnabled; } set { ps.settings.shapeEnabled = value; } }
            public ParticleSystemShapeType shapeType { get { return ps.settings.shapeType; } set { ps.settings.shapeType = value; } }
            public float radius { get { return ps.settings.radius; } set { ps.settings.radius = value; } }
            public float angle { get { return ps.settings.angle; } set { ps.settings.angle = value; } }
            public float arc { get { return ps.settings.arc; } set { ps.settings.arc = value; } }
            public float length { get { return ps.settings.length; } set { ps.settings.length = value; } }
            public Vector3 box { get { return ps.settings.box; } set { ps.settings.box = value; } }
            public Vector3 scale { get { return ps.settings.scale; } set { ps.settings.scale = value; } }
            public Vector3 position { get { return ps.settings.position; } set { ps.settings.position = value; } }
            public Vector3 rotation { get { return ps.settings.rotation; } set { ps.settings.rotation = value; } }
        }

        Settings settings = new Settings();
        readonly Queue<float> deaths = new Queue<float>();
        float clock, pending;
        bool playing, paused;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public float time { get; set; }
        public bool isPlaying { get { return playing && !paused; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing && !paused && deaths.Count == 0; } }
        public bool isEmitting { get { return isPlaying && settings.emissionEnabled && (settings.loop || time < settings.duration); } }
        public int particleCount { get { return deaths.Count; } }
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        // Pre-2017 members, mapped onto the modules as Unity does.
        public bool enableEmission { get { return settings.emissionEnabled; } set { settings.emissionEnabled = value; } }
        public float emissionRate { get { return settings.rateOverTime.constant; } set { settings.rateOverTime.constant = value; } }
        public Color startColor { get { return settings.startColor.color; } set { settings.startColor.color = value; } }
        public float startSize { get { return settings.startSize.constant; } set { settings.startSize.constant = value; } }
        public float startSpeed { get { return settings.startSpeed.constant; } set { settings.startSpeed.constant = value; } }
        public float startLifetime { get { return settings.startLifetime.constant; } set { settings.startLifetime.constant = value; } }
        public float startDelay { get { return settings.startDelay.constant; } set { settings.startDelay.constant = value; } }
        public float startRotation { get { return settings.startRotation.constant; } set { settings.startRotation.constant = value; } }
        public float gravityModifier { get { return settings.gravityModifier.constant; } set { settings.gravityModifier.constant = value; } }
        public bool loop { get { return settings.loop; } set { settings.loop = value; } }
        public bool playOnAwake { get { return settings.playOnAwake; } set { settings.playOnAwake = value; } }
        public float playbackSpeed { get { return settings.simulationSpeed; } set { settings.simulationSpeed = value; } }
        public float duration { get { return settings.duration; } }
        public int maxParticles { get { return settings.maxParticles; } set { settings.maxParticles = Mathf.Max(0, value); } }
        public ParticleSystemSimulationSpace simulationSpace { get { return settings.simulationSpace; } set { settings.simulationSpace = value; } }

        IEnumerable<ParticleSystem> Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var p in Family(withChildren))
            {
                if (!p.playing) p.time = 0f;
                p.playing = true; p.paused = false;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Family(withChildren))
            {
                p.playing = p.paused = false; p.time = 0f; p.pending = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.deaths.Clear();
            }
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var p in Family(withChildren)) if (p.playing) p.paused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) p.deaths.Clear(); }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { foreach (var p in Family(withChildren)) if (p.playing || p.deaths.Count > 0) return true; return false; }
        public void Emit(int count)
        {
            float life = settings.startLifetime.Evaluate(0f);
            for (int i = 0; i < count && deaths.Count < settings.maxParticles; i++) deaths.Enqueue(clock + life);
        }
        internal void Step(float dt)
        {
            if (paused || !gameObject.activeInHierarchy) return;
            Advance(dt);
        }
        void Advance(float dt)
        {
            dt *= settings.simulationSpeed;
            clock += dt;
            while (deaths.Count > 0 && deaths.Peek() <= clock) deaths.Dequeue();
            if (!playing && !paused) return;
            if (isEmitting)
            {
                pending += settings.rateOverTime.Evaluate(settings.duration > 0f ? time / settings.duration : 0f) * dt;
                int n = (int)pending;
                pending -= n;
                Emit(n);
            }
            time += dt;
            if (time >= settings.duration)
            {
                if (settings.loop && settings.duration > 0f) time %= settings.duration;
                else { time = settings.duration; if (deaths.Count == 0 && !paused) playing = false; }
            }
        }
    }

    // Legacy particles (removed in Unity 2018), used by the old Environment Gator clouds.
    public struct Particle
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
        public float energy { get; set; }
        public float startEnergy { get; set; }
        public float size { get; set; }
        public float rotation { get; set; }
        public float angularVelocity { get; set; }
        public Color color { get; set; }
    }

    public class ParticleEmitter : Component
    {
        Particle[] list = new Particle[0];
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public bool useWorldSpace { get; set; } = true;
        public Vector3 worldVelocity { get; set; }
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }
        public Particle[] particles { get { return (Particle[])list.Clone(); } set { list = value == null ? new Particle[0] : (Particle[])value.Clone(); } }
        public int particleCount { get { return list.Length; } }
        public void ClearParticles() { list = new Particle[0]; }
        public void Emit() { Emit((int)Random.Range(minEmission, maxEmission)); }
        public void Emit(int count)
        {
            var l = new List<Particle>(list);
            for (int i = 0; i < count; i++)
            {
                float e = Random.Range(minEnergy, maxEnergy);
                l.Add(new Particle { position = transform.position, velocity = worldVelocity + transform.TransformDirection(localVelocity), size = Random.Range(minSize, maxSize), energy = e, startEnergy = e, color = Color.white });
            }
            list = l.ToArray();
        }
    }

    public class ParticleRenderer : Renderer
    {
        public int uvAnimationXTile { get; set; } = 1;
        public int uvAnimationYTile { get; set; } = 1;
        public float uvAnimationCycles { get; set; } = 1f;
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float maxParticleSize { get; set; } = 0.25f;
    }

    public enum WindZoneMode { Directional = 0, Spherical = 1 }

    // Properties, not fields: the game sets them through Type.InvokeMember("set_radius", ...).
    public class WindZone : Component
    {
        public WindZoneMode mode { get; set; }
        public float radius { get; set; } = 20f;
        public float windMain { get; set; } = 1f;
        public float windTurbulence { get; set; } = 1f;
        public float windPulseMagnitude { get; set; } = 0.5f;
        public float windPulseFrequency { get; set; } = 0.01f;
    }
}

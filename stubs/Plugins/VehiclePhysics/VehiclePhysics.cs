// Stand-in for Vehicle Physics Pro (the project's modified copy): the data bus, settings and wheel states, with a plain drive model instead of VPP's dynamics.
using System;
using UnityEngine;

namespace VehiclePhysics
{
    public class Channel { public const int Input = 0, Vehicle = 1, Settings = 2; }

    public class InputData
    {
        public const int Steer = 0, Throttle = 1, Brake = 2, Handbrake = 3, Clutch = 4, ManualGear = 5, AutomaticGear = 6, GearShift = 7,
            Retarder = 8, Key = 9;
    }

    // Values are scaled by 1000 (speed m/s, rpm, load 0..1). Index 8 holds the throttle position (the project reads it as "Throttle").
    public class VehicleData
    {
        public const int Speed = 0, EngineRpm = 1, EngineStalled = 2, EngineWorking = 3, EngineStarting = 4, EngineLimiter = 5, EngineLoad = 6,
            EngineTorque = 7, EnginePower = 8, EngineFuelRate = 9, ClutchLock = 10, GearboxGear = 11, GearboxMode = 12, GearboxShifting = 13;
    }

    public class DataBus
    {
        private readonly int[][] m_Channels = { new int[16], new int[16], new int[16] };
        public int[] Get(int channel) => m_Channels[channel];
        public int Get(int channel, int index) => m_Channels[channel][index];
        public void Set(int channel, int index, int value) => m_Channels[channel][index] = value;
    }

    public class Engine { [Serializable] public class Settings { public float idleRpm = 600f, peakRpm = 5000f, maxRpm = 6000f, idleRpmTorque = 150f, peakRpmTorque = 250f; } }
    public class Gearbox
    {
        public enum Type { Manual, Automatic }
        [Serializable] public class Settings
        {
            public Type type = Type.Automatic;
            public float[] forwardGearRatios = { 4.2f, 2.5f, 1.6f, 1.2f, 1f };
            public float[] reverseGearRatios = { 4f };
            public float auto2ndGearMinSpeed = 5f;
        }
    }
    public class Steering { [Serializable] public class Settings { public float maxSteerAngle = 35f; } }
    public class Differential
    {
        public enum Type { Open, Locked, Viscous, ClutchPack, TorqueBias }
        [Serializable] public class Settings { public Type type = Type.Open; }
    }
    public class TireFriction
    {
        [Serializable] public class Settings { public float B = 10f, C = 1.9f, D = 1f, E = 0.97f; }
        public Settings settings = new Settings();
    }

    [Serializable]
    public class GroundMaterial
    {
        public PhysicMaterial physicMaterial;
        public float grip = 1f;
        public float drag;
        public VPGroundMarksRenderer marksRenderer;
        public VPGroundParticleEmitter particleEmitter;
    }

    public abstract class VehicleBase : MonoBehaviour
    {
        public class Channel : VehiclePhysics.Channel { }

        public class WheelState
        {
            public int index;
            public VPWheelCollider wheelCol;
            public bool grounded;
            public RaycastHit hit;
            public float suspensionCompression;
            public float combinedTireSlip;
            public float angularVelocity;
            public float steerAngle;
            public GroundMaterial groundMaterial;
            // Added by the project: the wheel's velocity from a translation the game applies itself.
            public Vector3 wheelVelocityFromTranslation;
        }

        private WheelState[] m_Wheels;
        private float[] m_ForcedBrake;
        public DataBus data { get; } = new DataBus();

        // The wheels are the VPWheelColliders below the vehicle, in hierarchy order.
        public WheelState[] wheelState
        {
            get
            {
                if (m_Wheels != null && m_Wheels.Length > 0) return m_Wheels;
                var cols = GetComponentsInChildren<VPWheelCollider>(true);
                m_Wheels = new WheelState[cols.Length];
                m_ForcedBrake = new float[cols.Length];
                for (int i = 0; i < cols.Length; i++) cols[i].state = m_Wheels[i] = new WheelState { index = i, wheelCol = cols[i] };
                return m_Wheels;
            }
        }

        // Added by the project: speed in km/h, always positive.
        public float GetVelocity() => Mathf.Abs(data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 3.6f);

        // Added by the project (sic): hold one wheel still with the given brake.
        public void FroceStopWheel(int wheel, float brake)
        {
            var w = wheelState;
            if (wheel < 0 || wheel >= w.Length) return;
            m_ForcedBrake[wheel] = Mathf.Max(brake, 1e-3f);
            w[wheel].angularVelocity = 0f;
        }

        protected virtual float ComputeSpeed(float dt)
        {
            var rb = GetComponent<Rigidbody>();
            return rb ? Vector3.Dot(rb.velocity, transform.forward) : 0f;
        }

        protected virtual float SteerAngle() => 0f;

        protected virtual void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime, speed = ComputeSpeed(dt);
            data.Set(Channel.Vehicle, VehicleData.Speed, (int)(speed * 1000f));
            var wheels = wheelState;
            for (int i = 0; i < wheels.Length; i++)
            {
                var w = wheels[i];
                var col = w.wheelCol;
                if (!col) continue;
                w.steerAngle = col.steerAngle = i < 2 ? SteerAngle() : 0f;
                w.angularVelocity = col.angularVelocity = m_ForcedBrake[i] > 0f ? 0f : speed / Mathf.Max(col.radius, 0.01f);
                col.angularPosition += col.angularVelocity * dt;
                m_ForcedBrake[i] = 0f;
                UpdateGround(w, col);
            }
            var rb = GetComponent<Rigidbody>(); // the suspension of a grounded wheel carries the body
            if (rb && !rb.isKinematic && rb.useGravity && Array.Exists(wheels, w => w.grounded))
            {
                rb.AddForce(-Physics.gravity, ForceMode.Acceleration);
                if (rb.velocity.y < 0f) rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
            }
            foreach (var b in GetComponentsInChildren<VehicleBehaviour>()) if (b.enabled) b.FixedUpdateVehicle();
        }

        protected virtual void Update()
        {
            foreach (var b in GetComponentsInChildren<VehicleBehaviour>()) if (b.enabled) b.UpdateVehicle();
        }

        // A ray down from the wheel's centre, skipping the vehicle's own colliders.
        private void UpdateGround(WheelState w, VPWheelCollider col)
        {
            var t = col.transform;
            float reach = col.radius + col.suspensionDistance;
            w.grounded = false;
            foreach (var h in Physics.RaycastAll(t.position, -t.up, reach))
            {
                if (h.collider == null || h.collider.isTrigger || h.collider.transform.IsChildOf(transform)) continue;
                if (w.grounded && h.distance >= w.hit.distance) continue;
                w.grounded = true;
                w.hit = h;
            }
            col.visualHit = w.hit = w.grounded ? w.hit : default(RaycastHit);
            w.suspensionCompression = w.grounded ? Mathf.Clamp01((reach - w.hit.distance) / Mathf.Max(col.suspensionDistance, 0.01f)) : 0f;
            w.groundMaterial = w.grounded && VPGroundMaterialManager.Instance ? VPGroundMaterialManager.Instance.GetGroundMaterial(w.hit.collider) : null;
        }
    }

    // Plain drive model: the Key input starts (1) or stops (-1) the engine; rpm follows the throttle between idle and max;
    // gears shift with GearShift (+1/-1) or a change of ManualGear; an automatic box takes 1st when throttled in neutral;
    // speed moves toward throttle x top speed of the gear (brake and handbrake pull it to 0) and drives the body's velocity.
    public class VPVehicleController : VehicleBase
    {
        public Transform centerOfMass;
        public Engine.Settings engine = new Engine.Settings();
        public Gearbox.Settings gearbox = new Gearbox.Settings();
        public Steering.Settings steering = new Steering.Settings();
        public Differential.Settings differential = new Differential.Settings();
        public Differential.Settings centerDifferential = new Differential.Settings();
        public TireFriction tireFriction = new TireFriction();
        private const float TopSpeed = 25f;

        private float m_Speed;
        private int m_LastManualGear;

        protected override float SteerAngle() => data.Get(Channel.Input, InputData.Steer) / 10000f * steering.maxSteerAngle;

        // An articulated frame: the front wheels' heading on the body less the rear wheels' (their axles turned by the machine).
        private float AxleYaw()
        {
            float yaw = 0f;
            foreach (var w in wheelState)
                if (w.wheelCol)
                {
                    var f = transform.InverseTransformDirection(w.wheelCol.transform.forward);
                    yaw += (w.index < 2 ? 0.5f : -0.5f) * Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
                }
            return yaw;
        }

        protected override float ComputeSpeed(float dt)
        {
            int[] input = data.Get(Channel.Input), state = data.Get(Channel.Vehicle);
            if (input[InputData.Key] != 0) state[VehicleData.EngineWorking] = input[InputData.Key] > 0 ? 1 : 0;
            bool working = state[VehicleData.EngineWorking] != 0;
            int gear = state[VehicleData.GearboxGear];
            if (input[InputData.GearShift] != 0) { gear += Math.Sign(input[InputData.GearShift]); input[InputData.GearShift] = 0; }
            if (input[InputData.ManualGear] != m_LastManualGear) gear = m_LastManualGear = input[InputData.ManualGear];
            float throttle = Mathf.Clamp01(input[InputData.Throttle] / 10000f);
            float brake = Mathf.Clamp01(Mathf.Max(input[InputData.Brake], input[InputData.Handbrake]) / 10000f);
            if (gearbox.type == Gearbox.Type.Automatic && gear == 0 && throttle > 0f && working) gear = 1;
            gear = Mathf.Clamp(gear, -gearbox.reverseGearRatios.Length, gearbox.forwardGearRatios.Length);
            float rpm = working ? Mathf.Lerp(engine.idleRpm, engine.maxRpm, throttle) : 0f;
            float target = working && gear != 0 && brake == 0f ? Math.Sign(gear) * throttle * TopSpeed * Mathf.Abs(gear) / gearbox.forwardGearRatios.Length : 0f;
            float before = m_Speed;
            m_Speed = Mathf.MoveTowards(m_Speed, target, (2f + 8f * brake) * dt);
            state[VehicleData.GearboxGear] = gear;
            state[VehicleData.EngineRpm] = (int)(rpm * 1000f);
            state[VehicleData.EngineLoad] = working ? (int)(throttle * 1000f) : 0;
            state[VehicleData.EnginePower] = working ? (int)(throttle * 1000f) : 0;
            var rb = GetComponent<Rigidbody>();
            if (rb && !rb.isKinematic && (m_Speed != 0f || before != 0f))
            {
                var v = transform.forward * m_Speed;
                rb.velocity = new Vector3(v.x, rb.velocity.y, v.z);
                float wheelBase = 2.5f;
                rb.angularVelocity = transform.up * (m_Speed * Mathf.Tan((SteerAngle() + AxleYaw()) * Mathf.Deg2Rad) / wheelBase);
            }
            return m_Speed;
        }
    }

    // A towed trailer: its speed is the body's forward velocity.
    public class SimpleTrailerController : VehicleBase
    {
        public float brakeInput;
        private bool[] m_Broken;

        // Added by the project: a broken flag per wheel.
        public bool[] IsBroken
        {
            get
            {
                if (m_Broken == null || m_Broken.Length < wheelState.Length) Array.Resize(ref m_Broken, wheelState.Length);
                return m_Broken;
            }
        }

        // Added by the project (sic): some wheel touches the ground.
        public bool IsGounded => Array.Exists(wheelState, w => w.grounded);
    }

    public class VehicleBehaviour : MonoBehaviour
    {
        private VehicleBase m_Vehicle;
        public VehicleBase vehicle => m_Vehicle ? m_Vehicle : (m_Vehicle = GetComponentInParent<VehicleBase>());
        public virtual void UpdateVehicle() { }
        public virtual void FixedUpdateVehicle() { }
    }

    public class VPWheelCollider : MonoBehaviour
    {
        public float radius = 0.4f;
        public float suspensionDistance = 0.2f;
        public Transform wheelTransform;
        // Added by the project: the wheel's dust particles.
        public ParticleSystem MyParticle;
        public float steerAngle { get; internal set; }
        public float angularVelocity { get; internal set; }
        public float angularPosition { get; internal set; }
        public RaycastHit visualHit { get; internal set; }
        public Transform cachedTransform => transform;

        internal VehicleBase.WheelState state;
        public VehicleBase.WheelState wheelState
        {
            get
            {
                if (state == null) { var v = GetComponentInParent<VehicleBase>(); if (v) { var _ = v.wheelState; } }
                return state ?? (state = new VehicleBase.WheelState { wheelCol = this });
            }
        }

        // Added by the project: take the radius over into the Unity WheelCollider.
        public void UpdateWheelCollider(WheelCollider wheelCollider)
        {
            if (wheelCollider) wheelCollider.radius = radius;
        }
    }

    public class VPGroundMaterialManager : MonoBehaviour
    {
        public static VPGroundMaterialManager Instance { get; private set; }
        public GroundMaterial[] groundMaterials = new GroundMaterial[0];

        private void OnEnable() => Instance = this;
        private void OnDisable() { if (Instance == this) Instance = null; }

        public GroundMaterial GetGroundMaterial(Collider collider)
        {
            var pm = collider ? collider.sharedMaterial : null;
            return Array.Find(groundMaterials, g => g != null && g.physicMaterial == pm);
        }
    }

    public class VPGroundParticleEmitter : MonoBehaviour { }
    public class VPGroundMarksRenderer : MonoBehaviour { }
}

namespace VehiclePhysics.Support { internal static class NamespaceMarker { } }
namespace VPSchema { internal static class NamespaceMarker { } }

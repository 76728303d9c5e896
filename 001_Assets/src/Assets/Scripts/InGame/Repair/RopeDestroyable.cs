/*
 * Watches the sibling CheckAndRepair and breaks the rope once when the item becomes destroyed: it
 * force-unscrews the linked screw, sets isBreak and turns on the Unity particle emission. On later
 * destroyed frames it emits Playground particles from the joint along its forward axis. When the
 * item is not destroyed, emission is turned off. RopeDestroyableRepairParent.CheckRope clears
 * isBreak when the rope is rebuilt.
 */
using GoldDigger;
using ParticlePlayground;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
    [RequireComponent(typeof(CheckAndRepair))]
    public class RopeDestroyable : MonoBehaviour
    {
        public GameObject JointToBreak;
        public RopeWrenchScrewComponent ScrewRopeBreak;
        public bool isBreak;
        public PlaygroundParticlesC ParticlesToEmit;
        public ParticleSystem Particles;
	    public Vector3 JointConnectedAnchor;

        public float ParticlePressure = 1.0f;
	    CheckAndRepair _checkAndRepair;
	
	    void Start ()
	    {
		    _checkAndRepair = GetComponent<CheckAndRepair>();
		    // JointToBreak must carry a HingeJoint, whose connected anchor is stored at start.
		    JointConnectedAnchor = JointToBreak.GetComponent<HingeJoint>().connectedAnchor;
	    }
	
	    void Update ()
	    {
		    // isBreak makes the break run only on the first destroyed frame, and every later
		    // destroyed frame emits particles instead.
		    if (_checkAndRepair.IsDestroyed && !isBreak)
		    {
			    BreakRope();
			    if (Particles != null)
			    {
				    var main = Particles.emission;
				    main.enabled = true;
			    }
		    }
		    else if (_checkAndRepair.IsDestroyed)
		    {
			    EmitParticles(JointToBreak.transform);
		    }
		    else
		    {
			    if (Particles != null)
			    {
				    var main = Particles.emission;
				    main.enabled = false;
			    }
		    }
	    }

        public void BreakRope()
	    {
		    ScrewRopeBreak.ForceUnscrew();
		    isBreak = true;
	    }

        private void EmitParticles(Transform transformParticle)
	    {
		    if (ParticlesToEmit != null)
		    {
			    Vector3 backforward = transformParticle.forward.normalized;

			    // Minimum and maximum are equal, so every particle leaves at forward times
			    // ParticlePressure: a pressure of 2 gives speed 2.
			    ParticlesToEmit.initialVelocityMax = backforward * ParticlePressure;
			    ParticlesToEmit.initialVelocityMin = backforward * ParticlePressure;
			    ParticlesToEmit.scriptedEmissionPosition = transformParticle.position;
			    ParticlesToEmit.Emit();
		    }
	    }
    }
}

/*
 * Hose slot that plays its particle effect while the hose is destroyed or removed, and stops it
 * when a working hose is attached or the hose is repaired, driven by the CheckAndRepair events it
 * subscribes to in Awake.
 */
using UnityEngine;

namespace GoldDigger
{
	public class RepairHolderHydraulicHose : RepairHolder
	{
		public CheckAndRepair MyCheckAndRepair;

		public ParticleSystem Particles;

		public override void Awake()
		{
			base.Awake();
			MyCheckAndRepair.OnDestroyItem += EnableParticles;
			MyCheckAndRepair.OnFixed += OnRepair;
		}

		public void EnableParticles(CheckAndRepair.EDestroyedType type)
		{
			Particles.Play(true);
		}

		public void OnRepair()
		{
			Particles.Stop(true);
		}

		public override void AttachObject(GameObject obj)
		{
			base.AttachObject(obj);
			if (!MyCheckAndRepair.IsDestroyed)
			{
				Particles.Stop(true);
			}
		}

		public override void DetachObject()
		{
			Particles.Play(true);
			base.DetachObject();
		}
	}
}

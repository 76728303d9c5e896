/*
 * Sets a machine's exhaust particle emission each frame from its engine state, speed and RPM. Each
 * ExhaustSystem has an idle stream and optional forward and reverse streams. Start enables
 * particle masking on each one, and Update decides which stream emits. With the engine off, all
 * streams stop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ExhaustSystem
{
	public ParticlePlayground.PlaygroundParticlesC particlesStay;

	public ParticlePlayground.PlaygroundParticlesC particlesMove;

	public ParticlePlayground.PlaygroundParticlesC particlesMoveBack;

	public float VelocityScale;

	public float VelocityScaleMove;

	public float Damping;

	public float DampingMove;

	/// <summary>
	/// The speed that divides idle exhaust from moving exhaust.
	/// </summary>
	public float VehicleSpeed = 1f;

	/// <summary>
	/// The number of idle particles that are never masked, so they stay visible even at idle RPM.
	/// </summary>
	public int MinParticleCountOnStay = 70;
}

[Serializable]
public class ExhaustController : Controller
{
	public List<ExhaustSystem> ExhaustParticles;

	public ExhaustController()
	{
	}

	public override void Start()
	{
		if (!Enabled)
		{
			return;
		}
		foreach (ExhaustSystem exhaustParticle in ExhaustParticles)
		{
			exhaustParticle.particlesStay.applyParticleMask = true;
			if (exhaustParticle.particlesMove != null)
			{
				exhaustParticle.particlesMove.applyParticleMask = true;
			}
			if (exhaustParticle.particlesMoveBack != null)
			{
				exhaustParticle.particlesMoveBack.applyParticleMask = true;
			}
		}
	}

	public override void Update()
	{
		if (!Enabled)
		{
			return;
		}
		foreach (ExhaustSystem exhaustParticle in ExhaustParticles)
		{
			float num = Mathf.Abs(MyMachineController.GetSpeed());
			float num2 = Mathf.InverseLerp(0f, exhaustParticle.VehicleSpeed, num);
			if (MyMachineController.IsEngineStarted)
			{
				exhaustParticle.particlesStay.emit = num < exhaustParticle.VehicleSpeed;
				// Masked count is (1 − rpm²) × (particleCount − MinParticleCountOnStay). With 100
				// particles, a minimum of 70 and rpm 0.5, this is 0.75 × 30 = 22.5, which rounds
				// to 22. At full rpm nothing is masked.
				exhaustParticle.particlesStay.particleMask = Mathf.RoundToInt(Mathf.Clamp01(1f - MyMachineController.GetEngineRPM01() * MyMachineController.GetEngineRPM01()) * (float)(exhaustParticle.particlesStay.particleCount - exhaustParticle.MinParticleCountOnStay));
				// Particle velocity scale rises from 1 at zero rpm to 1.7 at full rpm.
				exhaustParticle.particlesStay.velocityScale = Mathf.Lerp(1f, 1.7f, MyMachineController.GetEngineRPM01());
				// At or above the threshold, the forward stream emits when moving forward and the
				// reverse stream when reversing. Below the threshold, only the idle stream emits.
				if (!MyMachineController.IsReversing() && num >= exhaustParticle.VehicleSpeed)
				{
					if (exhaustParticle.particlesMoveBack != null)
					{
						exhaustParticle.particlesMoveBack.emit = false;
					}
					if (exhaustParticle.particlesMove != null)
					{
						exhaustParticle.particlesMove.emit = true;
					}
				}
				else if (num >= exhaustParticle.VehicleSpeed)
				{
					if (exhaustParticle.particlesMove != null)
					{
						exhaustParticle.particlesMove.emit = false;
					}
					if (exhaustParticle.particlesMoveBack != null)
					{
						exhaustParticle.particlesMoveBack.emit = true;
					}
				}
				else
				{
					if (exhaustParticle.particlesMove != null)
					{
						exhaustParticle.particlesMove.emit = false;
					}
					if (exhaustParticle.particlesMoveBack != null)
					{
						exhaustParticle.particlesMoveBack.emit = false;
					}
				}
				continue;
			}
			exhaustParticle.particlesStay.emit = false;
			if (exhaustParticle.particlesMove != null)
			{
				exhaustParticle.particlesMove.emit = false;
			}
			if (exhaustParticle.particlesMoveBack != null)
			{
				exhaustParticle.particlesMoveBack.emit = false;
			}
		}
	}
}

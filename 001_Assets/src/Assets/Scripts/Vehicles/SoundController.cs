/*
 * Drives FMOD sounds for a vehicle: engine, per-wheel rolling, brake and suspension, a reverse
 * beep and an in-cabin snapshot. Start adds one StudioEventEmitter per configured event path, one
 * per wheel for the wheel sounds, and subscribes the engine start/stop and cabin-state handlers.
 * Update then feeds in engine RPM, fuel and load, plus per-wheel surface, speed, brake and
 * suspension values, and switches playback on and off. Wheel emitters are matched to wheels and to
 * the vehicle controller's wheelState by list index, so every wheel list depends on the order of
 * MyWheelsVP.
 */
using static EnterVehicleController;
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using VehiclePhysics;

namespace GoldDigger
{
	[Serializable]
	public class SoundController : Controller
	{
		[EventRef]
		public string EngineEvent = string.Empty;

		public GameObject EngineSoundSource;

		public StudioEventEmitter EngineEventEmiter;

		public Vector2 EngineAttenuation = Vector2.zero;

		[EventRef]
		public string TyresRoll = string.Empty;

		public Vector2 TyresRollAttenuation = Vector2.zero;

		/// <summary>
		/// Wheel colliders found under the machine, inactive ones included; index i here pairs with
		/// index i of each wheel emitter list and of wheelState.
		/// </summary>
		private List<VPWheelCollider> MyWheelsVP = new List<VPWheelCollider>();

		[EventRef]
		public string Suspension = string.Empty;

		public Vector2 SuspensionAttenuation = Vector2.zero;

		[EventRef]
		public string Brakes = string.Empty;

		public Vector2 BrakesAttenuation = Vector2.zero;

		private List<StudioEventEmitter> MyWheelsEmiters = new List<StudioEventEmitter>();

		private List<StudioEventEmitter> MyWheelsBrakeEmiters = new List<StudioEventEmitter>();

		private List<StudioEventEmitter> MyWheelsSuspensionEmiters = new List<StudioEventEmitter>();

		[EventRef]
		public string VehicleInsideSnapShot = "snapshot:/VehiclesInside";

		public StudioEventEmitter VehicleInsideSnapShotEmiter;

		[EventRef]
		public string ReverseBeep = string.Empty;

		public StudioEventEmitter ReverseBeepEmiter;

		public Vector2 ReverseBeepAttenuation = Vector2.zero;

		private VPVehicleController MyVehicleController;

		public override void Start()
		{
			base.Start();
			this.MyWheelsVP.AddRange(base.MyMachineController.GetComponentsInChildren<VPWheelCollider>(true));
			// Without an assigned source, the engine sound sits on the machine's own object.
			if (this.EngineSoundSource == null)
			{
				this.EngineSoundSource = base.MyMachineController.transform.gameObject;
			}
			// The engine handler is subscribed only when its emitter is created, which is why
			// OnEngineStart can use the emitter without a null check.
			if (!string.IsNullOrEmpty(this.EngineEvent) && this.EngineSoundSource != null)
			{
				this.EngineEventEmiter = this.EngineSoundSource.AddComponent<StudioEventEmitter>();
				this.EngineEventEmiter.SetEvent(this.EngineEvent);
				this.EngineEventEmiter.SetAttenuation(this.EngineAttenuation);
				base.MyMachineController.OnEngineStartStop += this.OnEngineStart;
			}
			if (!string.IsNullOrEmpty(this.VehicleInsideSnapShot))
			{
				this.VehicleInsideSnapShotEmiter = base.MyMachineController.transform.gameObject.AddComponent<StudioEventEmitter>();
				this.VehicleInsideSnapShotEmiter.SetEvent(this.VehicleInsideSnapShot);
				// The same holds for OnStateChange and the snapshot emitter.
				base.MyMachineController.EnterVehicle.OnPlayerStateChange += this.OnStateChange;
			}
			if (!string.IsNullOrEmpty(this.TyresRoll))
			{
				foreach (VPWheelCollider vpwheelCollider in this.MyWheelsVP)
				{
					StudioEventEmitter studioEventEmitter = vpwheelCollider.gameObject.AddComponent<StudioEventEmitter>();
					studioEventEmitter.SetEvent(this.TyresRoll);
					studioEventEmitter.SetAttenuation(this.TyresRollAttenuation);
					this.MyWheelsEmiters.Add(studioEventEmitter);
					// Wheel emitters start at once; Update later stops the rolling ones while the
					// vehicle stands still.
					studioEventEmitter.Play();
				}
			}
			if (!string.IsNullOrEmpty(this.Suspension))
			{
				foreach (VPWheelCollider vpwheelCollider2 in this.MyWheelsVP)
				{
					StudioEventEmitter studioEventEmitter2 = vpwheelCollider2.gameObject.AddComponent<StudioEventEmitter>();
					studioEventEmitter2.SetEvent(this.Suspension);
					studioEventEmitter2.SetAttenuation(this.SuspensionAttenuation);
					this.MyWheelsSuspensionEmiters.Add(studioEventEmitter2);
					studioEventEmitter2.Play();
				}
			}
			if (!string.IsNullOrEmpty(this.Brakes))
			{
				foreach (VPWheelCollider vpwheelCollider3 in this.MyWheelsVP)
				{
					StudioEventEmitter studioEventEmitter3 = vpwheelCollider3.gameObject.AddComponent<StudioEventEmitter>();
					studioEventEmitter3.SetEvent(this.Brakes);
					studioEventEmitter3.SetAttenuation(this.BrakesAttenuation);
					this.MyWheelsBrakeEmiters.Add(studioEventEmitter3);
					studioEventEmitter3.Play();
				}
			}
			if (!string.IsNullOrEmpty(this.ReverseBeep))
			{
				this.ReverseBeepEmiter = base.MyMachineController.transform.gameObject.AddComponent<StudioEventEmitter>();
				this.ReverseBeepEmiter.SetEvent(this.ReverseBeep);
				this.ReverseBeepEmiter.SetAttenuation(this.ReverseBeepAttenuation);
			}
			this.MyVehicleController = base.MyMachineController.GetComponent<VPVehicleController>();
		}

		public void RestartAfterLoad()
		{
			// Pushes the current engine values before Play, so the engine sound resumes right
			// after loading instead of waiting for the next Update.
			if (this.EngineEventEmiter != null)
			{
				this.EngineEventEmiter.SetParameter("RPM", base.MyMachineController.GetEngineRPM01());
				this.EngineEventEmiter.SetParameter("Fuel", base.MyMachineController.Fuel.FuelMaxCapacity);
				this.EngineEventEmiter.SetParameter("Load", base.MyMachineController.GetEngineLoad());
				this.EngineEventEmiter.SetParameter("StopEngine", 0f);
				this.EngineEventEmiter.Play();
			}
		}

		public void OnEngineStart(bool start)
		{
			if (start)
			{
				this.EngineEventEmiter.SetParameter("StopEngine", 0f);
				this.EngineEventEmiter.Play();
				return;
			}
			// On stop, the emitter is not stopped; StopEngine is set to 1.1 and playback
			// continues.
			this.EngineEventEmiter.SetParameter("StopEngine", 1.1f);
		}

		public override void Update()
		{
			base.Update();
			if (this.EngineEventEmiter != null)
			{
				this.EngineEventEmiter.SetParameter("RPM", base.MyMachineController.GetEngineRPM01());
				this.EngineEventEmiter.SetParameter("Fuel", base.MyMachineController.Fuel.FuelMaxCapacity);
				this.EngineEventEmiter.SetParameter("Load", base.MyMachineController.GetEngineLoad());
			}
			// Skipped entirely when no wheel event paths were set.
			if (this.MyWheelsEmiters.Count > 0 || this.MyWheelsBrakeEmiters.Count > 0 || this.MyWheelsSuspensionEmiters.Count > 0)
			{
				float num = Mathf.Abs(base.MyMachineController.GetSpeed());
				for (int i = 0; i < this.MyWheelsEmiters.Count; i++)
				{
					// The physic material name picks the surface: Asphalt, Concrete (as
					// ConcreteBlocks), and any other or missing material counts as gravel. Exactly
					// one of the three parameters is set to 1.
					if (this.MyVehicleController.wheelState[i].groundMaterial != null && this.MyVehicleController.wheelState[i].groundMaterial.physicMaterial != null)
					{
						if (this.MyVehicleController.wheelState[i].groundMaterial.physicMaterial.name == "Asphalt")
						{
							this.MyWheelsEmiters[i].SetParameter("Asphalt", 1f);
							this.MyWheelsEmiters[i].SetParameter("ConcreteBlocks", 0f);
							this.MyWheelsEmiters[i].SetParameter("Gravel", 0f);
						}
						else if (this.MyVehicleController.wheelState[i].groundMaterial.physicMaterial.name == "Concrete")
						{
							this.MyWheelsEmiters[i].SetParameter("Asphalt", 0f);
							this.MyWheelsEmiters[i].SetParameter("ConcreteBlocks", 1f);
							this.MyWheelsEmiters[i].SetParameter("Gravel", 0f);
						}
						else
						{
							this.MyWheelsEmiters[i].SetParameter("Asphalt", 0f);
							this.MyWheelsEmiters[i].SetParameter("ConcreteBlocks", 0f);
							this.MyWheelsEmiters[i].SetParameter("Gravel", 1f);
						}
					}
					else
					{
						this.MyWheelsEmiters[i].SetParameter("Asphalt", 0f);
						this.MyWheelsEmiters[i].SetParameter("ConcreteBlocks", 0f);
						this.MyWheelsEmiters[i].SetParameter("Gravel", 1f);
					}
					// The rolling Speed is the wheel's absolute angular velocity, not the vehicle
					// speed.
					this.MyWheelsEmiters[i].SetParameter("Speed", Mathf.Abs(this.MyWheelsVP[i].angularVelocity));
				}
				// Rolling emitters play above an absolute vehicle speed of 0.1 and stop below it.
				if (num > 0.1f)
				{
					foreach (StudioEventEmitter studioEventEmitter in this.MyWheelsEmiters)
					{
						if (!studioEventEmitter.IsPlaying())
						{
							studioEventEmitter.Play();
						}
					}
				}
				else
				{
					foreach (StudioEventEmitter studioEventEmitter2 in this.MyWheelsEmiters)
					{
						studioEventEmitter2.Stop();
					}
				}
				for (int j = 0; j < this.MyWheelsBrakeEmiters.Count; j++)
				{
					// A brake sound plays only for a wheel that barely turns while the vehicle
					// still moves with the brake or handbrake on. Its Speed is the vehicle speed
					// mapped over 0..25, e.g. 10 gives 0.4, capped at 1 from 25 up.
					if (Mathf.Abs(this.MyWheelsVP[j].angularVelocity) < 0.1f && num > 0.1f)
					{
						this.MyWheelsBrakeEmiters[j].SetParameter("Speed", (base.MyMachineController.Brake > 0f || base.MyMachineController.HandbrakeOn) ? Mathf.InverseLerp(0f, 25f, num) : 0f);
					}
					else
					{
						this.MyWheelsBrakeEmiters[j].SetParameter("Speed", 0f);
					}
					if (this.MyVehicleController.wheelState[j].groundMaterial != null && this.MyVehicleController.wheelState[j].groundMaterial.physicMaterial != null)
					{
						// Material is 1 for asphalt or concrete, and 0 for anything else or no
						// material.
						if (this.MyVehicleController.wheelState[j].groundMaterial.physicMaterial.name == "Asphalt" || this.MyVehicleController.wheelState[j].groundMaterial.physicMaterial.name == "Concrete")
						{
							this.MyWheelsBrakeEmiters[j].SetParameter("Material", 1f);
						}
						else
						{
							this.MyWheelsBrakeEmiters[j].SetParameter("Material", 0f);
						}
					}
					else
					{
						this.MyWheelsBrakeEmiters[j].SetParameter("Material", 0f);
					}
				}
				for (int k = 0; k < this.MyWheelsSuspensionEmiters.Count; k++)
				{
					// Balance follows each wheel's suspension compression.
					this.MyWheelsSuspensionEmiters[k].SetParameter("Balance", this.MyVehicleController.wheelState[k].suspensionCompression);
				}
			}
			// The beep starts when reversing is attempted and stops when it is not; the IsPlaying
			// checks keep it from restarting every frame.
			if (this.ReverseBeepEmiter != null && base.MyMachineController.TryingReversing() && !this.ReverseBeepEmiter.IsPlaying())
			{
				this.ReverseBeepEmiter.Play();
				return;
			}
			if (this.ReverseBeepEmiter != null && !base.MyMachineController.TryingReversing() && this.ReverseBeepEmiter.IsPlaying())
			{
				this.ReverseBeepEmiter.Stop();
			}
		}

		public void OnStateChange(PlayerState state)
		{
			// The snapshot plays only in the cabin state and stops on any other state.
			if (state == PlayerState.InMachineCabin && !this.VehicleInsideSnapShotEmiter.IsPlaying())
			{
				this.VehicleInsideSnapShotEmiter.Play();
				return;
			}
			if (state != PlayerState.InMachineCabin && this.VehicleInsideSnapShotEmiter.IsPlaying())
			{
				this.VehicleInsideSnapShotEmiter.Stop();
			}
		}
	}
}

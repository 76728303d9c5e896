using UnityEngine;
using VehiclePhysics;

// Base of the wheeled machines: passes steering, throttle, brake and handbrake to the vehicle physics
// and, with automatic gears, turns the brake pedal into reverse once the machine has stopped.
public class WheelMachineController : MachineController
{
	protected override void MachineMove(float accelerate, float steer)
	{
		base.MachineMove(accelerate, steer);
		if (MyVehicleController == null)
		{
			return;
		}
		int[] input = MyVehicleController.data.Get(Channel.Input);
		float speed = MyVehicleController.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f;
		if (AutoGears)
		{
			if (Accelerate > 0f && speed < -0.5f)
			{
				Brake = Mathf.Max(Accelerate, Brake);
				Accelerate = 0f;
			}
			else if (speed < 0.5f)
			{
				if (Brake > 0f)
				{
					if (input[5] > -1)
					{
						input[5] = -1;
					}
					Accelerate = Mathf.Max(Accelerate, Brake);
					Brake = 0f;
				}
				else if (Accelerate > 0f && input[5] < 1)
				{
					input[5] = 1;
				}
			}
		}
		else if (Accelerate > 0.1f && speed < -0.5f && Gear >= 0)
		{
			Brake = Mathf.Max(Accelerate, Brake);
			Accelerate = 0f;
		}
		Steer = steer;
		input[0] = (int)(steer * 10000f);
		input[1] = (int)(Accelerate * 10000f);
		input[2] = (int)(Brake * 10000f);
		input[3] = (int)((HandbrakeOn ? 1f : 0f) * 10000f);
	}
}

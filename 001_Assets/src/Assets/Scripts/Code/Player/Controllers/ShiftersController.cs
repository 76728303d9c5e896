 /*
  * Animates the cab's controls and dashboard needles each frame to mirror the machine's state.
  * Track joysticks move for a track machine and pedals for a wheel machine; steering, gearbox,
  * handbrake, lights and differential levers move for both. Start resolves the two machine
  * subtypes once, and Update skips whichever is null. Gauges follow live RPM, speed, voltage, fuel
  * and temperature values while the engine runs and fall to zero when it stops.
  */
 using UnityEngine;
 using RootMotion.FinalIK;

 [System.Serializable]
 public class ShiftersController : Controller
 {
     public ToggleShifter EngineKey;
     public InterpolatedShifter TrackJoystickL;
     public InterpolatedShifter TrackJoystickR;
     public GearboxShifter Gearbox;
     public InterpolatedShifter GearboxStick;
     public WheelShifter OperatingWheel;
     public InterpolatedShifter SteeringWheel;
     public InterpolatedShifter PedalAccelerate;
     public InterpolatedShifter PedalBrake;
     public ToggleShifter PedalClutch;
     public ToggleShifter Handbrake;
     public NotLinearToggleShifter NotLinearHandbrake;
     public InterpolatedShifter DifferentialStick;

     public EulerInterpolatedShifter RPM;
     public EulerInterpolatedShifter Speed;
     public EulerInterpolatedShifter Volts;
     public EulerInterpolatedShifter Fuel;
     public EulerInterpolatedShifter Temperature;
     public EulerInterpolatedShifter Temperature2;
     public EulerInterpolatedShifter Lights;

     public float MaxSpeed = 110f;

     TrackMachineController MyTrackMachineController;
     WheelMachineController MyWheelMachineController;

     public override void Start()
     {
         base.Start();

         // A failed cast leaves the field null, which Update uses to skip that machine type's
         // controls.
         MyTrackMachineController = MyMachineController as TrackMachineController;
         MyWheelMachineController = MyMachineController as WheelMachineController;
     }

     public override void Update()
     {
         if (!Enabled)
         {
             return;
         }

         if (MyTrackMachineController != null)
         {
             // Maps angular speed from -MaxSpeed..MaxSpeed to 0..1: half of MaxSpeed forward gives
             // (0.5 + 1) * 0.5 = 0.75, and standing still gives 0.5.
             TrackJoystickL.Set((MyTrackMachineController.TrackAngularSpeedL / MyTrackMachineController.MaxSpeed + 1f) * 0.5f, Time.deltaTime);
             TrackJoystickR.Set((MyTrackMachineController.TrackAngularSpeedR / MyTrackMachineController.MaxSpeed + 1f) * 0.5f, Time.deltaTime);
         }

         if (MyWheelMachineController != null)
         {
             PedalAccelerate.Set(MyWheelMachineController.Accelerate, Time.deltaTime);
             PedalBrake.Set(MyWheelMachineController.Brake, Time.deltaTime);
             // The clutch pedal shows as pressed whenever the gearbox is in neutral.
             PedalClutch.Set(MyWheelMachineController.Gear == 0, MyWheelMachineController);
         }

         // Steer of -1..1 becomes 0..1, so full left is 0 and centred is 0.5.
         SteeringWheel.Set((MyMachineController.Steer + 1f) / 2f, Time.deltaTime);

         // With the handbrake on, the gearbox and its stick keep their last pose.
         if (MyMachineController.HandbrakeOn == false)
         {
             Gearbox.Set(MyMachineController.Gear, MyMachineController);
             int value = MyMachineController.Gear;
             // In neutral the stick leans with the Vertical axis beyond a 0.1 dead zone. Otherwise
             // any forward gear gives 1, reverse gives 0, and neutral at rest gives 0.5.
             if (value > 0 || (value == 0 && InputManager.GetAxis("Vertical") > 0.1f))
             {
                 GearboxStick.Set(1f, Time.deltaTime);
             }
             else if (value < 0 || (value == 0 && InputManager.GetAxis("Vertical") < -0.1f))
             {
                 GearboxStick.Set(0f, Time.deltaTime);
             }
             else
             {
                 GearboxStick.Set(0.5f, Time.deltaTime);
             }
         }

         OperatingWheel.Update();
         Handbrake.Set(MyMachineController.HandbrakeOn, MyMachineController);
         NotLinearHandbrake.Set(MyMachineController.HandbrakeOn, MyMachineController);

         // Lights gauge: 0 when off, 0.5 for the normal beam, 1 for high beam.
         if(MyMachineController.Lights.SwitchedOn && !MyMachineController.Lights.LongLightsOn)
         {
            Lights.Set(0.5f);
         }
         else if (MyMachineController.Lights.SwitchedOn && MyMachineController.Lights.LongLightsOn)
         {
            Lights.Set(1f);
         }
         else
         {
            Lights.Set(0f);
         }

         DifferentialStick.Set(MyMachineController.DifferentialOn ? 1f : 0f, 1f);

         if (MyMachineController.IsEngineStarted)
         {
             RPM.Set(MyMachineController.GetEngineRPM01());
             // With MaxSpeed 110, a velocity of 110 gives 1 / 1.609344, about 0.62 of the needle's
             // range.
             Speed.Set((MyMachineController.GetVelocity() / MaxSpeed) / 1.609344f);
             Fuel.Set(MyMachineController.Fuel.TankPct);
             Temperature.Set(MyMachineController.Temperature);
             Temperature2.Set(MyMachineController.Temperature2);

             // The volt needle is piecewise: 0..10 V fills the first 20% and 10..16 V the
             // remaining 80%. So 5 V reads 0.1, and 13 V reads 0.5 * 0.8 + 0.2 = 0.6.
             if (MyMachineController.Battery.Voltage > 10f)
             {
                 Volts.Set(Mathf.InverseLerp(10f, 16f, MyMachineController.Battery.Voltage) * 0.8f + 0.2f);
             }
             else
             {
                 Volts.Set(Mathf.InverseLerp(0f, 10f, MyMachineController.Battery.Voltage) * 0.2f);
             }
         }
         else
         {
             RPM.Set(0f, 0.7f);
             Speed.Set(0f, 0.7f);
             Volts.Set(0f, 0.7f);
             Fuel.Set(0f, 0.7f);
             Temperature.Set(0f, 0.7f);
             Temperature2.Set(0f, 0.7f);
         }
     }
 }

/*
 * A portable generator that stops powering its rope holders when it is tipped over, off the
 * ground, or being carried. Each frame CheckCanOperate combines uprightness, a cached ground
 * raycast result and the PickedObject layer. Only when the result changes does it toggle the
 * holders' CanOperate and the indicators. Update also burns fuel for the game time since the last
 * check while running. OnOff flips the shifter and pushes the enabled state to every consumer.
 * CheckIsPickable makes the body kinematic and unpickable whenever a holder is occupied.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SaveSystem;
using UnityEngine;
using FMODUnity;

namespace GoldDigger
{
  [BalanceSheet]
  public class MobilePowerStationController : PowerStationController
  {
    private bool _CanOperate = true;
    private bool _isGrounded = true;
    public float GroundRadius = 0.1f;

    private RopeHolder[] _MyRopeHolders;

    private int _checkGroundedOnce;
    public Transform[] GroundedTransforms;
    private int hitmask;

    private Indicator[] _MyIndicators;
    private int _pickedobjectlayer;

    public ToggleShifter ShifterOnOff;

    /// <summary>
    /// The raycasts run at most once every 11 upright calls: the counter resets to 10 after a check
    /// and counts down otherwise. While the generator is tipped, the counter keeps falling, so the
    /// first upright frame checks at once.
    /// </summary>
    private void CheckGrounded(bool canOp)
    {
      if (canOp && _checkGroundedOnce <= 0)
      {
        _isGrounded = true;
        foreach (var t in GroundedTransforms)
        {
          // Every grounded point must hit StaticGeometry or DynamicTerrain within GroundRadius
          // straight below it. The first miss ends the loop.
          _isGrounded &= Physics.Raycast(t.position, Vector3.down, GroundRadius, hitmask,
            QueryTriggerInteraction.Ignore);
          if (!_isGrounded)
            break;
        }

        _checkGroundedOnce = 10;
      }
      else
        _checkGroundedOnce--;
    }

    private void CheckCanOperate()
    {
      // transform.up.y above 0.2 means the generator is tilted less than about 78 degrees from
      // vertical.
      var tCanOp = transform.up.y > 0.2f;
      CheckGrounded(tCanOp);
      tCanOp = tCanOp && _isGrounded && !(gameObject.layer == _pickedobjectlayer);
      // Holders and indicators are updated only when the result changes, starting from true.
      if (tCanOp != _CanOperate)
      {
        _CanOperate = tCanOp;
        SetHolders(tCanOp);
      }
    }

    private void SetHolders(bool canOp)
    {
      foreach (var tHolder in _MyRopeHolders)
        tHolder.CanOperate = canOp;
      foreach (var t in _MyIndicators)
        t.gameObject.SetActive(canOp);
    }

    public override void Awake()
    {
      // The engine sound emitter is added at runtime only when EngineSound names an event.
      if (!string.IsNullOrEmpty(EngineSound))
      {
        EngineSoundEmiter = gameObject.AddComponent<StudioEventEmitter>();
        EngineSoundEmiter.SetAttenuation(EngineSoundOverrideAttenuation);
        EngineSoundEmiter.SetEvent(EngineSound);
      }

      _pickedobjectlayer = LayerMask.NameToLayer("PickedObject");
      hitmask = LayerMask.GetMask("StaticGeometry", "DynamicTerrain");
      _MyRopeHolders = GetComponentsInChildren<RopeHolder>();
      _MyIndicators = GetComponentsInChildren<Indicator>();
      // Any attach or detach on a holder runs CheckIsPickable again.
      foreach (var tHolder in _MyRopeHolders)
      {
        tHolder.OnAttach += CheckIsPickable;
        tHolder.OnDetach += CheckIsPickable;
      }
    }

    public override void Start()
    {
      base.Start();
      CheckIsPickable();
    }

    public override void Update()
    {
      CheckCanOperate();
      // Fuel burned equals the game time since the previous frame times ConsumptionPerH times the
      // global multiplier, and the same amount is added to statistics. For example, 0.01 elapsed
      // at rate 5 with multiplier 1 burns 0.05.
      var lasttimefuel = Singleton<GameStateManager>.Instance.GameTime - lastTimeFuelCheck;
      if (Fuel.HaveFuel && IsWorking)
      {
        Fuel.CurrentCapacity -= lasttimefuel * ConsumptionPerH * GameStateManager.FuelConsumptionMultiply;
        Singleton<GameStatistics>.Instance.UsedFuel += lasttimefuel * ConsumptionPerH *
                                                       GameStateManager.FuelConsumptionMultiply;
        if (!Fuel.HaveFuel)
        {
          EngineSoundEmiter.SetParameter("Release",1f);
        }
      }

      // The timestamp advances even when nothing burns, so time spent switched off is not charged
      // on restart.
      lastTimeFuelCheck = Singleton<GameStateManager>.Instance.GameTime;
    }

    public void OnOff()
    {
      ShifterOnOff.Toggle(this);
      // IsEnabled follows the shifter after the toggle and also becomes the global power-station
      // state.
      IsEnabled = ShifterOnOff.IsOn();
      GlobalEnabledInPowerStation = IsEnabled;
      CheckConsumers();
      RefreshSound();
      if (IsEnabled)
        Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MobilePowerStationOn);
    }

    private void RefreshSound()
    {
      if (ShifterOnOff.IsOn() && Fuel.HaveFuel)
      {
        EngineSoundEmiter.SetParameter("Release",0f);
        EngineSoundEmiter.Play();
      }
      else
      {
        EngineSoundEmiter.SetParameter("Release",1f);
      }
    }

    public void CheckConsumers()
    {
      foreach (var pc in _PowerStationConsumerList)
        pc.EnabledInPowerStation = IsEnabled;
    }

    private void CheckIsPickable()
    {
      if (gameObject.layer != LayerMask.NameToLayer("PickedObject"))
      {
        // isempty becomes true when at least one holder is occupied. The body is then kinematic
        // and on Default; otherwise it is physical and Pickable. Nothing changes while it is being
        // carried.
        var isempty = false;
        foreach (Holder t in _MyRopeHolders)
          if (!t.IsEmpty()) isempty = true;
        GetComponent<Rigidbody>().isKinematic = isempty;
        if (isempty && gameObject.layer != LayerMask.NameToLayer("Default"))
          gameObject.layer = LayerMask.NameToLayer("Default");
        else if (!isempty && gameObject.layer != LayerMask.NameToLayer("Pickable"))
          gameObject.layer = LayerMask.NameToLayer("Pickable");
      }
    }

    public void OnPicked()
    {
      Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.PowerGeneratorPicked);
    }

    /// <summary>
    /// The cached operate and grounded flags are saved next to the base data.
    /// </summary>
    public override List<XmlKey> Serialize()
    {
      var ret = base.Serialize();
      ret.Add(new XmlKey("CanOperate", _CanOperate));
      ret.Add(new XmlKey("isGrounded", _isGrounded));
      return ret;
    }

    public override void AfterDeserialize()
    {
      base.AfterDeserialize();
    }

    public IEnumerator AfterDeserializeFrame()
    {
      yield return new WaitForEndOfFrame();
      gameObject.SetActive(tmpActive);
      RefreshSound();
    }

    private bool tmpActive = true;
  }
}

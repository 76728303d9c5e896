/*
 * A trailer that collects magnetite and mud through FillIn and sells the magnetite while the
 * player holds its valve near a MagnetiteOut trigger. Entering that trigger enables and outlines
 * the valve. Start wires the valve's hold action to SwitchValve and its release to StopThrowOut.
 * SwitchValve starts the ThrowOut coroutine, which drains magnetite at OutSpeed per second and
 * adds cash for each unit removed. IsDisabled keeps the trigger from re-enabling the valve while
 * this runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
  [BalanceSheet]
  public class MagnetiteTrailer : Trailer
  {
    [BalanceSheetPropertyDrawerKey]
    [XmlIgnore]
    public string MaxMagnetiteTrailerVolumePropertyDrawerKey;

    [BalanceSheet] public float MaxMagnetiteTrailerVolume = 2f;

    public Indicator FillInIndicator;

    /// <summary>
    /// FillPct counts magnetite and mud together against capacity. With 1 of each and capacity 2 it
    /// reaches 1, and FillIn stops accepting more.
    /// </summary>
    public float FillPct => (CurrentMagnetiteVolume + CurrentMudVolume) / MaxMagnetiteTrailerVolume;

    public float CurrentMagnetiteVolume;
    public float CurrentMudVolume;

    public Collider Valve;
    public ToggleShifter ValveShifter;

    public float OutSpeed = 1f;

    public bool IsDisabled;

    public Animator OutAnim;

    public void Start()
    {
      FillInIndicator.SetState(Indicator.State.Green);
      FillInIndicator.SetPerc(FillPct);
      Valve.GetComponent<UseAction>().ReleaseFunctionName = "StopThrowOut";
      Valve.GetComponent<UseAction>().UseFunctionName = "SwitchValve";
      Valve.GetComponent<UseAction>().MyUseBehaviour = UseBehaviour.Hold;
    }

    public void FillIn(float magnetite, float dirt)
    {
      // The check happens before adding, so one call can push the total past capacity. Only
      // magnetite is clamped, and the indicator reading is clamped to 0..1.
      if (FillPct < 1f)
      {
        CurrentMudVolume += dirt;
        CurrentMagnetiteVolume += magnetite;
        CurrentMagnetiteVolume = Mathf.Clamp(CurrentMagnetiteVolume, 0f, MaxMagnetiteTrailerVolume);
      }

      FillInIndicator.SetPerc(Mathf.Clamp01(FillPct));
    }

    private void OnTriggerEnter(Collider other)
    {
      if (other.CompareTag("MagnetiteOut") && !IsDisabled)
      {
        Valve.enabled = true;
        Valve.GetComponent<OutlineData>().Outline();
      }
    }

    private void OnTriggerExit(Collider other)
    {
      if (other.CompareTag("MagnetiteOut"))
      {
        Valve.enabled = false;
        Valve.GetComponent<OutlineData>().ClearOutline();
      }
    }

    public void SwitchValve()
    {
      if (FillPct > 0f)
      {
        ValveShifter.Set(true, this, false);
        Valve.enabled = false;
        StartCoroutine(ThrowOut());
        IsDisabled = true;
        OutAnim.SetBool("Start", true);
        OutAnim.SetBool("End", false);
      }
    }

    public void StopThrowOut()
    {
      // StopAllCoroutines ends ThrowOut mid-loop, so the reset after its loop doesn't run. This
      // method resets the valve and IsDisabled itself and leaves both amounts as they are.
      StopAllCoroutines();
      Valve.enabled = true;
      ValveShifter.Set(false, this, false);
      IsDisabled = false;
      OutAnim.SetBool("Start", false);
      OutAnim.SetBool("End", true);
    }

    public IEnumerator ThrowOut()
    {
      yield return new WaitForEndOfFrame();
      while (CurrentMagnetiteVolume > 0f)
      {
        var prevValue = CurrentMagnetiteVolume;
        CurrentMagnetiteVolume -= Time.deltaTime * OutSpeed;
        CurrentMagnetiteVolume = Mathf.Clamp(CurrentMagnetiteVolume, 0f, MaxMagnetiteTrailerVolume);
        // Cash rises by 50,000 for each unit of magnetite removed, which is 50,000 per second at
        // OutSpeed 1.
        Singleton<GameStateManager>.Instance.Cash += (prevValue - CurrentMagnetiteVolume) * 5e4f;
        FillInIndicator.SetPerc(FillPct);
        yield return new WaitForEndOfFrame();
      }

      // Mud is discarded only after all the magnetite is out.
      CurrentMudVolume = 0f;
      FillInIndicator.SetPerc(FillPct);
      ValveShifter.Set(false, this, false);
      IsDisabled = false;
    }

    public override List<SaveSystem.XmlKey> Serialize()
    {
      var ret = base.Serialize();
      ret.Add(new SaveSystem.XmlKey("IsDisabled", IsDisabled));
      ret.Add(new SaveSystem.XmlKey("CurrentMagnetiteVolume", CurrentMagnetiteVolume));
      ret.Add(new SaveSystem.XmlKey("CurrentMudVolume", CurrentMudVolume));
      return ret;
    }
  }
}

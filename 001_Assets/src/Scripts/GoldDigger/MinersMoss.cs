/*
 * A removable moss insert that holds dirt and gold and can be rinsed in a bucket. Attach has two
 * paths. For an ordinary holder it defers to RepairHoldable. For anything under a Bucket, Update
 * moves the moss through the bucket's MossAnimPoints, calls FillBucket on reaching the second
 * point, and hands the moss back to the GravityGun when the points run out. FillBucket moves the
 * gold into the bucket as ground when there is enough water. Otherwise it skips to the last point
 * and shows a hint. IsInHolder switches Detach to the sluice path and drives the indicator.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using FMODUnity;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
  [BalanceSheet]
  public class MinersMoss
    : RepairHoldable, ISerializableComponent
  {
    private List<Transform> _AnimPoints = new List<Transform>();
    private bool _PlayAnim;

    private float _AnimTime;
    private int _CurrentAnimPoint;

    [BalanceSheetPropertyDrawerKey] [XmlIgnore]
    public string MaxGroundVolumePropertyDrawerKey;

    [BalanceSheet] public float MaxGroundVolume = 10f;

    public Collider Colider1;

    public float GoldVolume;
    public float GroundVolume;
    public StudioEventEmitter InMossSound;
    public StudioEventEmitter OutMossSound;

    private bool playSoundAndParticles = true;

    public bool IsInHolder;

    private bool WasKinematic;

    private Bucket _Bucket;

    public Indicator MyIndicator;

    public override void Attach(GameObject obj)
    {
      Singleton<GravityGun>.Instance.DropObject(false);
      // The kinematic state is read before it is forced on, so OnAnimationEnd can restore it after
      // the bucket animation.
      var kinematicBeforeAttach = GetComponent<Rigidbody>() && GetComponent<Rigidbody>().isKinematic;
      if (GetComponent<Rigidbody>()) GetComponent<Rigidbody>().isKinematic = true;
      if (obj.GetComponentInParent<Bucket>() == null)
      {
        Colider1.enabled = false;
        base.Attach(obj);
      }
      else
      {
        _Bucket = obj.GetComponentInParent<Bucket>();
        WasKinematic = kinematicBeforeAttach;
        _PlayAnim = true;
        _CurrentAnimPoint = 0;
        _AnimPoints = obj.GetComponentInParent<Bucket>().MossAnimPoints;
        Colider1.enabled = false;
        // MyHolder is set directly instead of through base.Attach, so that DetachFromBucket can
        // later release that holder.
        MyHolder = obj.GetComponent<Holder>();
        playSoundAndParticles = true;
      }
    }

    public void AttachInSluice(GameObject obj)
    {
      // Accepts a dropped moss of the same Type. This object is activated and the dropped one is
      // destroyed in its place.
      if (!IsAttached() && obj.GetComponent<Holdable>().Type == Type)
      {
        gameObject.SetActive(true);
        Singleton<GravityGun>.Instance.DropObject(false);
        Destroy(obj);

        GetComponent<Collider>().isTrigger = true;
      }
    }

    public void DetachInSluice()
    {
      if (MyHolder == null)
        return;

      // SendMessage reaches each component on this object that has OnDetachEnd before the object
      // is deactivated.
      GetComponent<Collider>().isTrigger = false;
      MyHolder.DetachObject();
      gameObject.SendMessage("OnDetachEnd");
      gameObject.SetActive(false);
    }

    public override void Detach()
    {
      if (!IsInHolder)
      {
        base.Detach();
        Colider1.enabled = true;
      }
      else
      {
        DetachInSluice();
      }
    }

    public void DetachFromBucket()
    {
      if (MyHolder)
        MyHolder.DetachObject();
      MyHolder = null;
      Colider1.enabled = true;
    }

    private void Update()
    {
      if (_PlayAnim)
      {
        // _AnimTime reaches 1 after half a second, so each point takes 0.5 s. Because the Lerp
        // starts from the current pose, the motion eases in.
        _AnimTime += Time.deltaTime * 2f;

        transform.position = Vector3.Lerp(transform.position, _AnimPoints[_CurrentAnimPoint].position, _AnimTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, _AnimPoints[_CurrentAnimPoint].rotation, _AnimTime);
        if (_AnimTime >= 1f)
        {
          _AnimTime = 0f;
          _CurrentAnimPoint++;
          if (_CurrentAnimPoint >= _AnimPoints.Count)
          {
            _PlayAnim = false;
            OnAnimationEnd();
          }

          // The rinse happens on arrival at the first point. If it fails, FillBucket jumps the
          // index to the last point, so the moss returns without effects.
          if (_CurrentAnimPoint == 1)
            playSoundAndParticles = FillBucket();

          if (playSoundAndParticles && _CurrentAnimPoint < _AnimPoints.Count - 1)
          {
            if (!_Bucket.MinersMossParticle.isPlaying)
              _Bucket.MinersMossParticle.Play();
            // Even indexes play InMossSound and the rest play OutMossSound, each only if that
            // emitter is set.
            if (InMossSound && _CurrentAnimPoint % 2 == 0)
              InMossSound.Play();
            else if (OutMossSound) OutMossSound.Play();
          }
        }
      }

      if (IsInHolder && MyIndicator)
      {
        MyIndicator.SetState(Indicator.State.Green);
        MyIndicator.SetPerc(GroundVolume / MaxGroundVolume);
      }
    }

    public void OnAnimationEnd()
    {
      GetComponent<Rigidbody>().isKinematic = WasKinematic;
      DetachFromBucket();
      Singleton<GravityGun>.Instance.PickObject(gameObject);
      gameObject.SetActive(true);
    }

    private bool FillBucket()
    {
      // Rinsing needs gold and at least 1/4.1 of the bucket's capacity in water. The bucket then
      // loses a quarter of its capacity in water and gains a quarter as ground carrying all the
      // gold. With MaxVolume 4, it needs about 0.98 water and removes 1.
      if (GoldVolume > 0f && _Bucket.WaterVolume >= _Bucket.MaxVolume / 4.1f)
      {
        _Bucket.WaterVolume -= _Bucket.MaxVolume / 4f;
        _Bucket.FillBucket(_Bucket.MaxVolume / 4f, GoldVolume, Bucket.MaterialInBucketType.Ground);
        GoldVolume = 0f;
        GroundVolume = 0f;
        return true;
      }

      // Without gold one hint is shown. With gold but too little water the other hint is shown.
      if (GoldVolume <= 0f)
      {
        _CurrentAnimPoint = _AnimPoints.Count - 1;
        Singleton<HUD>.Instance.ShowHint("CANT_RINSE_MINERMOSS_NO_GOLD", 5f);
        return false;
      }

      _CurrentAnimPoint = _AnimPoints.Count - 1;
      Singleton<HUD>.Instance.ShowHint("CANT_RINSE_MINERMOSS", 5f);
      return false;
    }

    /// <summary>
    /// When a moss in a holder is enabled, its indicator turns green with the current fill level.
    /// OnDisable turns it grey.
    /// </summary>
    public void OnEnable()
    {
      if (IsInHolder && MyIndicator)
      {
        MyIndicator.SetState(Indicator.State.Green);
        MyIndicator.SetPerc(GroundVolume / MaxGroundVolume);
      }
    }

    public void OnDisable()
    {
      if (IsInHolder && MyIndicator)
      {
        MyIndicator.SetState(Indicator.State.Gray);
        MyIndicator.SetPerc(GroundVolume / MaxGroundVolume);
      }
    }

    public override List<XmlKey> Serialize()
    {
      var ret = base.Serialize();
      ret.Add(new XmlKey("GoldVolume", GoldVolume));
      ret.Add(new XmlKey("GroundVolume", GroundVolume));
      return ret;
    }
  }
}

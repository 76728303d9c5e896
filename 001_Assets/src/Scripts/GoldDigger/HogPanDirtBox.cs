/*
 * Keeps a pile of dirt and the gold in it on a box that can be mounted on a HogPan, and while
 * water is present it washes part of the pile into the pan's MinersMoss each frame. Dirt comes in
 * through AddToPlane, either from a VirtualVolumeDirt object that enters ThrowSlot's trigger or
 * from other callers. Gold is tracked next to volume so that it leaves the pile in the same
 * proportion as the dirt. OnAttach and OnDetach set MyHog, which gates washing, the particle
 * effects and the shovel holder. Water comes either from the WaterConsumer behind WaterSocket or
 * from WaterVolume, which AddWaterToPlane fills and ProcessPlane drains.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
  [BalanceSheet]
  public class HogPanDirtBox : MonoBehaviour, ISerializableComponent
  {
    [BalanceSheetPropertyDrawerKey]
    [XmlIgnore]
    public string PlaneVolumeMaxPropertyDrawerKey;
    public float PlaneGold;
    public float PlaneVolume;
    public float WaterVolume;
    public Transform PlaneTransform;

    public Transform PlaneTransformMin;
    public Transform PlaneTransformMax;
    public ContactForwarder ThrowSlot;

    [BalanceSheet] public float PlaneVolumeMax = 10f;

    public BucketHolderMagnetiteSeparator BucketHolder;
    public WaterConsumer MyWaterConsumer;

    public RopeHolder WaterSocket;
    public ShovelToolHolder ShovelHolder;
    public List<ParticleSystem> WaterParticles;
    public List<ParticleSystem> GroundParticles;
    public List<ParticleSystem> WaterAllTime;

    private HogPan MyHog;

    /// <summary>
    /// When a WaterSocket is assigned, water depends only on the mounted pan and the WaterConsumer.
    /// WaterVolume is read only for boxes without a socket.
    /// </summary>
    public bool HaveWater
    {
      get
      {
        if (WaterSocket)
          return MyHog && MyWaterConsumer && MyWaterConsumer.HaveWater;

        return WaterVolume > 0f;
      }
    }

    /// <summary>
    /// The 0.001 threshold matches the cutoff at which ProcessPlane zeroes PlaneVolume, so tiny
    /// leftovers don't count as dirty water.
    /// </summary>
    public bool HaveDirtWater
    {
      get { return PlaneVolume > 0.001f; }
    }

    // Use this for initialization
    public void Awake()
    {
      // MyWaterConsumer is replaced here by the WaterConsumer on this object, so whatever the
      // inspector held is not used.
      ThrowSlot.TriggerEnterEvent += OnTriggerEnterVolume;
      MyWaterConsumer = GetComponent<WaterConsumer>();
      if (BucketHolder)
        BucketHolder.OnAttach += BucketAttach;
    }

    // Update is called once per frame
    public void Update()
    {
      // While the water socket is empty the box sits on the Pickable layer. Once something is
      // plugged in, it moves to Default.
      if (WaterSocket)
        gameObject.layer = WaterSocket.IsEmpty()
          ? LayerMask.NameToLayer("Pickable")
          : LayerMask.NameToLayer("Default");

      ProcessPlane();

      // The condition reduces to mounted, with water, and no dirt water, so the clean-water
      // particles and the ground particles never run at the same time.
      foreach (var a in WaterParticles)
        a.enableEmission = MyHog && HaveWater && !(HaveWater && HaveDirtWater && MyHog);

      foreach (var a in GroundParticles)
        a.enableEmission = HaveWater && HaveDirtWater && MyHog;

      foreach (var a in WaterAllTime)
        a.enableEmission = MyHog && HaveWater;

      // The shovel holder is shown only while the player holds a shovel, the box is mounted, and
      // the shovel's GetOutDirt animation is at least 95% done. In every other case it is hidden
      // unless it is in the middle of unscrewing.
      if (Singleton<ToolGun>.Instance.PickedObject != null &&
          Singleton<ToolGun>.Instance.PickedObject.GetComponent<PlayerTool>().ToolType ==
          PlayerTool.EPlayerToolType.SHOVEL &&
          MyHog != null)
      {
        var shovel = Singleton<ToolGun>.Instance.PickedObject.GetComponent<Shovel>();
        var asi = shovel.animator.GetCurrentAnimatorStateInfo(shovel.animator.GetLayerIndex("Base Layer"));
        if (asi.IsName("GetOutDirt") && asi.normalizedTime >= 0.95f)
          ShovelHolder.gameObject.SetActive(true);
        else if (!ShovelHolder.isUnscrewing)
          ShovelHolder.gameObject.SetActive(false);
      }
      else if (!ShovelHolder.isUnscrewing)
        ShovelHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs when a bucket lands in BucketHolder. The bucket empties into this object through
    /// FillOut and then refreshes its own plane and mass.
    /// </summary>
    private void BucketAttach()
    {
      if (BucketHolder.ObjectInHolder)
      {
        var bucket = BucketHolder.ObjectInHolder.GetComponent<Bucket>();
        bucket.FillOut(gameObject);
        bucket.UpdatePlaneAndMass();
      }
    }

    /// <summary>
    /// Only VirtualVolumeDirt objects count. Their volume and gold go into the pile, the mud is
    /// credited to the nearest lot if one is found, and the object is destroyed so the same dirt
    /// can't be added twice.
    /// </summary>
    public virtual void OnTriggerEnterVolume(Collider col)
    {
      if (col.gameObject.GetComponent<VirtualVolumeDirt>())
      {
        var virtualVol = col.gameObject.GetComponent<VirtualVolumeDirt>();
        AddToPlane(virtualVol.DirtVolume, virtualVol.Gold);
        var lot = Singleton<LaptopGlobalManager>.Instance.FindClosestLot(transform.position);
        if (lot != null && virtualVol != null)
          Singleton<GameStatistics>.Instance.AddMud(lot, virtualVol.DirtVolume);
        Destroy(virtualVol.gameObject);
      }
    }

    public void ProcessPlane()
    {
      if (MyHog && PlaneVolume > 0f && HaveWater)
      {
        // The amount washed per frame is the smaller of the whole pile per second and one
        // twentieth of PlaneVolumeMax per second. With max 10, pile 4 and deltaTime 0.02, that is
        // min(0.08, 0.01) = 0.01.
        var volume = Mathf.Min(PlaneVolume * Time.deltaTime, PlaneVolumeMax / 20f * Time.deltaTime);
        // volPerc is the share of the pile removed this frame, so gold leaves in step with the
        // dirt. For example, 0.01 out of 4 gives 0.0025.
        var volPerc = volume / PlaneVolume;

        for (var i = 0; i < MyHog.MinerMoss.Count; i++)
        {
          // Each active moss is offered one quarter of the removed dirt and the matching share of
          // gold.
          var planeGoldHere = (PlaneGold / 4f) * volPerc;
          var planeVolumeHere = volume / 4f;
          if (MyHog.MinerMoss[i].gameObject.activeSelf)
          {
            // A moss already at MaxGroundVolume receives nothing, yet the pile below is still
            // reduced by the full amount.
            if (MyHog.MinerMoss[i].GroundVolume < MyHog.MinerMoss[i].MaxGroundVolume)
            {
              MyHog.MinerMoss[i].GoldVolume += planeGoldHere;
              MyHog.MinerMoss[i].GroundVolume += planeVolumeHere;
            }

            MyHog.MinerMossIndicator[i].SetPerc(MyHog.MinerMoss[i].GroundVolume /
                                                MyHog.MinerMoss[i].MaxGroundVolume);
          }
        }

        PlaneGold -= PlaneGold * volPerc;
        PlaneVolume -= volume;
        // The washed amount is a fraction of the pile, so the pile would only shrink toward zero.
        // Snapping it to zero lets HaveDirtWater turn false.
        if (PlaneVolume < 0.001f) PlaneVolume = 0f;
      }

      // Water drains every frame, mounted or not, at PlaneVolumeMax/7.5 per second (1.33 per
      // second with the default 10), and it can go negative. HaveWater treats anything at or below
      // zero as dry.
      WaterVolume -= Time.deltaTime * (PlaneVolumeMax / 7.5f);
      UpdatePlane();
    }

    public void UpdatePlane()
    {
      if (PlaneTransform)
      {
        // The fill fraction PlaneVolume/PlaneVolumeMax places the surface between the Min and Max
        // transforms. At 5 of 10 it sits halfway.
        PlaneTransform.localPosition =
          Vector3.Lerp(PlaneTransformMin.localPosition, PlaneTransformMax.localPosition,
            PlaneVolume / PlaneVolumeMax);
        PlaneTransform.localRotation = Quaternion.Lerp(PlaneTransformMin.localRotation,
          PlaneTransformMax.localRotation, PlaneVolume / PlaneVolumeMax);
        PlaneTransform.localScale = Vector3.Lerp(PlaneTransformMin.localScale, PlaneTransformMax.localScale,
          PlaneVolume / PlaneVolumeMax);

        if (PlaneVolume / PlaneVolumeMax < 0.01f)
          PlaneTransform.gameObject.SetActive(false);
        else
          PlaneTransform.gameObject.SetActive(true);

        if (MyHog)
        {
          MyHog.DirtIndicator.SetPerc(PlaneVolume / PlaneVolumeMax);

          // The dirt indicator is set green whenever the box is below full. Nothing here changes
          // its state when it is full.
          if (PlaneVolume / PlaneVolumeMax < 1f)
            MyHog.DirtIndicator.SetState(Indicator.State.Green);
        }
      }
    }

    public void AddToPlane(float volume, float gold)
    {
      // fitVolume is the part of the incoming dirt that fits. With max 10, pile 8 and 5 added, it
      // is 2, so the pile caps at 10 and keeps 2/5 of the incoming gold.
      var fitVolume = Mathf.Max(0f, Mathf.Min(volume, PlaneVolumeMax - PlaneVolume));
      PlaneVolume += volume;

      if (PlaneVolume >= PlaneVolumeMax)
      {
        PlaneVolume = PlaneVolumeMax;
        if (volume > 0f)
          PlaneGold += gold * (fitVolume / volume);
        Singleton<HUD>.Instance.ShowHint("PLACE_TO_FILL_IS_FULL", 4f);
      }
      else
      {
        PlaneGold += gold;
      }

      UpdatePlane();
    }

    public void AddWaterToPlane(float volume)
    {
      if (WaterVolume < 0f)
        WaterVolume = 0f;

      // Incoming water is multiplied by 100 and capped at PlaneVolumeMax, so 0.05 becomes 5. A
      // full box of water drains in 7.5 seconds at ProcessPlane's rate.
      WaterVolume += volume * 100f;
      WaterVolume = Mathf.Clamp(WaterVolume, 0f, PlaneVolumeMax);
    }

    /// <summary>
    /// Mounting shows the holders, makes the Rigidbody kinematic, and points the water consumer's
    /// readout at the pan's WaterIndicator.
    /// </summary>
    public void OnAttach(HogPan toAtach)
    {
      MyHog = toAtach;

      if (ShovelHolder)
        ShovelHolder.gameObject.SetActive(true);

      if (BucketHolder)
        BucketHolder.gameObject.SetActive(true);

      if (WaterSocket)
        WaterSocket.gameObject.SetActive(true);

      GetComponent<Rigidbody>().isKinematic = true;

      if (WaterSocket) MyWaterConsumer.WaterIndicator = toAtach.WaterIndicator;
    }

    /// <summary>
    /// Undoes OnAttach, and also greys out and releases the water indicator. With MyHog null,
    /// washing and the effects stop.
    /// </summary>
    public void OnDetach()
    {
      MyHog = null;

      if (ShovelHolder)
        ShovelHolder.gameObject.SetActive(false);

      if (BucketHolder)
        BucketHolder.gameObject.SetActive(false);

      if (WaterSocket)
        WaterSocket.gameObject.SetActive(false);

      GetComponent<Rigidbody>().isKinematic = false;

      if (MyWaterConsumer)
      {
        MyWaterConsumer.WaterIndicator.SetState(Indicator.State.Gray);
        MyWaterConsumer.WaterIndicator = null;
      }
    }

    /// <summary>
    /// Only the gold, dirt and water amounts are saved. MyHog and holder visibility are not part of
    /// this list.
    /// </summary>
    public List<SaveSystem.XmlKey> Serialize()
    {
      var ret = new List<SaveSystem.XmlKey>();
      ret.Add(new SaveSystem.XmlKey("PlaneGold", PlaneGold));
      ret.Add(new SaveSystem.XmlKey("PlaneVolume", PlaneVolume));
      ret.Add(new SaveSystem.XmlKey("WaterVolume", WaterVolume));
      return ret;
    }

    public void AfterDeserialize()
    {
    }
  }
}

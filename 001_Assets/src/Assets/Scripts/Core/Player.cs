/*
 * Controls the player as a singleton: health between 0 and 1 regenerates while alive and takes
 * damage reduced by the hazmat suit, with sounds, screen tinting and death or revival calls to the
 * walker. Tool prefabs are instantiated once in Awake, and Update maps item and tool-action input
 * onto PullItem, ShowTool and HideTool, which track the tool in hand by CurrentToolId, raise
 * OnToolUp and OnToolDown, and show the HUD tools panel briefly. Serialize writes position,
 * rotation, blueprints, tool and controlled machine for the save system, and respawn and teleport
 * hooks are attached while SROptions.Current exists.
 */
using UnityEngine;
using System;
using Rewired;
using UnityStandardAssets.ImageEffects;
using GoldDigger;
using FMODUnity;
using System.Collections.Generic;
using SaveSystem;
using ControllerType = Rewired.ControllerType;

public class Player : Singleton<Player>, ISerializableComponent
{
    public MachineController CameraSettingsFor { get; set; }

    public bool InGoldPanning;

    public bool InGoldTake;

    public bool God;

    public float RegenSpeed = 0.2f;

    public GameObject[] Tools;

    public AudioClip DeathClip;

    public AudioClip[] FallDamageClips;

    public AudioClip[] FireDamageClips;

    public AudioClip[] ElectroDamageClips;

    public AudioClip[] RadiationDamageClips;

    public Light PlayerTorch;

    public StudioEventEmitter GrabItemSound;

    /// <summary>
    /// -1 means no tool in hand; otherwise an index into _myTools.
    /// </summary>
    internal int CurrentToolId = -1;

    /// <summary>
    /// Kept in 0..1; the player counts as alive only while it is above 0.
    /// </summary>
    private float Health = 1f;
    
    private MachineController ControlledMachine;

    public List<Blueprint> Blueprints = new List<Blueprint>();

    private AudioSource MySource;

    private bool InHazmatSuit;

    internal List<DetectiveMode> DetectiveModeObjects = new List<DetectiveMode>();

    private MachineController _nearestmachine;

    private Actions PlayerAction;

    private GameObject _nearestbody;

    private Quaternion _startingRot;

    private Vector3 _startingPos;

    public PlayerRopeController PlayerRope;

    internal Vector3 ReactionForce;

    internal bool RepairMode;

    internal bool InDetectiveMode;

    private DetectiveMode _choosenOne;

    private PlayerTool[] _myTools;
    
    internal PlayerTool.EPlayerToolType CurrentToolType;

    /// <summary>
    /// Action names matched to tools by index in GetControlScheme, so there can be at most nine
    /// tools.
    /// </summary>
    private string[] _actionToolsNames = new string[]
    {
        "Item1",
        "Item2",
        "Item3",
        "Item4",
        "Item5",
        "Item6",
        "Item7",
        "Item8",
        "Item9",

    };

    private PlayerTool CurrentTool;
    private ControlScheme MyControlScheme;
    public SaveSystem.SaveMe MySaveMe;

    internal event Action<PlayerTool.EPlayerToolType> OnToolUp;

    internal event Action<PlayerTool.EPlayerToolType> OnToolDown;

    internal event Action OnDiagnosticUp;

    internal event Action OnDiagnosticDown;

    /// <summary>
    /// Depends on the prefab order in Tools: the shovel must be first and the torch second; any
    /// other type yields null.
    /// </summary>
    internal PlayerTool GetTool(PlayerTool.EPlayerToolType toolType)
    {
        switch (toolType)
        {
            case PlayerTool.EPlayerToolType.SHOVEL:
                return _myTools[0];
            case PlayerTool.EPlayerToolType.TORCH:
                return _myTools[1];
        }
        
        return null;
    }

    public override void Awake()
    {
        base.Awake();
        MySaveMe = GetComponent<SaveMe>();
        PlayerRope.MyPlayer = this;
        MySource = GetComponent<AudioSource>();
        // Tool instances keep the index of their prefab, start inactive and are parented without
        // keeping world position, placed at the player's forward vector as a local offset.
        _myTools = new PlayerTool[Tools.Length];
        for (int i = 0; i < Tools.Length; i++)
        {
            _myTools[i] = Instantiate(Tools[i]).GetComponent<PlayerTool>();
            _myTools[i].transform.SetParent(transform, false);

            _myTools[i].transform.localPosition = transform.forward;
            _myTools[i].transform.localRotation =Quaternion.identity;
            _myTools[i].gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // The start pose that respawn returns to is recorded only when SROptions.Current exists,
        // and again on every enable.
        if (SROptions.Current != null)
        {
            _startingRot = transform.rotation;
            _startingPos = transform.position;
            SROptions.Current.OnRespawnPlayer += SR_OnRespawnPlayer;
            SROptions.Current.OnTeleportToLot += SR_OnTeleportToLot;
        }
        HideTool();
    }

    private void SR_OnTeleportToLot()
    {
        transform.position = Singleton<CheatManager>.Instance.LotSpawningPoint.position;
        transform.rotation = Singleton<CheatManager>.Instance.LotSpawningPoint.rotation;
    }

    private void OnDisable()
    {
        if (SROptions.Current != null)
        {
            SROptions.Current.OnRespawnPlayer -= SR_OnRespawnPlayer;
            SROptions.Current.OnTeleportToLot -= SR_OnTeleportToLot;
        }
        HideTool();
        PlayerTorch.enabled = false;
    }

    private void SR_OnRespawnPlayer()
    {
        transform.position = _startingPos;
        transform.rotation = _startingRot;
    }

    public MachineController GetControlledMachine()
    {
        return ControlledMachine;
    }

    public void SetControlledMachine(MachineController machineController)
    {
        ControlledMachine = machineController;
        InputManager.UpdatePlayerState();
    }

    public void TakeDamage(float amount, DamageSource source)
    {
        // Ignored in god mode and once dead, so the death handling below runs once per death.
        if (God || !IsAlive())
            return;

        // The suit cuts damage by 25% and blocks electric and radiation damage fully: 0.4 fire
        // damage becomes 0.3, leaving Health at 0.7 from full.
        if (InHazmatSuit)
        {
            amount *= 0.75f;

            if (source == DamageSource.Electro || source == DamageSource.Radiation)
            {
                amount = 0.0f;
            }
        }
        Health = Mathf.Clamp01(Health - amount);
        // On the hit that reaches 0 a looping sound is stopped, the death clip plays, any object
        // in the gravity gun is dropped and the death animation and achievement update run.
        if (!IsAlive())
        {
            if (MySource.clip != null && MySource.isPlaying)
            {
                StopSound();
            }
            MySource.PlayOneShot(DeathClip);
            Singleton<GravityGun>.Instance.DropObject(false);
            Singleton<RigidbodyFPSWalker>.Instance.PlayDeath();
            Singleton<AchievementsManager>.Instance.UpdateAchievementConditional(Achievement.DUMB_WAYS_TO_DIE, 4u, source.ToString());
        }
        else if (amount > 0)
        {
            // Damage above 0 that doesn't kill plays a random clip for its source; other sources
            // and fully blocked damage play nothing.
            if (source == DamageSource.Fall)
                MySource.PlayOneShot(FallDamageClips[UnityEngine.Random.Range(0, FallDamageClips.Length)]);
            else if (source == DamageSource.Fire)
                MySource.PlayOneShot(FireDamageClips[UnityEngine.Random.Range(0, FireDamageClips.Length)]);
            else if (source == DamageSource.Electro)
                MySource.PlayOneShot(ElectroDamageClips[UnityEngine.Random.Range(0, ElectroDamageClips.Length)]);
            else if (source == DamageSource.Radiation)
                MySource.PlayOneShot(RadiationDamageClips[UnityEngine.Random.Range(0, RadiationDamageClips.Length)]);
        }
    }

    public void HealDamage(float amount)
    {
        // Healing a dead player plays the resurrection before Health rises; Update only
        // regenerates while alive, so revival comes from other callers.
        if (!IsAlive())
        {
            Singleton<RigidbodyFPSWalker>.Instance.PlayResurection();
        }
        Health = Mathf.Clamp01(Health + amount);
    }

    public void Teleport(Transform destination)
    {
        Singleton<RigidbodyFPSWalker>.Instance.Teleport(destination);
    }

    public void PutHazmatSuit(bool on)
    {
        InHazmatSuit = on;
    }

    private void Update()
    {
        float lastHealth = Health;

        if (IsAlive())
        {
            // Regenerates RegenSpeed per second: at 0.2, going from 0.5 to full takes 2.5 s.
            HealDamage(RegenSpeed * Time.deltaTime);
        }

        // The color correction stays on for every frame health changes, which includes each frame
        // of regeneration, and turns off on a frame where it does not, such as at full health or
        // when dead.
        if (lastHealth != Health)
        {
            for (int i = 0; i < Singleton<Utils>.Instance.MyColorCorrectionCurves.Length; i++)
            {
                var c = Singleton<Utils>.Instance.MyColorCorrectionCurves[i];
                c.enabled = true;
            }

            // At Health 0.5 the curves get (1.5, -1, 0.625, 0.625) and the vignette 5; at full
            // health the vignette falls to 0.
            Singleton<Utils>.Instance.MultColorCurves(2f - Health, -1f, 0.25f + Health * 0.75f, 0.25f + Health * 0.75f);
            Singleton<Utils>.Instance.SetVignetteIntensity((1f - Health) * 10f);
        }
        else
        {
            for (int i = 0; i < Singleton<Utils>.Instance.MyColorCorrectionCurves.Length; i++)
            {
                var c = Singleton<Utils>.Instance.MyColorCorrectionCurves[i];
                c.enabled = false;
            }
        }

        if (MySource.clip != null && MySource.isPlaying)
        {
            // While a looping sound plays its pitch follows the run percentage: 0.5 gives 1.1.
            MySource.pitch = 1 + Singleton<RigidbodyFPSWalker>.Instance.GetRunPct() * 0.2f;
        }

        // Item1 re-pulls the current tool, which puts it away if it can be hidden; Item2 and Item3
        // pick tools 0 and 1.
        if(InputManager.GetButtonDown("Item1") && CurrentToolId != -1)
        {
            PullItem(CurrentToolId);
        }else if (InputManager.GetButtonDown("Item2"))
        {
            PullItem(0);
        }else if (InputManager.GetButtonDown("Item3"))
        {
            PullItem(1);
        }else if (InputManager.GetButtonDown("NextItem"))
        {
            // Next from the last tool puts it away if possible; otherwise the index goes past the
            // end and PullItem ignores it. From no tool (-1), Next picks tool 0.
            if (CurrentToolId == _myTools.Length - 1 && _myTools[CurrentToolId].CanHide())
            {
                HideTool();
            }
            else
            {
                PullItem(CurrentToolId + 1);
            }
        }
        else if (InputManager.GetButtonDown("PrevItem"))
        {
            // Prev from no tool wraps to the last tool, and from tool 0 puts it away; if tool 0
            // cannot be hidden, PullItem ignores the index -1.
            if (CurrentToolId == -1)
            {
                PullItem(_myTools.Length - 1);
            }
            else if (CurrentToolId == 0 && _myTools[CurrentToolId].CanHide())
            {
                HideTool();
            }
            else
            {
                PullItem(CurrentToolId - 1);
            }
        }

        // Held buttons forward to the tool every frame, and release sends the matching Up call
        // once.
        if(InputManager.GetButton("ToolAction1") && CurrentTool)
            CurrentTool.MouseLeft();
        if (InputManager.GetButtonUp("ToolAction1") && CurrentTool)
            CurrentTool.MouseLeftUp();

        if (InputManager.GetButton("ToolAction2") && CurrentTool)
            CurrentTool.MouseRight();
        if (InputManager.GetButtonUp("ToolAction2") && CurrentTool)
            CurrentTool.MouseRightUp();


        if (InputManager.GetButtonDown("PlayerTorch"))
        {
            PlayerTorch.enabled = !PlayerTorch.enabled;
        }
    }

    public void PullItem(int c_tool )
    {
        // Pulling the tool already in hand toggles it away. A different tool is taken only if the
        // index is in range, the slot is filled and the current tool, if any, can be hidden.
        if (CurrentToolId == c_tool && _myTools[CurrentToolId].CanHide())
        {
            HideTool();
            Singleton<HUD>.Instance.MyToolsPanel.ShowTools();
        }
        else if(c_tool >= 0 && _myTools.Length>c_tool && _myTools[c_tool] != null)
        {
            if (CurrentToolId == -1 || _myTools[CurrentToolId].CanHide())
            {
                HideTool();
                CurrentToolId = c_tool;
                ShowTool();
                SetLayerForTool();
                Singleton<HUD>.Instance.MyToolsPanel.ShowTools();
            }
        }
    }

    public void ShowTool()
    {
        // Nothing is shown while the gravity gun holds an object.
        if (CurrentToolId < 0 || Singleton<GravityGun>.Instance.PickedObject != null)
            return;
        CurrentTool = _myTools[CurrentToolId];
        CurrentTool.SnapToPlayer();
        CurrentTool.gameObject.SetActive(true);
        CurrentToolType = CurrentTool.ToolType;
        SetLayerForTool();
    }

    private void SetLayerForTool()
    {
        if (OnToolUp != null)
            OnToolUp(CurrentToolType);
    }

    public void HideTool()
    {
        // A tool that refuses to hide keeps being held; ForceHideTool skips that check.
        if (CurrentToolId < 0 || !_myTools[CurrentToolId].CanHide()) return;
        _myTools[CurrentToolId].gameObject.SetActive(false);
        _myTools[CurrentToolId].transform.SetParent(transform);
        Singleton<ToolGun>.instance.DropObject(true);
        // OnToolDown must fire before the type is reset, so listeners receive the tool being put
        // away rather than NONE.
        DisableTool();
        CurrentToolId = -1;
        CurrentToolType = PlayerTool.EPlayerToolType.NONE;
        Singleton<HUD>.Instance.MyToolsPanel.ShowTools();
    }

    /// <summary>
    /// Puts the tool away regardless of CanHide, and without refreshing the tools panel.
    /// </summary>
    public void ForceHideTool()
    {
        if (CurrentToolId < 0) return;
        _myTools[CurrentToolId].gameObject.SetActive(false);
        _myTools[CurrentToolId].transform.SetParent(transform);
        Singleton<ToolGun>.instance.DropObject(true);
        DisableTool();
        CurrentToolId = -1;
        CurrentToolType = PlayerTool.EPlayerToolType.NONE;
    }

    private void DisableTool()
    {
        if (OnToolDown != null)
            OnToolDown(CurrentToolType);
    }

    
    private void ExitDetectiveMode()
    {
        if (_choosenOne)
        {
            _choosenOne.ExitDetectiveMode();
        }
        InDetectiveMode = false;
    }

    /// <summary>
    /// Chooses the nearest registered object by squared distance, which orders the same as real
    /// distance without a square root; with none registered detective mode is not entered.
    /// </summary>
    private void EnterDeteciveMode()
    {
        _choosenOne = null;
        float dist = float.MaxValue;
        foreach (DetectiveMode t in DetectiveModeObjects)
        {
            float distplayero = (t.transform.position - transform.position).sqrMagnitude;
            if (distplayero < dist)
            {
                _choosenOne = t;
                dist = distplayero;
            }
        }

        if (_choosenOne != null)
        {
            _choosenOne.EnterDetectiveMode();
            InDetectiveMode = true;
        }
    }

    public void SetScene(string name)
    {
        MySaveMe.MySceneName = name;
    }

    public bool IsAlive()
    {
        return Health > 0;
    }

    /// <summary>
    /// Plays the clip on a loop through the player's source; Update then scales its pitch with
    /// running.
    /// </summary>
    public void PlaySound(AudioClip sound)
    {
        MySource.clip = sound;
        MySource.loop = true;
        MySource.Play();
    }

    public void StopSound()
    {
        // Clearing the clip makes the checks in Update and TakeDamage treat nothing as playing.
        MySource.clip = null;
        MySource.Stop();
    }

    public bool IsInHazmatSuit()
    {
        return InHazmatSuit;
    }

    public ControlScheme GetControlScheme()
    {
        // Built on first request and cached; tool entries pair each tool's name with Item1, Item2
        // and so on by index.
        if (MyControlScheme == null)
        {
            MyControlScheme = new ControlScheme("CONTROLS_PLAYER_MOVEMENT");
            MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_FORWARD", "Vertical", Pole.Positive);
            MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_BACKWARD", "Vertical", Pole.Negative);
            MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_LEFT", "Horizontal", Pole.Positive);
            MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_RIGHT", "Horizontal", Pole.Negative);
            MyControlScheme.AddEntry("CONTROLS_PLAYER_WALK", "Run");
            MyControlScheme.AddEntry("CONTROLS_PLAYER_JUMP", "Jump");
            MyControlScheme.AddEntry("CONTROLS_PLAYER_ACTION", "Action");
            MyControlScheme.AddEntry("CONTROLS_PLAYER_NEXT_ITEM", "NextItem");
            MyControlScheme.AddEntry("CONTROLS_PLAYER_PREV_ITEM", "PrevItem");
            for (int i = 0; i < _myTools.Length; i++)
            {
                MyControlScheme.AddEntry(_myTools[i].GetName(),_actionToolsNames[i]);
            }
        }

        return MyControlScheme;
    }

    /// <summary>
    /// Blueprint names go under numbered keys after their count: two blueprints give
    /// BlueprintsCount 2, BlueprintName0 and BlueprintName1. A missing machine is saved as -1.
    /// </summary>
    public List<XmlKey> Serialize()
    {
        List<XmlKey> dataToSave = new List<XmlKey>();

        dataToSave.Add(new XmlKey("Position", transform.position));
        dataToSave.Add(new XmlKey("Rotation", transform.rotation));
        dataToSave.Add(new XmlKey("BlueprintsCount", Blueprints.Count));
        for (int i = 0; i < Blueprints.Count; i++)
        {
            dataToSave.Add(new XmlKey("BlueprintName"+i, Blueprints[i].name));
        }
        dataToSave.Add(new XmlKey("CurrentToolId", CurrentToolId));

        if (ControlledMachine == null)
        {
            dataToSave.Add(new XmlKey("ControlledMachine", -1));
        }
        else
        {
            dataToSave.Add(new XmlKey("ControlledMachine", ControlledMachine.gameObject));
        }
        return dataToSave;
    }

    public void AfterDeserialize()
    {
    }

    private enum Actions
    {
        NONE,
        ENTER,
        POUR_FUEL,
        PICK_FUEL_OBJECT
    }
}

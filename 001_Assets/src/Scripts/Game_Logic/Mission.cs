/*
 * Runs one mission as an ordered list of objectives, where each objective's stage number is its
 * index in that list. Subclasses fill the list through the Add helpers. Stages then advance
 * through GoToStage, which sets the chosen objective and may quick-save. OnGameplayEvent passes
 * each gameplay event to the objectives until one accepts it. The component also drives the HUD
 * objective text, its marker pointer and the world marker objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using System.IO;

public class Mission : MonoBehaviour
{
    public GameObject[] Markers;
    /// <summary>
    /// Marker components cached from Markers at the same indices. An entry is null where that
    /// object has no Marker component.
    /// </summary>
    Marker[] _markers;

	public List<AudioClip> Voiceovers;

	/// <summary>
	/// Starting stage; -1 means no stage has been applied yet.
	/// </summary>
	public float TimeRestriction = 0;

    public MissionNumber Number;

    /// <summary>
    /// Next stage number to hand out. It counts up once per objective added, so the stage number
    /// matches the list index that ApplyStage looks up.
    /// </summary>
    int StagesCounter = 0;
    
    public int Stage = -1;
    /// <summary>
    /// Stage already scheduled by GoToStage but not yet applied, so a repeated request during the
    /// delay is dropped.
    /// </summary>
    protected int GoingToStage = -1;

    public string LogFile = "QuestLog.txt";
    protected List<Objective> Objectives = new List<Objective>();

    //audio
    public AudioSource ObjectiveUISource;


    /// <summary>
    /// Marker objects are hidden only when they carry a Marker component; others keep their scene
    /// state.
    /// </summary>
    void Start()
    {
        _markers = new Marker[Markers.Length];
        for (int i = 0; i < Markers.Length; i++)
        {
            _markers[i] = Markers[i].GetComponent<Marker>();
            //hide markers
            if (_markers[i])
            {
                Markers[i].SetActive(false);
            }
        }

		// File.CreateText creates the log or empties an existing one, so each run starts with an
		// empty quest log.
		StreamWriter writer = File.CreateText(LogFile);
		writer.Close();
        lastTime1 = DateTime.Now;
        lastTime2 = DateTime.Now;

        // Falls back to a new UI audio source playing the shared new-objective clip, so
        // SetObjective can always play a sound.
        if (ObjectiveUISource == null)
        {
            ObjectiveUISource = Utils.GetNewUIAudioSource(this.gameObject, clip: Singleton<ClipsManager>.Instance.NewObjective);
        }
    }

    void OnEnable()
    {
        SROptions.Current.OnObjectiveStageChange += Current_OnObjectiveStageChange;
    }


    /// <summary>
    /// Stage changes from the debug options panel apply at once (delay 0) and save.
    /// </summary>
    void Current_OnObjectiveStageChange(int obj)
    {
        GoToStage(obj, 0, true);
    }


    void OnDisable()
    {
        // Unsubscribing here keeps the static options object from calling into a disabled or
        // destroyed mission.
        SROptions.Current.OnObjectiveStageChange -= Current_OnObjectiveStageChange;
    }

    /// <summary>
    /// Looks up the clip whose asset name equals the message key. No match gives null;
    /// SingleOrDefault throws if two clips share that name.
    /// </summary>
    AudioClip GetVoiceoverForMessage(LocalizationKey message)
    {
        if (message == null) return null;

        return Voiceovers.SingleOrDefault(p => p.name == message.GetKey());
    }

    protected void AddPrimeObjective(LocalizationKey message)
    {
        Objectives.Add(new PrimeObjective(this, StagesCounter++, new PDAMessage(message, null, GetVoiceoverForMessage(message))));
    }

    protected void AddFinalObjective(LocalizationKey message, LocalizationKey completeText, FullScreenMoviePlayer moviePlayer = null)
    {
        Objectives.Add(new FinalObjective(this, StagesCounter++, new PDAMessage(message, null, GetVoiceoverForMessage(message)), completeText, moviePlayer));
    }

	/// <summary>
	/// Adds two stages. The first waits for FadedOut at the source marker with an empty action. The
	/// second waits for FadedIn at the target marker and runs offScreenAction. Example: if
	/// StagesCounter is 5, the fade-out becomes stage 5 and the fade-in stage 6.
	/// </summary>
	protected void AddFadeObjective(int fromMarkerId, int toMarkerId, Action offScreenAction)
	{
		Objectives.Add(new FadeObjective (this, StagesCounter++, fromMarkerId, GameplayEvent.FadedOut, () => {} ));
		Objectives.Add(new FadeObjective (this, StagesCounter++, toMarkerId, GameplayEvent.FadedIn, offScreenAction));
	}

	protected Objective AddPickObjective(int markerId, LocalizationKey message, LocalizationKey objective, GameObject objectToPick, float timeDelay = 1f, string objectiveAppend = "")
    {
        Objectives.Add(new PickObjective(this, StagesCounter++, markerId, new PDAMessage(message, objective, GetVoiceoverForMessage(message)), objectToPick, false, objective, objectiveAppend, timeDelay));
        // Returns the objective just added, so the caller can adjust it further.
        return Objectives.Last();
    }

	protected Objective AddFlatbedObjective(int markerId, LocalizationKey message, LocalizationKey objective, GameObject objectToPick, float timeDelay = 1f, string objectiveAppend = "")
	{
		Objectives.Add(new FlatbedObjective(this, StagesCounter++, markerId, new PDAMessage(message, objective, GetVoiceoverForMessage(message)), objectToPick, false, objective, objectiveAppend, timeDelay));
		return Objectives.Last();
	}

    protected Objective AddSimpleObjective(int markerId, LocalizationKey message, LocalizationKey objective, MachineType allowedMachine, GameplayEvent finishCondition, float timeDelay = .1f, string objectiveAppend = "")
    {
		Objectives.Add(new SimpleObjective(this, StagesCounter++, markerId, new PDAMessage(message, objective, GetVoiceoverForMessage(message)), allowedMachine, false, finishCondition, objective, objectiveAppend, timeDelay));
        return Objectives.Last();
    }

    protected void AddSimpleObjective(int markerId, LocalizationKey message, LocalizationKey objective, MachineType allowedMachine, bool allowedOperator, GameplayEvent finishCondition, float timeDelay = 1f, string objectiveAppend = "")
    {
		Objectives.Add(new SimpleObjective(this, StagesCounter++, markerId, new PDAMessage(message, objective, GetVoiceoverForMessage(message)), allowedMachine, allowedOperator, finishCondition, objective, objectiveAppend, timeDelay));
    }

    protected void AddCollectObjective(int markerId, LocalizationKey message, LocalizationKey messageObjective, LocalizationKey objective,
					    ObjectiveContainer objectiveContainer, MiniMarker[] objects, MachineType allowedMachine, float timeDelay = 1f)
    {
        Objectives.Add(new CollectObjective(this, StagesCounter++, markerId, new PDAMessage(message, messageObjective, GetVoiceoverForMessage(message)), objectiveContainer, objects, objective, allowedMachine, timeDelay));
    }


    protected void AddCollectObjective(int markerId, LocalizationKey message, LocalizationKey messageObjective, LocalizationKey objective,
						ObjectiveContainer objectiveContainer, int objectsNr, MachineType allowedMachine, float timeDelay = 1f)
    {
        Objectives.Add(new CollectObjective(this, StagesCounter++, markerId, new PDAMessage(message, messageObjective, GetVoiceoverForMessage(message)), objectiveContainer, objectsNr, objective, allowedMachine, timeDelay));
    }

	protected void AddRemoveObjective(int markerId, LocalizationKey message, LocalizationKey messageObjective, LocalizationKey objective,
					    ObjectiveContainer objectiveContainer, MiniMarker[] objects, MachineType allowedMachine, float timeDelay = 1f)
	{
		Objectives.Add(new RemoveObjective(this, StagesCounter++, markerId, new PDAMessage(message, messageObjective, GetVoiceoverForMessage(message)), objectiveContainer, objects, objective, allowedMachine, timeDelay));
	}

	protected void AddHaulCargoObjective(int markerId, LocalizationKey message, LocalizationKey messageObjective, LocalizationKey objective,
						    HaulController haulController, int requiredObjects, MachineType allowedMachine, float timeDelay = 1f)
	{
		Objectives.Add(new HaulCargoObjective(this, StagesCounter++, markerId, new PDAMessage(message, messageObjective, GetVoiceoverForMessage(message)), haulController, requiredObjects, objective, allowedMachine, timeDelay));
	}

	protected void AddTerrainObjective(int markerId, LocalizationKey message, LocalizationKey messageObjective, LocalizationKey objective,
						    TerrainDeformer terrainDeformer, MachineType allowedMachine, float timeDelay = 1f)
	{
		Objectives.Add(new TerrainObjective(this, StagesCounter++, markerId, new PDAMessage(message, messageObjective, GetVoiceoverForMessage(message)), terrainDeformer, objective, allowedMachine, timeDelay));
	}

    public int GetStage()
    {
        return Stage;
    }

    /// <summary>
    /// Needs a stage that has been applied: with the initial Stage of -1 the list indexer throws.
    /// </summary>
    public MachineType GetAllowedMachine()
    {
        return Objectives[Stage].AllowedMachineType;
    }

    /// <summary>
    /// Requests for the current stage or the pending one are ignored. A different stage requested
    /// during a delay starts a second coroutine, and whichever applies last decides Stage.
    /// </summary>
    public virtual void GoToStage(int stage, float timeDelay = 1, bool shouldSave = true)
    {
        if (stage == Stage || stage == GoingToStage) return;
        GoingToStage = stage;
        StartCoroutine(ApplyStageAfterDelay(stage, shouldSave, timeDelay));
    }

    protected IEnumerator ApplyStageAfterDelay(int stage, bool shouldSave, float timeDelay)
    {
        // With a delay of zero there is no yield, so StartCoroutine runs ApplyStage before
        // GoToStage returns.
        if (timeDelay > 0)
            yield return new WaitForSeconds(timeDelay);

        ApplyStage(stage, shouldSave);
    }

    protected virtual void ApplyStage(int stage, bool shouldSave)
    {
        // Stage numbers past the last objective are ignored and Stage keeps its old value. For
        // example, with 4 objectives a request for stage 4 does nothing.
        if (stage >= Objectives.Count)
            return;

        Stage = stage;

        // The objective is set before the quick-save, so the checkpoint records the new stage.
        Objectives[Stage].Set();

        if (shouldSave)
        {
            SaveSystem.CheckPointManagerBase.Instance.QuickSave();
        }
    }

    /// <summary>
    /// This function serves as an evaluator. It checks the gameplay event against the objectives and
    /// returns true as soon as one of them validates it.
    /// </summary>
    public virtual bool OnGameplayEvent(GameplayEvent gameplayEvent, GameObject sender = null, GameObject questObject = null, params object[] values)
    {
        // Every objective is asked, not only the current one; the order is the order they were
        // added. The base version passes only the event, not the sender, quest object or values.
        foreach (var objective in Objectives)
        {
            if (objective.Validate(gameplayEvent))
                return true;
        }

        return false;
    }

    //support methods
    public void SetObjective(LocalizationKey objective, string appendix = "", bool playClip = false)
    {
        // The HUD shows the localized objective plus the appendix text; the cue sound plays only
        // when asked.
        Singleton<HUD>.Instance.UpdateObjective(objective, appendix);
        if (playClip)
            ObjectiveUISource.Play();
    }

    public void ClearMarker()
    {
        Singleton<HUD>.Instance.SetMarker(null);
    }

    public void SetMarker(int marker)
    {
        // Hides every cached marker first, so at most one indexed marker is active afterwards.
        foreach (Marker quest_marker in _markers)
        {
            if (quest_marker)
                quest_marker.gameObject.SetActive(false);
        }
        // An index outside Markers, such as -1, only clears the HUD pointer.
        if (marker < 0 || marker >= Markers.Length)
        {
            Singleton<HUD>.Instance.SetMarker(null);
            return;
        }
        Marker targetedMarker = _markers[marker];
        if (targetedMarker)
        {
            Markers[marker].SetActive(true);
        }
        // The HUD points at the marker's transform even when it has no Marker component and so was
        // not activated.
        Singleton<HUD>.Instance.SetMarker(Markers[marker].transform);
    }

    /// <summary>
    /// Unlike the indexed overload, this shows the given object without hiding the other markers; a
    /// null object is ignored.
    /// </summary>
    public void SetMarker(GameObject marker)
    {
        if (marker)
        {
            marker.SetActive(true);
            Singleton<HUD>.Instance.SetMarker(marker.transform);
        }
    }

    /// <summary>
    /// Both timestamps are set to the current local time in Start.
    /// </summary>
    internal DateTime lastTime1;
    internal DateTime lastTime2;
}

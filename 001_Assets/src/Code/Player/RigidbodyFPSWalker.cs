/*
 * Drives a first-person character by pushing a Rigidbody rather than setting its position. Each
 * physics step reads input, picks a target velocity for walking, ladder climbing or free flight,
 * and pushes the body toward it with a capped force while applying its own gravity. A downward
 * raycast sets the ground state, which feeds slope slowdown, fall damage and footstep sounds
 * chosen by ground material. Distance travelled drives a sine head bob that LateUpdate applies to
 * the main camera. EnterLadder and ExitLadder switch ladder mode, death and revival move the
 * camera in a coroutine, and static helpers build the control-scheme listings.
 */
using Rewired;
using SaveSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class RigidbodyFPSWalker : Singleton<RigidbodyFPSWalker>, ISerializableComponent
{
	[Header("Footsteps")]
	public Footstep[] Footsteps;

	private CapsuleCollider MyCapsule;

	private Rigidbody MyRigidbody;

	/// <summary>
	/// Ground state from the previous physics step; UpdateGrounded compares it with IsOnGround to
	/// detect take-off and landing.
	/// </summary>
	private bool WasOnGround;

	private bool IsOnGround;

	/// <summary>
	/// Height recorded when the body leaves the ground or a ladder; landing subtracts the current
	/// height from it to get the fall distance.
	/// </summary>
	private float FallStartLevel;

	/// <summary>
	/// Slope steepness in 0..1 (angle from vertical divided by 90), forced to 1 while airborne.
	/// </summary>
	private float SlopePct;

	private float Speed;

	/// <summary>
	/// Rigidbody position at the end of the last FixedUpdate; used to tell whether the body is
	/// climbing and to measure step distance.
	/// </summary>
	private Vector3 LastControllerPosition;

	private Ladder MyLadder;

	private bool WasOnLadder;

	private bool IsOnLadder;

	/// <summary>
	/// Becomes true once the body has been off the ground while on a ladder, so touching the ground
	/// afterwards leaves the ladder, but standing at the foot of it on entry does not.
	/// </summary>
	private bool AllowExitLadder;

	private bool ReverseLadderMoveDirection;

	/// <summary>
	/// Set to the capsule radius in Start; with the ray origin half a radius above the body
	/// position, the ray reaches half a radius below it.
	/// </summary>
	private float GroundRayDistance;

	private bool RefreshLadderMoveDirection = true;

	private Vector3 DefaultCameraOffset;

	private Vector3 SwingCameraOffset;

	private float OffLadderJumpForce = 2f;

	/// <summary>
	/// Fraction of a two-step cycle walked so far, kept in 0..1 by UpdateSteps.
	/// </summary>
	private float StepDistancePct;

	/// <summary>
	/// Sine value from the previous step; a sign change against the new value marks a footstep.
	/// Starting positive means the first swing into negative plays a step.
	/// </summary>
	private float LastSwingOffset = 0.1f;

	private FastTransform CameraBeforeDeath;

	public bool IsRunning
	{
		get;
		private set;
	}

	[Header("Movement")]
	public float WalkSpeed = 3f;

	public float RunSpeed = 6f;

	public float CrouchSpeed = 1f;

	public float LadderSpeed = 3f;

	public float Gravity = 20f;

	public float MaxVelocityChange = 1f;

	public float JumpHeight = 0.75f;

	public float LadderToStairsThreshold = 20f;

	[Header("Camera swing")]
	public float WalkTwoStepsDistance = 4f;

	public float RunTwoStepDistance = 6f;

	public float HoriSwingMult = 0.1f;

	public float VertSwingMult = 0.15f;

	public Vector3 MaxCrouchOffset = Vector3.down;

	private Vector3 CrouchOffset = Vector3.zero;

	public float CrouchCameraSpeed = 3f;

	[Header("Fall")]
	public float MiniumHeightToGetKilled = 6f;

	[Header("Ladder")]
	public float LadderSnapSpeed = 5f;

	/// <summary>
	/// Used by TeleportToSafePlace; Awake replaces a zero vector with the object's starting
	/// position.
	/// </summary>
	public Vector3 SafePos = new Vector3(137f, 1f, -224f);

	private bool IsFlying;

	private AudioSource FlySource;

	private MouseLook _mouseLook;

	/// <summary>
	/// Set from outside this class; FixedUpdate projects it onto the movement force and shrinks the
	/// force cap by it when the two oppose.
	/// </summary>
	internal Vector3 ReactionForce;

	internal Vector3 ReactionPoint;

	private float _hitmapTimeout = 10f;

	public override void Awake()
	{
		base.Awake();
		MyCapsule = GetComponent<CapsuleCollider>();
		MyRigidbody = GetComponent<Rigidbody>();
		this._mouseLook = GetComponent<MouseLook>();
		Footstep = GetComponent<FMODUnity.StudioEventEmitter>();
		// A zero SafePos falls back to the spawn position so TeleportToSafePlace always has a
		// target.
		if (SafePos == Vector3.zero)
		{
			SafePos = base.transform.position;
		}
	}

	private void Start()
	{
		this._lastRot = base.transform.rotation;
		this._lastPos = base.transform.position;
		this._lastposh = base.transform.position;
		// Rotation is frozen and built-in gravity is off because FixedUpdate adds its own gravity
		// force and the body turns only through the transform.
		MyRigidbody.freezeRotation = true;
		MyRigidbody.useGravity = false;
		GroundRayDistance = MyCapsule.radius;
		// The camera's resting local position; LateUpdate adds the crouch and swing offsets to it
		// each frame.
		DefaultCameraOffset = Camera.main.transform.localPosition;
	}

	private void OnEnable()
	{
		RefreshHeadBlob(SaveManager.GetSettingsData());
	}

	public void RefreshHeadBlob(SaveData data)
	{
		// A missing key means the head bob is on at its default strength; a stored 1 keeps it on;
		// any other value zeroes both multipliers, which flattens the swing computed in
		// UpdateSteps.
		if (data.HasKey("HEAD_BLOB"))
		{
			if (data.GetInt("HEAD_BLOB") == 1)
			{
				this.HoriSwingMult = 0.05f;
				this.VertSwingMult = 0.07f;
			}
			else
			{
				this.HoriSwingMult = 0f;
				this.VertSwingMult = 0f;
			}
		}
		else
		{
			this.HoriSwingMult = 0.05f;
			this.VertSwingMult = 0.07f;
		}
	}

	private Vector3 GetGroundRayPosition()
	{
		return MyRigidbody.position + Vector3.up * MyCapsule.radius * 0.5f;
	}

	private void Update()
	{
		// XOR with the button-down flag toggles crouch on each press. This runs in Update because
		// button-down is a per-frame event that FixedUpdate could miss.
		IsCrouching ^= InputManager.GetButtonDown("Crouch");
		this.Heatmap();
	}

	private void Heatmap()
	{
	}

	private void FixedUpdate()
	{
		// Compares the transform with its value at the previous physics step; PositionChanged
		// stays true only for steps in which it moved or turned.
		this.PositionChanged = (this._lastRot != base.transform.rotation || this._lastPos != base.transform.position);
		this._lastRot = base.transform.rotation;
		this._lastPos = base.transform.position;
		IsRunning = InputManager.GetButton("Run");
		if (InputManager.WalkRun)
		{
			// With WalkRun set, the Run button means walk and running is the default.
			IsRunning = !this.IsRunning;
		}
		if (IsCrouching)
		{
			CrouchOffset = Vector3.MoveTowards(CrouchOffset, MaxCrouchOffset, Time.deltaTime * CrouchCameraSpeed);
		}
		else
		{
			CrouchOffset = Vector3.MoveTowards(CrouchOffset, Vector3.zero, Time.deltaTime * CrouchCameraSpeed);
		}
		// Order matters: ground state first, then flight and ladder exit, since the velocity code
		// below branches on all three.
		UpdateGrounded();
		UpdateFlying();
		UpdateLadder();
		Vector3 vector;
		if (MyLadder != null)
		{
			SnapToLadderCenter();
			vector = new Vector3(0f, InputManager.GetAxis("Vertical"), 0f);
			// Releasing the climb input lets the next press re-pick the climb direction from where
			// the camera is looking.
			if (vector == Vector3.zero)
			{
				RefreshLadderMoveDirection = true;
			}
			vector = MyLadder.transform.TransformDirection(vector);
			vector *= LadderSpeed;
			if (this.RefreshLadderMoveDirection)
			{
				// On a two-way ladder the climb is reversed when the camera faces closer to the
				// ladder's down axis than its up axis, so pushing forward climbs the way the
				// player looks.
				this.ReverseLadderMoveDirection = (!MyLadder.OneDirection && Vector3.Angle(Camera.main.transform.forward, MyLadder.transform.up) > Vector3.Angle(Camera.main.transform.forward, -MyLadder.transform.up));
				this.RefreshLadderMoveDirection = false;
			}
			vector *= (float)((!ReverseLadderMoveDirection) ? 1 : -1);
		}
		else
		{
			vector = new Vector3(InputManager.GetAxis("Horizontal"), 0f, InputManager.GetAxis("Vertical"));
			Vector3 normalized = vector.normalized;
			// Scaling each input axis by its share of the unit direction stops diagonals from
			// being faster: input (1,0,1) normalises to (0.707,0,0.707) and the result is the
			// same, length 1 instead of 1.414, while (0.5,0,0) stays (0.5,0,0).
			normalized.x = Mathf.Abs(normalized.x);
			normalized.z = Mathf.Abs(normalized.z);
			vector = Vector3.Scale(normalized, vector);
			vector = base.transform.TransformDirection(vector);
			if (IsFlying)
			{
				Vector3 vector2 = Camera.main.transform.forward * InputManager.GetAxis("Vertical");
				Vector3 vector3 = Camera.main.transform.right * InputManager.GetAxis("Horizontal");
				vector = vector2 + vector3;
				// Flight follows the camera's forward and right axes, so looking up or down moves
				// vertically; speed is WalkSpeed*5 (15 at defaults) or RunSpeed*10 (60).
				Speed = ((!IsRunning) ? (WalkSpeed * 5f) : (RunSpeed * 10f));
			}
			else if (IsOnGround)
			{
				Speed = ((!IsRunning) ? WalkSpeed : RunSpeed);
				Speed = ((!IsCrouching) ? Speed : CrouchSpeed);
				// Speed is reduced only while climbing, judged by height gained since the last
				// step. On a 30° slope SlopePct is 30/90 = 0.33, so walking speed 3 drops to 2; on
				// metal the pct is scaled by 0.75 to 0.25, giving 2.25.
				if (LastControllerPosition.y < MyRigidbody.position.y)
				{
					Speed *= 1f - SlopePct;
				}
			}
			// In the air Speed keeps its last ground or flight value, so the player keeps steering
			// at that speed.
			vector *= Speed;
		}
		if (!Singleton<Player>.Instance.IsAlive())
		{
			// A dead player gets a zero target, so the force below brakes the body to a stop
			// instead of leaving it uncontrolled.
			vector = Vector3.zero;
		}
		Vector3 velocity = MyRigidbody.velocity;
		// Velocity change needed to reach the target, clamped per axis to ±MaxVelocityChange so
		// the body accelerates over several steps.
		Vector3 vector4 = vector - velocity;
		vector4.x = Mathf.Clamp(vector4.x, 0f - MaxVelocityChange, MaxVelocityChange);
		if (MyLadder != null || IsFlying)
		{
			vector4.y = Mathf.Clamp(vector4.y, 0f - MaxVelocityChange, MaxVelocityChange);
		}
		else
		{
			// On foot the vertical change is dropped, leaving vertical motion to gravity and
			// jumping.
			vector4.y = 0f;
		}
		vector4.z = Mathf.Clamp(vector4.z, 0f - MaxVelocityChange, MaxVelocityChange);
		// Dividing by the physics step makes a ForceMode.Force push over one step produce the
		// clamped velocity change. For example, mass 1, Δv 1 and a 0.02 s step give 50.
		Vector3 vector5 = vector4 * MyRigidbody.mass / Time.fixedDeltaTime;
		float num = vector5.magnitude;
		if (Vector3.Dot(ReactionForce, vector5) < 0f)
		{
			// When an outside reaction force opposes the movement force, only its component along
			// that force is kept, and its size lowers the cap. The cap never goes below 10.
			ReactionForce = Vector3.Project(ReactionForce, vector5.normalized);
			num -= ReactionForce.magnitude;
		}
		if (num < 10f)
		{
			num = 10f;
		}
		vector5 = Vector3.ClampMagnitude(vector5, num);
		MyRigidbody.AddForce(vector5, ForceMode.Force);
		if ((IsOnGround || MyLadder != null) && InputManager.GetButton("Jump") && Singleton<Player>.Instance.IsAlive())
		{
			// Take-off speed for a given jump height under constant gravity is sqrt(2·h·g): 0.75 m
			// at gravity 20 gives about 5.48.
			float num2 = Mathf.Sqrt(2f * JumpHeight * Gravity);
			if (MyLadder != null)
			{
				// Jumping off a ladder throws the body along the ladder's forward axis at twice
				// the jump speed (about 10.95 at defaults), replacing the whole velocity.
				MyRigidbody.velocity = MyLadder.transform.forward * num2 * OffLadderJumpForce;
			}
			else
			{
				MyRigidbody.velocity = new Vector3(velocity.x, num2, velocity.z);
			}
		}
		if (MyLadder == null && !IsFlying)
		{
			// Custom gravity scaled by mass, skipped on ladders and in flight so those modes hold
			// their height.
			MyRigidbody.AddForce(new Vector3(0f, (0f - Gravity) * MyRigidbody.mass, 0f));
		}
		if (!IsFlying)
		{
			UpdateSteps();
		}
		LastControllerPosition = MyRigidbody.position;
		WasOnGround = IsOnGround;
		WasOnLadder = IsOnLadder;
	}

	private void UpdateSteps()
	{
		// Distance moved since the previous physics step, since LastControllerPosition is updated
		// only at the end of FixedUpdate.
		float num = Vector3.Magnitude(LastControllerPosition - MyRigidbody.position);
		float num2 = (!IsRunning) ? WalkTwoStepsDistance : RunTwoStepDistance;
		if (MyLadder != null)
		{
			// On a ladder a cycle is half the walking length, so rungs sound twice as often.
			num2 = WalkTwoStepsDistance * 0.5f;
		}
		StepDistancePct += num / num2;
		if (StepDistancePct > 1f)
		{
			// Only one cycle is removed per step, which keeps the value in 0..1 as long as a
			// single step covers less than one cycle.
			StepDistancePct -= 1f;
		}
		// One full sine period per cycle crosses zero twice, giving two footsteps per cycle. At
		// the default walking distance of 4 that is a step about every 2 units.
		float num3 = Mathf.Sin(StepDistancePct * 2f * Mathf.PI);
		SwingCameraOffset.x = num3 * HoriSwingMult;
		// The vertical offset peaks as the sine crosses zero, which is when a footstep plays, and
		// dips at mid-stride.
		SwingCameraOffset.y = (1f - Mathf.Abs(num3)) * VertSwingMult;
		if (num3 * LastSwingOffset < 0f)
		{
			this.PlayFootstep((!(MyLadder != null)) ? string.Empty : "Metal");
		}
		LastSwingOffset = num3;
	}

	private void UpdateFlying()
	{
		bool isFlying = IsFlying;
		// Flight lasts only while the debug option is on and the right mouse button is held; the
		// transitions below run once on each change.
		IsFlying = (SROptions.Current.SuperManMode && Input.GetKey(KeyCode.Mouse1));
		if (IsFlying && !isFlying)
		{
			// Collisions are off while flying so the body passes through geometry. They are turned
			// back on and the camera is reset on landing.
			MyRigidbody.detectCollisions = false;
		}
		else if (!IsFlying && isFlying)
		{
			MyRigidbody.detectCollisions = true;
			_mouseLook.ResetCameraAfterFly();
		}
	}

	private void UpdateLadder()
	{
		if (IsOnLadder && !IsOnGround)
		{
			AllowExitLadder = true;
		}
		if (IsOnLadder && IsOnGround && AllowExitLadder)
		{
			ExitLadder();
		}
	}

	private void UpdateGrounded()
	{
		RaycastHit hitInfo;
		int mask = LayerMask.GetMask("PickedObject");
		mask = ~mask;
		// The "PickedObject" layer is masked out so a carried object under the player does not
		// count as ground, and triggers are ignored.
		IsOnGround = Physics.Raycast(GetGroundRayPosition(), -Vector3.up, out hitInfo, GroundRayDistance, mask, QueryTriggerInteraction.Ignore);
		// A fall starts when the body leaves the ground without a ladder or leaves a ladder while
		// airborne.
		if ((WasOnGround && !IsOnGround && !IsOnLadder) || (WasOnLadder && !IsOnLadder && !IsOnGround))
		{
			FallStartLevel = MyRigidbody.position.y;
		}
		else if (IsOnGround && !WasOnGround && !WasOnLadder)
		{
			FallingDamageAlert(FallStartLevel - MyRigidbody.position.y);
		}
		// hitInfo is valid only when the ray hit, hence the airborne branch. A 45° surface gives
		// 0.5.
		SlopePct = ((!IsOnGround) ? 1f : Mathf.Clamp01(Vector3.Angle(hitInfo.normal, Vector3.up) / 90f));
		// This returns a hit count and fills _returnedmaterials, which HasMat reads next.
		int groundMaterialName = GetGroundMaterialName();
		if (HasMat(new string[]
		{
			"Metal"
		}, groundMaterialName))
		{
			SlopePct *= 0.75f;
		}
	}

	private void LateUpdate()
	{
		// Camera offsets are applied only when grounded or climbing, alive and unpaused; otherwise
		// the camera keeps its last local position, so the bob freezes mid-air.
		if ((IsOnGround || MyLadder != null) && Singleton<Player>.Instance.IsAlive() && Time.timeScale > 0f)
		{
			Camera.main.transform.localPosition = DefaultCameraOffset + CrouchOffset;
			Camera.main.transform.Translate(SwingCameraOffset, Space.Self);
		}
	}

	public void Teleport(Transform destination)
	{
		// Fetches the Rigidbody if Awake has not cached it yet.
		if (MyRigidbody == null)
		{
			MyRigidbody = GetComponent<Rigidbody>();
		}
		// Both the body and the transform are set, and velocities zeroed, so the move takes effect
		// at once and carries no momentum.
		MyRigidbody.position = destination.position;
		MyRigidbody.rotation = destination.rotation;
		base.transform.position = destination.position;
		base.transform.rotation = destination.rotation;
		MyRigidbody.velocity = Vector3.zero;
		MyRigidbody.angularVelocity = Vector3.zero;
	}

	public Vector3 GetPosition()
	{
		return MyRigidbody.position;
	}

	public Vector3 GetVelocity()
	{
		return MyRigidbody.velocity;
	}

	public float GetRunPct()
	{
		// Maps current speed onto 0..1 between walk and run speed, clamped: 4.5 at defaults gives
		// 0.5, and anything at or below 3 gives 0.
		return Mathf.InverseLerp(WalkSpeed, RunSpeed, GetVelocity().magnitude);
	}

	public void EnterLadder(Ladder ladder)
	{
		MyLadder = ladder;
		IsOnLadder = true;
		AllowExitLadder = false;
		RefreshLadderMoveDirection = false;
		// Starting nearer the ladder's end than its beginning reverses the climb direction.
		ReverseLadderMoveDirection = (Vector3.Distance(MyRigidbody.position, MyLadder.GetLadderEnd()) < Vector3.Distance(MyRigidbody.position, MyLadder.GetLadderBegin()));
	}

	public void ExitLadder()
	{
		MyLadder = null;
		IsOnLadder = false;
	}

	private void SnapToLadderCenter()
	{
		Vector3 closestPointOnLine = Utils.GetClosestPointOnLine(MyLadder.GetLadderBegin(), MyLadder.GetLadderEnd(), MyRigidbody.position);
		// Each physics step moves the body a step scaled by LadderSnapSpeed and the physics step
		// toward the nearest point on the segment between the ladder's ends, centring it on the
		// ladder.
		MyRigidbody.position = Utils.TweenTo(MyRigidbody.position, closestPointOnLine, LadderSnapSpeed * Time.fixedDeltaTime);
	}

	private int GetGroundMaterialName()
	{
		if (IsOnGround)
		{
			// Up to two hits fit in the preallocated buffer; their physic material names go into
			// the matching slots of _returnedmaterials. Returns the hit count, 0 when airborne.
			int num = Physics.RaycastNonAlloc(GetGroundRayPosition(), new Vector3(0f, -1f, 0f), this._raycasts, GroundRayDistance, -5, QueryTriggerInteraction.Ignore);
			for (int i = 0; i < num; i++)
			{
				this._returnedmaterials[i] = this._raycasts[i].collider.material.name;
			}
			return num;
		}
		return 0;
	}

	private void PlayFootstep(string materialName = "")
	{
		int num;
		// An empty name means the sound follows the ground under the player and stays silent when
		// nothing is hit; a given name such as "Metal" is used on its own.
		if (materialName == string.Empty)
		{
			num = GetGroundMaterialName();
			if (num == 0)
			{
				return;
			}
		}
		else
		{
			num = 1;
			this._returnedmaterials[0] = materialName;
		}
		bool flag = false;
		foreach (Footstep footstep in Footsteps)
		{
			// Only the first Footstep entry whose names match gets its parameter set to 1, so
			// earlier entries win; every other parameter is set to 0 before the emitter plays.
			if (!flag && HasMat(footstep.MaterialNames, num))
			{
				Footstep.SetParameter(footstep.ParameterName, 1f);
				flag = true;
			}
			else
			{
				Footstep.SetParameter(footstep.ParameterName, 0f);
			}
		}
		Footstep.Play();
	}

	private bool HasMat(string[] materialnames, int nmat)
	{
		foreach (string text in materialnames)
		{
			for (int j = 0; j < nmat; j++)
			{
				// Prefix matching lets a material name with extra text after it still match.
				if (this._returnedmaterials[j].StartsWith(text))
				{
					return true;
				}
			}
		}
		return false;
	}

	public FMODUnity.StudioEventEmitter Footstep;

	/// <summary>
	/// Shared by GetGroundMaterialName, PlayFootstep and HasMat; their size must match _raycasts so
	/// every hit has a slot.
	/// </summary>
	private string[] _returnedmaterials = new string[2];

	private RaycastHit[] _raycasts = new RaycastHit[2];

	private void FallingDamageAlert(float fallDistance)
	{
		// With the default 6: falls of 6 or more deal 1 damage; falls above 3 deal a share, for
		// example 4.5/6 = 0.75; shorter falls only play a landing step.
		if (fallDistance >= MiniumHeightToGetKilled)
		{
			Singleton<Player>.Instance.TakeDamage(1f, DamageSource.Fall);
		}
		else if (fallDistance > MiniumHeightToGetKilled * 0.5f)
		{
			PlayFootstep(string.Empty);
			Singleton<Player>.Instance.TakeDamage(fallDistance / MiniumHeightToGetKilled, DamageSource.Fall);
		}
		else
		{
			PlayFootstep(string.Empty);
		}
	}

	public void PlayDeath()
	{
		// A coin flip picks which side the camera drops to and which way it rolls.
		bool flag = UnityEngine.Random.Range(0f, 1f) > 0.5f;
		FastTransform fastTransform = new FastTransform(Camera.main.transform, Space.World);
		fastTransform.Position += Camera.main.transform.forward * 1f;
		fastTransform.Position += Camera.main.transform.right * ((!flag) ? 2f : (-2f));
		// The target sits just above the body's base with the view rolled 90°, as if lying on the
		// ground.
		fastTransform.Position.y = MyRigidbody.position.y + 0.2f;
		fastTransform.Rotation *= Quaternion.Euler(0f, 0f, (!flag) ? (-90f) : 90f);
		// The pre-death camera pose is saved so PlayResurection can move back to it; that call
		// relies on this one having run first.
		this.CameraBeforeDeath = new FastTransform(Camera.main.transform, Space.World);
		StartCoroutine(this.MoveCamera(this.CameraBeforeDeath, fastTransform, 0.4f));
		Camera.main.GetComponent<MouseLook>().enabled = false;
		base.gameObject.GetComponent<MouseLook>().enabled = false;
		Singleton<Utils>.Instance.SetBlur(true);
		ColorCurvesState colorCurvesState = new ColorCurvesState(0f, 0.3f, 0.3f, 0.3f);
		// The mission fails only after the 2-second fade completes.
		Singleton<Utils>.Instance.FadeScreenToState(colorCurvesState, 2f, delegate
		{
			MissionManager.FailMission(new LocalizationKey("FAIL_REASON_DEATH"));
		});
		// The same "Death" key is passed when PlayResurection unblocks the pause menu.
		InputManager.SetPauseMenuBlocked(true, "Death");
	}

	public void PlayResurection()
	{
		StartCoroutine(MoveCamera(new FastTransform(Camera.main.transform, Space.World), this.CameraBeforeDeath, 0.2f));
		Camera.main.GetComponent<MouseLook>().enabled = true;
		base.gameObject.GetComponent<MouseLook>().enabled = true;
		Singleton<Utils>.Instance.SetBlur(false);
		MissionManager.UnfailMission();
		InputManager.SetPauseMenuBlocked(false, "Death");
		Singleton<Utils>.Instance.FadeScreenToState(Singleton<Utils>.Instance.CCSDefault, 2f, delegate
		{
		});
	}

	private IEnumerator MoveCamera(FastTransform fromTransform, FastTransform toTransform, float duration)
	{
		float timer = 0f;
		while (timer < duration)
		{
			// Cubic ease-out: fast at first, then slowing. Halfway through, t = 1 + (-0.5)^3 =
			// 0.875. The loop ends once the timer reaches the duration, so the last frame applied
			// has t just below 1.
			float num = 1f + Mathf.Pow(timer / duration - 1f, 3f);
			Camera.main.transform.position = Vector3.Lerp(fromTransform.Position, toTransform.Position, num);
			Camera.main.transform.rotation = Quaternion.Slerp(fromTransform.Rotation, toTransform.Rotation, num);
			timer += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Cached across calls and instances; GetControlScheme rebuilds it only when it is null or a
	/// reload is forced.
	/// </summary>
	private static ControlScheme MyControlScheme = null;

	internal bool IsCrouching;

	public static ControlScheme GetControlScheme(bool forceReload = false, bool isPad = false)
	{
		if (MyControlScheme == null || forceReload)
		{
			if (Singleton<Player>.IsInstanced() && Singleton<Player>.Instance.InGoldPanning)
			{
				// The gold-panning scheme replaces the cache and returns early, leaving the map
				// name that GoldPanControls set instead of clearing it.
				MyControlScheme = GoldPanControls(isPad, Singleton<Player>.Instance.InGoldTake);
				return MyControlScheme;
			}
			Singleton<InputManager>.Instance.CurrentMapName = "Walk";
			MyControlScheme = new ControlScheme("CONTROLS_PLAYER_MOVEMENT");
			if (isPad)
			{
				// Camera-axis entries are listed only for gamepads.
				MyControlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
				MyControlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
				MyControlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
				MyControlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);
				MyControlScheme.AddLine();
			}
			MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_FORWARD", "Vertical", Pole.Positive);
			MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_BACKWARD", "Vertical", Pole.Negative);
			MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_LEFT", "Horizontal", Pole.Negative);
			MyControlScheme.AddEntry("CONTROLS_PLAYER_MOVE_RIGHT", "Horizontal", Pole.Positive);
			MyControlScheme.AddLine();
			MyControlScheme.AddEntry("CONTROLS_PLAYER_ACTION", "Action");
			// The label follows the WalkRun inversion in FixedUpdate, where the Run button means
			// walk.
			if (InputManager.WalkRun)
			{
				MyControlScheme.AddEntry("CONTROLS_PLAYER_WALK", "Run");
			}
			else
			{
				MyControlScheme.AddEntry("CONTROLS_PLAYER_RUN", "Run");
			}
			MyControlScheme.AddEntry("CONTROLS_PLAYER_JUMP", "Jump");
            MyControlScheme.AddEntry("CONTROLS_PLAYER_CROUCH", "Crouch");
            MyControlScheme.AddLine();
			MyControlScheme.AddEntry("CONTROLS_NEXT_TOOL", "NextItem");
			MyControlScheme.AddEntry("CONTROLS_PREV_TOOL", "PrevItem");
			MyControlScheme.AddEntry("CONTROLS_TOOL_ACTION_1", "ToolAction1");
			MyControlScheme.AddEntry("CONTROLS_TOOL_ACTION_2", "ToolAction2");
			MyControlScheme.AddEntry("CONTROLS_PLAYER_LIGHTS", "PlayerTorch");
			MyControlScheme.AddLine();
			MyControlScheme.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
			MyControlScheme.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
			MyControlScheme.AddEntry("CONTROLS_MAP", "JournalMenu");
			MyControlScheme.AddEntry("CONTROLS_MENU", "Pause");
			Singleton<InputManager>.Instance.CurrentMapName = string.Empty;
		}
		return MyControlScheme;
	}

	public static ControlScheme GoldPanControls(bool forPad, bool inGoldTake)
	{
		// Returns one of two fresh schemes, for panning or for taking gold. Each sets its own
		// input map name, and only the take mode lists camera axes for a gamepad.
		if (!inGoldTake)
		{
			ControlScheme controlScheme = new ControlScheme("GOLD_PANNING");
			Singleton<InputManager>.Instance.CurrentMapName = "GoldPanning";
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_CHANGE_MODE_GOLD_TAKE", "ChangeMode");
			controlScheme.AddLine();
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_MOVE_RIGHT", "Mouse X", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_MOVE_FORWARD", "Mouse Y", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_MOVE_LEFT", "Mouse X", Pole.Negative);
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_MOVE_BACK", "Mouse Y", Pole.Negative);
			controlScheme.AddLine();
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_MOVE_UP", "UpDown", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_MOVE_DOWN", "UpDown", Pole.Negative);
			controlScheme.AddLine();
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_FORWARD", "Vertical", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_BACK", "Vertical", Pole.Negative);
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_LEFT", "Horizontal" , Pole.Negative);
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_RIGHT", "Horizontal" , Pole.Positive);
			controlScheme.AddLine();
			controlScheme.AddEntry("CONTROLS_GOLD_PANNING_EXIT_PANNING", "ExitPanning");
			return controlScheme;
		}
		ControlScheme controlScheme2 = new ControlScheme("GOLD_PANNING_TAKE_GOLD");
		Singleton<InputManager>.Instance.CurrentMapName = "GoldPicking";
		controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_CHANGE_MODE_PANNING", "ChangeMode");
		controlScheme2.AddLine();
		controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_PICKUP_GOLD", "Action");
		controlScheme2.AddLine();
		if (forPad)
		{
			controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_MOVE_RIGHT", "Mouse X", Pole.Positive);
			controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_MOVE_FORWARD", "Mouse Y", Pole.Positive);
			controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_MOVE_LEFT", "Mouse X", Pole.Negative);
			controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_MOVE_BACK", "Mouse Y", Pole.Negative);
			controlScheme2.AddLine();
		}
		controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_FORWARD", "Vertical", Pole.Positive);
		controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_BACK", "Vertical", Pole.Negative);
		controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_LEFT", "Horizontal", Pole.Negative);
		controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_ROTATE_RIGHT", "Horizontal", Pole.Positive);
		controlScheme2.AddLine();
		controlScheme2.AddEntry("CONTROLS_GOLD_PANNING_EXIT_PANNING", "ExitPanning");
		return controlScheme2;
	}

	public void TeleportToSafePlace()
	{
		// Only the transform moves; the Rigidbody's velocity and position are not reset here,
		// unlike Teleport.
		base.transform.position = SafePos;
	}

	public List<XmlKey> Serialize()
	{
		// Only the crouch toggle is saved.
		List<XmlKey> list = new List<XmlKey>();
		list.Add(new XmlKey("IsCrouching", IsCrouching));
		return list;
	}

	public void AfterDeserialize()
	{
	}

	private Vector3 _lastPos;

	private Quaternion _lastRot;

	public bool PositionChanged = false;

	private Vector3 _lastposh;
}

/*
 * Drives one cloud object: either a particle-based cloud (Base or Volumetric) or a shader-driven
 * dome (PerlinDomeCloud), keeping its material in step with the day cycle and weather it reads
 * from the components on the object tagged "EnvGat". Awake and Start gather those components, the
 * parent's ACF settings and the position of the "OCStart" sibling, then run the setup for the
 * cloud's type; the first Update finishes setup in FirstRunSetUp, which needs both. Each frame,
 * the shared ramp value cloudRampModifier advances through 0..1 over one day cycle and samples the
 * color gradient and alpha curve, while the overcast level picks the alpha target. Base clouds
 * also drift, zig-zag, climb or sink, and fade out and respawn when far from their target. Perlin
 * domes ease brightness, spec power, darkness and normal-map strength toward time-of-day targets,
 * with a short brightness flash when the TL event fires.
 */
using UnityEngine;


/// <summary>
/// Expects a parent that has an ACF component and a child named OCStart, and a Renderer on this
/// object; non-Perlin types also read a ParticleRenderer through pRenderer.
/// </summary>
public class EGClouds : MonoBehaviour {

    /// <summary>
    /// Update runs movement only for Base and shader updates only for PerlinDomeCloud, and
    /// LateUpdate recolors particles only for Volumetric; the other checks split PerlinDomeCloud
    /// from all remaining types.
    /// </summary>
    public enum CloudTypes
    {
        Base,
        Volumetric,
        PerlinDomeCloud,
        FlatCloudGradient3x3,
    }

    public enum ColorModes
    {
        Gradient,
        FixColor,
        CubeMapColor,
    }

	/// <summary>
	/// Point that the distance checks measure against; when it is null, InitBaseCloud fills it from
	/// the main camera or the EnvGat object, depending on _targetToRef.
	/// </summary>
	public Transform targetRef;

	private Projector projector;
	/// <summary>
	/// World position of the OCStart sibling, captured in Awake; its x becomes the respawn x of a
	/// Base cloud.
	/// </summary>
	public Vector3 OCStartCloudPosRef;
	private Transform myTransform;

	/// <summary>
	/// Both references are filled lazily by CheckReferences from the object tagged "EnvGat".
	/// </summary>
	private EnvironmentGator accessEnvGat;
	private AtmosGator accessAtmosGat;   
     
    public CloudTypes CloudType;

    public enum TargetsToRef
	{
		Player,
		EnvGat
	}
	public TargetsToRef _targetToRef = TargetsToRef.EnvGat;
	
	public bool HasMovement = true;
	/// <summary>
	/// Picked at random in Awake; decides whether the zig-zag cycle starts by yawing positively or
	/// negatively.
	/// </summary>
	private bool firstTurnRight = true;
	public float MovementSpeed = 10.0f;
	
	public float ReachLowAltAtThisSpeed = 3.0f;
	public float ReachHiAltAtThisSpeed = 6.2f;
	
	/// <summary>
	/// Percent of maxViewDistance at which a looping Base cloud starts to fade and respawn; with a
	/// far plane of 1000 and 75, that happens at 750 units.
	/// </summary>
	public float MaxDistFromTgtToResetPercentage = 75.0f;
	
	/// <summary>
	/// Vertical span, in world units, over which LateUpdate spreads particle heights from base
	/// color to highlight.
	/// </summary>
	private int CloudHeight = 400;
    public float RotationSpeed = 0.01f;
	/// <summary>
	/// Subtracted from each particle's normalized height in LateUpdate; ColorFollowGradient eases
	/// it toward targetDensityOffset.
	/// </summary>
	public float currentDensityOffset = 0.2f;
    private Color volCloudHiLightColor = Color.white;
    private Color CloudsBaseColor = Color.gray;

    public enum InGameCloudsFunctions
    {
        FreeCloud,
        OCStart,
        OverCast,
        OverCastL1,
        OverCastL2,
        SpecPoweredL3,
        None,
    }
	public InGameCloudsFunctions CloudPurpose;

    /// <summary>
    /// BaseCloudsUpdate maps these to world vectors, with N as +z and E as +x; the diagonals are
    /// normalized to unit length.
    /// </summary>
    public enum Directions { N, NE, E, SE, S, SW, W, NW }
	/// <summary>
	/// Amount InitPerlin subtracts from every local-scale axis, applied only when all three axes
	/// are at least this large.
	/// </summary>
	public float LayerScaleOffset;
	
	/// <summary>
	/// While true, AdjustAlpha fades a Base cloud to zero instead of toward its target, then moves
	/// it to the respawn point and clears the flag.
	/// </summary>
	public bool IsResettingPosition;
	public bool RandomizeCloudTileAtStart;
	public bool isSingleTexture;
	public bool isAnimatingUV;
	public bool SwitchTextTileOnRespawn;
	public bool HasZigZagMovs;
	public bool IsLoopingOver;
	/// <summary>
	/// Multiplied by Time.deltaTime to give SmoothDamp's smooth time in AdjustAlpha; at 60 fps,
	/// 2500 gives about 41.7 seconds.
	/// </summary>
	public float AlphaSpeed = 2500.0f;

	/// <summary>
	/// Base darkness chosen once in FirstRunSetUp; AdjustDarkness adds or subtracts time-of-day and
	/// weather offsets around it.
	/// </summary>
	private float darknessTargetValue = 0.4f;
	public float MaxDarkness = 0.5f;
	public float DarknessSpeed = 0.4f;
	public bool IsInsideTheGdome;
	public bool hasMovementRestrictions;
	private float originalAlpha;
	/// <summary>
	/// Distance from targetRef at which a looping Base cloud begins its reset, derived in
	/// InitBaseCloud.
	/// </summary>
	private float HowFarFromTargetBeforeReset;
	public float distanceFromRef;
	/// <summary>
	/// Far clip plane of the camera tagged MainCamera; in the EnvGat branch, 10000 is used when no
	/// such camera exists.
	/// </summary>
	private float maxViewDistance;
	public Vector3 reSpawnPoint;
	/// <summary>
	/// Set by RandomizeAltitude; a cloud inside the GDome climbs until it reaches this height.
	/// </summary>
	private float targetAltitude;
	/// <summary>
	/// A quarter of AcfBaseCloudsAlt; a sinking Base cloud stops descending once at or below it.
	/// </summary>
	private float lowestAltitude;
	public Directions _activeDirection;
	private Vector3 direction;
	/// <summary>
	/// Length of each zig-zag phase; the timers advance at half real time, so a rotationTime of 12
	/// makes each phase last 24 seconds.
	/// </summary>
	private float rotationTime;
	private float positiveRotationTimer;
	private float keepDirectionTimer;
	private float negativeRotationTimer;
	/// <summary>
	/// Value that currentDensityOffset approaches each frame for Volumetric clouds.
	/// </summary>
	public float targetDensityOffset;
	private float particleHeight;
	private float CloudAlt;
    public ParticleRenderer pRenderer;
    private Color originalColor = Color.white;
    public bool UseGradient = true;
    
    /// <summary>
    /// Material whose texture scales PerlinCloudsTiling sets; filled from the renderer when left
    /// unassigned.
    /// </summary>
    public Material MatCurrent;

	/// <summary>
	/// Cell offsets in a 4x4 texture atlas, each one of 0, 0.25, 0.5 or 0.75 when randomized.
	/// </summary>
	public float xTextureOffset;
	public float yTextureOffset;
	/// <summary>
	/// A zero component is replaced by 1 in PerlinCloudsTiling before the scale is applied.
	/// </summary>
	public Vector2 EGCP_Tiling;
	
	/// <summary>
	/// Last alpha applied by SetAlphaTo; FirstRunSetUp uses it as the alpha of the fixed base
	/// color.
	/// </summary>
	private float startAlpha;
	/// <summary>
	/// SmoothDamp velocity state carried between frames by AdjustAlpha, for both the normal and the
	/// reset fade.
	/// </summary>
	private float CloudAlphaRefVelocity;
	/// <summary>
	/// One-shot requests: Update hands them to SetAlphaTo, which clears both flags.
	/// </summary>
	public bool AdjustAlphaToOne;
	public bool AdjustAlphaToZero;
	
	public bool FixDayAlpha;
	public float DayAlpha;
	
	public bool FixNightAlpha;
	public float NightAlpha;
	
	public bool UseAlphaCurve;
	/// <summary>
	/// Sampled at cloudRampModifier and, when enabled, overrides the overcast alpha and the fixed
	/// day and night alphas.
	/// </summary>
	public AnimationCurve AlphaCurve;
	public bool ForceThisCloudDarkness;
	private float darknessRefSpeed;
	public bool ProjectShadows;
	public Gradient cloudGradient;
	/// <summary>
	/// One divided by DayCycleInSeconds, the amount added to cloudRampModifier per second.
	/// </summary>
	private float cloudRampSteps;
	/// <summary>
	/// Fraction of the current day cycle, kept near 0..1 by subtracting 1 when it passes 1; it
	/// indexes cloudGradient and AlphaCurve.
	/// </summary>
	private float cloudRampModifier;
	
	public ColorModes ColorMode;
	public bool UseFixColor;
	public bool UseCubeMapColor;
	public bool IsSpecPower;
    public float MaxSpecPow = 20.0f;
	
    public bool OverrideBrightness;
    public float BrightnessMultiplier = 2.0f;
	/// <summary>
	/// Components hold day (x), night (y), sunrise (z) and sunset (w) brightness, as filled in
	/// Start and read in Brightness.
	/// </summary>
	public Vector4 BrightnessValues;
	public bool MultiplyBrightness;
	
	public bool BrightnessIsDynamic = true;
	public float FixBrightness = 12.0f;

	public float PerlinSpeed;
	public bool FixSpeed;
	
	public float PerlinScale = 0.19f;
	
	public bool AutoNormalMap = true;
	public float NormalMapMax = 1.0f;

	/// <summary>
	/// When set, Awake subscribes ActivateTL to EGEventsManager.OnTLActive and OnDisable removes
	/// it.
	/// </summary>
	public bool HasTL;
	private bool TLActive;
	public float TLDuration = 0.5f;
	public float TLStrength = 2.0f;
	private float tlTimer;
	/// <summary>
	/// Brightness before the latest Brightness step; ThunderLighting scales it and restores it.
	/// </summary>
	private float lastBrightness;
	/// <summary>
	/// Filled by InitBooleans from the shader properties the material exposes, so per-frame code
	/// skips the missing ones.
	/// </summary>
	private bool hasDarkness;
    public bool hasNormalMap;
	private bool hasSpecColor;
	private bool hasBrightness;
	private bool hasBlendTexture;
	/// <summary>
	/// Makes Update call FirstRunSetUp exactly once; FirstRunSetUp clears it at its end.
	/// </summary>
	private bool isFirstRun = true;
    public bool AutoScale = true;
	/// <summary>
	/// When set, Update stops refreshing the gradient color, darkness and spec color in
	/// ColorFollowGradient.
	/// </summary>
	public bool FreezeCloudGradients;

	/// <summary>
	/// Runs before Start, so references, the particle renderer and the OCStart position exist
	/// before any type-specific setup.
	/// </summary>
	void Awake () {

		CheckReferences();

		if(CloudType != CloudTypes.PerlinDomeCloud)
		{
            if (pRenderer == null)
            {
                pRenderer = transform.GetComponent<ParticleRenderer>();
            }
		}

        // The parent must have a child named OCStart; otherwise Find returns null and reading its
        // transform throws.
        OCStartCloudPosRef = transform.parent.transform.Find("OCStart").transform.position;

		// The int overload returns 1..9, so values 6 to 9 give a 4-in-9 chance of starting with a
		// positive turn.
		firstTurnRight = Random.Range(1, 10) > 5 ? true : false;
        // The int overload excludes the upper bound, so rotationTime is a whole number from 12 to
        // 23.
        rotationTime = Random.Range(12, 24);

		if(HasTL)
		{
			EGEventsManager.OnTLActive += ActivateTL;
		}
	}
	
	/// <summary>
	/// Copies gradient, base color and brightness settings from the parent's ACF and the
	/// AtmosGator, then runs the setup for the cloud's type.
	/// </summary>
	void Start() 
	{

		CheckReferences();
		lowestAltitude = accessAtmosGat.AcfBaseCloudsAlt / 4;
		myTransform = transform;

        cloudGradient = transform.parent.GetComponent<ACF>().CloudsColorGradient;
        CloudsBaseColor = transform.parent.GetComponent<ACF>().CloudsBaseColor;
        // Vector order must match Brightness: day, night, sunrise, sunset.
        if(!OverrideBrightness)
		    BrightnessValues = new Vector4(accessAtmosGat.EGCPBrightDay, accessAtmosGat.EGCPBrightNight, accessAtmosGat.EGCPBrightSunRise, accessAtmosGat.EGCPBrightSunSet);

		// Must run before InitPerlin, because PerlinCloudsTiling reads hasNormalMap and
		// hasBlendTexture.
		InitBooleans();

		if(CloudType == CloudTypes.Base)
		{
			InitBaseCloud();
		}
        else if (CloudType == CloudTypes.PerlinDomeCloud)
        {
            InitPerlin();
        }

	}

	/// <summary>
	/// Order per frame: one-time setup, ramp advance, type-specific update, color, overcast alpha,
	/// then one-shot alpha overrides, which run last and so win for that frame.
	/// </summary>
	void Update () {

		if (isFirstRun)
		{
			FirstRunSetUp();
		}

		// With cloudRampSteps at 0.001, 500 seconds of play add 0.5; passing 1 wraps back by
		// subtracting 1.
		cloudRampModifier += cloudRampSteps * Time.deltaTime;
		if(cloudRampModifier > 1.0f)
		{
			cloudRampModifier--;
		}
		 
        if(CloudType == CloudTypes.Base)
        {
            BaseCloudsUpdate();
        }
        else if(CloudType == CloudTypes.PerlinDomeCloud)
        {
            // During a TL flash, ThunderLighting takes the place of the normal brightness easing.
            if(!TLActive)
                Brightness();
            else
                ThunderLighting();

            PerlinNoiseScale();

            if (IsSpecPower)
                SpecPowered(false);
        }

		if(!FreezeCloudGradients)
			ColorFollowGradient();

        // Alpha acts only on overcast values 0, 1 and 2; any other value leaves alpha unchanged
        // this frame.
        Alpha(accessAtmosGat.OvercastValue);
		
		if(AdjustAlphaToOne) { 
			SetAlphaTo(1.0f, CloudType == CloudTypes.PerlinDomeCloud);
		}
		if(AdjustAlphaToZero) {
			SetAlphaTo(0.0f, CloudType == CloudTypes.PerlinDomeCloud);
		}

    }

	/// <summary>
	/// Example: with the object at y, CloudAlt is y − 30; a particle 200 units above that, with
	/// CloudHeight 400 and offset 0.2, gets t = 0.3, 30% of the way from base color to highlight.
	/// Color.Lerp clamps t, so particles below the offset keep the base color.
	/// </summary>
	void LateUpdate()
	{
        if (CloudType == CloudTypes.Volumetric)
		{
            CloudAlt = transform.position.y - 30;

            Particle[] particles = transform.GetComponent<ParticleEmitter>().particles;

            for (int i = 0; i < particles.Length; i++)
            {
                particleHeight = (particles[i].position.y - CloudAlt) / CloudHeight - currentDensityOffset;
                particles[i].color = Color.Lerp(CloudsBaseColor, volCloudHiLightColor, particleHeight);
            }
            transform.GetComponent<ParticleEmitter>().particles = particles;
		}
    }

	/// <summary>
	/// Records which shader properties exist so later code only sets properties the material has.
	/// </summary>
	void InitBooleans()
	{
		if(GetComponent<Renderer>().material.HasProperty("_BumpMap"))
		{
			hasNormalMap = true;
		}
		else
		{
			hasNormalMap = false;
		}
		
		if(GetComponent<Renderer>().material.HasProperty("_Darkness"))
		{
			hasDarkness = true;
		}
		else
		{
			hasDarkness = false;
		}
		
		if(GetComponent<Renderer>().material.HasProperty("_SpecColor"))
		{
			hasSpecColor = true;
		}
		else
		{
			hasSpecColor = false;
		}
		
		if(GetComponent<Renderer>().material.HasProperty("_Brightness"))
		{
			hasBrightness = true;
		}
		else
		{
			hasBrightness = false;
		}
		
		if(GetComponent<Renderer>().material.HasProperty("_BlendTextures"))
		{
			hasBlendTexture = true;
		}
		else
		{
			hasBlendTexture = false;
		}
	}
	
	/// <summary>
	/// Saves the particle material color and starts it fully transparent, so alpha easing fades the
	/// cloud in.
	/// </summary>
	void InitBaseCloud ()
	{
        if (pRenderer != null)
        {

            originalColor = pRenderer.materials[0].color;
            
            if(MatCurrent == null)
                MatCurrent = pRenderer.material;

            pRenderer.materials[0].color = new Color(originalColor.r, originalColor.g, originalColor.b, 0.0f);

        }
        else
            Debug.LogWarning("Particle Renderer not found!");

		// Player mode follows the main camera; EnvGat mode follows the object tagged EnvGat. Both
		// take the far plane as view distance.
		if(_targetToRef == TargetsToRef.Player)
		{
	        if (GameObject.FindGameObjectWithTag("MainCamera") != null)
	        {
	            maxViewDistance = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().far;

				if (targetRef == null)
		            targetRef = GameObject.FindGameObjectWithTag("MainCamera").transform;

	        }
	        else
	            Debug.LogWarning("Object tagged \"MainCamera\" not found!");
		}
        else if (_targetToRef == TargetsToRef.EnvGat)
        {
            if (GameObject.FindGameObjectWithTag("MainCamera") != null)
            {
                maxViewDistance = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().far;
            }
            else
                    maxViewDistance = 10000;

            if (targetRef == null)
                targetRef = GameObject.FindGameObjectWithTag("EnvGat").transform;
        }	
		
		// Respawn keeps the cloud's own height and depth and takes only x from OCStart.
		reSpawnPoint = new Vector3(OCStartCloudPosRef.x, transform.position.y, transform.position.z);
        // Example: a far plane of 1000 at 75% gives 750.
        HowFarFromTargetBeforeReset = HowFarFromTargetInPercentage(maxViewDistance, MaxDistFromTgtToResetPercentage);
	}
	
	/// <summary>
	/// Applies tiling, trims the scale, sets the noise scale, and sets spec power and brightness at
	/// once instead of easing them.
	/// </summary>
	void InitPerlin()
	{
		if(MatCurrent == null)
			MatCurrent = GetComponent<Renderer>().material;
		
		PerlinCloudsTiling();

        Vector3 lscale = myTransform.localScale;
		// Example: scale (10,10,10) with an offset of 0.5 becomes (9.5,9.5,9.5); if any axis is
		// below the offset, nothing changes.
		if(lscale.x >= LayerScaleOffset &&
			lscale.y >= LayerScaleOffset &&
			lscale.z >= LayerScaleOffset)
		{
			myTransform.localScale = new Vector3(myTransform.localScale.x - LayerScaleOffset, 
                                                 myTransform.localScale.y - LayerScaleOffset, 
                                                 myTransform.localScale.z - LayerScaleOffset);
		}
		
		PerlinNoiseScale();
		
		if(IsSpecPower)
        {
            SpecPowered(true);
        }
		if(BrightnessIsDynamic)
		{
            Brightness();
		}
		myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, myTransform.position.z);
	}
	
	/// <summary>
	/// Looks up each gator only while its field is null, so repeated calls cost nothing after the
	/// first success.
	/// </summary>
	void CheckReferences()
	{
		if(accessEnvGat == null)
		{
			accessEnvGat = GameObject.FindGameObjectWithTag("EnvGat").GetComponent<EnvironmentGator>();
		}
		
		if(accessAtmosGat == null)
		{
			accessAtmosGat = GameObject.FindGameObjectWithTag("EnvGat").GetComponent<AtmosGator>();
		}		
	}
	
	/// <summary>
	/// Finishes setup on the first Update, after Start has read cloudGradient and set the has*
	/// flags.
	/// </summary>
	public void FirstRunSetUp()
	{
		
		CheckReferences();
		lowestAltitude = accessAtmosGat.AcfBaseCloudsAlt / 4;
		// Starting the ramp at _TimeOfDay times the step lines the gradient up with the current
		// time of day rather than with zero.
		cloudRampSteps = 1 / accessEnvGat.DayCycleInSeconds;
		cloudRampModifier += cloudRampSteps * accessEnvGat._TimeOfDay;

		if(cloudRampModifier > 1.0f)
		{
			cloudRampModifier--;
		}
		
		// Picks the initial color once, in priority order: gradient, then fixed color, then
		// cubemap color; only RGB is replaced, except for the fixed color.
		if(UseGradient)
		{
			if(CloudType == CloudTypes.Base)
			{
				Color col = pRenderer.materials[0].color;
				col.r = cloudGradient.Evaluate(cloudRampModifier).r;
				col.g = cloudGradient.Evaluate(cloudRampModifier).g;
				col.b = cloudGradient.Evaluate(cloudRampModifier).b;
				pRenderer.materials[0].color = col;
			}
            else if (CloudType == CloudTypes.PerlinDomeCloud)
			{
                Color col = GetComponent<Renderer>().material.GetColor("_TintColor");
				col.r = cloudGradient.Evaluate(cloudRampModifier).r;
				col.g = cloudGradient.Evaluate(cloudRampModifier).g;
				col.b = cloudGradient.Evaluate(cloudRampModifier).b;
				GetComponent<Renderer>().material.SetColor("_TintColor", col);
			}
			
		}
		else if(UseFixColor)
		{
			// The fixed color carries the last alpha given to SetAlphaTo.
			CloudsBaseColor.a = startAlpha;
			if(CloudType == CloudTypes.Base || CloudType == CloudTypes.Volumetric)
			{
				pRenderer.material.color = CloudsBaseColor;
			}
            else if (CloudType == CloudTypes.PerlinDomeCloud)
			{
                GetComponent<Renderer>().material.SetColor("_TintColor", CloudsBaseColor);
			}
		}
		else if (UseCubeMapColor)
		{
			Color col = GetComponent<Renderer>().material.GetColor("_TintColor");
			col.r = accessEnvGat.CubeMapColorOut.r;
			col.g = accessEnvGat.CubeMapColorOut.g;
			col.b = accessEnvGat.CubeMapColorOut.b;
            GetComponent<Renderer>().material.SetColor("_TintColor", col);
		}
		
		if(!ForceThisCloudDarkness)
		{
			// Gives each cloud its own darkness in 0.1..MaxDarkness unless ForceThisCloudDarkness
			// pins it to the maximum.
			darknessTargetValue = Random.Range(0.1f, MaxDarkness);
		}
		else
		{
			darknessTargetValue = MaxDarkness;
		}

        if (CloudType != CloudTypes.PerlinDomeCloud) {
			// Cycles set to 0 stop the particle UV animation, so the offsets chosen below stay
			// fixed.
			if(!isAnimatingUV)
            	pRenderer.uvAnimationCycles = 0.0f;
			
			if(isSingleTexture) { 
				pRenderer.uvAnimationXTile = 1;
				pRenderer.uvAnimationYTile = 1;
				pRenderer.uvAnimationCycles = 0.0f;
				xTextureOffset = 0.0f;
				yTextureOffset = 0.0f;
			} 
			else { 
				// Multi-texture clouds use a 4x4 atlas, which matches the quarter steps of
				// RandomizeFourByFourTiles.
				pRenderer.uvAnimationXTile = 4;
				pRenderer.uvAnimationYTile = 4;
				pRenderer.uvAnimationCycles = 0.0f;
			}

			if (RandomizeCloudTileAtStart) {
				SwitchTextureTile();
			}
			else
			    pRenderer.materials[0].mainTextureOffset = new Vector2(xTextureOffset, yTextureOffset);
	
			// Takes one movement step during setup, using the direction from the previous
			// BaseCloudsUpdate.
			if(HasMovement)
		   		myTransform.Translate(direction * MovementSpeed * Time.deltaTime, Space.World);
			
			if(targetRef != null)
			{	
				
				distanceFromRef = Vector3.Distance(myTransform.position, targetRef.position);
				// Looping clouds beyond the reset distance start their fade; non-looping clouds
				// beyond view distance are destroyed.
				if(IsLoopingOver && distanceFromRef >= HowFarFromTargetBeforeReset)
				{
					IsResettingPosition = true;
				}
				if(!IsLoopingOver && distanceFromRef > maxViewDistance )
				{
					Destroy(gameObject);
				}
			}
		} 
        else 
        {
            // FixSpeed copies PerlinSpeed into MovementSpeed before it is sent to the shader's
            // _Speed.
            if (FixSpeed)
            {
                MovementSpeed = PerlinSpeed;
            }
            GetComponent<Renderer>().materials[0].SetFloat("_Speed", MovementSpeed);

            // Example: a target of 0.3 in non-clear weather during the evening gives 0.3 + 0.2 +
            // 0.2 = 0.7.
            if(hasDarkness){
				float adjustDarknessOutside = 0.0f;
				
				if(!accessEnvGat.CheckForClearWeather())
				{
					adjustDarknessOutside = 0.2f;
				}
				else{
					adjustDarknessOutside = 0;
				}
				
				if(accessEnvGat._tod == EnvironmentGator.TimeOfDay.Evening || accessEnvGat._tod == EnvironmentGator.TimeOfDay.Night)
				{
					adjustDarknessOutside += 0.2f;
				}
				gameObject.GetComponent<Renderer>().materials[0].SetFloat("_Darkness", darknessTargetValue + adjustDarknessOutside);
			}

        }

			
		isFirstRun = false;
	}

	/// <summary>
	/// Call before PerformHookUp: it zeroes the ramp so that PerformHookUp rebuilds it from
	/// _TimeOfDay without adding to the old value.
	/// </summary>
	public void PrepareForHookUp(){
		cloudRampModifier = 0;
		cloudRampSteps = 1 / accessEnvGat.DayCycleInSeconds;
	}
	
	/// <summary>
	/// Resyncs the ramp to the current time of day and reapplies gradient color, spec power and
	/// brightness at once.
	/// </summary>
	public void PerformHookUp(){
		cloudRampSteps = 1 / accessEnvGat.DayCycleInSeconds;
		cloudRampModifier += cloudRampSteps * accessEnvGat._TimeOfDay;
		if(cloudRampModifier > 1.0f)
		{
			cloudRampModifier--;
		}		
		
		if(UseGradient)
		{
			if(CloudType != CloudTypes.PerlinDomeCloud)
			{
				Color col = pRenderer.material.GetColor("_TintColor");
				col.r = cloudGradient.Evaluate(cloudRampModifier).r;
				col.g = cloudGradient.Evaluate(cloudRampModifier).g;
				col.b = cloudGradient.Evaluate(cloudRampModifier).b;
				pRenderer.material.SetColor("_TintColor", col);
			}
			else{
				Color col = GetComponent<Renderer>().materials[0].GetColor("_TintColor");
				col.r = cloudGradient.Evaluate(cloudRampModifier).r;
				col.g = cloudGradient.Evaluate(cloudRampModifier).g;
				col.b = cloudGradient.Evaluate(cloudRampModifier).b;
				GetComponent<Renderer>().materials[0].SetColor("_TintColor", col);
			}
		}

		if(IsSpecPower)
        {
            SpecPowered(true);
        }
		
		if(hasBrightness && BrightnessIsDynamic)
		{
            Brightness();
		}
	}

	/// <summary>
	/// Converts _activeDirection into a world vector each frame, then runs the zig-zag yaw, the
	/// altitude change, the drift and the distance checks.
	/// </summary>
	void BaseCloudsUpdate()
	{
		
	    switch (_activeDirection)
	    {
	        case Directions.N:
	            direction = Vector3.forward;
	            break;
	        case Directions.E:
	            direction = Vector3.right;
	            break;
	        case Directions.S:
	            direction = Vector3.back;
	            break;
	        case Directions.W:
	            direction = Vector3.left;
	            break;
	        case Directions.NE:
	            direction = (Vector3.forward + Vector3.right).normalized;
	            break;
	        case Directions.SE:
	            direction = (Vector3.back + Vector3.right).normalized;
	            break;
	        case Directions.SW:
	            direction = (Vector3.back + Vector3.left).normalized;
	            break;
	        case Directions.NW:
	            direction = (Vector3.forward + Vector3.left).normalized;
	            break;
	    }
	
		// Cycle: turn one way, hold, turn back (which zeroes the hold timer), hold again, then
		// reset all three timers and repeat.
		if(HasZigZagMovs)
		{
			if (firstTurnRight)
	        {
	            if (positiveRotationTimer < rotationTime)
	            {
	                positiveRotationTimer += 0.5f * Time.deltaTime;
	                myTransform.RotateAroundLocal(Vector3.up, RotationSpeed * Time.deltaTime);
	
	            }
	            else if (keepDirectionTimer < rotationTime)
	            {
	                keepDirectionTimer += 0.5f * Time.deltaTime;
	            }
	            else if (negativeRotationTimer < rotationTime)
	            {
	                negativeRotationTimer += 0.5f * Time.deltaTime;
	                myTransform.RotateAroundLocal(Vector3.up, -RotationSpeed * Time.deltaTime);
	                if (negativeRotationTimer > rotationTime)
	                {
	                    keepDirectionTimer = 0.0f;
	                }
	
	            }
	            else
	            {
	                positiveRotationTimer = 0.0f;
	                negativeRotationTimer = 0.0f;
	                keepDirectionTimer = 0.0f;
	            }
	
	        }
	        else
	        {
	            if (negativeRotationTimer < rotationTime)
	            {
	                negativeRotationTimer += 0.5f * Time.deltaTime;
	                myTransform.RotateAroundLocal(Vector3.up, -RotationSpeed * Time.deltaTime);
	
	            }
	            else if (keepDirectionTimer < rotationTime)
	            {
	                keepDirectionTimer += 0.5f * Time.deltaTime;
	            }
	            else if (positiveRotationTimer < rotationTime)
	            {
	                positiveRotationTimer += 0.5f * Time.deltaTime;
	                myTransform.RotateAroundLocal(Vector3.up, RotationSpeed * Time.deltaTime);
	                if (positiveRotationTimer > rotationTime)
	                {
	                    keepDirectionTimer = 0.0f;
	                }
	
	            }
	            else
	            {
	                positiveRotationTimer = 0.0f;
	                negativeRotationTimer = 0.0f;
	                keepDirectionTimer = 0.0f;
	            }
	        }
		}
		

	
		// Inside the GDome and below targetAltitude, the cloud climbs at ReachHiAltAtThisSpeed
		// units per second; otherwise it sinks at ReachLowAltAtThisSpeed while above
		// lowestAltitude.
		if(IsInsideTheGdome && myTransform.position.y < targetAltitude)
		{
			float alt = 0.0f;
			alt += ReachHiAltAtThisSpeed * Time.deltaTime;
			myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y + alt, myTransform.position.z);
		}
		else{ 
			float alt = 0.0f;
			alt += ReachLowAltAtThisSpeed * Time.deltaTime;
			
			if(myTransform.position.y > lowestAltitude){
				myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y - alt, myTransform.position.z);
			}
		}
		
	
		// Movement is in world space, so the zig-zag yaw turns the cloud without bending its path.
		myTransform.Translate(direction * MovementSpeed * Time.deltaTime, Space.World);
	
        // Distance checks are skipped while inside the GDome.
        if (IsInsideTheGdome == false && targetRef != null)
        {

		    distanceFromRef = Vector3.Distance(myTransform.position, targetRef.position);
			
			// A reset starts only between the reset distance and the view distance.
			if(IsLoopingOver && distanceFromRef >= HowFarFromTargetBeforeReset 
				&& distanceFromRef <= maxViewDistance )
			{
				IsResettingPosition = true;
			}
			else if(!IsLoopingOver && distanceFromRef > maxViewDistance )
			{
				Destroy(gameObject);
			}
        }
		
	}
	
	/// <summary>
	/// Example: 1000 / 100 × 75 = 750, then rounded to the nearest whole number.
	/// </summary>
	float HowFarFromTargetInPercentage(float maxView, float MaxDistPercentage)
	{
		float final = 0;
		final = maxView / 100 * MaxDistPercentage;
		return Mathf.Round(final);
	}
	
	public void SetInitialColor(Color col)
	{
		if(pRenderer != null)
			pRenderer.material.color = col;
	}
	
	/// <summary>
	/// The float overload includes both ends; the result also becomes the climb target used inside
	/// the GDome.
	/// </summary>
	public void RandomizeAltitude (float altA, float altB)
	{
		targetAltitude = Random.Range(altA, altB);
		SetAltitude(targetAltitude);
	}

	public void SetAltitude (float altitude)
	{
		transform.position = new Vector3 (transform.position.x, altitude, transform.position.z);
	}

	public void RandomizeSpeed (float a, float b)
	{
		MovementSpeed = Random.Range(a, b);
	}

	/// <summary>
	/// Applies the same offset to the bump map so the normals stay aligned with the chosen atlas
	/// cell.
	/// </summary>
	void SwitchTextureTile()
	{
		xTextureOffset = RandomizeFourByFourTiles();
		yTextureOffset = RandomizeFourByFourTiles();
		
		pRenderer.materials[0].mainTextureOffset = new Vector2(xTextureOffset, yTextureOffset);

		if(pRenderer.materials[0].HasProperty("_BumpMap"))
		{
			pRenderer.materials[0].SetTextureOffset("_BumpMap", new Vector2(xTextureOffset, yTextureOffset));
		}
	}

	/// <summary>
	/// The int overload returns 0..3, each mapped to a quarter step of the 4x4 atlas.
	/// </summary>
	float RandomizeFourByFourTiles()
	{
		switch (Random.Range(0, 4))
		{
		        case 0:
		            return 0.0f;

		        case 1:
		            return 0.25f;

		        case 2:
		            return 0.5f;

		        case 3:
		            return 0.75f;
				default:
					return 0.0f;
		}

	}
	
	/// <summary>
	/// Reads the ParticleEmitter on the same object as pRenderer.
	/// </summary>
	public void SetParticleMinMaxSize(float min, float max)
	{
		pRenderer.GetComponent<ParticleEmitter>().minSize = min;
        pRenderer.GetComponent<ParticleEmitter>().maxSize = max;
	}
	
	//Color Management Below this point
	
	public void ColorFollowGradient()
	{
		// Only RGB is copied from the gradient; alpha stays under the control of AdjustAlpha and
		// SetAlphaTo.
		if(CloudType != CloudTypes.PerlinDomeCloud)
		{
			if(UseGradient)
			{
				Color col = pRenderer.material.GetColor("_TintColor");
				col.r = cloudGradient.Evaluate(cloudRampModifier).r;
				col.g = cloudGradient.Evaluate(cloudRampModifier).g;
				col.b = cloudGradient.Evaluate(cloudRampModifier).b;
                pRenderer.material.SetColor("_TintColor", col);
            }
            if (CloudType == CloudTypes.Volumetric)
            {
                if (UseGradient)
                {
                    volCloudHiLightColor = Color.white;
                }
				
				// Moves 5% of the remaining gap per frame; from 0.2 toward 0.6, the first frame
				// gives 0.22.
				currentDensityOffset = Mathf.Lerp(currentDensityOffset, targetDensityOffset, 0.05f);
					
                if (hasDarkness)
				{
					AdjustDarkness();
				}
            }
            else if (hasDarkness)
            {
                  AdjustDarkness();
            }
		}
		else if(CloudType == CloudTypes.PerlinDomeCloud)
		{ //Handles Perlins Colors
			if(UseGradient)
			{
                Color col = GetComponent<Renderer>().material.GetColor("_TintColor");
				col.r = cloudGradient.Evaluate(cloudRampModifier).r;
				col.g = cloudGradient.Evaluate(cloudRampModifier).g;
				col.b = cloudGradient.Evaluate(cloudRampModifier).b;
				GetComponent<Renderer>().material.SetColor("_TintColor", col);
			}
			else{
				if(UseFixColor)
				{
				}
				else if (UseCubeMapColor)
				{
					Color col = GetComponent<Renderer>().material.GetColor("_TintColor");
					col.r = accessEnvGat.CubeMapColorOut.r;
					col.g = accessEnvGat.CubeMapColorOut.g;
					col.b = accessEnvGat.CubeMapColorOut.b;
                    GetComponent<Renderer>().material.SetColor("_TintColor", col);
				}
			}
			
			// The spec color follows the directional light color output by EnvironmentGator.
			if(IsSpecPower || hasSpecColor)
            {
				Color specCol = GetComponent<Renderer>().material.GetColor("_SpecColor");
				specCol.r = accessEnvGat.DirLightColor_Output.r;
				specCol.g = accessEnvGat.DirLightColor_Output.g;
				specCol.b = accessEnvGat.DirLightColor_Output.b;
                GetComponent<Renderer>().material.SetColor("_SpecColor", specCol);
            }
			
			if(hasDarkness)
			{
				AdjustDarkness();
			}
		}
	}
	
	//Alphas Below this point
	private void Alpha(int ovcValue)
	{
		
		// Value 0 uses the Clear alphas, 1 the Cloudy alphas and 2 the Ovc alphas, chosen by
		// CloudPurpose; FreeCloud and None get no alpha target. Perlin blend targets are 0, 0.5
		// and 1.
		if(ovcValue == 0)
		{
		
			if(CloudPurpose == InGameCloudsFunctions.OverCast || CloudPurpose == InGameCloudsFunctions.OCStart)
			{
				AdjustAlpha(accessAtmosGat.OvcAlphaClear);
			}
			else if(CloudPurpose == InGameCloudsFunctions.OverCastL1)
			{
				AdjustAlpha(accessAtmosGat.OvcL1AlphaClear);
			}
			else if(CloudPurpose == InGameCloudsFunctions.OverCastL2)
			{
				AdjustAlpha(accessAtmosGat.OvcL2AlphaClear);
			}
			else if(CloudPurpose == InGameCloudsFunctions.SpecPoweredL3)
			{
				AdjustAlpha(accessAtmosGat.OvcL3AlphaClear);
			}
			
			if(CloudType == CloudTypes.PerlinDomeCloud && hasBlendTexture)
			{
				BlendPerlinTextures(0.0f);
			}
		}
		else if (ovcValue == 1)
		{
			if(CloudPurpose == InGameCloudsFunctions.OverCast || CloudPurpose == InGameCloudsFunctions.OCStart)
			{
				AdjustAlpha(accessAtmosGat.OvcAlphaCloudy);
			}
			else if(CloudPurpose == InGameCloudsFunctions.OverCastL1)
			{
				AdjustAlpha(accessAtmosGat.OvcL1AlphaCloudy);
			}
			else if(CloudPurpose == InGameCloudsFunctions.OverCastL2)
			{
				AdjustAlpha(accessAtmosGat.OvcL2AlphaCloudy);
			}
			else if(CloudPurpose == InGameCloudsFunctions.SpecPoweredL3)
			{
				AdjustAlpha(accessAtmosGat.OvcL3AlphaCloudy);
			}
			
			if(CloudType == CloudTypes.PerlinDomeCloud && hasBlendTexture)
			{
				BlendPerlinTextures(0.5f);
			}
		}
		else if (ovcValue == 2)
		{
			if(CloudPurpose == InGameCloudsFunctions.OverCast || CloudPurpose == InGameCloudsFunctions.OCStart)
			{
				AdjustAlpha(accessAtmosGat.OvcAlphaOvc);
			}
			else if(CloudPurpose == InGameCloudsFunctions.OverCastL1)
			{
				AdjustAlpha(accessAtmosGat.OvcL1AlphaOvc);
			}
			else if(CloudPurpose == InGameCloudsFunctions.OverCastL2)
			{
				AdjustAlpha(accessAtmosGat.OvcL2AlphaOvc);
			}
			else if(CloudPurpose == InGameCloudsFunctions.SpecPoweredL3)
			{
				AdjustAlpha(accessAtmosGat.OvcL3AlphaOvc);
			}
			
			if(CloudType == CloudTypes.PerlinDomeCloud && hasBlendTexture)
			{
				BlendPerlinTextures(1f);
			}
			
		}


	}
	
	/// <summary>
	/// Override precedence: the night alpha, then the day alpha, then the alpha curve, with the
	/// later one winning when several apply.
	/// </summary>
	public void AdjustAlpha(float alpha)
	{
		float finalAlpha = 0;

		if(FixNightAlpha)
		{
			if(accessEnvGat._tod == EnvironmentGator.TimeOfDay.Night || accessEnvGat._tod == EnvironmentGator.TimeOfDay.Evening)
			{
				alpha = NightAlpha;
			}
		}
		if(FixDayAlpha)
		{
			if(accessEnvGat._tod != EnvironmentGator.TimeOfDay.Night && accessEnvGat._tod != EnvironmentGator.TimeOfDay.Evening)
			{
				alpha = DayAlpha;
			}
		}

		if(UseAlphaCurve)
		{
			alpha = AlphaCurve.Evaluate(cloudRampModifier);
		}

        if(CloudType == CloudTypes.Base)
        {

			
			// Normal case: ease the tint alpha toward the target, or keep it exactly when already
			// equal.
			if(!IsResettingPosition)
			{
				Color col = pRenderer.material.GetColor("_TintColor");
				if(col.a != alpha)
					finalAlpha = Mathf.SmoothDamp(col.a, alpha, ref CloudAlphaRefVelocity, AlphaSpeed * Time.deltaTime);
				else
					finalAlpha = alpha;
		       
		        pRenderer.material.SetColor("_TintColor", new Color(col.r, col.g, col.b, finalAlpha));
			}
			else
	        {

				// Reset fade: eases to 0 with a smooth time of 250 × deltaTime. Once below 0.01,
				// it snaps to 0, may pick a new tile, and moves to the respawn x plus up to half
				// the view distance (0..500 for a far plane of 1000).
				Color col = pRenderer.material.GetColor("_TintColor");
				if(col.a > 0.01f){
		        	finalAlpha = Mathf.SmoothDamp(col.a, 0.0f, ref CloudAlphaRefVelocity, 250.0f * Time.deltaTime);
				}
				else
				{
					if(SwitchTextTileOnRespawn)
						SwitchTextureTile();
					
		            finalAlpha = 0.0f;
		            myTransform.position = new Vector3(reSpawnPoint.x + Random.Range(0, maxViewDistance/2), reSpawnPoint.y, reSpawnPoint.z);
					IsResettingPosition = false;
				}
		        pRenderer.material.SetColor("_TintColor", new Color(col.r, col.g, col.b, finalAlpha));
			}
        }
		else if(CloudType == CloudTypes.PerlinDomeCloud)
		{
			// Perlin clouds ease their tint alpha the same way and then update normal-map strength
			// when the material has one.
			Color col = GetComponent<Renderer>().material.GetColor("_TintColor");

			if(col.a != alpha)
				finalAlpha = Mathf.SmoothDamp(col.a, alpha, ref CloudAlphaRefVelocity, AlphaSpeed * Time.deltaTime);
			else
				finalAlpha = alpha;

		    GetComponent<Renderer>().material.SetColor("_TintColor", new Color(col.r, col.g, col.b, finalAlpha));
			
			if(hasNormalMap)
			{
				NormalMaps();
			}
	        return;
		}
		else if(CloudType == CloudTypes.Volumetric)
		{
		}
		
	}
	
	/// <summary>
	/// Non-Perlin clouds set alpha on material.color. Perlin clouds set _TintColor after the fixed
	/// day or night alpha; with a curve active they start from 0 so AdjustAlpha can ease them in.
	/// </summary>
	public void SetAlphaTo(float alpha, bool isPerlin)
	{
        startAlpha = alpha;
        if (!isPerlin)
        {
            Color col = pRenderer.material.color;
			pRenderer.material.color = new Color(col.r, col.g, col.b, alpha);
        }
        else
        {
			if(FixDayAlpha)
			{
				if(accessEnvGat._tod != EnvironmentGator.TimeOfDay.Evening && accessEnvGat._tod != EnvironmentGator.TimeOfDay.Night)
				{
					alpha = DayAlpha;
				}
			}
			if(FixNightAlpha)
			{
				if(accessEnvGat._tod == EnvironmentGator.TimeOfDay.Night || accessEnvGat._tod == EnvironmentGator.TimeOfDay.Evening)
				{
					alpha = NightAlpha;
				}
			}

			if(UseAlphaCurve)
			{
				alpha = 0.0f;
				startAlpha = alpha;
			}
			Color col = GetComponent<Renderer>().material.GetColor("_TintColor");
			GetComponent<Renderer>().material.SetColor("_TintColor", new Color(col.r, col.g, col.b, alpha));

        }
		// Clears both one-shot requests so Update applies them only once.
		AdjustAlphaToOne = false;
		AdjustAlphaToZero = false;
		
	}
	
	/// <summary>
	/// Example with a target of 0.4: sunset, evening or night gives 0.5 when clear and 0.56
	/// otherwise; other times give 0.2 when clear and 0.4 otherwise. Results above 1 become 0.99,
	/// and results at or below 0 become 0.
	/// </summary>
	private void AdjustDarkness()
	{
		float darknessAdjust = 0.0f;
		float nextDarkness = 0.0f;
		
		float currDarkness = GetComponent<Renderer>().material.GetFloat("_Darkness");

		if(accessEnvGat._tod == EnvironmentGator.TimeOfDay.SunSet || accessEnvGat._tod == EnvironmentGator.TimeOfDay.Evening || accessEnvGat._tod == EnvironmentGator.TimeOfDay.Night)
		{
			if(accessEnvGat.CheckForClearWeather())
			{
				darknessAdjust += 0.1f;
			}
			else
			{
				darknessAdjust += 0.16f;
			}
			nextDarkness = Mathf.SmoothDamp(currDarkness, darknessTargetValue + darknessAdjust, ref darknessRefSpeed, DarknessSpeed);
		}
		else
		{
			
			if(accessEnvGat.CheckForClearWeather())
			{
				darknessAdjust += 0.2f;
			}
			else
			{
				darknessAdjust = 0.0f;
			}
			
			nextDarkness = Mathf.SmoothDamp(currDarkness, darknessTargetValue - darknessAdjust, ref darknessRefSpeed, DarknessSpeed);
		}
		
		if(nextDarkness > 1.0f)
		{
			nextDarkness = 0.99f;
		}

		if(nextDarkness <= 0.0f) 
		{
			nextDarkness = 0.0f;
		}				
		GetComponent<Renderer>().material.SetFloat("_Darkness", nextDarkness);
	}
	
	/// <summary>
	/// Eases _Brightness toward the value for the time of day by a factor of 0.05 × deltaTime; from
	/// 2 toward 8 with a deltaTime of 0.02, one frame gives 2.006. The result is clamped to 0..12
	/// unless OverrideBrightness is set.
	/// </summary>
	public void Brightness()//Brightness Management Script
	{
    	if (BrightnessIsDynamic)
		{
			float targetBrightness = 0.0f;

			if (accessEnvGat._tod == EnvironmentGator.TimeOfDay.Evening || accessEnvGat._tod == EnvironmentGator.TimeOfDay.Night)
				targetBrightness = BrightnessValues.y;
			else if (accessEnvGat._tod == EnvironmentGator.TimeOfDay.SunSet)
				targetBrightness = BrightnessValues.w;
			else if (accessEnvGat._tod == EnvironmentGator.TimeOfDay.SunRise)
				targetBrightness = BrightnessValues.z;
			else
				targetBrightness = BrightnessValues.x;
			
			if(MultiplyBrightness)
				targetBrightness *= BrightnessMultiplier;
			
            float currBrightness = GetComponent<Renderer>().material.GetFloat("_Brightness");
            float finalBrightness = Mathf.Lerp(currBrightness, targetBrightness, (0.05f * Time.deltaTime));
			
			if(!OverrideBrightness)
			{
				if (finalBrightness > 12)
	                finalBrightness = 12.0f;
	            else if (finalBrightness < 0)
	                finalBrightness = 0.0f;
			}
			
			lastBrightness = currBrightness;
			GetComponent<Renderer>().material.SetFloat("_Brightness", finalBrightness);
		}
		else
        {
            GetComponent<Renderer>().material.SetFloat("_Brightness", FixBrightness);
			lastBrightness = FixBrightness;
        }
	}
	
	/// <summary>
	/// Spec-powered domes double the target from five units before SunSet or SunRise until the
	/// evening or mid-morning start; the result is clamped to 0..1, so with NormalMapMax at 1 the
	/// doubled target still ends at 1.
	/// </summary>
	void NormalMaps()
	{
		if(AutoNormalMap)
		{
			float normMapMaxTarget = 0.0f;
			if(IsSpecPower)
			{
				float lerpNormalMap = GetComponent<Renderer>().material.GetFloat("_AddNormalMap");
				float ramp = 0.0f;

				if(accessEnvGat._TimeOfDay > accessEnvGat.SunSet - 5 && accessEnvGat._TimeOfDay < accessEnvGat._EveningStart)
				{
					ramp = 2.0f;
				}
				else if(accessEnvGat._TimeOfDay > accessEnvGat.SunRise - 5 && accessEnvGat._TimeOfDay < accessEnvGat._MidMorningStart)
				{
					ramp = 2.0f;
				}
				else
				{
					ramp = 1.0f;
				}
				normMapMaxTarget = Mathf.Lerp(lerpNormalMap, NormalMapMax * ramp, (0.5f * Time.deltaTime));
			}
			else
			{
				normMapMaxTarget = NormalMapMax;
			}

			if(normMapMaxTarget > 1)
				normMapMaxTarget = 1;
			if(normMapMaxTarget < 0)
				normMapMaxTarget = 0;

		    GetComponent<Renderer>().material.SetFloat("_AddNormalMap", normMapMaxTarget);
		}
	
	}
	
	/// <summary>
	/// Eases _BlendTextures toward the overcast target by a factor of 0.05 × deltaTime each call.
	/// </summary>
	public void BlendPerlinTextures(float blendTargetValue)
	{
		float currentValue = GetComponent<Renderer>().material.GetFloat("_BlendTextures");
		float finalValue = Mathf.Lerp(currentValue, blendTargetValue, (0.05f * Time.deltaTime));
		GetComponent<Renderer>().material.SetFloat("_BlendTextures", finalValue);
	}
	
	public void PerlinNoiseScale()
    {
        GetComponent<Renderer>().material.SetFloat("_Scale", PerlinScale);
    }

    /// <summary>
    /// Needs MatCurrent and the has* flags already set; the same tiling goes to the main, Perlin,
    /// bump and OVC textures.
    /// </summary>
    public void PerlinCloudsTiling()
    {
		if (EGCP_Tiling.x == 0)
			EGCP_Tiling.x = 1;

		if (EGCP_Tiling.y == 0)
			EGCP_Tiling.y = 1;		
		
        MatCurrent.mainTextureScale = EGCP_Tiling;
        MatCurrent.SetTextureScale("_PerlinTex", EGCP_Tiling);
		
		if (hasNormalMap)
        	MatCurrent.SetTextureScale("_BumpMap", EGCP_Tiling);
		
		if (hasBlendTexture)
            MatCurrent.SetTextureScale("_OVCTex", EGCP_Tiling);
		
    }
	
	/// <summary>
	/// Example with MaxSpecPow at 20: night or evening gives 44, sunrise or sunset 36, a clear day
	/// about 13.33, and any other day 20. With init true the value is set at once; otherwise it is
	/// eased.
	/// </summary>
	public void SpecPowered (bool init)
	{
		float specPowTemp = MaxSpecPow;
		if(accessEnvGat._tod == EnvironmentGator.TimeOfDay.Night || accessEnvGat._tod == EnvironmentGator.TimeOfDay.Evening)
		{
				specPowTemp = specPowTemp * 2.2f;
		}
		else if(accessEnvGat._tod == EnvironmentGator.TimeOfDay.SunSet ||
				accessEnvGat._tod == EnvironmentGator.TimeOfDay.SunRise)
		{
				specPowTemp = specPowTemp * 1.8f;
		}
		else
		{
			if(accessAtmosGat.WeatherNow == AtmosGator.WeatherStatuses.clear)
			{
				specPowTemp = specPowTemp / 1.5f;
			}
		}
		
		if(!init)
		{
			float currSpecPow = GetComponent<Renderer>().material.GetFloat("_SpecPow");
			float targetSpecPow = Mathf.Lerp(currSpecPow, specPowTemp, (0.5f * Time.deltaTime));
			GetComponent<Renderer>().material.SetFloat("_SpecPow", targetSpecPow);
		}
		else
		  GetComponent<Renderer>().material.SetFloat("_SpecPow", specPowTemp);
	}
	
	/// <summary>
	/// Each frame lerps from lastBrightness toward lastBrightness × TLStrength by deltaTime; with 4
	/// and 2 at a deltaTime of 0.02, that gives 4.08. After TLDuration seconds it restores
	/// lastBrightness, which does not change during the flash.
	/// </summary>
	void ThunderLighting()
	{
		tlTimer += Time.deltaTime;
		float tlBrightness = Mathf.Lerp(lastBrightness, lastBrightness * TLStrength, (1 * Time.deltaTime));
		GetComponent<Renderer>().material.SetFloat("_Brightness", tlBrightness);
		
		if(tlTimer >= TLDuration)
		{
			GetComponent<Renderer>().material.SetFloat("_Brightness", lastBrightness);
			TLActive = false;
			tlTimer = 0.0f;
		}
	}
	
	/// <summary>
	/// Handler for EGEventsManager.OnTLActive; the flash starts on the next Perlin Update.
	/// </summary>
	public void ActivateTL()
	{
		TLActive = true;
	}

	/// <summary>
	/// Trigger contacts with an object tagged GDome switch on climbing and turn off distance checks
	/// in BaseCloudsUpdate.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "GDome")
		{
			IsInsideTheGdome = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.tag == "GDome")
		{
			IsInsideTheGdome = false;
		}
	}
	

	/// <summary>
	/// Removes the handler added in Awake so the event stops reaching this component.
	/// </summary>
	void OnDisable()
	{
		if(HasTL)
		{
			EGEventsManager.OnTLActive -= ActivateTL;	
		}
	}
}

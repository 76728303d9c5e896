/*
 * Runs the gold-panning mini-game: StartPanning seats a pan at PanPosition and switches input,
 * camera and player state, and EndPanning undoes this and hands the pan to the gravity gun. Input
 * is handled only after the PanningCamera added in Start reports that its transition has ended;
 * from then on Update reads the exit and mode buttons, and FixedUpdate moves and tilts the pan. In
 * panning mode the pan is shaken. In take-gold mode a camera raycast outlines gold, and Action
 * collects it with the snuffer bottle or tweezers and credits its GoldVolume. Both modes prune and
 * scan the pan's _CreatedObjects list.
 */
using Rewired;
using SaveSystem;
using System.Collections;
using UnityEngine;

namespace GoldDigger
{
    public class PanningSystem : MonoBehaviour
    {
        private PanningCamera _Cam;
        public Transform PanPositionCamera;
        public Transform PanPosition;
        /// <summary>
        /// Upper bound for the pan's height relative to this object; ShakePan applies vertical
        /// movement only while that height stays above minY and below maxY.
        /// </summary>
        public float maxY = 0.1f;
        public float minY = 0.6f;
        /// <summary>
        /// Limit, in either direction, on the accumulated sideways offsets kept in
        /// _currentXDistance and _currentZDistance.
        /// </summary>
        public float maxXDistance = 1f;


        public GameObject MeshColliderToBigBowlCollision;
        public bool PanningMode = true;
        /// <summary>
        /// In take-gold mode, true skips all translation in ShakePan so the pan only tilts; false
        /// lets it keep moving as in panning mode.
        /// </summary>
        public bool MoveCameraInGoldTakeMode = true;
        /// <summary>
        /// Duration passed to WaterInPan.FullWater when FillWithWater runs.
        /// </summary>
        public float FillTime = 1.0f;
        /// <summary>
        /// A station in the river keeps its own collider and rigidbody as they are; elsewhere they
        /// are switched off for the duration of panning.
        /// </summary>
        public bool InRiver;
        public GameObject WaterParticles;

        private Holder _GoldPanHolder;


        /// <summary>
        /// Set only by the camera-transition callback and cleared in EndPanning; it gates all input
        /// handling in Update and FixedUpdate.
        /// </summary>
        private bool _IsPannning;
        private GoldPan _GoldPan;
        private Animation _FillPannAnimation;
        /// <summary>
        /// Running totals of sideways pan movement, clamped to ±maxXDistance by ShakePan;
        /// StartPanning resets only the X total.
        /// </summary>
        private float _currentXDistance;
        private float _currentZDistance;
        private WaterConsumer _WaterFillIn;
        protected bool _IsPicked = false;

      
        protected bool _IsGoldFinding = false;
        protected GameObject _LastHitObject;
        private WaterInPan _mywaterInPan;

        /// <summary>
        /// Pad sensitivity saved on entering take-gold mode and written back on leaving it.
        /// </summary>
        private float _PadSensivity = 0;

        private Quaternion PanPositionCameraStartRot;
        /// <summary>
        /// Remembers that water flowed on an earlier frame, so StopWater is called once when the
        /// flow stops.
        /// </summary>
        private bool _isRopeFilling;

        /// <summary>
        /// Layer given to collected gold, which takes it off the "GoldPanning" layer that the
        /// take-gold raycast searches.
        /// </summary>
        private int _defaultLayer;
         
        private void Awake()
        {
            _defaultLayer = LayerMask.NameToLayer("Default");
        }

        void Start()
        {
            _GoldPanHolder = GetComponentInChildren<Holder>();
            _Cam = gameObject.AddComponent<PanningCamera>();
            // The callback is what sets _IsPannning, so panning input stays inactive until the
            // camera finishes moving to PanPositionCamera.
            _Cam.OnEndTransitionCamera = new System.Action(OnCameraTransitionEnd);
            _FillPannAnimation = GetComponent<Animation>();
            _WaterFillIn = GetComponent<WaterConsumer>();
            _mywaterInPan = GetComponentInChildren<WaterInPan>();
            Singleton<InputManager>.Instance.onUsedControllerChange += OnControllerChange;
            // Captured once, so each StartPanning restores the camera's starting angle after any
            // mouse look during take-gold mode.
            PanPositionCameraStartRot = PanPositionCamera.localRotation;
        }




        private void OnControllerChange(ControllerType controllerType)
        {
           
        }

        /// <summary>
        /// Switches to the "GoldPanning" input map, blocks saving, drops whatever the gravity gun
        /// holds, moves the camera and seats the pan at PanPosition. The setup below is applied to
        /// the pan argument, while Update, FixedUpdate and EndPanning work on the pan found in
        /// _GoldPanHolder.
        /// </summary>
        public void StartPanning(GoldPan pan)
        {
            InputManager.EnableMap("GoldPanning", false, false);
            (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).DontAllowSave(true, "GoldPanning");
            Singleton<GravityGun>.Instance.DropObject(true);

            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.StartPanning, null);
            PanPositionCamera.localRotation = PanPositionCameraStartRot;
            _Cam.SetCameraScripts(PanPositionCamera);
            PanPositionCamera.GetComponent<CabinMouseLook>().enabled = false;
            _GoldPan = _GoldPanHolder.ObjectInHolder.GetComponent<GoldPan>();
            // The pan's box collision is switched off while it sits at PanPosition; its
            // MeshColliderToBigBowlCollision is enabled below instead.
            pan.GetComponent<BoxCollider>().enabled = false;
            pan.GetComponent<Collider>().isTrigger = true;

            pan.transform.position = PanPosition.position;
            pan.transform.rotation = PanPosition.rotation;
            pan.MyHolder = _GoldPanHolder;
            pan.UnLockObjectInside();
            pan.MeshColliderToBigBowlCollision.enabled = true;
            if (!InRiver)
            {
                GetComponent<BoxCollider>().enabled = false;
                GetComponent<Rigidbody>().isKinematic = true;
            }
            _currentXDistance = 0;


            Singleton<Player>.Instance.InGoldPanning = true;
            RigidbodyFPSWalker.GetControlScheme(true, !InputManager.IsKeyboard());

            _IsGoldFinding = true;
        }

        void OnCameraTransitionEnd()
        {
            _IsPannning = true;
        }

        /// <summary>
        /// Reverses StartPanning: allows saves again, re-enables the "Walk" map after one second
        /// and gives the pan back to the gravity gun at PanPosition. The holder is deactivated here
        /// and reactivated one second later by EnableGoldPanHolder. Created objects still in the
        /// pan become kinematic, so physics no longer moves them.
        /// </summary>
        public void EndPanning()
        {
            _Cam.SetPlayerObjectVisibility(true);
            _IsPannning = false;

            _Cam.OnExit();

            (SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).DontAllowSave(false, "GoldPanning");
            StartCoroutine(Singleton<InputManager>.Instance.EnableMapInDelayed("Walk", true, 1.0f));

            StartCoroutine(EnableGoldPanHolder());

            _GoldPan.gameObject.GetComponent<Rigidbody>().drag = 0;

            Singleton<GravityGun>.Instance.PickObject(_GoldPan.gameObject);
            _GoldPan.ExitPanning();
            _GoldPan.GetComponent<BoxCollider>().enabled = true;
            _GoldPan.transform.position = PanPosition.position;
            _GoldPan.transform.rotation = PanPosition.rotation;
            _GoldPan.MyHolder = null;
            _GoldPanHolder.gameObject.SetActive(false);
            _GoldPan.MeshColliderToBigBowlCollision.enabled = false;
            if (!InRiver)
            {
                GetComponent<BoxCollider>().enabled = true;
                GetComponent<Rigidbody>().isKinematic = false;
            }

            Singleton<Player>.Instance.InGoldPanning = false;
            RigidbodyFPSWalker.GetControlScheme(true, !InputManager.IsKeyboard());
            for(int i = 0; i < _GoldPan._CreatedObjects.Count; i++)
            {
                if(_GoldPan._CreatedObjects[i] != null)
                {
                    _GoldPan._CreatedObjects[i].GetComponent<Rigidbody>().isKinematic = true;
                }
            }

            // Puts this station on the "Pickable" layer once panning ends.
            gameObject.layer = LayerMask.NameToLayer("Pickable");
        }

        /// <summary>
        /// Handles the exit button, drives the water particle effect and dispatches by mode. Exit
        /// and mode-change presses are ignored while the snuffer bottle or tweezers animation is
        /// playing.
        /// </summary>
        void Update()
        {
            if (_IsPannning && InputManager.GetButtonUp("ExitPanning") && !_GoldPan.SnufferBottleObject.IsAnimPlaying && !_GoldPan.TweezersObject.IsAnimPlaying)
            {
                // Leaving from take-gold mode first runs EndTakeGold with exit set. That restores
                // tools, sensitivity and player state but does not point the camera back at the
                // panning view, because EndPanning follows.
                if (!PanningMode)
                {
                    PanningMode = true;
                    EndTakeGold(true);
                }
                EndPanning();
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ExitPanning);
            }

            // While the WaterConsumer reports water, the particles show and FullWater(5) is called
            // every frame. The first frame without water hides them and, through _isRopeFilling,
            // stops the pan's water once.
            if (_WaterFillIn != null && _WaterFillIn.HaveWater && WaterParticles)
            {
                _isRopeFilling = true;
                WaterParticles.SetActive(true);
                _mywaterInPan.FullWater(5);
            }
            else if (WaterParticles)
            {
                WaterParticles.SetActive(false);
                if (_isRopeFilling)
                {
                    _mywaterInPan.StopWater();
                    _isRopeFilling = false;
                }
            }
            // In panning mode the code checks whether dirt-covered gold remains and watches for
            // the switch into take-gold mode. In take-gold mode the same button switches back, and
            // TakeGold runs on every frame without a switch.
            if (PanningMode && _IsPannning)
            {
                if (_IsPannning)
                {
                    CheckQuest();
                }
                if (PanningMode && InputManager.GetButtonUp("ChangeMode") && !_GoldPan.SnufferBottleObject.IsAnimPlaying && !_GoldPan.TweezersObject.IsAnimPlaying)
                {
                    PanningMode = false;
                    StartTakeGold();
                }
            }
            else
            {
                if (_IsPannning)
                {
                    if (!PanningMode && InputManager.GetButtonUp("ChangeMode") && !_GoldPan.SnufferBottleObject.IsAnimPlaying && !_GoldPan.TweezersObject.IsAnimPlaying)
                    {
                        PanningMode = true;
                        EndTakeGold();
                    }
                    else
                    {
                        TakeGold();
                    }
                }
            }
        }

        /// <summary>
        /// Raises ChangeToGolden on every frame in which no created object has IsDirtGold set; an
        /// empty list also raises it, since CheckDirt stays false.
        /// </summary>
        private void CheckQuest()
        {
            bool CheckDirt = false;
            for (int i = 0; i < _GoldPan._CreatedObjects.Count; i++)
            {
                CheckDirt |= _GoldPan._CreatedObjects[i].IsDirtGold;
            }
            if (!CheckDirt)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ChangeToGolden);
            }
        }

        /// <summary>
        /// Pan movement runs in physics steps, which is why ShakePan scales input by
        /// Time.fixedDeltaTime.
        /// </summary>
        void FixedUpdate()
        {
            if (_IsPannning)
            {
                ShakePan();
            }
        }

        /// <summary>
        /// Waits one second before reactivating the holder that EndPanning deactivated.
        /// </summary>
        IEnumerator EnableGoldPanHolder()
        {
            yield return new WaitForSeconds(1f);
            _GoldPanHolder.gameObject.SetActive(true);
        }

        /// <summary>
        /// The mouse axes move the pan sideways, "UpDown" moves it vertically, and
        /// "Horizontal"/"Vertical" tilt it. Example: a Mouse X value of 1 with fixedDeltaTime 0.02
        /// gives _moveX = 1 × 0.02 × 0.5 = 0.01, and a Horizontal value of 1 gives 0.9 degrees of
        /// tilt.
        /// </summary>
        private void ShakePan()
        {
            float ScaleShake = 0.5f;
            float ScaleRot = 45.0f;

            float _moveX = InputManager.GetAxis("Mouse X") * Time.fixedDeltaTime * ScaleShake;
            float _moveY = InputManager.GetAxis("Mouse Y") * Time.fixedDeltaTime * ScaleShake;

            float _rotX = InputManager.GetAxis("Horizontal") * Time.fixedDeltaTime * ScaleRot;
            float _rotY = InputManager.GetAxis("Vertical") * Time.fixedDeltaTime * ScaleRot;

            float _moveZ = InputManager.GetAxis("UpDown") * Time.fixedDeltaTime * ScaleShake;

            if (PanningMode || !MoveCameraInGoldTakeMode)
            {
                // Clamps the step so the running offset ends exactly at the limit. Example:
                // maxXDistance 1, _currentXDistance 0.95 and _moveX 0.1 give a step of 0.05 and an
                // offset of 1.
                if (((_currentXDistance + _moveX) > maxXDistance))
                {
                    _moveX = maxXDistance - _currentXDistance;
                    _currentXDistance = maxXDistance;
                }
                else if (((_currentXDistance + _moveX) < -maxXDistance))
                {
                    _moveX = -maxXDistance - _currentXDistance;
                    _currentXDistance = -maxXDistance;
                }
                else if (_moveX != 0)
                {
                    _currentXDistance += _moveX;
                }

                // Mouse Y is clamped the same way against maxXDistance, tracked in
                // _currentZDistance.
                if (((_currentZDistance + _moveY) > maxXDistance))
                {
                    _moveY = maxXDistance - _currentZDistance;
                    _currentZDistance = maxXDistance;
                }
                else if (((_currentZDistance + _moveY) < -maxXDistance))
                {
                    _moveY = -maxXDistance - _currentZDistance;
                    _currentZDistance = -maxXDistance;
                }
                else if (_moveY != 0)
                {
                    _currentZDistance += _moveY;
                }
                // Vertical movement happens only in panning mode.
                if (!PanningMode)
                {
                    _moveZ = 0;
                }
                // The vertical part is added only if the pan's resulting height relative to this
                // object lies between minY and maxY; otherwise only the sideways part is applied.
                if (((_GoldPan.transform.position.y - transform.position.y + _moveZ) > minY ) && ((_GoldPan.transform.position.y - transform.position.y + _moveZ) < maxY))
                {
                    // Translating in this object's space makes Mouse X move the pan along the
                    // station's forward axis and Mouse Y along its left axis.
                    _GoldPan.transform.Translate(Vector3.forward * _moveX + Vector3.left * _moveY + Vector3.up * _moveZ, transform);
                }
                else
                {
                    _GoldPan.transform.Translate(Vector3.forward * _moveX + Vector3.left * _moveY, transform);
                }
            }
            // Tilt is applied in both modes, outside the movement clamp, and has no limit of its
            // own.
            _GoldPan.transform.Rotate(_rotY, 0, -_rotX);
        }

        /// <summary>
        /// Plays this object's Animation and fills the pan over FillTime.
        /// </summary>
        public void FillWithWater()
        {
            _FillPannAnimation.Play();
            _mywaterInPan.FullWater(FillTime);

        }

        /// <summary>
        /// Clears the station's outline when it leaves a trigger tagged "WaterFillPlace".
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if(other.gameObject.tag == "WaterFillPlace")
            {
                GetComponent<OutlineData>().ClearOutline();
            }
        }

        /// <summary>
        /// Enables colliders on created objects and makes their rigidbodies non-kinematic, so the
        /// take-gold raycast can hit them. It also shows the snuffer bottle, tweezers and vial,
        /// disables the bowl mesh collider and turns on mouse look. Pad sensitivity is halved (for
        /// example 2 becomes 1), and the old value is kept in _PadSensivity for EndTakeGold.
        /// </summary>
        public virtual void StartTakeGold()
        {
            for(int i = 0; i < _GoldPan._CreatedObjects.Count; i++)
            {
                if( _GoldPan._CreatedObjects[i] != null)
                {
                    _GoldPan._CreatedObjects[i].AddCollider();
                }
            }
            _GoldPan.SnufferBottleObject.gameObject.SetActive(true);
            _GoldPan.TweezersObject.gameObject.SetActive(true);
            _GoldPan.TweezersObject.GetComponent<Tweezers>().Vile.gameObject.SetActive(true);
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.StartTakeGold);
            _GoldPan.MeshColliderToBigBowlCollision.enabled = false;

            Singleton<Player>.Instance.InGoldTake = true;
            RigidbodyFPSWalker.GetControlScheme(true, !InputManager.IsKeyboard());

            PanPositionCamera.GetComponent<CabinMouseLook>().enabled = true;
            _PadSensivity = InputManager.PadSensivity;
            InputManager.PadSensivity = 0.5f * InputManager.PadSensivity;
            InputManager.UpdatePlayerState();
        }

        /// <summary>
        /// Removes null entries first, stepping the index back after each removal so the next
        /// element is not skipped. Bottled objects are then destroyed and dropped from the list the
        /// same way. Sensitivity is restored and any outline is cleared; with exit false the camera
        /// returns to the panning view.
        /// </summary>
        public virtual void EndTakeGold(bool exit = false)
        {
            for(int i = 0; i < _GoldPan._CreatedObjects.Count; i++)
            {
                if(_GoldPan._CreatedObjects[i] == null)
                {
                    _GoldPan._CreatedObjects.RemoveAt(i);
                    i--;
                }
            }

            if (_GoldPan.gameObject.GetComponent<Rigidbody>() != null) _GoldPan.gameObject.GetComponent<Rigidbody>().drag = 0;

            _GoldPan.SnufferBottleObject.gameObject.SetActive(false);
            _GoldPan.TweezersObject.gameObject.SetActive(false);
            _GoldPan.TweezersObject.Vile.gameObject.SetActive(false);

            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.EndTakeGold);

            _GoldPan.MeshColliderToBigBowlCollision.enabled = true;
            for (int i = 0; i < _GoldPan._CreatedObjects.Count; i++)
            {
                if(_GoldPan._CreatedObjects[i] != null)
                {
                    if (_GoldPan._CreatedObjects[i].InBootle)
                    {
                        Destroy(_GoldPan._CreatedObjects[i].gameObject);
                        _GoldPan._CreatedObjects.RemoveAt(i);
                        i--;
                    }
                }
            }

            Singleton<Player>.Instance.InGoldTake = false;
            RigidbodyFPSWalker.GetControlScheme(true, !InputManager.IsKeyboard());
            if (!exit)
            {
                _Cam.SetCameraScripts(PanPositionCamera);
            }
            PanPositionCamera.GetComponent<CabinMouseLook>().enabled = false;

            InputManager.PadSensivity = _PadSensivity;

            if (_LastHitObject != null) {
                _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
                _LastHitObject = null;
            }

            InputManager.UpdatePlayerState();
        }

        /// <summary>
        /// Unless a tool animation is playing, a 1-unit raycast from the main camera on the
        /// "GoldPanning" layer chooses which gold piece is outlined and held in _LastHitObject, and
        /// shows a pickup prompt. Hitting nothing, or a different non-gold piece, clears the
        /// outline and prompt.
        /// </summary>
        public void TakeGold()
        {
            if (!(_GoldPan.SnufferBottleObject.IsAnimPlaying || _GoldPan.TweezersObject.IsAnimPlaying))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 1f, LayerMask.GetMask("GoldPanning")))
                {
                    var hitScript = hit.collider.gameObject.GetComponent<PanningVolume>();
                    if (hitScript != null && hitScript.IsGold && _LastHitObject != hitScript.gameObject)
                    {
                        if (_LastHitObject != null) _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
                        Singleton<HUD>.Instance.SetPrompt(true, "Action", new LocalizationKey("ACTION_PICKUP"));
                        hitScript.Outline.Outline();
                        _LastHitObject = hitScript.gameObject;
                    } else if(_LastHitObject != null)
                    {
                        if((hitScript != null && !hitScript.IsGold && _LastHitObject != hitScript.gameObject) || hitScript == null )
                        {
                            _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
                            _LastHitObject = null;
                            Singleton<HUD>.Instance.SetPrompt(false, string.Empty);
                        }
                    }
                }
                else if (_LastHitObject != null)
                {
                    _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
                    _LastHitObject = null;
                    Singleton<HUD>.Instance.SetPrompt(false, string.Empty);
                }
                if (_LastHitObject != null)
                {
                    // Action collects the outlined piece: pieces with x scale at most 0.02 go to
                    // the snuffer bottle and larger ones to the tweezers, so 0.015 uses the bottle
                    // and 0.025 the tweezers. Its GoldVolume is credited to statistics for the
                    // closest lot, if one is found, and to finance for the terrain nearest the
                    // player.
                    if (InputManager.GetButtonUp("Action"))
                    {
                        if (_LastHitObject.transform.localScale.x <= 0.02f)
                        {
                            RunBootleAnim();
                            if (_GoldPan.PickGoldSnuffer)
                            {
                                _GoldPan.PickGoldSnuffer.Play();
                            }
                            Singleton<HUD>.Instance.SetPrompt(false, string.Empty);
                        }
                        else
                        {
                            RunTweezersAnim();
                            if (_GoldPan.PickGoldTweezer)
                            {
                                _GoldPan.PickGoldTweezer.Play();
                            }
                            Singleton<HUD>.Instance.SetPrompt(false, string.Empty);
                        }

                        // The default layer keeps the raycast from selecting this piece again.
                        _LastHitObject.gameObject.layer = _defaultLayer;

                        LotDescriptor closestLot = Singleton<LaptopGlobalManager>.Instance.FindClosestLot(transform.position);
                        if(closestLot != null)
                        {
                            Singleton<GameStatistics>.Instance.AddGold(closestLot, _LastHitObject.GetComponent<PanningVolume>().GoldVolume);
                        }

                        GoldTerrainDigger findTerrain = Singleton<Finance>.Instance.FindNearestTerrain(Singleton<Player>.Instance.transform);

                        Singleton<Finance>.Instance.AddGold(findTerrain, _LastHitObject.GetComponent<PanningVolume>().GoldVolume);

                    }
                }
                // Prunes null entries and fires the TakeGold mission event on every frame in which
                // no remaining object is gold outside the bottle.
                bool CheckGold = false;
                for (int i = 0; i < _GoldPan._CreatedObjects.Count; i++)
                {
                    if(_GoldPan._CreatedObjects[i] == null)
                    {
                        _GoldPan._CreatedObjects.RemoveAt(i--);
                    } 
                    else
                    {
                        CheckGold |= (_GoldPan._CreatedObjects[i].IsGold && !_GoldPan._CreatedObjects[i].InBootle);
                    }
                }
                if (!CheckGold)
                {
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.TakeGold);
                }
            }
        }

        /// <summary>
        /// The bottle animation receives the selected piece, and the outline is cleared after it
        /// starts.
        /// </summary>
        public void RunBootleAnim()
        {
            _GoldPan.SnufferBottleObject.RunBootleAnim(_LastHitObject);
            _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
        }
        /// <summary>
        /// Pieces taken with the tweezers are marked DestroyOnDisable, so PanningVolume destroys
        /// them once they are disabled.
        /// </summary>
        public void RunTweezersAnim()
        {
            _GoldPan.TweezersObject.RunTweezersAnim(_LastHitObject);
            _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
            _LastHitObject.GetComponent<PanningVolume>().DestroyOnDisable = true;
        }
    }
}

/*
 * Runs a close-up gold-picking minigame on a pan. FillIn spawns one gold piece and ten ground
 * pieces as PanningVolume children and adds them to running volume totals. StartTakeGold moves the
 * camera. When the transition ends, the callback turns on picking and the panning input map. While
 * picking, Update raycasts from the main camera each frame to outline gold under the view. On the
 * action button it sends the piece to the snuffer bottle or the tweezers. EndTakeGold restores the
 * camera and tools and re-enables walking input after a delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class WaveTablePanning : GoldPan
    {

        bool _IsGoldFinding;
        protected bool _IsPicked;
        protected GameObject _LastHitObject;


        void Awake()
        {
            // The camera reports the end of its transition through this callback, which is what
            // starts the picking phase.
            _Cam.OnEndTransitionCamera = OnEndTransitionCamera;
        }

        protected override void FillPan(float GroundVolume, float GoldVolume)
        {
            float dirt = 0;

            // At most one gold piece is spawned, so it receives the whole split of GoldVolume.
            if (GoldVolume > 0)
                GoldCount = 1;
            else
                GoldCount = 0;

            // The returned list is indexed once per spawned piece, so it must hold at least
            // GoldCount entries.
            List<float> goldVolumes = Utils.GiveMeNRandomNumbersWithSum(GoldCount, GoldVolume);

            for (int i = 0; i < GoldCount; i++)
            {
                // Dirt accumulates across gold pieces. With the single piece made here, it is one
                // random value between 0.8 and 1.5.
                dirt += UnityEngine.Random.Range(0.8f, 1.5f);
                // Each piece spawns at a random offset within plus or minus SpawnPositionDiff on
                // every axis around SpawnPoint.
                GameObject tmp = Instantiate(GoldPrefab, SpawnPoint.position + new Vector3(UnityEngine.Random.Range(-SpawnPositionDiff.x, SpawnPositionDiff.x),
                                                          UnityEngine.Random.Range(-SpawnPositionDiff.y, SpawnPositionDiff.y),
                                                          UnityEngine.Random.Range(-SpawnPositionDiff.z, SpawnPositionDiff.z)),
                                                          Quaternion.identity);
                tmp.transform.SetParent(transform);
                PanningVolume Scr = tmp.GetComponent<PanningVolume>();
                Scr.SetDirt(dirt);
                Scr.GoldVolume = goldVolumes[i];
                _CreatedObjects.Add(Scr);
            }

            // Any positive ground volume, for example 5, is spread over ten pieces. Zero or
            // negative spawns none.
            if (GroundVolume > 0)
                GroundCount = 10;
            else
                GroundCount = 0;

            List<float> groundVolumes = Utils.GiveMeNRandomNumbersWithSum(GroundCount, GroundVolume);
            for (int i = 0; i < GroundCount; i++)
            {
                GameObject tmp = Instantiate(GroundPrefab, SpawnPoint.position + new Vector3(UnityEngine.Random.Range(-SpawnPositionDiff.x, SpawnPositionDiff.x),
                                                         UnityEngine.Random.Range(-SpawnPositionDiff.y, SpawnPositionDiff.y),
                                                         UnityEngine.Random.Range(-SpawnPositionDiff.z, SpawnPositionDiff.z)),
                                                         Quaternion.identity);
                tmp.transform.SetParent(transform);
                PanningVolume Scr = tmp.GetComponent<PanningVolume>();
                Scr.GroundVolume = groundVolumes[i];
                _CreatedObjects.Add(Scr);
            }

            // The totals grow with every fill rather than being replaced.
            _GoldVolume += GoldVolume;
            _GroundVolume += GroundVolume;

        }

        public override void FillIn(float Volume, float GoldVolume)
        {
            FillPan(Volume, GoldVolume);
        }

        public virtual void Update()
        {
            // Exiting clears _IsGoldFinding, so the following check skips TakeGold in the same
            // frame.
            if (_IsGoldFinding && InputManager.GetButtonDown("ExitPanning"))
                EndTakeGold();
            if (_IsGoldFinding)
                TakeGold();

        }

        public void TakeGold()
        {
            // Nothing is aimed or picked while either tool animation is still playing.
            if (!SnufferBottleObject.IsAnimPlaying && !TweezersObject.IsAnimPlaying)
            {
                RaycastHit hit;

                // The ray reaches only 1 unit ahead and hits only the GoldPanning layer.
                if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 1f, LayerMask.GetMask("GoldPanning")))
                {
                    PanningVolume _Tmp = hit.collider.gameObject.GetComponent<PanningVolume>();
                    // A new outline is drawn only when the hit is gold and differs from the
                    // current target, so looking at the same piece keeps it selected.
                    if (_Tmp != null && _Tmp.IsGold && _LastHitObject != _Tmp.gameObject)
                    {

                        if (_LastHitObject != null)
                        {
                            _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
                        }
                        HUD.Instance.SetPrompt(true, "Action", new LocalizationKey("ACTION_PICKUP"));

                        _Tmp.Outline.Outline();
                        _LastHitObject = _Tmp.gameObject;
                    }
                    else  if (_LastHitObject != null) 
                    {
                        // The && pair binds before the ||. The highlight is cleared when the hit
                        // has no PanningVolume, or when it is a different non-gold volume.
                        if (_Tmp != null && !_Tmp.IsGold && _LastHitObject != _Tmp.gameObject || _Tmp == null)
                        {
                            _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
                            _LastHitObject = null;
                            HUD.Instance.SetPrompt(false, string.Empty, null);
                        }
                    }
                }
                else if (_LastHitObject != null) {
                    _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
                    _LastHitObject = null;
                    HUD.Instance.SetPrompt(false, string.Empty, null);
                }


                if (_LastHitObject != null && InputManager.GetButtonDown("Action"))
                {
                    // Pieces scaled to 0.05 or less on x go to the snuffer bottle, and larger ones
                    // go to the tweezers.
                    if (_LastHitObject.transform.localScale.x <= 0.05f)
                    {
                        RunBootleAnim();
                        HUD.Instance.SetPrompt(false, string.Empty, null);
                    }
                    else
                    {
                        RunTweezersAnim();
                        HUD.Instance.SetPrompt(false, string.Empty, null);
                    }
                }

                bool hasGold = false;
                // RemoveAt(i--) steps the index back so the element that shifts into slot i is not
                // skipped. Destroyed pieces compare equal to null under Unity's rules.
                for (int i = 0; i < _CreatedObjects.Count; i++)
                {
    
                    if (_CreatedObjects[i] == null)
                        _CreatedObjects.RemoveAt(i--);
                    else
                        hasGold |= _CreatedObjects[i].IsGold;
                }

                // This fires on every frame in which no gold piece is left, not just once.
                if (!hasGold)
                {
                    MissionManager.Instance.OnGameplayEvent(GameplayEvent.TakeGold);
                }
            }
        }

        public void RunBootleAnim()
        {
            // The target is handed to the tool before its outline is cleared. _LastHitObject
            // itself stays set.
            SnufferBottleObject.RunBootleAnim(_LastHitObject);
            _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
        }

        public void RunTweezersAnim()
        {
            TweezersObject.RunTweezersAnim(_LastHitObject);
            _LastHitObject.GetComponent<PanningVolume>().Outline.ClearOutline();
        }

        public void StartTakeGold()
        {
            // Picking starts only later, when the camera calls OnEndTransitionCamera.
            _Cam.SetCameraScripts(CameraPosition);
        }

        void OnEndTransitionCamera()
        {
            _IsGoldFinding = true;
            SnufferBottleObject.gameObject.SetActive(true);
            InputManager.EnableMap("GoldPanning", false, false);
        }

        public void EndTakeGold()
        {
            // Destroyed pieces are pruned from the list. Pieces that still exist stay in it for
            // later use.
            for (int i = 0; i < _CreatedObjects.Count; i++)
            {
                if (_CreatedObjects[i]==null)
                {
                    _CreatedObjects.RemoveAt(i);
                    i--;
                }
            }

            _Cam.SetPlayerObjectVisibility(true);
            _Cam.OnExit();
            _IsGoldFinding = false;
            SnufferBottleObject.gameObject.SetActive(false);
            TweezersObject.gameObject.SetActive(false);
            TweezersObject.Vile.gameObject.SetActive(false);
            // Walking input comes back after a one-second delay rather than at once.
            StartCoroutine(InputManager.Instance.EnableMapInDelayed("Walk", true, 1f));

        }
    }
}

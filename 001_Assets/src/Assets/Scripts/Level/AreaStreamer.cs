/*
 * Loads and unloads one streamed scene as the player, or the machine they control, moves through
 * box volumes. Awake registers the instance in the static Instances list, which
 * AreaObjectParentManage searches. It also turns the child box colliders into cached load bounds
 * plus larger unload bounds. Update is skipped during checkpoint loading. Otherwise it starts the
 * loader when the position enters any load box. It starts the unload coroutine once the loaded
 * timer has run out and the position is outside every unload box.
 */
using SaveSystem;
using UnityEngine;
namespace GoldDigger
{
    public class AreaStreamer : AreaStreamerBase
    {
        public BoxCollider[] ColliderLoad;
        public Bounds[] UnloadBounds;
        public Bounds[] LoadBounds;

        public static System.Collections.Generic.List<AreaStreamer> Instances = new System.Collections.Generic.List<AreaStreamer>();
        protected override void Awake()
        {
            if(Instances == null)
            {
                Instances = new System.Collections.Generic.List<AreaStreamer>();
            }
            Instances.Add(this);

            base.Awake();


            // Bounds are copied while the colliders are still enabled, since a disabled collider
            // reports empty bounds; the colliders are then switched off so they no longer collide.
            ColliderLoad = this.GetComponentsInChildren<BoxCollider>();
            UnloadBounds = new Bounds[ColliderLoad.Length];
            LoadBounds = new Bounds[ColliderLoad.Length];



            for (int i = 0; i < UnloadBounds.Length; i++)
            {
                LoadBounds[i] = ColliderLoad[i].bounds;
                UnloadBounds[i] = ColliderLoad[i].bounds;
                // Expand grows the size by 25, so each unload box reaches 12.5 further on every
                // side, and this gap keeps the area from loading and unloading at one edge.
                UnloadBounds[i].Expand(25);
                ColliderLoad[i].enabled = false;
            }
        }




        void OnDestroy()
        {
            Instances.Remove(this);
        }


        void Update()
        {
            if(SaveSystem.Singleton<CheckPointManagerBase>.Instance.GetLoadingState() != LoadingState.Idle)
            {
                return;
            }
            if (loaded && !unloading)
            {
                timeloaded -= Time.deltaTime;
                if (timeloaded <= 0 && AllOutBounds())
                {
                    UnloadCor = StartCoroutine(UnloadScene());
                }
            }
            if (!loaded && !loading && AnyInBounds())
            {
                // Re-entering while an unload is still pending cancels that unload and keeps the
                // scene, instead of loading again.
                if (unloadingwait)
                {
                    StopCoroutine(UnloadCor);
                    UnloadCor = null;
                    unloadingwait = false;
                    unloading = false;
                    return;
                }
                if (IsLevelManagerLoading())
                {
                    return;
                }
                StartCoroutine(Load());
            }
        }

        bool InBounds(Bounds bounds)
        {
            Vector3 pos;
            MachineController machine = Player.Instance.GetControlledMachine();
            if (machine)
            {
                pos = machine.transform.position;
            }
            else
            {
                pos = Player.Instance.transform.position;
            }

            // With no boxes, AnyInBounds is false and AllOutBounds is true.
            return bounds.Contains(pos);
        }

        bool AllOutBounds()
        {
            for (int i = 0; i < UnloadBounds.Length; i++)
            {
                if (InBounds(UnloadBounds[i]))
                {

                    return false;
                }
            }

            return true;
        }

        bool AnyInBounds()
        {
            for (int i = 0; i < LoadBounds.Length; i++)
            {
                if (InBounds(LoadBounds[i]))
                {

                    return true;
                }
            }

            return false;
        }
    }
}

/*
 * Moves a group of machine parts into and out of repair mode. StartRepair marks the player and the
 * owning machine as repairing, can switch to a repair camera with an eased move, and puts the
 * listed objects on the Usable layer with their colliders on. FinishRepair is a coroutine: it
 * calls PutBack on the covers, screws and check components gathered in Start, waits two seconds,
 * restores opacity on the configured renderers, returns the camera and clears the repair flags.
 * RepairingMode guards both entry points, so repeated calls do nothing. AddMe and RemoveMe keep
 * FirstLayer free of duplicates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UseAction))]
[RequireComponent(typeof(OutlineData))]
public class ObjectsGroupToRepair : MonoBehaviour, IRepairParent
{

    public bool UseRepairCamera = false;
    public bool SetObjectsToTransparent = false;
    public GameObject RepairCamera;

    public Renderer[] TransparentObjects;
    public Transform[] TransparentParentObjects;

    public GameObject[] ObjectsToCheckAndRepair;

    public GameObject[] Screws;

    public List<CoverComponent> FirstLayer;

    GameObject MainCamera;
    MouseLook MainMouseLook;

    /// <summary>
    /// True between StartRepair and the end of FinishRepair; a second StartRepair in that span
    /// returns at once.
    /// </summary>
    bool RepairingMode;

    List<IPutBack> childObjects;
    MachineController _myMachine;

    void Awake()
    {
        // Can be null when the group sits outside a machine, so every use is guarded.
        _myMachine = GetComponentInParent<MachineController>();
    }

    void Start()
    {
        MainCamera = Camera.main.gameObject;
        MainMouseLook = MainCamera.GetComponent<MouseLook>();
        
        childObjects = new List<IPutBack>();
        var covercomponents = GetComponentsInChildren<CoverComponent>();
        // The list holds covers first, then screws, then check components, and FinishRepair puts
        // them back in that order.
        childObjects.AddRange(covercomponents.Select(d => d as IPutBack));

        var scrwcomponents = GetComponentsInChildren<GoldDigger.ScrewComponent>();
        childObjects.AddRange(scrwcomponents.Select(d => d as IPutBack));

        var chckcomponents = GetComponentsInChildren<CheckAndRepair>();
        childObjects.AddRange(chckcomponents.Select(d => d as IPutBack));
    }

    public void StartRepair()
    {
        if (RepairingMode)
            return;


        Singleton<Player>.Instance.RepairMode = true;
        RepairingMode = true;
        if (_myMachine)
        {
            _myMachine.SetReapair(true);
        }

        SetupCamera();

        foreach (GameObject go in ObjectsToCheckAndRepair)
        {
            // Each entry needs a BoxCollider, and a layer named Usable must exist.
            go.layer = LayerMask.NameToLayer("Usable");
            go.GetComponent<BoxCollider>().enabled = true;
        }
    }

    private void SetupCamera()
    {
        if (UseRepairCamera)
        {
        RepairCamera.SetActive(true);

        // Hiding the player object also disables mouse look, so the main camera is not steered
        // while it moves.
        SetPlayerObjectVisibility(false);
        StartCoroutine(MoveCamera(RepairCamera.transform, 0.5f));
        }
    }

    private IEnumerator MoveCamera(Transform destination, float duration)
    {
        // The start pose is captured in world space before reparenting, so the move begins where
        // the camera actually was.
        FastTransform from = new FastTransform(MainCamera.transform, Space.World);

        MainCamera.transform.parent = destination;

        FastTransform to = new FastTransform(destination, Space.World);
        // When the camera is already within 0.1 of the target, the duration drops to zero, the
        // loop makes a single pass and the final snap places the camera.
        if (Vector3.Distance(from.Position, to.Position) < 0.1f)
        {
            duration = 0.0f;
        }

        float timer = 0.0f;


        // The timer can run past the duration on the last frame, and the exact snap after the loop
        // lands the camera precisely on the target.
        while (timer <= duration)
        {
            timer = timer + Time.deltaTime;
            float movementpct = EaseInOutQuad(timer, 0.0f, 1.0f, duration);
            MainCamera.transform.position = Vector3.Lerp(from.Position, to.Position, movementpct);
            MainCamera.transform.rotation = Quaternion.Slerp(from.Rotation, to.Rotation, movementpct);

            yield return null;
        }
        

        MainCamera.transform.position = destination.position;
        MainCamera.transform.rotation = destination.rotation;
    }

    /// <summary>
    /// Time is measured in half-durations, with a quadratic ease-in for the first half and an
    /// ease-out for the second. With a duration of 0.5, t=0.125 gives 0.125, t=0.25 gives 0.5 and
    /// t=0.5 gives 1.0.
    /// </summary>
    private float EaseInOutQuad(float time, float from, float delta, float duration)
    {
        time /= duration * 0.5f;
        if (time < 1.0f)
        {
            return delta * 0.5f * time * time + from;
        }
        else
        {
            time--;
            return -delta * 0.5f * (time * (time - 2.0f) - 1.0f) + from;
        }
    }

    private void SetPlayerObjectVisibility(bool visible)
    {
        // Returns early when the player is already in the requested state, so the mouse look is
        // only toggled on a real change.
        if (Singleton<Player>.Instance.gameObject.activeSelf == visible)
            return;

        MainMouseLook.enabled = visible;
        Singleton<Player>.Instance.gameObject.SetActive(visible);
    }

    private void SetTranspatent(Material material)
    {
        Utils.SetupMaterialWithBlendMode(material, BlendMode.Transparent);

        Color color = material.color;
        // An alpha of 0.3 together with the transparent blend mode lets the parts behind show
        // through.
        color.a = 0.3f;
        material.color = color;
    }

    private void SetOpaque(Material material)
    {
        Utils.SetupMaterialWithBlendMode(material, BlendMode.Opaque);

        Color color = material.color;
        color.a = 1.0f;
        material.color = color;
    }

    internal IEnumerator FinishRepair()
    {
        if (RepairingMode)
        {
            foreach (IPutBack item in childObjects)
            {
                item.PutBack();
            }

            // Opacity, the camera and the flags are restored only after a fixed two-second wait
            // following the PutBack calls.
            yield return new WaitForSeconds(2.0f);

            if (SetObjectsToTransparent)
            {
                foreach (Renderer item in TransparentObjects)
                {
                    // Renderer.material returns that renderer's own material instance, so only
                    // these renderers are changed back.
                    SetOpaque(item.material);
                }

                foreach (Transform item in TransparentParentObjects)
                {
                    var renderers = item.GetComponentsInChildren<Renderer>();
                    foreach (Renderer baseitem in renderers)
                    {
                        SetOpaque(baseitem.material);
                    }
                }
            }

            ExitCamera();

            Singleton<Player>.Instance.RepairMode = false;

            RepairingMode = false;
            if (_myMachine)
            {
                _myMachine.SetReapair(false);
            }
        }
    }

    internal void ExitCamera()
    {
        if (UseRepairCamera)
        {
            // The camera is reparented to the player and eased back, and the player object is
            // shown again right after the move starts.
            StartCoroutine(MoveCamera(Singleton<Player>.Instance.transform, 0.5f));
            RepairCamera.SetActive(false);

            SetPlayerObjectVisibility(true);
        }
    }

    public void AddMe(GameObject obj)
    {
        CoverComponent itemtoadd = obj.GetComponent<CoverComponent>();
        if ((itemtoadd) && (!FirstLayer.Contains(itemtoadd)))
        {
            FirstLayer.Add(itemtoadd);
        }
    }

    public void RemoveMe(GameObject obj)
    {
        CoverComponent itemtoremove = obj.GetComponent<CoverComponent>();
        if ((itemtoremove)&&(FirstLayer.Contains(itemtoremove)))
        {
            FirstLayer.Remove(itemtoremove);
        }
    }
}

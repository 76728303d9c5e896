/*
 * A breakable beam: when a non-trigger collider on the wheel layers enters its trigger while the
 * player drives a machine, it plays a break sound, swaps the intact meshes for broken ones, and
 * disables the listed colliders.
 */
using FMODUnity;
using GoldDigger;
using UnityEngine;

public class BreakBeam : MonoBehaviour
{

    public MeshRenderer[] ObjectToHide;
    public MeshRenderer[] ObjecToShow;
    public Collider[] ColliderToHide;
    private int _mask1;
    private int _mask2;
    public StudioEventEmitter breaksound;

    void Awake()
    {
        // NameToLayer returns layer indexes, which are compared with gameObject.layer, and -1 for
        // a missing layer name.
        _mask1 = LayerMask.NameToLayer("IgnoreWheels");
        _mask2 = LayerMask.NameToLayer("Wheels");
    }

    public void OnTriggerEnter(Collider collision)
    {
        // Nothing breaks while the player is on foot.
        if (Player.Instance.GetControlledMachine() != null)
        {

            // Ignores other trigger colliders so that only solid wheel colliders break the beam.
            if (collision.isTrigger == false)
            {
                if (collision.gameObject.layer == _mask1 || collision.gameObject.layer == _mask2)
                {
                    breaksound.Play();
                    foreach (MeshRenderer mesh in ObjectToHide)
                    {
                        mesh.gameObject.SetActive(false);
                    }

                    foreach (MeshRenderer mesh in ObjecToShow)
                    {
                        mesh.gameObject.SetActive(true);
                    }

                    foreach (Collider collider in ColliderToHide)
                    {
                        collider.enabled = false;
                    }
                }
            }
        }
    }

}

/*
 * Attaches a rope between an anchor and a grabbed object and finds the shovel hooks in the scene.
 * StartUsing spawns the rope, parents it to the object and finds its two end points. Update then
 * pins one end to Anchor and the other to the object each frame, doing nothing until a rope
 * exists.
 */
using UnityEngine;

[System.Serializable]
public class PlayerRopeController : Controller
{


    #region Settings

    public Player MyPlayer;
    public GameObject RopePrefab;
    public Transform Anchor;
    public Transform MyRope;


    Transform _ropeDown;
    Transform _ropeUp;

    Transform _object_transform;
    GameObject[] _allShovelHooks;

    #endregion

    #region OVERRIDES

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        UpdateRope();
    }


    void UpdateRope()
    {
    }


    #endregion

    #region PUBLIC

    public override void Update()
    {
        if (MyRope == null)
        {
            return;
        }
        base.Update();

        // The up end follows Anchor and the down end follows the object's own Anchor child, or the
        // object itself if it has none.
        _ropeUp.position = Anchor.position;
        _ropeDown.position = _object_transform.position;
    }

    internal void StartUsing(Transform object_transform)
    {
        // A child named Anchor is preferred as the rope end. When there is none, the object's own
        // transform is used.
        _object_transform = object_transform.Find("Anchor");
        if (_object_transform == null)
        {
            _object_transform = object_transform;
        }

        // The prefab comes from the singleton player's rope settings, not this instance's
        // RopePrefab field.
        MyRope = GameObject.Instantiate(Singleton<Player>.Instance.PlayerRope.RopePrefab).transform;
        MyRope.SetParent(object_transform);

        _ropeDown = MyRope.Find("Rope Point Down");
        _ropeUp = MyRope.Find("Rope Point Up");
        
        _allShovelHooks = GameObject.FindGameObjectsWithTag("HookShovel");

        FindClosest();
    }


    /// <summary>
    /// Does a linear scan on squared distance from MyPlayer, and every hook is moved to the Usable
    /// layer along the way. Ties keep the earlier index. With no tagged hooks the loop does not run
    /// and the read at index 0 is out of range.
    /// </summary>
    GameObject FindClosest()
    {
        float minDist = float.MaxValue;
        int _id = 0;

        for (int i = 0; i < _allShovelHooks.Length; i++)
        {
            _allShovelHooks[i].layer = LayerMask.NameToLayer("Usable");

            float dist = (_allShovelHooks[i].transform.position -
                   MyPlayer.transform.position).sqrMagnitude;

            if (dist < minDist)
            {
                minDist = dist;
                _id = i;
            }
        }

        return _allShovelHooks[_id];
    }

    public void StopUsing()
    {

    }

    #endregion
}

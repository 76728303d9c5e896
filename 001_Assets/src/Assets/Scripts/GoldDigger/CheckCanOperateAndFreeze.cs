/*
 * Decides whether a placeable machine part may be operated and whether it behaves as a loose,
 * pickable object. Each frame, CheckCanOperate combines an upright test on a chosen local axis, a
 * throttled ground raycast and the layer, then pushes any change to the BlockHolders and
 * Indicators. Separately, CheckIsPickable runs at Start and whenever a holder attaches or
 * detaches. Any occupied holder makes the object Default-layer and kinematic; with none occupied
 * it becomes Pickable and dynamic. CheckCanOperate returns while the body is kinematic, so a
 * hooked object keeps its last operate state.
 */
using UnityEngine;
using VehiclePhysics;

namespace GoldDigger
{
    public class CheckCanOperateAndFreeze : MonoBehaviour
    {

        public enum Axis
        {
            RED,
            GREEN,
            BLUE,
            NONE,
            REDBLUE
        }

        public BlockHolder[] MyRopeAndBucketHolders;
        public BucketHolder[] MyBucketHolders;
        private bool _CanOperate = true;
        private bool _isGrounded = true;
        public float GroundRadius = 0.1f;
        public Axis AxisUp = Axis.GREEN;
        private int _checkGroundedOnce;
        private int hitmask;
        public Transform[] GroundedTransforms;
        private Indicator[] _MyIndicators;
        private int _pickedobjectlayer;
        private Rigidbody _myRigidBody;
        public BoxCollider CantDigUnderCollider;

        private void Awake()
        {
            // The inspector array is replaced with the BlockHolders found in children, so entries
            // assigned by hand are discarded.
            MyRopeAndBucketHolders = this.GetComponentsInChildren<BlockHolder>();
            hitmask = (LayerMask.GetMask("StaticGeometry", "DynamicTerrain"));
            _MyIndicators = GetComponentsInChildren<Indicator>();
            _pickedobjectlayer = LayerMask.NameToLayer("PickedObject");
            foreach (BlockHolder holder in MyRopeAndBucketHolders)
            {
                holder.OnAttach += CheckIsPickable;
                holder.OnDetach += CheckIsPickable;
            }
            _myRigidBody = GetComponent<Rigidbody>();

            // If no collider is assigned, one is taken from a CantDigUnderMachine child, if there
            // is one.
            if (!CantDigUnderCollider)
            {
                CantDigUnderMachine machine = GetComponentInChildren<CantDigUnderMachine>();
                if (machine)
                {
                    CantDigUnderCollider = machine.GetComponent<BoxCollider>();
                }

            }
        }

        // Start is called before the first frame update
        private void Start()
        {
            CheckIsPickable();
        }

        // Update is called once per frame
        void Update()
        {
            CheckCanOperate();
        }

        private void CheckGrounded(bool canOp)
        {
            // Raycasts run only while upright, at most once every 10 frames. While not upright the
            // counter keeps falling, so the next upright frame checks at once. Every grounded
            // transform must hit StaticGeometry or DynamicTerrain within GroundRadius below it,
            // and an empty list counts as grounded.
            if (canOp && _checkGroundedOnce <= 0)
            {
                _isGrounded = true;
                foreach (Transform t in GroundedTransforms)
                {
                    _isGrounded &= Physics.Raycast(t.position, Vector3.down, GroundRadius, hitmask, QueryTriggerInteraction.Ignore);
                    if (!_isGrounded)
                    {
                        break;
                    }
                }
                _checkGroundedOnce = 10;
            }
            else
            {
                _checkGroundedOnce--;
            }
        }

        private void CheckCanOperate()
        {
            if (_myRigidBody.isKinematic)
            {
                return;
            }

            bool canOp = false;

            // A world y component above 0.2 means the chosen axis points no more than about 78
            // degrees from straight up.
            switch (AxisUp)
            {
                case Axis.BLUE://Forward
                    canOp = transform.forward.y > 0.2f;
                    break;
                case Axis.RED://Right
                    canOp = transform.right.y > 0.2f;
                    break;
                case Axis.GREEN://Up
                    canOp = transform.up.y > 0.2f;
                    break;
                case Axis.NONE:
                    canOp = true;
                    break;
                case Axis.REDBLUE://Right and Forward
                    canOp = (transform.forward.y > 0.2f) || (transform.right.y > 0.2f);
                    break;
            }

            CheckGrounded(canOp);

            canOp = canOp && _isGrounded && !(gameObject.layer == _pickedobjectlayer);



            // Holders and indicators change only on a transition. _CanOperate starts true, so
            // nothing is pushed until the first false result.
            if (canOp != _CanOperate)
            {
                _CanOperate = canOp;
                SetHolders(canOp);
            }
        }

        private void SetHolders(bool canOp)
        {
            foreach (BlockHolder holder in MyRopeAndBucketHolders)
            {
                holder.CanOperate = canOp;

            }

            foreach (Indicator indicator in _MyIndicators)
            {
                indicator.gameObject.SetActive(canOp);
            }

        }

        private void CheckIsPickable()
        {
            // Nothing changes while the object is being carried on the PickedObject layer.
            if (gameObject.layer != LayerMask.NameToLayer("PickedObject"))
            {
                bool ishookedrope = false;
                foreach (Holder r in MyRopeAndBucketHolders)
                {
                    if (!r.IsEmpty())
                    {
                        ishookedrope = true;
                    }
                }
                // Layer and kinematic state are written only when the layer differs, so repeat
                // calls with the same holder state only reapply the collider toggle.
                if (ishookedrope && gameObject.layer != LayerMask.NameToLayer("Default"))
                {
                    gameObject.layer = LayerMask.NameToLayer("Default");
                    _myRigidBody.isKinematic = ishookedrope;
                } else
                if (!ishookedrope && gameObject.layer != LayerMask.NameToLayer("Pickable"))
                {
                    gameObject.layer = LayerMask.NameToLayer("Pickable");
                    _myRigidBody.isKinematic = ishookedrope;
                }

                if (CantDigUnderCollider)
                {
                    // The no-dig-under collider is active only while something hangs on a holder.
                    CantDigUnderCollider.enabled = ishookedrope;
                }
            }
        }

    }
}

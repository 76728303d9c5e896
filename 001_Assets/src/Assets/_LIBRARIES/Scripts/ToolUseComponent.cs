/*
 * Makes an object a screw-like target for a player tool. Its collider starts off, turns on only
 * while the player raises the tool type in ToolTypeToUnscrew, and turns off when any tool is
 * lowered. Unscrew and Screw start coroutines that, in this class, wait one frame and then call
 * OnFinishUnscrew or OnFinishScrew. Those callbacks set or clear the unscrewed flag, notify a
 * parent CoverComponent if there is one, and snap the tool back to the player. Subclasses override
 * the coroutines to animate, and Serialize saves the state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;
namespace GoldDigger
{
    [RequireComponent(typeof(UseAction), typeof(BoxCollider))]
    public class ToolUseComponent : MonoBehaviour, IPutBack, ISerializableComponent
    {
        public PlayerTool.EPlayerToolType ToolTypeToUnscrew;
        public bool MakeHighlightWhenNotHit;
        protected PlayerTool _myTool;
        protected CoverComponent _myCover;

        protected Coroutine _myCorountine;
        protected Coroutine _myCorountine2;
        protected Collider _myCollider;
        /// <summary>
        /// The object is forced onto the "Usable" layer here; OnFinishUnscrew ignores calls once
        /// the object has left that layer.
        /// </summary>
        protected int _usableLayer; 
        protected bool _IsUnscrew;
        public virtual void Awake()
        {
            _myCover = GetComponentInParent<CoverComponent>();
            _usableLayer = LayerMask.NameToLayer("Usable");
            gameObject.layer = _usableLayer;
            _myCollider = GetComponent<Collider>();
            // The collider stays off until OnToolUp reports the matching tool.
            _myCollider.enabled = false;
        }
        public virtual void Start()
        {
            if (MakeHighlightWhenNotHit)
            {
                // Registered with HolderObjectsManager here and removed again in OnDestroy.
                Singleton<HolderObjectsManager>.Instance.ToolUse.Add(this);
                Singleton<HolderObjectsManager>.Instance.DisableAllHighLight();
            }
            // The tool is resolved in Start, so Unscrew, Screw and the finish callbacks depend on
            // Start having run.
            _myTool = Singleton<Player>.Instance.GetTool(ToolTypeToUnscrew);
		}

        public virtual void PutBack()
        {
            StartCoroutine(Screwing());
        }

        public virtual void OnEnable()
        {
            // Events are subscribed only when a Player singleton exists, and unsubscribed under
            // the same condition.
            if (Singleton<Player>.IsInstanced())
            {
                Singleton<Player>.Instance.OnToolUp += OnToolUp;
                Singleton<Player>.Instance.OnToolDown += OnToolDown;
            }
        }

        public virtual void OnDisable()
        {
            if (Singleton<Player>.IsInstanced())
            {
                Singleton<Player>.Instance.OnToolUp -= OnToolUp;
                Singleton<Player>.Instance.OnToolDown -= OnToolDown;
            }
        }

        public virtual void Unscrew()
        {
            // The handle is kept so StopUnscrew can cancel the coroutine.
            _myCorountine = StartCoroutine(Unscrewing());
        }

        protected virtual IEnumerator Screwing()
        {
            yield return null;

            OnFinishScrew();
        }

        public virtual void StopUnscrew()
        {
            if (_myCorountine != null)
            {
                StopCoroutine(_myCorountine);
            }
        }

        public virtual void OnFinishScrew()
        {
            _IsUnscrew = false;
            if (_myCover != null)
            {
                _myCover.OnFinishScrew();
            }
            _myTool.SnapToPlayer();
        }

        public virtual void Screw()
        {
            _myCorountine2 = StartCoroutine(Screwing());
        }

        protected virtual IEnumerator Unscrewing()
        {
            yield return null;

            OnFinishUnscrew();
        }

        public virtual void StopScrew()
        {
            if (_myCorountine2 != null)
            {
                StopCoroutine(_myCorountine2);
            }
        }

        public virtual void OnFinishUnscrew()
        {
            if (gameObject.layer != _usableLayer)
            {
                return;
            }
            // A repeated finish while already unscrewed is ignored, so the cover is notified once
            // until OnFinishScrew clears the flag.
            if (_IsUnscrew)
            {
                return;
            }
            _IsUnscrew = true;
            if (_myCover != null)
            {
                _myCover.OnFinishUnscrew();
            }
            _myTool.SnapToPlayer();
        }

        protected virtual void OnToolUp(PlayerTool.EPlayerToolType toolType)
        {
            if (toolType == ToolTypeToUnscrew)
            {
                _myCollider.enabled = true;
            }
            else
            {
                _myCollider.enabled = false;
            }
        }

        protected virtual void OnToolDown(PlayerTool.EPlayerToolType toolType)
        {
            _myCollider.enabled = false;
        }

        public virtual bool IsUnscrew()
        {
            return _IsUnscrew;
        }

        /// <summary>
        /// Saves the local pose, the layer, the collider state when a collider exists, and the
        /// unscrewed flag under these key names. AfterDeserialize does nothing afterwards.
        /// </summary>
        public virtual List<XmlKey> Serialize()
        {
            List<XmlKey> tmpList = new List<XmlKey>();
            tmpList.Add(new XmlKey("localPosition", transform.localPosition));
            tmpList.Add(new XmlKey("localRotation", transform.localRotation));
            tmpList.Add(new XmlKey("layer", gameObject.layer));
            if (_myCollider)
            {
                tmpList.Add(new XmlKey("_myCollider.enabled", _myCollider.enabled));
            } 
            tmpList.Add(new XmlKey("_IsUnscrew", _IsUnscrew));
            return tmpList;
        }

        public void AfterDeserialize()
        {
        }

        virtual protected void OnDestroy()
        {
            if (MakeHighlightWhenNotHit)
            {
                Singleton<HolderObjectsManager>.Instance.DisableAllHighLight();
                Singleton<HolderObjectsManager>.Instance.ToolUse.Remove(this);
            }
        }
    }
}

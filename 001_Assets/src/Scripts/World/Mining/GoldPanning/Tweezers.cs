/*
 * Animates tweezers that lift one gold nugget into a vial. RunTweezersAnim makes the nugget
 * kinematic, shows the tweezers and vial and starts the timer, and Update then calls TakeGold
 * while IsAnimPlaying is set. In the outward phase the tweezers ease onto the nugget and close
 * their arms to its size, then at 1 s they take the nugget as a child and the timer restarts. On
 * the way back the tweezers reach GoldNuggetDestinationPoint at 0.7 s, then jump to the vial and
 * release the nugget to fall. While it falls, FixedUpdate keeps it moving along the line to the
 * vial bottom. At 1 s the nugget's gold is credited and the nugget is marked for removal.
 */
using UnityEngine;

namespace GoldDigger
{
    public class Tweezers : MonoBehaviour
    {
        public bool IsAnimPlaying;

        public Transform LeftArm;
        public Transform RightArm;
        public Transform Vile;
        public Transform GoldNuggetDestinationPoint;

        private GameObject _ObjectToPick;
        float _AnimTime;
        bool _PlayBackAnimation;
        Vector3 _StartBootlePosition;
        bool GoldNugetFallDown;
        Transform VileBottom;

        Rigidbody _objRigidbody;

        void Start() {
            // The vial's first child is used as its bottom point for the fall direction.
            VileBottom = Vile.GetChild(0);
        }

        void Update()
        {
            if (IsAnimPlaying)
                TakeGold();
        }

        private void FixedUpdate()
        {
            // The outward phase also passes 0.7 s, but the nugget is kinematic then, so the
            // Rigidbody check limits this to the free fall after release.
            if (IsAnimPlaying && _AnimTime > .7f){
                if (_objRigidbody && !_objRigidbody.isKinematic) {
                    Vector3 dir = (VileBottom.position - GoldNuggetDestinationPoint.position).normalized;
                    // The projection keeps only the velocity along the line from the destination
                    // point to the vial bottom, which removes sideways drift.
                    _objRigidbody.velocity = Vector3.Project(_objRigidbody.velocity, dir);
                }
            }
        }

        public void TakeGold()
        {
            _AnimTime += Time.deltaTime;

            if (_PlayBackAnimation)
            {
                if (_AnimTime <= .7f)
                {
                    // t = _AnimTime / 0.7 reaches 1 at 0.7 s.
                    transform.position = Vector3.Lerp(transform.position, GoldNuggetDestinationPoint.position, _AnimTime/.7f);
                }
                else {
                    // Vector3.Lerp clamps t, so the tweezers hold still from 0.7 to 0.75 s and
                    // reach the start at 0.95 s. For example, 0.85 s gives t = 0.5.
                    transform.position = Vector3.Lerp(transform.position, _StartBootlePosition, (_AnimTime - .75f)/.2f);
                    _objRigidbody.isKinematic = false;
                    if (!GoldNugetFallDown){
                        // This runs once per pickup. Continuous dynamic collision detection stops
                        // the falling nugget from passing through the vial walls. The nugget is
                        // moved to the destination point and its kinematic flag is already
                        // cleared, so it drops.
                        _objRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                        transform.position = Vile.position;
                        _ObjectToPick.transform.SetParent(GoldNuggetDestinationPoint);
                        _ObjectToPick.transform.localPosition = Vector3.zero;

                        GoldNugetFallDown = true;
                    }
                }
                if (_AnimTime >= 1f){
                    // The timer and IsAnimPlaying are reset in this same block, so the gold is
                    // credited exactly once.
                    GameStateManager.Instance.Gold += _ObjectToPick.GetComponent<PanningVolume>().GoldVolume;
                    _objRigidbody.isKinematic = false;
                    _ObjectToPick.GetComponent<PanningVolume>().StopAllCoroutines();
                    _ObjectToPick.GetComponent<PanningVolume>().ToDestroy = true;
                    _ObjectToPick.GetComponent<PanningVolume>().InBootle = true;
                    _ObjectToPick = null;
                    _AnimTime = 0f;
                    IsAnimPlaying = false;
                }
            }
            else
            {
                if (_AnimTime < 1f){
                    // Squaring the timer starts the move slowly. For example, 0.5 s gives t =
                    // 0.25.
                    transform.position = Vector3.Lerp(transform.position, _ObjectToPick.transform.position, Mathf.Pow(_AnimTime, 2));
                    // Each arm closes to 0.057 minus 0.6 times the nugget's X scale, so larger
                    // nuggets leave the arms wider. For example, a scale of 0.05 gives an offset
                    // of 0.027.
                    LeftArm.transform.localPosition = Vector3.Lerp(LeftArm.transform.localPosition, Vector3.down * (0.057f -_ObjectToPick.transform.localScale.x * 0.6f) , _AnimTime);
                    RightArm.transform.localPosition = Vector3.Lerp(RightArm.transform.localPosition, Vector3.up * (0.057f - _ObjectToPick.transform.localScale.x * 0.6f), _AnimTime);

                }

                if (_AnimTime >= 1f && _ObjectToPick != null){
                    _PlayBackAnimation = true;
                    _AnimTime = 0;
                    // Making the nugget a child of the tweezers carries it along during the
                    // return.
                    _ObjectToPick.transform.SetParent(transform);
                }

            }
        }



        /// <summary>
        /// The nugget must have a Rigidbody and a PanningVolume. It stays kinematic until the
        /// release, and the vial is shown so the nugget can land in it.
        /// </summary>
        public void RunTweezersAnim(GameObject objectToPick){
            _objRigidbody = objectToPick.GetComponent<Rigidbody>();
            _objRigidbody.isKinematic = true;
            gameObject.SetActive(true);
            Vile.gameObject.SetActive(true);
            _StartBootlePosition = transform.position;
            IsAnimPlaying = true;
            _AnimTime = 0f;
            _ObjectToPick = objectToPick;
            _PlayBackAnimation = false;
            GoldNugetFallDown = false;
        }
    }

}

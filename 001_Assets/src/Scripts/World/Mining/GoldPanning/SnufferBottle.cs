/*
 * Animates a bottle that collects one panned gold piece. RunBootleAnim records the start position,
 * makes the piece kinematic and starts the timer, and Update then calls TakeGold every frame while
 * IsAnimPlaying is set. In the outward phase the bottle eases toward the piece and plays its
 * Animation at 0.5 s. At 1 s it adds the piece's GoldVolume to the game's gold and parents the
 * piece inside the bottle. At 1.1 s the return phase starts from zero, easing back to the start
 * and ending at 1 s.
 */
using UnityEngine;

namespace GoldDigger
{
    public class SnufferBottle : MonoBehaviour
    {
        private GameObject _ObjectToPick;
        public bool IsAnimPlaying;

        public Transform BootleInside;
        float _AnimTime;
        bool _PlayBackAnimation;
        bool _AnimPlayed;
        Vector3 _StartBootlePosition;

        private GoldPan _myGoldPan;

        private void Start()
        {
            _myGoldPan = GetComponentInParent<GoldPan>();
        }

        void Update()
        {
            if (IsAnimPlaying)
                TakeGold();
        }

        public void TakeGold()
        {
            // The timer counts seconds of frame time, and each phase resets it to 0.
            _AnimTime += Time.deltaTime;

            if (_PlayBackAnimation)
            {
                // Lerping from the current position with a growing t eases the bottle back, and it
                // sits exactly at the start once t reaches 1.
                transform.position = Vector3.Lerp(transform.position, _StartBootlePosition, _AnimTime);

                if (_AnimTime >= 1)
                {
                    IsAnimPlaying = false;
                    _AnimTime = 0;
                    // This runs only if the piece is still held, because the outward phase clears
                    // _ObjectToPick after crediting it.
                    if (_ObjectToPick != null)
                    {
                        _ObjectToPick.GetComponent<PanningVolume>().StopAllCoroutines();
                        _ObjectToPick.GetComponent<PanningVolume>().ToDestroy = true;
                    }
                }
            }
            else
            {
                if (_AnimTime < 1f)
                    transform.position = Vector3.Lerp(transform.position, _ObjectToPick.transform.position, _AnimTime);

                // The 1.0 to 1.1 s window holds the bottle still before the return. This check
                // comes first so that the crediting branch below cannot run on the switching
                // frame.
                if (_AnimTime >= 1.1f)
                {
                    _PlayBackAnimation = true;
                    _AnimTime = 0;
                }
                else if (_AnimTime >= 1f && _ObjectToPick != null)
                {
                    // This runs once, because _ObjectToPick is set to null at the end of the block
                    // and later frames fail the null check.
                    GameStateManager.Instance.Gold += _ObjectToPick.GetComponent<PanningVolume>().GoldVolume;
                    _ObjectToPick.transform.SetParent(BootleInside);
                    _ObjectToPick.transform.localPosition = Vector3.zero;
                    _ObjectToPick.GetComponent<Rigidbody>().isKinematic = false;
                    _ObjectToPick.GetComponent<PanningVolume>().StopAllCoroutines();
                    _ObjectToPick.GetComponent<PanningVolume>().InBootle = true;
                    StopAllCoroutines();
                    _ObjectToPick = null;
                }
                else if (_AnimTime >= 0.5f && !_AnimPlayed)
                {
                    GetComponent<Animation>().Play();
                    _AnimPlayed = true;
                }
            }
        }

        /// <summary>
        /// All phase state is reset, so the animation can be rerun. The piece must have a Rigidbody
        /// and a PanningVolume, and it is made kinematic so physics does not move it during the
        /// approach.
        /// </summary>
        public void RunBootleAnim(GameObject objectToPick)
        {
            gameObject.SetActive(true);
            _StartBootlePosition = transform.position;
            IsAnimPlaying = true;
            _AnimTime = 0f;
            _AnimPlayed = false;
            _ObjectToPick = objectToPick;
            _PlayBackAnimation = false;
            objectToPick.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

}

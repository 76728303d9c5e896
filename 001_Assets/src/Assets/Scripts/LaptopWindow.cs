/*
 * Base class for laptop screens: Awake finds the LaptopManager above it in the hierarchy, and Show
 * and Hide just toggle the window's GameObject, so subclasses call the base versions to keep that
 * behavior.
 */
using UnityEngine;

namespace GoldDigger
{
    public class LaptopWindow : MonoBehaviour
    {
        protected LaptopManager LaptopManager;

        /// <summary>
        /// Window init
        /// </summary>
        public virtual void Awake()
        {
            LaptopManager = GetComponentInParent<LaptopManager>();
        }

        /// <summary>
        /// Show window
        /// </summary>
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hide window
        /// </summary>
        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

    }
}

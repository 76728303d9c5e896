/*
 * Runs a small hidden sequence. Catching the shovel hides it and enables the fireplace action, and
 * MakeFire lights the fire and starts the phantom. After ShowDelay seconds, the phantom fades in
 * from opacity 0 to 1 at ShowHideSpeed per second, stays for ShowDuration seconds, then fades out
 * and hides. Only HaveEasterEggShovel is written by Serialize, and AfterDeserialize does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ParticlePlayground;
using SaveSystem;

namespace GoldDigger
{
    public class ShovelEasterEgg : MonoBehaviour, ISerializableComponent
    {
        public bool HaveEasterEggShovel;

        public GameObject FirePlaceAction;
        public GameObject FirePlace;

        public GameObject Shovel;

        public GameObject Phantom;
        public Material PhantomMaterial;

        public float ShowHideSpeed = 0.2f;
        public float ShowDuration = 20.0f;
        public float ShowDelay = 2.0f;

        public void CatchShovel()
        {
            HaveEasterEggShovel = true;
            FirePlaceAction.SetActive(true);
            Shovel.SetActive(false);
        }

        public List<XmlKey> Serialize()
        {
            List<XmlKey> xmlkeylist = new List<XmlKey>();
            xmlkeylist.Add(new XmlKey("HaveEasterEggShovel", this.HaveEasterEggShovel));
            return xmlkeylist;
        }

        public void AfterDeserialize()
        {
        }

        public void MakeFire()
        {
            FirePlace.SetActive(true);

            StartCoroutine(EnablePhantom());

            FirePlaceAction.SetActive(false);
        }

        public IEnumerator EnablePhantom()
        {
            yield return new WaitForSeconds(ShowDelay);

            Phantom.SetActive(true);

            // The value is set on the referenced material itself, so every renderer sharing that
            // material fades along with the phantom.
            PhantomMaterial.SetFloat("_Opacity", 0.0f);
            // At the default ShowHideSpeed of 0.2, the fade-in takes about 5 seconds, and the last
            // step can push opacity slightly past 1.
            while (PhantomMaterial.GetFloat("_Opacity") < 1.0f)
            {
                yield return new WaitForEndOfFrame();
                PhantomMaterial.SetFloat("_Opacity", PhantomMaterial.GetFloat("_Opacity") + Time.deltaTime * ShowHideSpeed);
            }

            // Chaining the coroutines makes the hold and fade-out start only after the fade-in
            // completes.
            StartCoroutine(DisablePhantom());
        }

        public IEnumerator DisablePhantom()
        {
            yield return new WaitForSeconds(ShowDuration);

            // The fade-out also takes about 5 seconds at 0.2 per second, and the phantom is hidden
            // once opacity reaches zero or below.
            while (PhantomMaterial.GetFloat("_Opacity") > 0.0f)
            {
                PhantomMaterial.SetFloat("_Opacity", PhantomMaterial.GetFloat("_Opacity") - Time.deltaTime * ShowHideSpeed);
                yield return new WaitForEndOfFrame();
            }

            Phantom.SetActive(false);
        }
    }
}

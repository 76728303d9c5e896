/*
 * While enabled, sets the rigidbody mass once a second from the fuel level: mass without fuel plus
 * litres times mass per litre. For example, 100 litres gives 400 + 88.4 = 488.4. Disabling stops
 * the loop, and enabling restarts it after a fresh one-second wait.
 */
using UnityEngine;
using System.Collections;

namespace GoldDigger
{
    public class FuelObjectMassController : MonoBehaviour
    {
        public Rigidbody MyRigidbody;
        public FuelStationController FuelStationController;
        public float MassWithoutFuel = 400.0f;
        public float FuelMassPerLitre = 0.884f;

        private void OnEnable()
        {
            StartCoroutine(UpdateMass());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator UpdateMass()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                MyRigidbody.mass = MassWithoutFuel + FuelStationController.CurrentCapacity * FuelMassPerLitre;
            }
        }
    }
}

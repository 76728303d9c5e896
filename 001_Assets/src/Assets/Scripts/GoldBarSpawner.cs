using UnityEngine;

namespace GoldDigger
{
    /// <summary>
    /// Only stores GoldBarPrefab; Update performs no work.
    /// </summary>
    public class GoldBarSpawner : MonoBehaviour
    {
        public GameObject GoldBarPrefab;

        // Update is called once per frame
        void Update()
        {

        }
    }
}

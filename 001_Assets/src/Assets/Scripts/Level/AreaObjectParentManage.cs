/*
 * Gives an area a tall trigger box and hands objects that enter it to this scene's area streamer.
 * Awake looks up the AreaStreamer whose sceneName matches this scene, so that streamer must have
 * registered first. OnTriggerEnter, while no checkpoint load runs, stamps the entering object's
 * SaveMe with this scene and moves it under the streamer's GameplayObjects.
 */
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
    [ExecuteInEditMode]
    public class AreaObjectParentManage : MonoBehaviour
    {
        private Transform _rootGameplayObjects;
        private void Awake()
        {
            // When several streamers match, the last one in the list wins; with none, the field
            // stays null.
            foreach (var streamer in AreaStreamer.Instances)
            {
                if (streamer.sceneName == gameObject.scene.name)
                    _rootGameplayObjects = streamer.GameplayObjects;
            }
            if (GetComponent<BoxCollider>() == null)
            {
                TerrainCollider mc = GetComponentInChildren<TerrainCollider>(true);
                BoxCollider bc = gameObject.AddComponent<BoxCollider>();
                // Needs a TerrainCollider in the children. Adding 1000 to the height, centred on
                // the terrain bounds, reaches 500 above and below it; the centre is taken relative
                // to the terrain's position.
                bc.size = mc.bounds.size + Vector3.up * 1000;
                bc.center = mc.bounds.center - mc.transform.position;
                bc.isTrigger = true;
            }
        }
        private void OnTriggerEnter(Collider other)
        {
            if (SaveSystem.Singleton<CheckPointManagerBase>.Instance.GetLoadingState() != LoadingState.Idle) return;
            var saveMe = GetTheOldestSaveMe(other.gameObject);
            if (saveMe)
            {
                saveMe.MySceneName = this.gameObject.scene.name;
                var machine = Player.Instance.GetControlledMachine();
                if (machine && machine.gameObject == saveMe.gameObject)
                {
                    Player.Instance.SetScene(saveMe.MySceneName);
                }
                // Objects tagged Player keep their parent; others go under GameplayObjects, or to
                // the scene root when no streamer matched.
                if(!saveMe.gameObject.CompareTag("Player"))
                {
                    saveMe.transform.SetParent(_rootGameplayObjects);
                }
            }
        }

        private SaveMe GetTheOldestSaveMe(GameObject obj)
        {
            return obj.GetComponentInParent<SaveMe>();
        }

        private Rigidbody GetTheOldestRigidBody(GameObject obj)
        {
            Rigidbody[] rigs = obj.GetComponentsInParent<Rigidbody>();
            if(rigs.Length > 0)
            {
                return rigs[rigs.Length - 1];
            }
            return null;
        }
    }
}

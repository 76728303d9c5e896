/*
 * Edits one hired worker, the one at LaptopWorkers.CurrentWorker in the shared WorkersManager
 * list. GenerateData rebuilds a column of area buttons and then reselects the worker's current
 * claim. The column holds a none entry plus each streamed area whose scene name contains
 * ALLOTMENT. Choosing an area writes it to the worker, calls UpdateLotInfo and rebuilds the object
 * column from that area's sellable objects; choosing an object sets the worker's UsedObject. Both
 * columns track their buttons in ToDestroy lists so the next rebuild can destroy them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class LaptopWorkerManage : LaptopWindow
    {
        public LaptopWorkersManage LaptopWorkers;
        public Text WorkerName;
        public Text WorkerCurrentObject;
        public Text WorkerCurrentClaim;
        public GameObject AreaNamePrefab;
        public Transform AreasContent;
        public Transform ObjectsContent;
        /// <summary>
        /// Objects a worker may use; an area object is listed only when an entry here shares its
        /// non-empty descriptor ItemName.
        /// </summary>
        public List<SellableObject> ObjectsCandidate;
        public List<GameObject> ToDestroyAreas = new List<GameObject>();
        public List<GameObject> ToDestroyObjects = new List<GameObject>();

        private Worker w;

        public override void Show()
        {
            base.Show();
            GenerateData();
        }

        public void GenerateData()
        {
            w = Singleton<WorkersManager>.Instance.MyWorkers[LaptopWorkers.CurrentWorker];
            // i-- then i++ holds i at 0, emptying the list from the front.
            for (int i = 0; i < ToDestroyAreas.Count; i--, i++)
            {
                Destroy(ToDestroyAreas[i]);
                ToDestroyAreas.RemoveAt(i);
            }
            AreaStreamer[] areas = FindObjectsOfType<AreaStreamer>();
            GameObject go = Instantiate(AreaNamePrefab, AreasContent);
            go.SetActive(true);
            go.transform.Find("Name").GetComponent<Text>().text = new LocalizationKey("GUI_WORKER_NONE").GetLocalized();
            go.GetComponent<Button>().onClick.AddListener(() => OnAreaClick(null));
            ToDestroyAreas.Add(go);
            for (int i = 0; i < areas.Length; i++)
            {
                if (areas[i].sceneName.IndexOf("ALLOTMENT") != -1)
                {
                    go = Instantiate(AreaNamePrefab, AreasContent);
                    go.SetActive(true);
                    go.transform.Find("Name").GetComponent<Text>().text = new LocalizationKey(areas[i].sceneName).GetLocalized();
                    // Copy of the loop index: a for loop shares one variable across iterations, so
                    // capturing i directly would make every button read its final value.
                    var ii = i;
                    go.GetComponent<Button>().onClick.AddListener(() => OnAreaClick(areas[ii]));
                    ToDestroyAreas.Add(go);
                }
            }
            // Reapplies the worker's own claim, which runs UpdateLotInfo and builds the object
            // column for it, or only the none entry when the claim is null.
            OnAreaClick(w.CurrentClaim);
            // Height is 80 units per row, e.g. the none entry plus 3 allotments give 320.
            AreasContent.GetComponent<RectTransform>().sizeDelta = Vector2.right * AreasContent.GetComponent<RectTransform>().sizeDelta.x + Vector2.up *ToDestroyAreas.Count * 80;
            WorkerName.text = w.Name;
            WorkerCurrentObject.text = new LocalizationKey(w.UsedObject ? w.UsedObject.name : "GUI_WORKER_NONE").GetLocalized();
            WorkerCurrentClaim.text = new LocalizationKey(w.CurrentClaim ? w.CurrentClaim.sceneName : "GUI_WORKER_NONE").GetLocalized();
        }

        public void OnAreaClick(AreaStreamer ar)
        {
            w.CurrentClaim = ar;
            w.UpdateLotInfo();
            WorkerCurrentObject.text = new LocalizationKey(w.UsedObject ? w.UsedObject.name : "GUI_WORKER_NONE").GetLocalized();
            WorkerCurrentClaim.text = new LocalizationKey(w.CurrentClaim ? w.CurrentClaim.sceneName : "GUI_WORKER_NONE").GetLocalized();
            GenerateObjectList(ar);
        }


        public void OnObjectClick(SellableObject obj)
        {
            Singleton<WorkersManager>.Instance.MyWorkers[LaptopWorkers.CurrentWorker].UsedObject = obj;
            WorkerCurrentObject.text = new LocalizationKey(w.UsedObject ? w.UsedObject.name : "GUI_WORKER_NONE").GetLocalized();
        }


        public void GenerateObjectList(AreaStreamer ar)
        {
            for (int i = 0; i < ToDestroyObjects.Count; i--, i++)
            {
                Destroy(ToDestroyObjects[i]);
                ToDestroyObjects.RemoveAt(i);
            }
            GameObject go = Instantiate(AreaNamePrefab, ObjectsContent);
            go.SetActive(true);
            go.transform.Find("Name").GetComponent<Text>().text = "GUI_WORKER_NONE";
            go.GetComponent<Button>().onClick.AddListener(() => OnObjectClick(null));
            ToDestroyObjects.Add(go);
            if (ar != null)
            {
            
                // Passing true includes inactive children, so disabled objects in the area are
                // listed too.
                SellableObject[] args = ar.GameplayObjects.GetComponentsInChildren<SellableObject>(true);
                foreach (SellableObject obj in args)
                {
                    if (ObjectsCandidate.Exists(p => p.MyDescriptor.ItemName == obj.MyDescriptor.ItemName && (!string.IsNullOrEmpty(p.MyDescriptor.ItemName))))
                    {

                        go = Instantiate(AreaNamePrefab, ObjectsContent);
                        go.SetActive(true);
                        go.transform.Find("Name").GetComponent<Text>().text = new LocalizationKey(obj.MyDescriptor.ItemName).GetLocalized();
                        go.GetComponent<Button>().onClick.AddListener(() => OnObjectClick(obj));
                        ToDestroyObjects.Add(go);
                    }

                    // Casting to object compares references, which leaves out the worker being
                    // edited. When another worker on this claim uses obj, the button currently in
                    // go is made non-interactable.
                    if (Singleton<WorkersManager>.Instance.MyWorkers.Exists(p => (p.CurrentClaim == ar) && (p.UsedObject == obj) && ((object)p != (object)w)))
                    {
                        go.GetComponent<Button>().interactable = false;
                    }

                }
                
            }
            ObjectsContent.GetComponent<RectTransform>().sizeDelta = Vector2.right * ObjectsContent.GetComponent<RectTransform>().sizeDelta.x + Vector2.up * ToDestroyObjects.Count * 80;
        }


    }	
}

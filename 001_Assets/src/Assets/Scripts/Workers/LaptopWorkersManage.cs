/*
 * Lists hired workers from WorkersManager with their name, claim scene and used object. Each row
 * carries Edit and Remove buttons bound to that row's index. Edit stores the index in
 * CurrentWorker, which LaptopWorkerManage reads, and switches the laptop through OnParcelTabClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class LaptopWorkersManage : LaptopWindow
    {
        public Transform WorkersContent;
        public int CurrentWorker ;
        public GameObject WorkerPrefab;
        public LaptopManager Laptop;
        public List<GameObject> MyObjects;

        public override void Show()
        {
            base.Show();
            GenerateWorkersButtons();
        }

        public void GenerateWorkersButtons()
        {
            // Holding i at 0 destroys rows from the front until MyObjects is empty.
            for (int i = 0; i < MyObjects.Count; i--, i++)
            {
                Destroy(MyObjects[i]);
                MyObjects.RemoveAt(i);
            }
            for (int i = 0; i < Singleton<WorkersManager>.Instance.MyWorkers.Count; i++)
            {
                Worker w = Singleton<WorkersManager>.Instance.MyWorkers[i];
                GameObject go = Instantiate(WorkerPrefab, WorkersContent);
                go.SetActive(true);
                go.transform.Find("Name").GetComponent<Text>().text = w.Name;
                go.transform.Find("Claim").GetComponent<Text>().text = w.CurrentClaim ? w.CurrentClaim.sceneName : string.Empty;
                go.transform.Find("UsedObject").GetComponent<Text>().text = w.UsedObject ? w.UsedObject.name : string.Empty;
                // Per-row copy of i, so each button keeps its own index.
                int ii = i;
                go.transform.Find("Edit").GetComponent<Button>().onClick.AddListener(() => EditWorker(ii));
                go.transform.Find("Remove").GetComponent<Button>().onClick.AddListener(() => RemoveWorker(ii));
                MyObjects.Add(go);
            }
            // Each row is 100 units high, e.g. 3 workers give 300.
            WorkersContent.GetComponent<RectTransform>().sizeDelta = Vector2.right * WorkersContent.GetComponent<RectTransform>().sizeDelta.x + Vector2.up * MyObjects.Count * 100;
        }

        public void EditWorker(int i)
        {
            CurrentWorker = i;
            Laptop.OnParcelTabClick(18);
        }

        public void RemoveWorker(int i)
        {
            
            // Rebuilding right after the removal rebinds every row to its new index; the old
            // buttons would point at shifted entries.
            Singleton<WorkersManager>.Instance.MyWorkers.RemoveAt(i);
            GenerateWorkersButtons();
        }
    }	
}

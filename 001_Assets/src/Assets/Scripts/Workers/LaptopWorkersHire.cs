/*
 * Pages through the WorkersManager candidate list one worker at a time, with CurrentShowed as the
 * index. Show resets to the first candidate and rebinds the four buttons. Hiring copies the shown
 * candidate into MyWorkers and removes it from the candidates; discarding only removes it. Both
 * then step back one place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class LaptopWorkersHire : LaptopWindow
    {
        public Text Name;
        public Text Exp;
        public Text Price;
        public Text Rest;
        public Text Preformance;
        public Text Repair;
        public int CurrentShowed;
        public GameObject Texts;
        public Button Next;
        public Button Prev;
        public Button Hire;
        public Button Discard;

        public override void Show()
        {
            base.Show();
            CurrentShowed = 0;
            ShowWorker(0);
            Next.onClick.RemoveAllListeners();
            Next.onClick.AddListener(() => ShowNext());
            Prev.onClick.RemoveAllListeners();
            Prev.onClick.AddListener(() => ShowPrev());
            Hire.onClick.RemoveAllListeners();
            Hire.onClick.AddListener(() => HireWorker());
            Discard.onClick.RemoveAllListeners();
            Discard.onClick.AddListener(() => DiscardWorker());
        }

        public void ShowWorker(int i)
        {
            // An index past the end or an empty list hides the stats and disables all four
            // buttons. That also covers the -1 that ShowPrev produces once the last candidate is
            // gone.
            if ((i < Singleton<WorkersManager>.Instance.WorkersCandidate.Count) && (Singleton<WorkersManager>.Instance.WorkersCandidate.Count>0))
            {

                Worker w = Singleton<WorkersManager>.Instance.WorkersCandidate[i];
                Name.text = w.Name;
                Exp.text = w.Exp.ToString();
                Price.text = w.Price.ToString();
                Rest.text = w.Rest.ToString();
                Preformance.text = w.Preformance.ToString();
                Repair.text = w.Repair.ToString();
                Texts.SetActive(true);
                Next.interactable = true;
                Prev.interactable = true;
                Hire.interactable = true;
                Discard.interactable = true;
            }
            else
            {
                Texts.SetActive(false);
                Next.interactable = false;
                Prev.interactable = false;
                Hire.interactable = false;
                Discard.interactable = false;
            }
        }

        public void ShowNext()
        {
            CurrentShowed++;
            // Wraps to 0 past the end, e.g. index 2 of 3 becomes 0. An empty list would divide by
            // zero here, but ShowWorker has already disabled Next in that case.
            CurrentShowed %= Singleton<WorkersManager>.Instance.WorkersCandidate.Count;
            ShowWorker(CurrentShowed);
        }

        public void ShowPrev()
        {
            CurrentShowed--;
            if (CurrentShowed < 0)
            {
                CurrentShowed = Singleton<WorkersManager>.Instance.WorkersCandidate.Count - 1;
            }
            ShowWorker(CurrentShowed);
        }

        public void HireWorker()
        {
            Singleton<WorkersManager>.Instance.MyWorkers.Add(Singleton<WorkersManager>.Instance.WorkersCandidate[CurrentShowed]);
            Singleton<WorkersManager>.Instance.WorkersCandidate.Remove(Singleton<WorkersManager>.Instance.WorkersCandidate[CurrentShowed]);
            // Steps back after the removal: hiring index 0 of 3 leaves 2 candidates and wraps to
            // index 1, the last one.
            ShowPrev();
        }

        public void DiscardWorker()
        {
            Singleton<WorkersManager>.Instance.WorkersCandidate.Remove(Singleton<WorkersManager>.Instance.WorkersCandidate[CurrentShowed]);
            ShowPrev();
        }
    
    }	
}

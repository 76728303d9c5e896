using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    // A bookmark tab of the journal: it shows its chapter's title, opens the chapter when clicked
    // and sits on the right edge for chapters still ahead, on the left for those already passed.
    public class JournalBookmark : MonoBehaviour
    {
        public JournalChapter ReferencedChapter;
        public Text Label;

        private void Start()
        {
            Button button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(() => GetComponentInParent<MenuDiary2>().ShowChapter(ReferencedChapter.ChapterIndex));
        }

        public void RefreshNames()
        {
            if (Label != null && ReferencedChapter != null && ReferencedChapter.Title != null && !string.IsNullOrEmpty(ReferencedChapter.Title.Key))
                Label.text = ReferencedChapter.Title.GetLocalized();
        }

        public void SetOnRightSide()
        {
            SetSide(1f);
        }

        public void SetOnLeftSide()
        {
            SetSide(-1f);
        }

        private void SetSide(float side)
        {
            Vector3 pos = transform.localPosition;
            pos.x = Mathf.Abs(pos.x) * side;
            transform.localPosition = pos;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    // A chapter of the journal (MenuDiary2): its pages are the JournalPage children, one shown at a time.
    public class JournalChapter : MonoBehaviour
    {
        public int ChapterIndex;
        public LocalizationKey Title;
        public Text TitleText;

        private readonly List<JournalPage> _pages = new List<JournalPage>();
        private int _pageIndex;

        public void Initialize()
        {
            _pages.Clear();
            _pages.AddRange(GetComponentsInChildren<JournalPage>(true));
            _pageIndex = 0;
            RefreshNames();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            for (int i = 0; i < _pages.Count; i++)
                _pages[i].gameObject.SetActive(i == _pageIndex);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void RefreshNames()
        {
            if (TitleText != null && Title != null && !string.IsNullOrEmpty(Title.Key))
                TitleText.text = Title.GetLocalized();
        }

        public bool NextPage()
        {
            if (_pageIndex + 1 >= _pages.Count)
                return false;
            _pageIndex++;
            Show();
            return true;
        }

        public bool PreviousPage()
        {
            if (_pageIndex <= 0)
                return false;
            _pageIndex--;
            Show();
            return true;
        }

        public void ResetPageIndex()
        {
            _pageIndex = 0;
        }

        public int MaxPageindex()
        {
            _pageIndex = Mathf.Max(0, _pages.Count - 1);
            return _pageIndex;
        }
    }
}

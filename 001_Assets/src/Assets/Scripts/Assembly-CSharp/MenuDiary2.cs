/*
 * Paged journal built from chapter objects under this menu, with one bookmark per chapter. Awake
 * collects chapters, numbers pages and binds bookmarks in that order, because bookmarks need the
 * chapter list. Next and Prev step through pages and cross chapter boundaries, and every move
 * updates which side each bookmark sits on. CurrentChapter indexes the list directly, so the menu
 * needs at least one chapter.
 */
using Rewired.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuDiary2 : MenuObject
	{
		public JournalBookmark[] Bookmarks;

		private int _currentChapterIndex;

		private List<JournalChapter> _chapters = new List<JournalChapter>();

		private JournalChapter CurrentChapter
		{
			get
			{
				return this._chapters[this._currentChapterIndex];
			}
		}

		public override void Awake()
		{
			base.Awake();
			this.FindChapters();
			this.NumberPages();
			this.FindBookmarks();
			Singleton<LocaleManager>.Instance.OnLanguageChangeEvent += new LocaleManager.OnLanguageChange(this.OnLanguageChanged);
			// Chapters start hidden, and Show displays only the current one.
			foreach (JournalChapter chapter in this._chapters)
			{
				chapter.Hide();
			}
		}

		private void OnLanguageChanged()
		{
			foreach (JournalChapter chapter in this._chapters)
			{
				chapter.RefreshNames();
			}
			// Only bookmarks that have a matching chapter are refreshed.
			for (int i = 0; i < this.Bookmarks.Length; i++)
			{
				if (this.ChapterIndexIsValid(i))
				{
					this.Bookmarks[i].RefreshNames();
				}
			}
		}

		public override void Show(bool selectFirst)
		{
			// The menu switch runs only when no popup is open and the last menu has no unapplied
			// changes; the current chapter is shown in either case.
			if (!Singleton<MenuManager>.Instance.PopUp.gameObject.activeInHierarchy && !Singleton<MenuManager>.Instance.LastOpenMenu.Changed)
			{
				Singleton<MenuManager>.Instance.HideAll();
				base.gameObject.SetActive(true);
				if (this.PrevMenuObject != null)
				{
					this.PrevMenuObject.Hide();
				}
				Singleton<MenuManager>.Instance.LastOpenMenu = this;
				this.IsOpen = true;
				BoldTextButtonMainMenu[] locbuttons = UnityEngine.Object.FindObjectsOfType<BoldTextButtonMainMenu>();
				foreach (BoldTextButtonMainMenu lb in locbuttons)
				{
					lb.UpdateText();
				}
				this.Changed = false;
			}
			base.gameObject.SetActive(true);
			this.CurrentChapter.Show();
		}

		public override void Hide()
		{
			// The base Hide is not run here; only the menu and its current chapter are
			// deactivated.
			base.gameObject.SetActive(false);
			this.CurrentChapter.Hide();
		}

		public void Next()
		{
			// When the chapter cannot advance a page, the next chapter opens at its reset page
			// index; at the last chapter nothing moves.
			if (!this.CurrentChapter.NextPage() && this._currentChapterIndex + 1 < this._chapters.Count)
			{
				this.CurrentChapter.Hide();
				this._currentChapterIndex++;
				this.CurrentChapter.ResetPageIndex();
				this.CurrentChapter.Show();
			}
			this.UpdateBookmarks();
		}

		public void Prev()
		{
			// The previous chapter is entered through MaxPageindex rather than ResetPageIndex.
			if (!this.CurrentChapter.PreviousPage() && this._currentChapterIndex - 1 >= 0)
			{
				this.CurrentChapter.Hide();
				this._currentChapterIndex--;
				this.CurrentChapter.MaxPageindex();
				this.CurrentChapter.Show();
			}
			this.UpdateBookmarks();
		}

		public void ShowChapter(int chapterIndex)
		{
			if (this.ChapterIndexIsValid(chapterIndex))
			{
				this.CurrentChapter.Hide();
				this._currentChapterIndex = chapterIndex;
				this.CurrentChapter.ResetPageIndex();
				this.CurrentChapter.Show();
				this.UpdateBookmarks();
			}
		}

		private bool ChapterIndexIsValid(int chapterIndex)
		{
			return chapterIndex >= 0 && chapterIndex < this._chapters.Count;
		}

		private void FindChapters()
		{
			this._chapters.Clear();
			JournalChapter[] chapters = base.GetComponentsInChildren<JournalChapter>(true);
			this._chapters.AddRange(chapters);
			for (int i = 0; i < this._chapters.Count; i++)
			{
				this._chapters[i].ChapterIndex = i;
				this._chapters[i].Initialize();
			}
		}

		private void NumberPages()
		{
			// Pages are numbered across the whole journal in hierarchy order, inactive ones
			// included, not per chapter.
			JournalPage[] pages = base.GetComponentsInChildren<JournalPage>(true);
			for (int i = 0; i < pages.Length; i++)
			{
				pages[i].PageIndex = i;
			}
		}

		private void FindBookmarks()
		{
			// Bookmark i points to chapter i, and bookmarks beyond the chapter count get no
			// chapter.
			this.Bookmarks = base.GetComponentsInChildren<JournalBookmark>(true);
			for (int i = 0; i < this.Bookmarks.Length; i++)
			{
				if (this.ChapterIndexIsValid(i))
				{
					this.Bookmarks[i].ReferencedChapter = this._chapters[i];
				}
			}
		}

		private void UpdateBookmarks()
		{
			for (int i = 0; i < this.Bookmarks.Length; i++)
			{
				// Bookmarks from the current chapter onward sit on the right and earlier ones on
				// the left, so with chapter 2 open, bookmarks 0 and 1 go left.
				if (this._currentChapterIndex <= i)
				{
					this.Bookmarks[i].SetOnRightSide();
				}
				else
				{
					this.Bookmarks[i].SetOnLeftSide();
				}
			}
		}
	}
}

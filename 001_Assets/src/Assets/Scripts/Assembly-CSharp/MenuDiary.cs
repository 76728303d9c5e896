/*
 * Journal screen that rebuilds one rich-text block from the PDA diary messages on every Show.
 * Messages are grouped into quests and listed newest first, with older quests and older
 * sub-entries greyed out. Up and Down page the scroll view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuDiary : MenuObject
	{
		public Text DiaryTexts;

		public ScrollRect Slider;

		public MenuDiary()
		{
		}

		public override void Show(bool selectFirst)
		{
			base.Show(selectFirst);
			List<DiaryMessage> diaryMessages = new List<DiaryMessage>(Singleton<PDAManager>.Instance.DiaryMessages);
			List<MenuDiary.MissionQuest> quests = new List<MenuDiary.MissionQuest>();
			int questIndex = 0;
			// A message with a Body starts a quest, and the messages after it without a Body
			// become its sub-entries, inserted at the front so the latest comes first. Messages
			// before the first Body are skipped.
			for (int i = 0; i < diaryMessages.Count; i++)
			{
				if (diaryMessages[i].Body != null)
				{
					quests.Add(new MenuDiary.MissionQuest(LocaleManager.GetValue(diaryMessages[i].Body), LocaleManager.GetValue(diaryMessages[i].Header2)));
					i++;
					for (; i < diaryMessages.Count; i++)
					{
						if (diaryMessages[i].Body != null)
						{
							// Stepping back lets the outer loop's increment land on the next
							// quest's message.
							i--;
							break;
						}
						quests[questIndex].SubQuest.Insert(0, LocaleManager.GetValue(diaryMessages[i].Header2));
					}
					questIndex++;
				}
			}
			// Reversing puts the newest quest first, so only that quest is drawn at full colour.
			quests.Reverse();
			string value = string.Empty;
			for (int j = 0; j < quests.Count; j++)
			{
				if (j > 0)
				{
					value += "<color=#32323280>";
				}
				value = value + "<size=\"50\"><b>" + quests[j].QuestObjective + "</b></size>\n\n";
				value = value + quests[j].QuestDescription + "\n\n";
				value += "<size=\"40\">";
				for (int k = 0; k < quests[j].SubQuest.Count; k++)
				{
					if (k > 0)
					{
						value += "<color=#32323280>";
					}
					value = value + quests[j].SubQuest[k] + "\n";
					if (k > 0)
					{
						value += "</color>";
					}
				}
				value += "</size>";
				value += "\n";
				if (j > 0)
				{
					value += "</color>";
				}
			}
			this.DiaryTexts.text = value;
			// The text box is at least 1313 units tall and grows with its content; it is then
			// moved down by half its preferred height.
			if (this.DiaryTexts.preferredHeight < 1313f)
			{
				this.DiaryTexts.rectTransform.sizeDelta = new Vector2(922f, 1313f);
			}
			else
			{
				this.DiaryTexts.rectTransform.sizeDelta = new Vector2(922f, this.DiaryTexts.preferredHeight);
			}
			this.DiaryTexts.rectTransform.localPosition = new Vector3(0f, -this.DiaryTexts.preferredHeight * 0.5f, 0f);
		}

		public void Up()
		{
			// Moving by the scrollbar size scrolls one visible page, so size 0.25 at value 0.5
			// moves to 0.75.
			this.Slider.verticalScrollbar.value = this.Slider.verticalScrollbar.value + this.Slider.verticalScrollbar.size;
		}

		public void Down()
		{
			this.Slider.verticalScrollbar.value = this.Slider.verticalScrollbar.value - this.Slider.verticalScrollbar.size;
		}

		private class MissionQuest
		{
			public string QuestDescription = string.Empty;

			public List<string> SubQuest = new List<string>();

			public string QuestObjective = string.Empty;

			public MissionQuest(string questDesc, string questObjective)
			{
				this.QuestDescription = questDesc;
				this.QuestObjective = questObjective;
			}
		}
	}
}

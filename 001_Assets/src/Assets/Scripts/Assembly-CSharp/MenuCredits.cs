/*
 * Scrolling credits screen. Show reads Credits.csv from StreamingAssets into disabled Text blocks.
 * Update sizes and enables those blocks every frame, and starts scrolling the ScrollRect two
 * seconds after Show. Hide destroys the blocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuCredits : MenuObject
	{
		public Text MyTextPrefab;

		public Transform TextsParent;

		public ScrollRect MyScrollRect;

		public List<GameObject> MyGameobjects = new List<GameObject>();

		public float GameTimeOnShow;

		public Selectable SpeedUpButton;

		public float Speed = 10f;

		private float curentSpeed = 10f;

		public MenuCredits()
		{
		}

		public override void Show(bool selectFirst)
		{
			base.Show(selectFirst);
			using (CsvFileReader csvFileReader = new CsvFileReader(Application.streamingAssetsPath + "/Credits.csv"))
			{
				CsvRow row = new CsvRow();
				int count = 0;
				GameObject go = null;
				while (csvFileReader.ReadRow(row))
				{
					bool isNew = false;
					if (go == null)
					{
						go = UnityEngine.Object.Instantiate<GameObject>(this.MyTextPrefab.gameObject);
						go.transform.SetParent(this.TextsParent);
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
						go.transform.localRotation = Quaternion.identity;
						isNew = true;
					}
					Text component = go.GetComponent<Text>();
					component.text = component.text + (isNew ? string.Empty : Environment.NewLine) + row[0].Replace("@", Environment.NewLine);
					go.GetComponent<Text>().enabled = false;
					count++;
					if (count > 800)
					{
						count = 0;
						this.MyGameobjects.Add(go);
						go = null;
					}
				}
				// The last, partly filled block is added after the loop.
				count = 0;
				this.MyGameobjects.Add(go);
				go = null;
			}
			this.GameTimeOnShow = Time.time;
			this.TextsParent.transform.localPosition = Vector3.zero;
		}

		public override void Hide()
		{
			// The increment step leaves i at 0, so each pass destroys and removes the first entry
			// until the list is empty.
			for (int i = 0; i < this.MyGameobjects.Count; i--, i++)
			{
				UnityEngine.Object.Destroy(this.MyGameobjects[i]);
				this.MyGameobjects.RemoveAt(i);
			}
			base.Hide();
		}

		public void Update()
		{
			float sumHeight = 0f;
			for (int i = 0; i < this.MyGameobjects.Count; i++)
			{
				RectTransform rt = this.MyGameobjects[i].GetComponent<RectTransform>();
				// Each block is sized to its text's preferred height, and the parent's height is
				// the sum of those heights, so the ScrollRect can cover the whole text.
				rt.sizeDelta = new Vector2(2000f, this.MyGameobjects[i].GetComponent<Text>().preferredHeight);
				sumHeight += this.MyGameobjects[i].GetComponent<Text>().preferredHeight;
				rt.GetComponent<Text>().enabled = true;
			}
			this.TextsParent.GetComponent<RectTransform>().sizeDelta = new Vector2(2204f, sumHeight);
			if (this.GameTimeOnShow + 2f < Time.time)
			{
				this.MyScrollRect.velocity = Vector2.down * this.curentSpeed;
			}
			else
			{
				this.MyScrollRect.velocity = Vector2.zero;
			}
			// Holding the mouse on the selected speed-up button, or holding Space, scrolls 15
			// times faster.
			if ((this.SpeedUpButton.gameObject == EventSystem.current.currentSelectedGameObject && Input.GetMouseButton(0)) || Input.GetKey(KeyCode.Space))
			{
				this.curentSpeed = this.Speed * 15f;
				return;
			}
			this.curentSpeed = this.Speed;
		}
	}
}

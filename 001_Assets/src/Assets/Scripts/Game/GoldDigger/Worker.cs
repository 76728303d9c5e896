/*
 * Models a hired or candidate gold-digging worker: its pay, output, portrait and links to the
 * claim, machine and repair points it works with. The worker manager is expected to call
 * UpdateWorker repeatedly. Each call charges wages for the game time since the last call, and if
 * the player can pay, it adds gold scaled by the worker's performance and the machine it uses. If
 * the player cannot pay, the worker is dropped from the hired list. WorkerImageInfo holds sprite
 * indexes into a SexImageSet, and SetNextImageInfo rerolls them until no hired worker or candidate
 * shares the same portrait. Serialize turns the state into save keys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


namespace GoldDigger
{
	[Serializable]
	public class Worker
	{
		public bool IsMen = true;
		public bool IsUnique;
		public string Name;
		public float Exp;
		public float Price;
		public float Rest ;
		public float Preformance;
		public float Repair;

		[System.Serializable]
		public class WorkerImageInfo
		{
			/// <summary>
			/// Each field is an index into the matching sprite list of a SexImageSet.
			/// </summary>
			public int Unique;
			public int Eyes;
			public int Hair;
			public int Head;
			public int Nose;
			public int Mouth;
			public int Clothes;
			public int Background;

			public static bool operator ==(WorkerImageInfo obj1, WorkerImageInfo  obj2)
			{
				// Two portraits are equal only when all eight indexes match.
				return obj1.Unique == obj2.Unique && obj1.Eyes == obj2.Eyes && obj1.Hair == obj2.Hair && obj1.Head == obj2.Head 
					&& obj1.Nose == obj2.Nose && obj1.Mouth == obj2.Mouth && obj1.Clothes == obj2.Clothes && obj1.Background == obj2.Background;
			}

			public static bool operator !=(WorkerImageInfo obj1, WorkerImageInfo  obj2)
			{
				return obj1.Unique != obj2.Unique || obj1.Eyes != obj2.Eyes || obj1.Hair != obj2.Hair || obj1.Head != obj2.Head 
					|| obj1.Nose != obj2.Nose || obj1.Mouth != obj2.Mouth || obj1.Clothes != obj2.Clothes || obj1.Background != obj2.Background;
			}

			public bool ExistTheSame(WorkerImageInfo compareTo)
			{
				// True if any hired worker or any candidate already has a portrait equal to
				// compareTo.
				return Singleton<WorkersManager>.Instance.MyWorkers.Exists(p => p.ImageInfo == compareTo) || 
					Singleton<WorkersManager>.Instance.WorkersCandidate.Exists(p=>p.ImageInfo == compareTo);
			}
			/// <summary>
			/// Rerolls this portrait until it is unused or 1000 tries have passed, so a portrait
			/// can still repeat once the sprite combinations run out.
			/// </summary>
			public void SetNextImageInfo(bool isUnique, bool isMen)
			{
				int LoopCount = 1000;
				int Count = 0;
				WorkerImageInfo Example = new WorkerImageInfo();
				SexImageSet WorkerSet = isMen?Singleton<WorkersManager>.Instance.Men:Singleton<WorkersManager>.Instance.Woman;
				do
				{
					
					// Unique portraits reroll only the unique sprite and background, and the other
					// parts keep their previous values.
					if (isUnique)
					{
						Unique = UnityEngine.Random.Range(0, WorkerSet.Unique.Count);
						Background = UnityEngine.Random.Range(0, WorkerSet.Background.Count);
					}
					else
					{
						// Random.Range with int bounds excludes the upper bound, so with
						// Eyes.Count 4 the index is 0 to 3.
						Eyes = UnityEngine.Random.Range(0, WorkerSet.Eyes.Count);
						Hair = UnityEngine.Random.Range(0, WorkerSet.Hair.Count);
						Head = UnityEngine.Random.Range(0, WorkerSet.Head.Count);
						Nose = UnityEngine.Random.Range(0, WorkerSet.Nose.Count);
						Mouth = UnityEngine.Random.Range(0, WorkerSet.Mouth.Count);
						Clothes = UnityEngine.Random.Range(0, WorkerSet.Clothes.Count);
						Background = UnityEngine.Random.Range(0, WorkerSet.Background.Count);
					}
					Count++;
				} while (ExistTheSame(this) && Count < LoopCount);
			}

		}
		public WorkerImageInfo ImageInfo = new Worker.WorkerImageInfo();
		public bool IsNewWorker = true;

		//Tracked Objects
		[System.Xml.Serialization.XmlIgnore]
		internal AreaStreamer CurrentClaim;
		[System.Xml.Serialization.XmlIgnore]
		internal SellableObject UsedObject;
		[System.Xml.Serialization.XmlIgnore]
		internal List<CheckAndRepair> MyRepairObjects = new List<CheckAndRepair>();
		public GoldTerrainDigger CurrentDiggerTerrain;
		//Worker State
		public float LastRestTime = 0f;
		public bool IsWorkinig = false;
		private float lastUpdateTime = 0f;
			
		public Worker()
		{
			
		}

		public void UpdateWorker()
		{
			// On the first call, diff becomes zero, so nothing is charged or earned.
			if (lastUpdateTime == 0f)
				lastUpdateTime = Singleton<GameStateManager>.Instance.GameTime;

			var manager = Singleton<WorkersManager>.Instance;
			float period = manager.WorkerWorkInterval;
			// Starts a new rest period once more than WorkerWorkInterval of game time has passed
			// since the last one began.
			if (Singleton<GameStateManager>.Instance.GameTime > LastRestTime + period)
				LastRestTime = Singleton<GameStateManager>.Instance.GameTime;

            IsWorkinig = true;

			float diff = Singleton<GameStateManager>.Instance.GameTime - lastUpdateTime;
			// Wages are Price per 24 units of game time. With Price 48 and diff 2 the cost is 4.
			// If cash is below that, nothing is charged and the worker leaves.
			if (Singleton<GameStateManager>.Instance.Cash < Price/24f * diff)
			{
				manager.MyWorkers.Remove(this);
				Singleton<HUD>.Instance.ShowHint(Name + new LocalizationKey("WORKER_LEFT_YOU").GetLocalized(), Name + new LocalizationKey("WORKER_LEFT_YOU").GetLocalized());
			}
			else
			{
				Singleton<GameStateManager>.Instance.Cash -= Price/24f * diff;
				Singleton<GameStatistics>.Instance.DayWorkersMoney += Price/24f * diff;
				if (IsWorkinig && UsedObject != null)
				{
					// Gold is earned only while no repair object on the machine is destroyed and a
					// claim is assigned.
					if (MyRepairObjects.Exists(p => p.IsDestroyed) == false && CurrentClaim != null )
					{

						// With Preformance 1, WorkerPreformance 0.5, WorkerMaxGoldCollect 48 and
						// diff 1, this adds 1 gold.
						Singleton<GameStateManager>.Instance.Gold += Preformance * UsedObject.MyDescriptor.WorkerPreformance * manager.WorkerMaxGoldCollect / 24f * diff;
						Singleton<GameStatistics>.Instance.DayWorkersGold += Preformance * UsedObject.MyDescriptor.WorkerPreformance * manager.WorkerMaxGoldCollect / 24f * diff;
					}
				}

				// Credits the same amount to the claim's terrain digger in Finance, without the
				// repair check.
				if(CurrentDiggerTerrain!=null && UsedObject != null)
				{
					Singleton<Finance>.Instance.AddGold(CurrentDiggerTerrain, Preformance * UsedObject.MyDescriptor.WorkerPreformance * manager.WorkerMaxGoldCollect / 24f * diff);
				}
			}
			// Runs on both paths, so the next call measures only newly elapsed time.
			lastUpdateTime = Singleton<GameStateManager>.Instance.GameTime;
		}

		public void UpdateWorkerUsedObject()
		{
			// Requires UsedObject to be set. The list is rebuilt from the machine's CheckAndRepair
			// components, including inactive ones.
			MyRepairObjects.Clear();
		    MyRepairObjects.AddRange(UsedObject.GetComponentsInChildren<CheckAndRepair>(true));
		}
		public void UpdateLotInfo()
		{
			// Unity's object-to-bool check is false for a destroyed claim, so the old terrain
			// reference is kept in that case.
			if (CurrentClaim)
			{
				CurrentDiggerTerrain = CurrentClaim.GetComponentInChildren<GoldTerrainDigger>(true);
			}
		}

		/// <summary>
		/// The keys use key_prefix as their base. With prefix "W0", the keys are "W0Claim",
		/// "W0MyRepairObjectsC" (the count), then "W0MyRepairObjects0" upward and one key per
		/// portrait part.
		/// </summary>
		public	List<SaveSystem.XmlKey> Serialize(string key_prefix)
		{
			List<SaveSystem.XmlKey> keys = new List<SaveSystem.XmlKey>();
			keys.Add(new SaveSystem.XmlKey(key_prefix, this));
			if (CurrentClaim)
				keys.Add(new SaveSystem.XmlKey(key_prefix + "Claim",  CurrentClaim.sceneName));
			if (UsedObject)
				keys.Add(new SaveSystem.XmlKey(key_prefix + "UsedObject", UsedObject.gameObject));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "MyRepairObjectsC", MyRepairObjects.Count));
			for (int i = 0; i < MyRepairObjects.Count; i++)
				keys.Add(new SaveSystem.XmlKey(key_prefix + "MyRepairObjects" + i.ToString(), MyRepairObjects[i]));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Unique",ImageInfo.Unique));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Eyes",ImageInfo.Eyes));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Hair",ImageInfo.Hair));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Head",ImageInfo.Head));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Nose",ImageInfo.Nose));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Clothes",ImageInfo.Clothes));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Mouth",ImageInfo.Mouth));
			keys.Add(new SaveSystem.XmlKey(key_prefix + "Background",ImageInfo.Background));
			return keys;
		}

		public void  AfterDeserialize()
		{
		}

		
	}
	[System.Serializable]
	public class SexImageSet
	{
		public List<Sprite> Unique;
		public List<Sprite> Eyes;
		public List<Sprite> Hair;
		public List<Sprite> Head;
		public List<Sprite> Nose;
		public List<Sprite> Mouth;
		public List<Sprite> Clothes;
		public List<Sprite> Background;
	}
}

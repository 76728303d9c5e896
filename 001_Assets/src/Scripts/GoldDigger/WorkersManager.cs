/*
 * Generates worker candidates on a randomized timer once workers are unlocked, and ticks every
 * hired worker each frame. A candidate gets a random first name (picked by sex using MenToWomen)
 * and a random last name from text resources. Its stats come from Perlin noise seeded by a hash of
 * the full name, so the same name always yields the same stats. Each generation records the time
 * and rolls the next interval. Serialize writes the timer and both worker lists under indexed
 * prefixes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SaveSystem;

namespace GoldDigger
{
	[BalanceSheet]
	public class WorkersManager : Singleton<WorkersManager>, ISerializableComponent
	{	
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string WorkerMaxGoldCollectPropertyDrawerKey;
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string TimeToGenerateNewMaxPropertyDrawerKey;
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string TimeToGenerateNewMinPropertyDrawerKey;
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string MaxSalaryPropertyDrawerKey;
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string MinSalaryPropertyDrawerKey;
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string MaxWorkTimePropertyDrawerKey; 
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string MinWorkTimePropertyDrawerKey; 
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string UniqueCardsPctPropertyDrawerKey; 
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string GeneratedWorkersOnStartPropertyDrawerKey;
		[BalanceSheetPropertyDrawerKey][System.Xml.Serialization.XmlIgnore]
		public string MenToWomenPropertyDrawerKey;

		[BalanceSheet]
		public float TimeToGenerateNewMax = 0;
		[BalanceSheet]
		public float TimeToGenerateNewMin = 0;
		[BalanceSheet]
		public float MaxSalary = 0;
		[BalanceSheet]
		public float MinSalary = 0;
		[BalanceSheet]
		public int MaxWorkTime = 0;
		[BalanceSheet]
		public int MinWorkTime = 0;
		[BalanceSheet]
		public float UniqueCardsPct = 0 ;
		[BalanceSheet]
		public int GeneratedWorkersOnStart =0;
		[HeaderAttribute("Workers")]
		public List<Worker> WorkersCandidate = new List<Worker>();
		public List<Worker> MyWorkers = new List<Worker>();
		public float WorkerWorkInterval = 3600f;
		public float _LastTimeWasWorker = 0;
		[BalanceSheet]
		public float WorkerMaxGoldCollect = 1;
		public float _NextTimeWorker = 99999999;
		/// <summary>
		/// StatSeed divides the name hash before sampling noise, so a larger value spreads names
		/// over a smaller stretch of the noise field.
		/// </summary>
		[Range(2000f, 1000000f)]
		public float StatSeed = 2000f;

		public SexImageSet Men;
		public SexImageSet Woman;
		[BalanceSheet]

		public float MenToWomen;
		System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

		public void GenerateNewWorker()
		{
			TextAsset malesNames = (TextAsset)Resources.Load ("RandomNames/male", typeof(TextAsset));
			TextAsset femalesNames = (TextAsset)Resources.Load ("RandomNames/female", typeof(TextAsset));
			TextAsset lastNames = (TextAsset)Resources.Load ("RandomNames/lastNames", typeof(TextAsset));

			float menRandom = Random.Range (0f, 1f);
			string firstName = string.Empty;
			bool menNames = true;
			// Each name file starts with a line holding the entry count, and a random line below
			// it is taken. Random.Range with ints excludes the upper bound, so indexes run from 0
			// to count - 1.
			if (menRandom < MenToWomen) {
				StringReader reader = new StringReader (femalesNames.text);
				int count = int.Parse (reader.ReadLine ());
				int randomLine = Random.Range (0, count);
				for (int i = 0; i < randomLine; i++) {
					reader.ReadLine ();
				}
				firstName = reader.ReadLine ();
				menNames = false;
			} else {
				StringReader reader = new StringReader (malesNames.text);
				int count = int.Parse (reader.ReadLine ());
				int randomLine = Random.Range (0, count);
				for (int i = 0; i < randomLine; i++) {
					reader.ReadLine ();
				}
				firstName = reader.ReadLine ();
			}
			SexImageSet setOfImages = (menNames)?Men:Woman;
			StringReader lastNamesReader = new StringReader (lastNames.text);
			int countLast = int.Parse (lastNamesReader.ReadLine ());
			int randomLastLine = Random.Range (0, countLast);
			for (int i = 0; i < randomLastLine; i++) {
				lastNamesReader.ReadLine ();
			}
			Worker newWorker = new Worker ();
			newWorker.Name = firstName+" "+ lastNamesReader.ReadLine ();
			newWorker.IsMen = menNames;
			int val = 0;
			// Each character code is weighted by 2^i and summed: "Ab" gives 65*1 + 98*2 = 261, and
			// with StatSeed 2000 that samples noise at x = 0.1305.
			for (int i = 0; i < newWorker.Name.Length; i++) {
				val += newWorker.Name [i] * Mathf.RoundToInt (Mathf.Pow(2, i));
			}
			// Each stat reads the same noise x at a different y row, so the stats differ while
			// staying tied to the name.
			newWorker.Exp =Mathf.PerlinNoise(val/StatSeed,0 );
			newWorker.Preformance = Mathf.PerlinNoise(val/StatSeed, 0.1f);
			// Noise in roughly 0..1 is mapped onto the salary range: with noise 0.5, MinSalary 10
			// and MaxSalary 30 the price is 20. Rest is mapped onto the work-time range the same
			// way.
			newWorker.Price = Mathf.PerlinNoise(val/StatSeed, 0.2f )*(MaxSalary-MinSalary)+MinSalary ;
			newWorker.Rest = Mathf.PerlinNoise(val/StatSeed, 0.5f )*(MaxWorkTime-MinWorkTime)+MinWorkTime;
			newWorker.Repair =  Mathf.PerlinNoise(val/StatSeed, 0.9f);

			newWorker.IsUnique = UnityEngine.Random.Range(0f,1f)<UniqueCardsPct;

			newWorker.ImageInfo.SetNextImageInfo(newWorker.IsUnique, newWorker.IsMen);
			WorkersCandidate.Add (newWorker);
			_LastTimeWasWorker = GameStateManager.Instance.GameTime;
			// _NextTimeWorker is an interval measured from _LastTimeWasWorker, not an absolute
			// time.
			_NextTimeWorker = UnityEngine.Random.Range (TimeToGenerateNewMin, TimeToGenerateNewMax);
			Singleton<HUD>.Instance.ShowHint ("HINT_NEW_WORKER","HINT_NEW_WORKER_HEADER");
		}
		public override void Awake()
		{
			// Candidates are cleared before the base singleton Awake, and the first interval
			// counts from game time 0, since _LastTimeWasWorker starts at 0.
			_NextTimeWorker = UnityEngine.Random.Range (TimeToGenerateNewMin, TimeToGenerateNewMax);
			WorkersCandidate.Clear ();
			base.Awake ();
		}
		public void CheckNextWorker()
		{
			// A candidate is generated only after workers have been bought and more than the
			// interval has passed since the last one; at most one is added per frame.
			if (GameStateManager.instance.WorkersBuyed&&_LastTimeWasWorker + _NextTimeWorker < GameStateManager.Instance.GameTime) 
			{
				GenerateNewWorker ();
			}
		}
		public void Update()
		{

			CheckNextWorker ();

			foreach (Worker worker in MyWorkers) 
			{
				worker.UpdateWorker ();
			}
		}


		public List<XmlKey> Serialize()
		{
			List<XmlKey> keys = new List<XmlKey> ();
			keys.Add (new XmlKey ("_LastTimeWasWorker", _LastTimeWasWorker));
			keys.Add (new XmlKey ("_NextTimeWorker", _NextTimeWorker));
			// Each list is written as a count followed by items under "WorkersCandidate{i}" or
			// "MyWorkers{i}" prefixes, so a reader must follow the same order.
			keys.Add (new XmlKey ("WorkersCandidateC", WorkersCandidate.Count));
			for (int i = 0; i < WorkersCandidate.Count; i++) 
			{
				keys.AddRange (WorkersCandidate[i].Serialize("WorkersCandidate" + i));
			}
			keys.Add (new XmlKey ("MyWorkersC", MyWorkers.Count));
			for (int i = 0; i < MyWorkers.Count; i++) 
			{
				keys.AddRange (MyWorkers[i].Serialize("MyWorkers" + i));
			}
			return keys;
		}
		public void AfterDeserialize()
		{
		}
	}

}

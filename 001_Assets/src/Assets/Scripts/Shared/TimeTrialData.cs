/*
 * Holds medal time limits for each mission, built from "MM:SS.cc" strings or from seconds, and
 * compares a run time against them. TimeTrialRecords stores gold, silver and bronze limits in that
 * order. TimeTrialData looks a mission up in a static list that starts empty, so records must be
 * added before EarnedGoldMedal is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeTrialLimit
{
	private int     Minutes;
	private int     Seconds;
	private int     Milisec;
	private string  Limit;
	private bool    NotSet = false;

	/// <summary>
	/// Reads fixed positions, so "01:05.30" gives 1 minute, 5 seconds and 30 hundredths. An empty
	/// string marks the limit as unset and shows dashes.
	/// </summary>
	public TimeTrialLimit(string limit)
	{
		if (limit == string.Empty)
		{
			this.NotSet = true;
			this.Limit  = "--:--.--";
			return;
		}

		Minutes = int.Parse(limit.Substring(0, 2));
		Seconds = int.Parse(limit.Substring(3, 2));
		Milisec = int.Parse(limit.Substring(6, 2));
		Limit   = limit;
	}
	public TimeTrialLimit(float timeInSeconds)
	{
		Minutes = Mathf.FloorToInt(timeInSeconds / 60);
		Seconds = Mathf.FloorToInt(timeInSeconds) % 60;
		// Hundredths are truncated, so 65.307 becomes 01:05.30.
		Milisec = Mathf.FloorToInt((timeInSeconds - (int)timeInSeconds) * 100);
		Limit   = (Minutes < 10 ? "0" : string.Empty) + Minutes + ":" +
				  (Seconds < 10 ? "0" : string.Empty) + Seconds + "." +
				  ( Milisec < 10 ? "0" : string.Empty) + Milisec;
	}
	public string GetLimit()
	{
		return Limit;
	}
	public bool IsBelow(TimeTrialLimit other)
	{
		if (this.NotSet) return false;
		if (other.NotSet)
		{
			Debug.LogError("IsBelow() called with a NotSet parameter");
			return false;
		}

		// Compares minutes, then seconds, then hundredths, and equal times count as below.
		if(Minutes == other.Minutes) {
			if(Seconds == other.Seconds) {
				if (Milisec == other.Milisec)
					return true;
				return Milisec < other.Milisec;
			}
			return Seconds < other.Seconds;
		}
		return Minutes < other.Minutes;
	}
}

public class TimeTrialRecords
{
	public MissionNumber            Mission;
	public List<TimeTrialLimit>     Medal = new List<TimeTrialLimit>();

	public TimeTrialRecords(MissionNumber mission, string gold, string silver, string bronze)
	{
		Mission = mission;

		Medal.Add(new TimeTrialLimit(gold));
		Medal.Add(new TimeTrialLimit(silver));
		Medal.Add(new TimeTrialLimit(bronze));
	}
}

public class TimeTrialData
{
	public static readonly List<TimeTrialRecords> Records = new List<TimeTrialRecords>();

	public static int	GetMissionId(MissionNumber missionNumber)
	{
		for (int i = 0; i < Records.Count; i++)
		{
			if (Records[i].Mission == missionNumber)
			{
				return i;
			}		
		}

		Debug.LogError("Invalid missionNumber for GetMissionId()");
		return -1;
	}
	public static bool	EarnedGoldMedal(MissionNumber missionNumber, TimeTrialLimit record)
	{
		// Gold is Medal[0]. An unknown mission gives index -1, which throws.
		return record.IsBelow(Records[GetMissionId(missionNumber)].Medal[0]);
	}
};

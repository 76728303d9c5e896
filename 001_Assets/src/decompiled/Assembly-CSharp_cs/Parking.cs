/*
 * Sends Parked once the controlled machine has stayed within DistanceThreshold and AngleThreshold
 * of this spot for RequiredTime seconds in a row. Leaving either range resets the timer. Meanwhile
 * the HUD marker fill shows progress and the canvas group pulses.
 */
using UnityEngine;

public class Parking : MonoBehaviour
{
	public CanvasGroup MyGroup;

	public float DistanceThreshold = 2f;

	public float AngleThreshold = 10f;

	public float RequiredTime = 3f;

	private bool ParkedEventSent;

	private float ParkedTimer;

	private void Update()
	{
		MachineController controlledMachine = Singleton<Player>.Instance.GetControlledMachine();
		if (controlledMachine == null)
		{
			return;
		}
		float num = Vector3.Distance(controlledMachine.transform.position, base.transform.position);
		float num2 = Quaternion.Angle(controlledMachine.transform.rotation, base.transform.rotation);
		if (!this.ParkedEventSent && (double)num < (double)this.DistanceThreshold && (double)num2 < (double)this.AngleThreshold)
		{
			this.ParkedTimer += Time.deltaTime;
			if ((double)this.ParkedTimer >= (double)this.RequiredTime)
			{
				this.ParkedTimer = this.RequiredTime;
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.Parked);
				this.ParkedEventSent = true;
			}
		}
		else if (!this.ParkedEventSent)
		{
			// Any frame outside the limits before the event restarts the count from zero.
			this.ParkedTimer = 0f;
		}
		// The alpha oscillates between 0.5 and 1.0.
		this.MyGroup.alpha = Mathf.Sin(Time.time * 5f) * 0.25f + 0.75f;
		if (!this.ParkedEventSent)
		{
			// For example, 1.5 seconds of a 3 second requirement gives a fill of 0.5.
			Singleton<HUD>.Instance.SetMarkerFill(this.ParkedTimer / this.RequiredTime);
		}
	}
}

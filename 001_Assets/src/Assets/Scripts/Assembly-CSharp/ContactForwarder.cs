using UnityEngine;

// On a child trigger: forwards its trigger messages to the subscribers.
public class ContactForwarder : MonoBehaviour
{
	public delegate void OnTrigger(Collider c);

	public event OnTrigger TriggerEnterEvent;
	public event OnTrigger TriggerExitEvent;
	public event OnTrigger TriggerStayEvent;

	private void OnTriggerEnter(Collider c)
	{
		if (TriggerEnterEvent != null)
		{
			TriggerEnterEvent(c);
		}
	}

	private void OnTriggerExit(Collider c)
	{
		if (TriggerExitEvent != null)
		{
			TriggerExitEvent(c);
		}
	}

	private void OnTriggerStay(Collider c)
	{
		if (TriggerStayEvent != null)
		{
			TriggerStayEvent(c);
		}
	}
}

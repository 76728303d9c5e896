/*
 * Base for machine behaviour objects that are not components themselves. Each one holds a
 * MachineController and a parent MonoBehaviour, and offers lifecycle and trigger hooks that do
 * nothing here.
 */
using UnityEngine;

[System.Serializable]
public class Controller
{	
	public bool Enabled;
	protected MachineController MyMachineController;
	protected MonoBehaviour _parent;

	public Controller()
	{
		
	}

	public Controller(MachineController machineController, bool enabled)
	{
		MyMachineController = machineController;
		_parent = MyMachineController;
		Enabled = enabled;
	}

	public void SetController(MachineController machineController)
	{
		MyMachineController = machineController;
		_parent = MyMachineController;
	}

	/// <summary>
	/// Changes only _parent, so it can differ from MyMachineController until SetController resets
	/// both.
	/// </summary>
	public void SetParent(MonoBehaviour parent)
	{
		_parent = parent;
	}

	public virtual void Start ()
	{

	}

	public virtual void Update ()
	{
		
	}

	public virtual void FixedUpdate ()
	{
	}

    public virtual void OnTriggerEnter(Collider collider)
    {

    }

    public virtual void OnTriggerExit(Collider collider)
    {

    }
}

/*
 * Shows the orbit HUD that matches the type of the machine the player controls, and only while
 * that machine's camera is outside. A machine change hides the old HUD, picks a new index and
 * calls Init once. Every frame the current HUD's visibility is set, and UpdateOrbit runs while a
 * machine is controlled.
 */
using UnityEngine;
using System.Collections.Generic;

using GoldDigger;

[System.Serializable] public class OrbitPanel
{
	public GameObject[] MachinesHUD;

	/// <summary>
	/// Runs parallel to MachinesHUD: index i holds the MachineOrbit of MachinesHUD[i].
	/// </summary>
	private List<MachineOrbit> MachinesHUDI = new List<MachineOrbit>();
	public MachineController LastMachineController;
	public int LastMachineHUD;


	public void Start()
	{
		foreach (var m in MachinesHUD) {
			m.SetActive(false);
			MachinesHUDI.Add(m.GetComponent<GoldDigger.MachineOrbit>());
		}
	}

	public void Update()
	{

		MachineController machine = Singleton<Player>.Instance.GetControlledMachine();

		bool shouldShowUi = (machine != null && machine.EnterVehicle.IsCameraOutside());


		// Leaving a machine keeps LastMachineController, so re-entering the same machine doesn't
		// call Init again; its HUD is only hidden meanwhile.
		if (machine != null && LastMachineController != machine)
		{
			if (LastMachineHUD >= 0)
				MachinesHUD[LastMachineHUD].SetActive(false);

			LastMachineController = machine;
			LastMachineHUD = GetMachineHUD(machine);

			if (LastMachineHUD >= 0)
			{
				MachinesHUDI[LastMachineHUD].Init(machine);
			}
		}


		if (LastMachineHUD >= 0)
		{
			MachinesHUD[LastMachineHUD].SetActive(shouldShowUi);

			if(machine != null)
				MachinesHUDI[LastMachineHUD].UpdateOrbit(machine);
		}

	}

	public int GetMachineHUD(MachineController cont)
	{
		// The first matching `is` test wins. A result of -1 means no HUD and skips all HUD work.
		if (cont is Pickup) return 0;
		else if (cont is Koparka) return 1;
		else if(cont is DumpTruck) return 4;
		else if(cont is Ladowarka) return 2;
		else if(cont is Doozer_D6H) return 3;
		else if(cont is Doozer_D6H_Drill) return 5;
		else if(cont is FrankensteinExcavator) return 6;
		else return -1;
	}


}

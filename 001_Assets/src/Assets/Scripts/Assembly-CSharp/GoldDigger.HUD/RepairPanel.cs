/*
 * Displays a repair card for Item, which other code sets. While Item has a CheckAndRepair, the
 * card is shown each frame with the localized name, damage and price rows; otherwise it is hidden.
 * Start must run first, because it records the panel's default size and builds the arrays that
 * UpdateDisplayParameters indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using GoldDigger;

[System.Serializable] public class RepairPanel {
	public GameObject OrbitHUD;
	public Text MachineName;
	public Text MachineParameter1, MachineParameter2, MachineParameter3;
	public Text MachineValue1, MachineValue2, MachineValue3;
	public RectTransform MachinePanel;
	private Text[] MachineParameters, MachineValues;
	private Vector2 DefaultMachinePanelSize;
	private List<bool> ControllersEnabled = new List<bool>();
	private List<float> ControllersValues = new List<float>();
	internal GameObject Item;
	private CheckAndRepair CheckItem;

	public void Start()
	{
		DefaultMachinePanelSize = MachinePanel.sizeDelta;
		MachineParameters = new Text[] { MachineParameter1, MachineParameter2, MachineParameter3 };
		MachineValues = new Text[] { MachineValue1, MachineValue2, MachineValue3 };
	}

	public void Update()
	{
		if (Item)
		{
			CheckAndRepair chk = Item.GetComponent<CheckAndRepair>();
			if (chk)
			{
				OrbitHUD.SetActive(true);
				UpdateDisplayParameters(chk);

			}
			else
			{
				OrbitHUD.SetActive(false);
			}
		}
		else
		{
			OrbitHUD.SetActive(false);
		}

	}

	void UpdatePedometer(MachineController machineController)
	{
		
	}

	private void UpdateDisplayParameters(CheckAndRepair CheckItem)
	{

		MachineName.text = new LocalizationKey(CheckItem.Name).GetLocalized();
		int numOfParameters = 2;
		SetNumberOfMachineParameters(numOfParameters);
		MachineParameters[0].text = new LocalizationKey("GUI_DAMAGE").GetLocalized();
		MachineParameters[1].text = new LocalizationKey("UI_PRICE").GetLocalized();

		// Damage is the missing share of durability, formatted as a percentage with two decimals
		// in the current culture. Example: durability 0.75 shows 25.00 percent.
		MachineValues[0].text = (1-CheckItem.Durability).ToString("P");
		// The "C" format uses the current culture's currency symbol and layout.
		MachineValues[1].text = CheckItem.Price.ToString("C");
	}

	private void SetNumberOfMachineParameters(int parameters)
	{
		var size = DefaultMachinePanelSize;
		// Shrinks the panel by 20 units for each hidden row, measured from the default size.
		// Example: 2 parameters take 20 off the height.
		size.y = size.y - (3 - parameters) * 20f;
		MachinePanel.sizeDelta = size;

		MachineParameter1.enabled = parameters > 0;
		MachineValue1.enabled = parameters > 0;

		MachineParameter2.enabled = parameters > 1;
		MachineValue2.enabled = parameters > 1;

		MachineParameter3.enabled = parameters > 2;
		MachineValue3.enabled = parameters > 2;
	}

}

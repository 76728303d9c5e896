/*
 * A startup notice listing the hardware checks this machine fails. It stays hidden once the user
 * has opted out, or when every check passes. Enter accepts and saves the opt-out if the toggle is
 * on, Escape closes, and Space flips the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuRAMTest : MonoBehaviour
{
	public Text Body;
	public Text DontShowThis;
	public Toggle MyToggle;

	public void Start()
	{
		SaveSystem.SaveData settingsData = SaveSystem.SaveManager.GetSettingsData();
		// Deactivating does not end Start; the text is still filled, but nothing activates the
		// object again.
		if (settingsData.HasKey("RAM_INFO"))
		{
			base.gameObject.SetActive(false);
		}
		Body.text = new LocalizationKey("GUI_RAM_ERROR").GetLocalized();
		DontShowThis.text = new LocalizationKey("TOGGLE_WINDOW_DONT_SHOW_AGAIN").GetLocalized();
		bool belowRequirements = false;
		// systemMemorySize is in megabytes. Each failed check appends one line under the message.
		if (SystemInfo.systemMemorySize < 11000)
		{
			belowRequirements = true;
			Body.text += System.Environment.NewLine;
			Body.text += "12 GB RAM";
		}
		if (SystemInfo.processorCount < 4)
		{
			belowRequirements = true;
			Body.text += System.Environment.NewLine;
			Body.text += "Intel Core i5";
		}
		if (SystemInfo.graphicsMemorySize < 1800 || SystemInfo.graphicsShaderLevel < 50)
		{
			belowRequirements = true;
			Body.text += System.Environment.NewLine;
			Body.text += "NVidia GeForce GTX 760";
		}
		if (!belowRequirements)
		{
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The opt-out is saved only while the toggle is on; hiding is left to the caller.
	/// </summary>
	public void OKClicked()
	{
		if (MyToggle.isOn)
		{
			SaveSystem.SaveData settingsData = SaveSystem.SaveManager.GetSettingsData();
			settingsData.SetInt("RAM_INFO", 1);
			settingsData.Save();
		}
	}

	public void Update()
	{
		// Update runs only while the object is active, so the keys work only while the notice is
		// shown.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			OKClicked();
			base.gameObject.SetActive(false);
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			base.gameObject.SetActive(false);
		}
		if (Input.GetKeyDown(KeyCode.Space))
		{
			MyToggle.isOn = !MyToggle.isOn;
		}
	}
}

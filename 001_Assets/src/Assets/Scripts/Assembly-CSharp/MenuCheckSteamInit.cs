/*
 * Startup panel that hides itself when Steam is initialised, in a debug build, or when a file
 * named Dupa.txt exists relative to the working directory; otherwise it offers to relaunch the
 * game through Steam.
 */
using Rewired.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuCheckSteamInit : MonoBehaviour
	{
		public Button OK;

		public MenuCheckSteamInit()
		{
		}

		public void Start()
		{
			if (SteamManager.Initialized || Debug.isDebugBuild)
			{
				base.gameObject.SetActive(false);
			}
			if (System.IO.File.Exists("Dupa.txt"))
			{
				base.gameObject.SetActive(false);
			}
			// Selecting OK and calling OnSelect gives the button its selected look for keyboard
			// and pad input.
			this.OK.Select();
			this.OK.OnSelect(null);
		}

		public void RunBySteam()
		{
			try
			{
				// If Steamworks reports that the game must be restarted through Steam, this
				// instance quits; a missing native library is logged and also quits.
				if (Steamworks.SteamAPI.RestartAppIfNecessary((Steamworks.AppId_t)0u))
				{
					Application.Quit();
				}
			}
			catch (DllNotFoundException dllNotFoundException)
			{
				Debug.LogError(string.Concat(new object[]
				{
					"[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n",
					dllNotFoundException
				}), this);
				Application.Quit();
			}
		}
	}
}

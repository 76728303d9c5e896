/*
 * While cheats are enabled, releasing keypad 1 to 4 sets the forecast of the season controller's
 * destination preset to custom condition 0 to 3. It also zeroes the weather module's next change
 * time.
 */
using UnityEngine;

using DalvoDor.EGSystem;

namespace GoldDigger
{
    public class WeatherCheater : MonoBehaviour
    {

        void Awake()
        {

        }

        void Update()
        {
            if (CheatManager.CheatsEnabled)
            {
                // -1 means no key was released. If several keys are released in the same frame,
                // the highest keypad number wins because it is checked last.
                int idx = -1;
                if (Input.GetKeyUp(KeyCode.Keypad1))
                    idx = 0;
                if (Input.GetKeyUp(KeyCode.Keypad2))
                    idx = 1;
                if (Input.GetKeyUp(KeyCode.Keypad3))
                    idx = 2;
                if (Input.GetKeyUp(KeyCode.Keypad4))
                    idx = 3;

                if(idx!=-1)
                {
                    SeasonController seasonController = FindObjectOfType<SeasonController>();
                    EGPreset present = seasonController.DestinationPresent;
                    // The index must exist in CustomWeatherConditions; a preset with fewer
                    // conditions throws here.
                    present.WeatherForecast = present.CustomWeatherConditions[idx];
                    EGWeatherModule weatherModule = FindObjectOfType<EGWeatherModule>();
                    weatherModule.NextWeatherChangeTime = 0;
                }

            }

        }
    }
}

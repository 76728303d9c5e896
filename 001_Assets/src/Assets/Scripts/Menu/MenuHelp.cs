/*
 * Help page whose two button handlers each open a fixed external web page through
 * Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class MenuHelp : MenuObject
    {
        public void OpenDiscord()
        {
            Application.OpenURL("https://discordapp.com/invite/example-invite");
        }
        public void OpenGUIDE()
        {
            Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=1000000000");
        }
    }
}

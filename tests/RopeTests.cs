using GoldDigger;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RopeTests
    {
        // A rope's drum put into the socket of `from`, its free end carried 10 m (walking) to `to` and plugged into its socket.
        static void Lay(GameHost host, string rope, string from, string to)
        {
            host.Run("goto " + rope + "/Drum"); host.Run("action Action"); host.Run("goto " + from + "/RopeSocket"); host.Run("action Action"); host.Run("frames 60");
            host.Run("look " + to); host.Run("axis Vertical 1"); host.Run("wait 3"); host.Run("axis Vertical 0");
            host.Run("goto " + to + "/RopeSocket"); host.Run("action Action");
        }

        static GameHost LayCable()
        {
            var host = GoldTests.Claim();
            Lay(host, "PowerCable", "RopeGenerator", "RopeWorkLight");
            host.Run("goto RopeGenerator/OnOffSwitch"); host.Run("action Action");
            return host;
        }

        static int Count(string text, string word) { return text.Split(word).Length - 1; }

        [Fact] // a cable laid by walking from the generator powers the work light; a hose laid from the pump waters the separator
        public void CableAndHoseLaidByWalkingPowerTheWorkLightAndWaterTheSeparator()
        {
            var host = LayCable();
            Assert.True(Count(host.Run("show PowerCable PlayerRopeSpawner.RopeGameobjects"), "RopeDropCube") >= 5);
            Assert.Contains("WorkLight", host.Run("show PowerCable/EndPlug RopeConnectableType2.ropeConnectedTo"));
            Assert.Contains("True", host.Run("show RopeWorkLight PowerConsumer.HavePower"));
            Assert.Contains(": active", host.Run("show RopeWorkLight/Lights"));
            Lay(host, "WaterHose", "RopePump", "RopeSeparator");
            Assert.Contains("RopePump", host.Run("show RopeSeparator WaterConsumer.Producent"));
            host.Run("goto RopePump/PumpSwitch"); host.Run("hold Action"); host.Run("release Action");
            Assert.Contains("True", host.Run("show RopeSeparator WaterConsumer.HaveWater"));
        }

        [Fact] // pulling the plug out of the consumer's socket cuts its power
        public void UnpluggingTheCableCutsThePower()
        {
            var host = LayCable();
            host.Run("goto PowerCable/EndPlug"); host.Run("action Action");
            Assert.Contains("EndPlug", host.Run("show Player GravityGun.PickedObject"));
            Assert.Contains("= null", host.Run("show RopeWorkLight PowerConsumer.Producent"));
            Assert.Contains("False", host.Run("show RopeWorkLight PowerConsumer.HavePower"));
            Assert.Contains("inactive", host.Run("show RopeWorkLight/Lights"));
        }
    }
}

using System.Globalization;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        static GameHost World()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("Build_Stream_Main");
            // After loading: accept the welcome window, leave the DigTube page it opens, continue the game.
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "frames 10", "click Continue", "frames 90" }) host.Run(c);
            return host;
        }

        static float Num(string output, int index = 0)
        {
            return float.Parse(Regex.Matches(output, @"-?\d+(\.\d+)?(E-?\d+)?")[index].Value, CultureInfo.InvariantCulture);
        }

        static float Val(GameHost host, string show) { var s = host.Run("show " + show); return Num(s.Substring(s.IndexOf('='))); }

        [Fact]
        public void WalkRunJumpCrouchAndHeadBob()
        {
            var host = World();
            host.Run("axis Vertical 1");
            host.Run("frames 60");
            var walked = Val(host, "Player Transform.position.z");
            Assert.InRange(walked, 2.5f, 3.2f);
            Assert.NotEqual(0f, Val(host, "Player RigidbodyFPSWalker.SwingCameraOffset.y"));
            host.Run("hold Run");
            host.Run("frames 60");
            Assert.True(Val(host, "Player Transform.position.z") - walked > 5f);
            host.Run("release Run");
            host.Run("axis Vertical 0");
            host.Run("hold Jump");
            host.Run("frames 10");
            Assert.True(Val(host, "Player Transform.position.y") > 0.3f);
            host.Run("release Jump");
            host.Run("frames 60");
            Assert.Equal(0f, Val(host, "Player Transform.position.y"), 2);
            host.Run("action Crouch");
            host.Run("frames 40");
            Assert.Contains("True", host.Run("show Player RigidbodyFPSWalker.IsCrouching"));
            Assert.True(Val(host, "Main Camera Transform.localPosition.y") < 1f);
            host.Run("key Space"); // the welcome window, closed, keeps its "don't show again" untouched
            host.Run("key Return");
            Assert.Empty(GoldDigger.GameStateManager.Instance.ToggleWindows);
        }

        [Fact]
        public void FallFromPlatformHurtsAndHealthRegenerates()
        {
            var host = World();
            host.Run("goto YardPlatformTop");
            host.Run("frames 5");
            host.Run("axis Vertical 1");
            host.Run("frames 150");
            var health = Val(host, "Player Player.Health");
            Assert.InRange(health, 0.34f, 0.6f);
            host.Run("wait 1");
            Assert.True(Val(host, "Player Player.Health") > health);
        }

        [Fact]
        public void LadderClimbsAndTorchToggles()
        {
            var host = World();
            host.Run("goto YardLadder");
            host.Run("axis Vertical 1");
            host.Run("frames 60");
            Assert.Contains("True", host.Run("show Player RigidbodyFPSWalker.IsOnLadder"));
            Assert.True(Val(host, "Player Transform.position.y") > 1f);
            host.Run("action PlayerTorch");
            Assert.Contains("True", host.Run("show Player Player.PlayerTorch.enabled"));
            host.Run("action PlayerTorch");
            Assert.Contains("False", host.Run("show Player Player.PlayerTorch.enabled"));
        }

        [Fact]
        public void PickCarryAttachToHolderAndRecycle()
        {
            var host = World();
            host.Run("goto YardBattery");
            host.Run("frames 40");
            Assert.Contains("\"Pick up\"", host.Run("show HUD/PromptText Text.text"));
            host.Run("action Action");
            Assert.Contains("= YardBattery", host.Run("show Player GravityGun.PickedObject"));
            host.Run("axis Horizontal 1");
            host.Run("frames 65");
            host.Run("axis Horizontal 0");
            host.Run("frames 10");
            Assert.True(Val(host, "YardBattery Transform.position.x") > 2.5f);
            host.Run("look YardBatteryHolder");
            Assert.Contains("\"Use\"", host.Run("show HUD/PromptText Text.text"));
            host.Run("action Action");
            Assert.Contains("= YardBattery", host.Run("show YardBatteryHolder Holder.ObjectInHolder"));
            Assert.Contains("= null", host.Run("show Player GravityGun.PickedObject"));
            host.Run("look YardBattery");
            host.Run("action Action");
            Assert.Contains("= null", host.Run("show YardBatteryHolder Holder.ObjectInHolder"));
            Assert.Contains("= YardBattery", host.Run("show Player GravityGun.PickedObject"));
            host.Run("axis Horizontal -1");
            host.Run("frames 150");
            Assert.Contains("not found", host.Run("show YardBattery"));
        }

        [Fact]
        public void HoldAndReleaseActionOpensDoor()
        {
            var host = World();
            host.Run("goto YardDoor");
            host.Run("frames 100");
            Assert.Contains("\"Open\"", host.Run("show HUD/PromptText Text.text"));
            host.Run("hold Action");
            host.Run("release Action");
            host.Run("wait 0.5");
            Assert.Equal(-90f, Val(host, "YardDoor HingeJoint.spring.targetPosition"));
            host.Run("wait 1.5");
            Assert.Equal(-90f, Val(host, "YardDoor HingeJoint.angle"), 0);
            Assert.Contains("False", host.Run("show YardDoor OpenableObject.IsClosed"));
            // the open door lies below eye level: aiming pitches the view, and it stays pitched
            host.Run("look YardDoor");
            host.Run("frames 10");
            Assert.True(Val(host, "Main Camera Transform.forward.y") < -0.05f);
            host.Run("hold Action");
            host.Run("release Action");
            host.Run("wait 2");
            Assert.Equal(0f, Val(host, "YardDoor HingeJoint.angle"), 0);
            Assert.Contains("True", host.Run("show YardDoor OpenableObject.IsClosed"));
        }

        [Fact]
        public void HudShowsCashGoldToolBarControlsAndPdaMessage()
        {
            var host = World();
            var cash = Val(host, "Economy GameStateManager.Cash");
            Assert.Contains("\"Cash: " + cash.ToString(CultureInfo.InvariantCulture) + "$\"", host.Run("show HUD/CashText Text.text"));
            Assert.Contains("\"Gold: ", host.Run("show HUD/GoldText Text.text"));
            host.Run("action NextItem");
            Assert.Equal(0f, Val(host, "Player Player.CurrentToolId"));
            Assert.Contains("Shovel(Clone)", host.Run("show Player ToolGun.PickedObject"));
            Assert.Contains("Tool1/Outline: active", host.Run("show HUD/MyToolsPanel/ToolCanvas/Tool1/Outline"));
            Assert.Contains("inactive", host.Run("show HUD/MyToolsPanel/ToolCanvas/Tool0/Outline"));
            host.Run("action Objective");
            Assert.Contains("True", host.Run("show HUD HUD.MyControlsPanel.Show"));
            Assert.Contains("True", host.Run("show PDA/Messages/PDAMessage(Clone) PDAMessageView.IsMainQuest"));
            Assert.Contains("RedMarkerBox: active", host.Run("show HUD/MyMarkerPanel/RedMarkerBox")); // the pickup, far off
            host.Run("goto Pickup/Door");
            Assert.Contains("Marker: active", host.Run("show HUD/MyMarkerPanel/Marker"));
        }

        [Fact]
        public void MapZoomsShowsPlayerAndTeleportsToClaim()
        {
            var host = World();
            host.Run("goto YardLadder");
            host.Run("action Map");
            host.Run("frames 30");
            Assert.Contains("MapMenu: active", host.Run("show MapMenu"));
            Assert.True(Val(host, "Player_MapPos RectTransform.anchoredPosition.x") > 0f);
            host.Run("axis Mouse ScrollWheel 0.5");
            host.Run("axis Mouse ScrollWheel 0");
            Assert.Equal(1.5f, Val(host, "MapMenu/MapRect RectTransform.localScale.x"), 3);
            host.Run("click Player_MapPos");
            host.Run("click MapMenu/Teleport");
            Assert.Contains("(0.0, 0.0, -5.0)", host.Run("show Player Transform.position"));
        }

        [Fact]
        public void MapZoomButtonsAndDragPanWithinBounds()
        {
            var host = World();
            host.Run("action Map");
            host.Run("frames 30");
            host.Run("drag MapMenu/ZoomIn 0 0 30");
            Assert.Equal(1.5f, Val(host, "MapMenu/MapRect RectTransform.localScale.x"), 3);
            host.Run("drag MapMenu/MapRect 300 -900 10");
            Assert.Contains("(300.0, -450.0, 0.0)", host.Run("show MapMenu/MapRect RectTransform.localPosition"));
            host.Run("drag MapMenu/ZoomOut 0 0 120");
            Assert.Equal(0.65f, Val(host, "MapMenu/MapRect RectTransform.localScale.x"), 3);
        }

        [Fact]
        public void GoldHeatMapMarksTheDrillSample()
        {
            var host = World();
            foreach (var c in new[] { "goto Dozer/Door", "action Action", "frames 70", "action Engine", "frames 60", "axis Machine Axis 1 -1", "frames 200", "axis Machine Axis 1 0", "action Map", "frames 30" }) host.Run(c);
            Assert.Contains("= [GoldTerrainDigger+GoldDrillData]", host.Run("show Terrain_Allotment_01 GoldTerrainDigger.GoldDrillPoints"));
            var image = GameObject.Find("GoldMap_ALLOTMENT I").GetComponent<Image>();
            Assert.Contains("DrillPanel: active", host.Run("show MapMenu/DrillPanel"));
            var high = System.Array.FindIndex(image.sprite.texture.GetPixels(), c => c.a > 0f);
            Assert.Single(image.sprite.texture.GetPixels(), c => c.a == 1f);
            host.Run("drag MapMenu/ZoomOut 0 0 30");
            Assert.Contains("LegendPanel: active", host.Run("show MapMenu/LegendPanel"));
            var low = System.Array.FindIndex(image.sprite.texture.GetPixels(), c => c.a > 0f);
            Assert.Single(image.sprite.texture.GetPixels(), c => c.a == 0.8f);
            Assert.Equal(low, high % 24 / 4 + high / 24 / 4 * 6);
        }

        [Fact]
        public void MachineDashboardAndHudOrbitPanelFollowThePickup()
        {
            var host = World();
            foreach (var c in new[] { "goto Pickup/Door", "action Action", "frames 70", "action Camera", "action Camera" }) host.Run(c);
            Assert.Contains("Dashboard: inactive", host.Run("show Pickup/Dashboard"));
            foreach (var c in new[] { "action Engine", "frames 60", "action Handbrake", "hold Vertical", "frames 120" }) host.Run(c);
            Assert.Contains("Dashboard: active", host.Run("show Pickup/Dashboard"));
            Assert.Contains("PickupOrbit: active", host.Run("show HUD/PickupOrbit"));
            var speed = Val(host, "HUD/PickupOrbit PickupOrbit.Speed.SpeedText.text");
            Assert.True(speed > 1f);
            Assert.Equal(speed, Val(host, "Pickup/Dashboard/Velocity Text.text"), 0);
            Assert.Contains("False", host.Run("show HUD/PickupOrbit PickupOrbit.Handbrake.IconOn.enabled"));
            Assert.Contains("Gear1: active", host.Run("show HUD/PickupOrbit/Gear1"));
        }

        [Fact]
        public void DeadlyFallKillsAndTheDeadCannotWalk()
        {
            var host = World();
            host.Run("goto YardTowerTop");
            host.Run("axis Vertical 1");
            host.Run("frames 150");
            Assert.Equal(0f, Val(host, "Player Player.Health"));
            var z = Val(host, "Player Transform.position.z");
            host.Run("frames 60");
            Assert.Equal(z, Val(host, "Player Transform.position.z"), 2);
        }

        [Fact]
        public void HolderOfAnotherTypeDoesNotTakeTheObject()
        {
            var host = World();
            host.Run("goto YardBattery");
            host.Run("frames 40");
            host.Run("action Action");
            Assert.Contains("True", host.Run("show YardBatteryHolder BoxCollider.enabled"));
            Assert.Contains("False", host.Run("show YardWheelHolder BoxCollider.enabled"));
            host.Run("look YardWheelHolder");
            Assert.Contains("= null", host.Run("show Player GravityGun.ObjectHit"));
            host.Run("action Action");
            Assert.Contains("= null", host.Run("show YardWheelHolder Holder.ObjectInHolder"));
            Assert.Contains("= null", host.Run("show Player GravityGun.PickedObject"));
        }
    }
}

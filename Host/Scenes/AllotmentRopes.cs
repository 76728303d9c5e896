// Builder of ALLOTMENT I's rope part (helper "ropes"): a generator and a pump with rope sockets, a cable drum and a hose drum to lay by
// walking, and consumers to plug them into (a work light, a magnetite separator). Area x -40..-20, z -20..-2.
using GoldDigger;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void AllotmentRopes()
        {
            var gen = MobileGenerator(new Vector3(-30f, 0.5f, -16f));
            gen.name = "RopeGenerator";
            RopeSocket(gen.gameObject, new Vector3(0.7f, -0.5f, 0f), Holder.HolderType.RopePowerThin);
            var light = Box("RopeWorkLight", new Vector3(-30f, 0.5f, -4f), Vector3.one, "Default");
            var power = light.AddComponent<PowerConsumer>();
            power.PowerIndicator = MIndicator(Obj("PowerIndicator", light.transform));
            light.AddComponent<WorkLight>().MyLights = Obj("Lights", light.transform);
            RopeSocket(light, new Vector3(0f, -0.5f, -0.7f), Holder.HolderType.RopePowerThin);
            CableDrum("PowerCable", new Vector3(-28.3f, 0f, -16f), Holder.HolderType.RopePowerThin);
            var pump = WaterPump(new Vector3(-24f, 0.5f, -16f)); // its suction hose lies in its creek
            pump.name = "RopePump"; pump._ropeWaterIn.name = "RopePumpHoseIn";
            RopeSocket(pump.gameObject, new Vector3(0.7f, -0.5f, 0f), Holder.HolderType.WaterRopeThin);
            var sep = Separator(new Vector3(-24f, 0.5f, -4f), gen);
            sep.name = "RopeSeparator";
            RopeSocket(sep.gameObject, new Vector3(0f, -0.5f, -1.3f), Holder.HolderType.WaterRopeThin);
            CableDrum("WaterHose", new Vector3(-22.3f, 0f, -16f), Holder.HolderType.WaterRopeThin);
        }

        // A cable/hose socket on a machine: the rope end put there connects to `logic`.
        static RopeHolder RopeSocket(GameObject logic, Vector3 offset, Holder.HolderType type)
        {
            var socket = HolderPart<RopeHolder>("RopeSocket", logic.transform, type, Vector3.zero);
            socket.transform.rotation = Quaternion.identity; socket.transform.position = logic.transform.position + offset;
            socket.RopeObjectConnectedLogic = logic;
            return socket;
        }

        // A rope on its drum (RopeType2, or `kind`): the drum put into a socket plugs the start end; the player carries the other end and the
        // spawner lays the rope behind him (drop cubes); the end put into another socket ends the rope.
        static RopeType2 CableDrum(string name, Vector3 pos, Holder.HolderType type, System.Type kind = null)
        {
            var go = Obj(name);
            go.transform.position = pos;
            var plug = Engine.CreatePrefab("Plug");
            plug.layer = LayerMask.NameToLayer("Pickable");
            plug.AddComponent<Rigidbody>().isKinematic = true;
            var box = plug.AddComponent<BoxCollider>();
            box.center = Vector3.up; box.size = new Vector3(0.4f, 2.6f, 0.4f); // reaches the eye line `goto` leaves
            plug.AddComponent<RopeConnectableType2>().RopeShort = Obj("RopeShort", plug.transform);
            var cube = Engine.CreatePrefab("RopeDropCube");
            var drop = cube.AddComponent<RopeDropCube>();
            drop.MyRigidbody = cube.AddComponent<Rigidbody>();
            var cubeBox = cube.AddComponent<BoxCollider>();
            cubeBox.size = Vector3.one * 0.2f; drop.MyCollider = cubeBox;
            var spawner = go.AddComponent<PlayerRopeSpawner>();
            spawner.RopePointsParent = Obj("RopePoints", go.transform);
            spawner.Rope = Obj("Rope", go.transform).AddComponent<RopeLine>();
            spawner.BoxPrefab = cube; spawner.MaxObjects = 40; // drop cubes about a metre apart: some 40 m of rope
            var drumGo = Box("Drum", pos, new Vector3(0.5f, 2.6f, 0.5f), "Pickable");
            drumGo.GetComponent<BoxCollider>().center = Vector3.up;
            drumGo.transform.SetParent(go.transform, true);
            drumGo.AddComponent<Rigidbody>().isKinematic = true;
            drumGo.AddComponent<OutlineData>();
            var drum = drumGo.AddComponent<RopeTrommel>();
            var rope = (RopeType2)go.AddComponent(kind ?? typeof(RopeType2));
            rope.ropeType = type; rope.StartPlug = plug; rope.PlayerRopeSpawner = spawner; rope.RopeTrommel = drum;
            drum.RopeParentType2 = rope;
            return rope;
        }
    }
}

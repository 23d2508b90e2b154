// The assets and room prefabs of the level (placeholders): bottles, products, the hand-made and random
// rooms with their platforms one kick apart over a Ground floor, and the room objects standing where the
// bottle meets them.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using static Play.Build;

namespace Play
{
    /// <summary>
    /// Builds the bottle and store-product settings in code. Each EBottleType value gets one model
    /// under the holder, and that model goes into either the premium list or the regular list.
    /// </summary>
    class Assets
    {
        public BottlesSettings Bottles;
        public IAPSettings Iap;

        public Assets(Transform holder)
        {
            Bottles = ScriptableObject.CreateInstance<BottlesSettings>();
            Bottles.bottleList = new List<BottleData>();
            Bottles.premiumBottleList = new List<BottleData>();
            // Each enum value yields exactly one model and one BottleData, and its material is
            // looked up under the same name as the type.
            foreach (EBottleType type in Enum.GetValues(typeof(EBottleType)))
            {
                var model = Make(type.ToString(), holder);
                model.Add<MeshRenderer>("m_Material", Asset<Material>(type.ToString()));
                var name = type.ToString();
                // The group comes from the name prefix: BottlePremium… is Premium, BottleAds… is
                // ForAds, and any other name is ForCurrency. A new type is therefore sold for
                // currency unless its name carries one of those prefixes; Unknown is never chosen
                // here.
                var group = name.StartsWith("BottlePremium") ? EBottleGroupType.Premium
                    : name.StartsWith("BottleAds") ? EBottleGroupType.ForAds : EBottleGroupType.ForCurrency;
                // Only premium models get a PremiumBottle, whose looping Sparkles particle system
                // is a child of the model.
                if (group == EBottleGroupType.Premium)
                    model.Add<PremiumBottle>("particles", Make("Sparkles", model.transform).Add<ParticleSystem>("loop", true));
                // Only Bottle5 is flagged isInstagram.
                var data = new BottleData { bottleType = type, bottlePrefab = model, groupType = group, isInstagram = type == EBottleType.Bottle5 };
                (group == EBottleGroupType.Premium ? Bottles.premiumBottleList : Bottles.bottleList).Add(data);
            }
            Iap = ScriptableObject.CreateInstance<IAPSettings>();
            // Each product uses the same id in game and on both stores. Only VipAccess sets
            // isSubscription and neither sets isConsumable, so IAPManager registers RemoveAds as
            // non-consumable and VipAccess as a subscription.
            Iap.buyItems = new List<BuyItemData>
            {
                new BuyItemData { buyItemType = EBuyItemType.RemoveAds, ingameID = "remove_ads", androidId = "remove_ads", iosId = "remove_ads", description = "Remove ads" },
                new BuyItemData { buyItemType = EBuyItemType.VipAccess, ingameID = "vip_access", androidId = "vip_access", iosId = "vip_access", isSubscription = true, description = "VIP access" },
            };
        }
    }

    /// <summary>A room laid out from left to right: each platform one kick (D) after the last.</summary>
    class Room
    {
        /// <summary>
        /// D is the step from one slot to the next, and Top is the height of a platform's upper
        /// face, where save points and the spawn point sit.
        /// </summary>
        public const float D = 2.3f, Top = 1f;
        public readonly GameObject Root;
        readonly RoomDef def;
        /// <summary>
        /// One save point per slot, in the order the slots were made; Done copies them into the
        /// RoomDef.
        /// </summary>
        readonly List<Transform> saves = new List<Transform>();
        /// <summary>
        /// x is where the next slot goes and last is where the latest slot went. Starting x at 1
        /// puts the first slot right under the spawn point at (1, Top).
        /// </summary>
        float x = 1f, last;

        /// <summary>
        /// The empty and finish rooms pass playable false, so they are not spawn rooms and get no
        /// CheckpointCreator.
        /// </summary>
        public Room(string name, Transform holder, bool playable = true)
        {
            Root = Make(name, holder);
            def = Root.Add<RoomDef>("canBeSpawnRoom", playable);
            def.startPoint = Point("Start", 0f, 0f);
            def.spawnPoint = Point("Spawn", 1f, Top);
            if (playable) Root.Add<CheckpointCreator>("room", def);
        }

        Transform Point(string name, float px, float py) => Make(name, Root.transform, new Vector3(px, py, 0f)).transform;

        /// <summary>Where the bottle stands next: a save point on it, the next one a kick (or more) further.</summary>
        public GameObject Slot(string name, float advance = D)
        {
            // Example: a fresh room has x = 1, so the first slot lands at 1 and x becomes 3.3; the
            // second lands at 3.3 and x becomes 5.6.
            last = x;
            saves.Add(Point("SavePoint" + saves.Count, x, Top));
            x += advance;
            // The object sits 0.1 below Top, so a 0.2-thick platform box centred on it has its
            // upper face at Top, level with its save point.
            return Make(name, Root.transform, new Vector3(last, Top - 0.1f, 0f));
        }

        public GameObject Platform(string name = "Platform", float advance = D)
        {
            var p = Slot(name, advance);
            p.Box(Vector3.zero, new Vector3(0.8f, 0.2f, 1f));
            p.Add<MeshRenderer>();
            return p;
        }

        /// <summary>Something placed relative to the last platform's top.</summary>
        public GameObject Thing(string name, float dx, float dy, float z = 0f) => Make(name, Root.transform, new Vector3(last + dx, Top + dy, z));

        /// <summary>A trigger volume in the flight after the last platform.</summary>
        public GameObject Volume(string name, float from, float width)
        {
            var v = Thing(name, from, 0.2f);
            // The box is shifted by half its width, so it starts `from` past the last slot. For
            // example, from 0.6 and width 0.8 covers 0.6 to 1.4, clear of a next platform at D =
            // 2.3.
            v.Box(new Vector3(width / 2f, 1.5f, 0f), new Vector3(width, 3f, 2f), true);
            return v;
        }

        /// <summary>
        /// Call this once, after the last slot: it reads x and the save points only here, so later
        /// slots would get no save point in the RoomDef and no floor under them.
        /// </summary>
        public RoomDef Done(bool finish)
        {
            // Example: with three platforms at 1, 3.3 and 5.6, x is 7.9 and end is 6.9, which is
            // the last platform plus D minus 1.
            float end = x - 1f;
            def.endPoint = Point("End", end, 0f);
            def.savePoints = saves.ToArray();
            // The finish position is on the last slot, at the height of its save point.
            if (finish) def.finishPos = Point("FinishPos", last, Top);
            // Centred at end/2 with width end, the floor spans 0 to end; it is 0.5 thick, so its
            // top is at y 0.
            var floor = Make("Floor", Root.transform, new Vector3(end / 2f, -0.25f, 0f));
            floor.layer = LayerMask.NameToLayer("Ground");
            floor.Box(Vector3.zero, new Vector3(end, 0.5f, 4f));
            // The wall has only a renderer and no box, and it stands behind the play line at z 3.
            var wall = Make("Wall", Root.transform, new Vector3(end / 2f, 3f, 3f));
            Root.Add<RoomBlock>("wallRender", wall.Add<MeshRenderer>(), "floorRender", floor.Add<MeshRenderer>());
            return def;
        }
    }

    static class World
    {
        /// <summary>
        /// Builds the shared title, finish and checkpoint objects, the random and fixed rooms, the
        /// empty room and the finish room, and hands them all to one WorldControl added to go. Any
        /// room can be built in any order, because each call is self-contained.
        /// </summary>
        public static WorldControl Make(GameObject go, Transform holder, Transform bottle)
        {
            var title = Build.Make("Title", holder, new Vector3(0f, 4f, 0f));
            title.Add<GameTitle>("thisAnimation", title.Add<DOTweenAnimation>());
            var finish = Build.Make("Finish", holder);
            // The finish is a 1.5-tall trigger whose bottom rests at its origin, since the box
            // centre is 0.75 up.
            finish.Box(new Vector3(0f, 0.75f, 0f), new Vector3(0.8f, 1.5f, 2f), true);
            finish.Add<FinishTrigger>("confettis", Build.Make("Confetti", finish.transform).Add<ParticleSystem>());
            var checkpoint = Build.Make("Checkpoint", holder);
            checkpoint.Box(new Vector3(0f, 3f, 0f), new Vector3(0.4f, 6f, 2f), true);
            checkpoint.Add<Checkpoint>("thisAnimator", checkpoint.Add<Animator>());

            var rooms = ScriptableObject.CreateInstance<RandomRooms>();
            rooms.prefabs = new List<RoomDef> { Plain("RandomA", holder, 3), RandomB(holder), Plain("RandomC", holder, 4) };
            // The finish room is not playable and has a single platform; Done(true) puts its
            // finish position on that platform.
            var finishRoom = new Room("FinishRoom", holder, false);
            finishRoom.Platform();
            // The fixed rooms are listed in order: Room1, then Room2.
            return go.Add<WorldControl>("roomsPrefabs", new List<RoomDef> { Level1(holder), Level2(holder) },
                "randomRooms", rooms, "emptyRoomPrefab", EmptyRoom(holder),
                "finishRoomPrefab", finishRoom.Done(true), "finishPrefab", finish.transform, "titlePrefab", title.transform,
                "CheckpointPrefab", checkpoint.transform, "trackedObject", bottle);
        }

        static GameObject EmptyRoom(Transform holder)
        {
            var room = new Room("EmptyRoom", holder, false);
            // One gap of three kicks with no platform. x goes from 1 to 7.9, so the floor and the
            // end point reach 6.9.
            room.Slot("Gap", 3f * Room.D);
            return room.Done(false).gameObject;
        }

        /// <summary>Lamp, microwave, loudspeaker, candy machine, animated and sounding platforms.</summary>
        static RoomDef Level1(Transform holder)
        {
            var room = new Room("Room1", holder);
            room.Platform("Start");
            var lamp = room.Platform("Lamp");
            // The lamp light starts disabled, and the platform's own renderer is the mesh swapped
            // between the off and on materials.
            lamp.Add<RoomLamp>("lampLight", lamp.Add<Light>("m_Enabled", false), "lampMesh", lamp.GetComponent<MeshRenderer>(),
                "lampOffMat", Asset<Material>("lamp_off"), "lampOnMat", Asset<Material>("lamp_on"));
            var microwave = room.Platform("Microwave");
            microwave.Add<RoomMicrowave>("microwaveMesh", microwave.GetComponent<MeshRenderer>(),
                "microwaveOffMat", Asset<Material>("microwave_off"), "microwaveOnMat", Asset<Material>("microwave_on"));
            // The chime trigger hangs in the flight after the microwave. The microwave is the
            // third slot at 5.6, so the chime spans 6.2 to 7.0, just before the loudspeaker at
            // 7.9.
            var chime = room.Volume("Chime", 0.6f, 0.8f);
            chime.Add<TriggerAnimator>("animator", chime.Add<Animator>());
            chime.Add<TriggerSound>("soundOnTrigger", "chime");
            var speaker = room.Platform("Loudspeaker");
            speaker.Add<RoomLoudspeaker>("thisAnimator", speaker.Add<Animator>());
            var candy = room.Platform("CandyMachine");
            candy.Add<CandyMachine>("emitter", Build.Make("Candies", candy.transform).Add<ParticleSystem>("loop", true));
            var drum = room.Platform("Drum");
            drum.Add<ColliderAnimator>("animator", drum.Add<Animator>());
            drum.Add<ColliderSound>("soundOnCollide", "drum");
            room.Platform("Goal");
            return room.Done(true);
        }

        /// <summary>Toaster, skateboard, moving shelf, and things on the floor and walls.</summary>
        static RoomDef Level2(Transform holder)
        {
            var room = new Room("Room2", holder);
            room.Platform("Start");
            var toaster = room.Platform("Toaster");
            // A tagged trigger on top of the toaster platform; the two toasts are its children.
            var slot = Build.Make("ToasterSlot", toaster.transform, new Vector3(0f, 0.25f, 0f));
            slot.tag = "Toaster";
            slot.Box(Vector3.zero, new Vector3(0.6f, 0.3f, 1f), true);
            // Each toast is kinematic, sits in the IgnoreCollision layer at z 1.5, and has a
            // resetter that restores its position, rotation and body.
            Rigidbody Toast(string name, float dx)
            {
                var toast = Build.Make(name, toaster.transform, new Vector3(dx, 0.3f, 1.5f));
                toast.layer = LayerMask.NameToLayer("IgnoreCollision");
                toast.Box(Vector3.zero, new Vector3(0.2f, 0.3f, 0.1f));
                var body = toast.Add<Rigidbody>("isKinematic", true);
                toast.Add<RoomObjectResetter>("resetPosition", true, "resetRotation", true, "resetRigidbody", true, "thisRigidbody", body);
                return body;
            }
            slot.Add<RoomToaster>("firstToast", Toast("Toast1", -0.1f), "secondToast", Toast("Toast2", 0.1f));
            room.Platform();
            // The longer advance leaves D + 2 before the next slot. The board is at 7.9, so the
            // shelf comes at 12.2.
            var board = room.Platform("Skateboard", Room.D + 2f);
            board.Box(new Vector3(0f, 0.4f, 0f), new Vector3(0.8f, 0.6f, 1f), true);
            // The destination is 2 past the board at the same height, so the board slides 2 units
            // toward the shelf in 1.5 seconds.
            board.Add<SkateboardMover>("thisTransform", board.transform, "destination", room.Thing("SkateDestination", 2f, -0.1f).transform, "duration", 1.5f);
            // The shelf slot has no box of its own; the kinematic ShelfBoard child carries the
            // collider and moves between -0.2 and 0.2.
            var shelf = room.Slot("Shelf");
            var shelfBoard = Build.Make("ShelfBoard", shelf.transform);
            shelfBoard.Box(Vector3.zero, new Vector3(0.8f, 0.2f, 1f));
            shelfBoard.Add<Rigidbody>("isKinematic", true);
            shelf.Add<ShelfObject>("mode", ShelfObject.Mode.VerticalMove, "movers",
                new GenericInteractive[] { shelfBoard.Add<VerticalMover>("minY", -0.2f, "maxY", 0.2f) });
            // The crate sits at Top - 0.75 = 0.25, so its 0.5 box rests on the floor top at 0,
            // placed 1.5 toward the wall.
            var crate = room.Thing("Crate", 0f, -0.75f, 1.5f);
            crate.Box(Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
            crate.Add<Rigidbody>();
            crate.Add<GroundCollisionSound>("soundName", "crate_thud");
            room.Thing("Vase", 0f, 0.5f, 0.8f).Add<PositionOffsetRandomizer>("offsetFrom", new Vector3(-0.1f, 0f, 0f), "offsetTo", new Vector3(0.1f, 0f, 0f));
            // The TV hangs 2 above Top at z 2.8, just in front of the wall at z 3.
            var tv = room.Thing("TV", 0f, 2f, 2.8f);
            tv.Add<UVNoise>("renderModel", tv.Add<MeshRenderer>());
            room.Platform();
            room.Platform("Goal");
            return room.Done(false);
        }

        /// <summary>
        /// Plain rooms hold `platforms` evenly spaced platforms and end with a finish position on
        /// the last one.
        /// </summary>
        static RoomDef Plain(string name, Transform holder, int platforms)
        {
            var room = new Room(name, holder);
            for (int i = 0; i < platforms; i++) room.Platform();
            return room.Done(true);
        }

        static RoomDef RandomB(Transform holder)
        {
            var room = new Room("RandomB", holder);
            room.Platform();
            // The fan stand is placed like any platform, but its advance of D + 0.15 makes the
            // next gap slightly wider. The DeskFan volume starts 0.3 after the stand and is 1
            // wide.
            room.Platform("FanStand", Room.D + 0.15f);
            var fan = room.Volume("DeskFan", 0.3f, 1f);
            fan.Add<DeskFanBlow>("windBlowParticles", Build.Make("Wind", fan.transform).Add<ParticleSystem>(), "maxDistance", 1f, "blowPower", 1f);
            room.Platform();
            return room.Done(false);
        }
    }
}

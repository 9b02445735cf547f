using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelButtonTests : StoreScene
    {
        [Fact]
        public void Job_ActiveLevelButtonLoadsTheChosenDungeon()
        {
            MakeStore();
            GameObject skeleton = new GameObject("Skeleton");
            EngineHost.RegisterResource("Prefabs/Skeleton", skeleton);
            EngineHost.RegisterResource("Prefabs/Archer", new GameObject("Archer"));
            GameObject dungeon = Obj("Dungeon");
            Add<DungeonManager>(dungeon);
            csRuntimeGenerator generator = Add<csRuntimeGenerator>(dungeon);
            GameObject[] chests = Enumerable.Range(0, 3).Select(i => { GameObject c = Obj("Chest" + i, "Chest"); On(c); return c; }).ToArray();
            GameObject world = Obj("W1_world");
            // The button sits under grid and panel inside "W1_world"; for this arrangement the
            // assertions below expect the key "world 0 level 1".
            GameObject button = Obj("L2_level", null, Obj("grid", null, Obj("panel", null, world)));
            Add<UIButton>(button);
            Add<UIButtonMessage>(button);
            LevelButton level = Add<LevelButton>(button, l =>
            {
                l.label = Obj("label", null, button);
                l.background_unlocked = Obj("bg", null, button);
                l.icon_lock = Obj("lock", null, button);
                l.starsGridBlack = Obj("black", null, button);
                l.starsGrid = Obj("stars", null, button);
                foreach (string s in new[] { "01Star", "02Star", "03Star" }) Add<UISprite>(Obj(s, null, l.starsGrid));
            });
            // The store panel starts hidden so the last assertion can show that a successful click
            // reopens it.
            globals.storePanel.SetActive(false);
            On(dungeon, world);
            EngineHost.Frame();

            // A locked button must ignore the click: no dungeon is generated and the lock icon
            // stays shown.
            level.SetButtonInactive();
            button.SendMessage("OnClick");
            Assert.Equal(0, generator.generated);
            Assert.True(level.icon_lock.activeSelf);

            level.SetButtonActive();
            level.AddStars(2);
            // Two stars light the first two star sprites (alpha 1) and leave the third dark (alpha
            // 0).
            Assert.Equal(new[] { 1f, 1f, 0f }, level.starsGrid.GetComponentsInChildren<UISprite>().Select(s => s.alpha));
            button.SendMessage("OnClick");
            Assert.Equal(1, generator.generated);
            Assert.Equal(new[] { skeleton.name, "Archer" }, dungeon.GetComponent<DungeonManager>().enemiesPrefabs.Select(p => p.name));
            // Of the three objects tagged "Chest", the load leaves exactly the first two active.
            Assert.Equal(new[] { true, true, false }, chests.Select(c => c.activeSelf));
            Assert.Equal("world 0 level 1", PlayerPrefs.GetString("lastloadedlevel"));
            Assert.Contains("Level:LevelChosen:world 0 level 1:1", EasyAnalytics.Instance.Events);
            Assert.True(globals.storePanel.activeSelf);
        }
    }

    public class StoreScrollTests : TestWorld
    {
        [Fact]
        public void Job_StoreScrollSnapsToSectionsAndRotatesItsSequence()
        {
            GameObject content = Obj("content");
            float x = 100;
            // Cards are placed at x = 100, 300, …, 1300; the Take(6) below drops the last one,
            // "05Gems01" at 1300.
            foreach (string n in new[] { "000Consumable01", "000Material01", "02Accessory01", "00Weapon00", "01Armor01", "04Gold01", "05Gems01" })
            {
                GameObject card = Obj(n, null, content);
                card.transform.localPosition = new Vector3(x, 0, 0);
                x += 200;
            }
            GameObject panel = Obj("ScrollView");
            Add<UIScrollView>(panel);
            StoreScroll scroll = Add<StoreScroll>(panel, s =>
            {
                s.snapSequentialItemsPositions = content.transform.Cast<Transform>().Take(6).ToArray();
                s.iapCards = new GameObject[0];
            });
            On(content, panel);
            EngineHost.Frame();

            scroll.SnapToWeapons();
            EngineHost.Run(3f);
            Assert.Equal(new Vector3(-695, -240, -47.86f), panel.transform.localPosition);
            scroll.SnapToGem();
            EngineHost.Run(3f);
            Assert.Equal(-1295f, panel.transform.localPosition.x, 2);

            // Three rounds of the forward sequence are expected to rest at -95, -295 and then -95
            // again, so it wraps round, and to leave Time.timeScale at 0.
            float[] seen = new float[3];
            for (int i = 0; i < 3; i++)
            {
                scroll.SnapToSequence(true);
                EngineHost.Run(3f);
                seen[i] = panel.transform.localPosition.x;
            }
            Assert.Equal(new float[] { -95, -295, -95 }, seen);
            Assert.Equal(0f, Time.timeScale);

            // Run backwards, the sequence is already back at -95 after 0.2 s, and after three more
            // seconds it has stored 1 under "fromStoreSequence".
            scroll.SnapToSequence(false);
            EngineHost.Run(0.2f);
            Assert.Equal(-95f, panel.transform.localPosition.x, 2);
            EngineHost.Run(3f);
            Assert.Equal(1, PlayerPrefs.GetInt("fromStoreSequence"));
        }
    }
}

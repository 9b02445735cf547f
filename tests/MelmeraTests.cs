using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melmera;
using Melmera.Game;
using Melmera.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MelmeraTests : TestWorld
    {
        /// <summary>
        /// Writes a non-public instance field by name through reflection. GetField does not find a
        /// private field declared only in a base class, and it returns null for a missing name, so
        /// SetValue then throws NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>Runs frames until the condition holds, for work that waits on the network.</summary>
        static void RunUntil(Func<bool> done)
        {
            // Waits at most ten seconds of wall-clock time, sleeping 5 ms between frames so
            // background HTTP work can finish; if time runs out, the final assertion fails the
            // test.
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done() && DateTime.UtcNow < end) { EngineHost.Frame(); System.Threading.Thread.Sleep(5); }
            Assert.True(done());
        }

        /// <summary>
        /// Starts a sync against the given server and blocks until its callback has fired. RunUntil
        /// has already asserted that the result exists, so reading Value cannot throw.
        /// </summary>
        static bool Sync(TimeServer server)
        {
            bool? result = null;
            DateTimeServerU.Sync(ok => result = ok, server.url);
            RunUntil(() => result.HasValue);
            return result.Value;
        }

        /// <summary>
        /// Puts a GameTimerManager on a new object, activates it and runs one frame before
        /// returning it.
        /// </summary>
        GameTimerManager Manager()
        {
            GameObject go = Obj("Timers");
            GameTimerManager manager = Add<GameTimerManager>(go);
            On(go);
            EngineHost.Frame();
            return manager;
        }

        [Fact]
        public void Job_TimerDropsAndRefillsOnTheServerClockAndSaves()
        {
            using (TimeServer server = new TimeServer())
            {
                Assert.True(Sync(server));
                GameTimerManager manager = Manager();
                List<string> ticks = new List<string>();
                manager.onTimerUpdate += id => ticks.Add(id);
                // The energy timer earns one unit per minute up to 5 and, with AUTO_SAVE, writes
                // energy_value each time its value changes, as the next asserts check.
                manager.CreateTimer("energy", TimeSpan.FromMinutes(1), 5, GameTimerOptions.AUTO_SAVE);
                GameTimer energy = manager["energy"];
                Assert.Same(manager.gameObject, energy.gameObject);
                Assert.Equal(5, energy.value);

                energy.Add(-3);
                Assert.Equal(2, energy.value);
                Assert.Equal(2, PlayerPrefs.GetInt("energy_value"));
                // One second of frames fires the update event but earns no unit, since the clock
                // has moved only a second.
                EngineHost.Run(1f);
                Assert.Contains("energy", ticks);
                Assert.Equal(2, energy.value);

                // About 131 s after the drop covers two full minutes, so two units return (2 → 4),
                // and the third minute is about 11 s in, which leaves 40 to 50 s remaining.
                server.date = DateTimeServerU.UtcNow.AddSeconds(130);
                Assert.True(Sync(server));
                EngineHost.Run(1f);
                Assert.Equal(4, energy.value);
                Assert.InRange(energy.remainingSpan.TotalSeconds, 40, 50);
                Assert.InRange(energy.normalizedRemainingSpan, 40 / 60f, 50 / 60f);
                // Another 200 s would be worth three more units, but the value stops at its
                // maximum of 5.
                server.date = DateTimeServerU.UtcNow.AddSeconds(200);
                Assert.True(Sync(server));
                EngineHost.Run(1f);
                Assert.Equal(5, energy.value);
                Assert.Equal(5, PlayerPrefs.GetInt("energy_value"));
            }
        }

        [Fact]
        public void TimerOptionsActAsWritten()
        {
            using (TimeServer server = new TimeServer())
            {
                GameTimerManager manager = Manager();
                // With FORCE_MAX, 5 - 1 + 4 would be 8, yet the value stays at 5.
                manager.CreateTimer("capped", TimeSpan.FromMinutes(1), 5, GameTimerOptions.FORCE_MAX);
                manager.CreateTimer("online", TimeSpan.FromMinutes(1), 5, GameTimerOptions.ONLY_ONLINE);
                manager["capped"].Add(-1);
                manager["capped"].Add(4);
                Assert.Equal(5, manager["capped"].value);
                // The online-only timer has saved nothing yet, so the read falls back to 0.
                manager["online"].Add(-2);
                Assert.Equal(0, PlayerPrefs.GetInt("online_value", 0));

                bool? ok = null;
                // A sync against an address that does not answer leaves DateTimeServerU unsynced,
                // and the online-only timer holds at 3 (5 - 2) while unsynced.
                DateTimeServerU.Sync(r => ok = r, TimeServer.DeadUrl());
                RunUntil(() => ok.HasValue);
                Assert.False(DateTimeServerU.synced);
                EngineHost.Run(1f);
                Assert.Equal(3, manager["online"].value);

                server.date = DateTimeServerU.UtcNow.AddSeconds(130);
                Assert.True(Sync(server));
                EngineHost.Run(1f);
                Assert.Equal(5, manager["online"].value);
                manager.SaveDataAll();
                Assert.Equal(5, PlayerPrefs.GetInt("online_value"));

                // With NONE the test expects 5 + 3 - 6 = 2, so the 150 s that passed before the
                // drop add no units.
                manager.CreateTimer("over", TimeSpan.FromMinutes(1), 5, GameTimerOptions.NONE);
                manager["over"].Add(3);
                server.date = DateTimeServerU.UtcNow.AddSeconds(150);
                Assert.True(Sync(server));
                manager["over"].Add(-6);
                EngineHost.Run(1f);
                Assert.Equal(2, manager["over"].value);
            }
        }

        [Fact]
        public void TimersLoadTheirSavedValueAndGetTimerReEnables()
        {
            GameTimerManager manager = Manager();
            manager.CreateTimer("lives", TimeSpan.FromHours(1), 3);
            manager["lives"].Add(-2);
            manager.SaveDataAll();
            // DisableTimer turns the component off; GetTimer turns it back on, and gives null for
            // an id that was never created.
            manager.DisableTimer("lives");
            Assert.False(manager.gameObject.GetComponent<GameTimer>().enabled);
            Assert.True(manager.GetTimer("lives").enabled);
            Assert.Null(manager.GetTimer("none"));

            // Resets the engine but keeps PlayerPrefs, as a restart would. The recreated "lives"
            // timer loads the saved 1 (3 - 2), and creating it again does not add a second
            // component.
            EngineHost.Reset(keepPlayerPrefs: true);
            manager = Manager();
            manager.CreateTimer("lives", TimeSpan.FromHours(1), 3);
            Assert.Equal(1, manager["lives"].value);
            manager.CreateTimer("lives", TimeSpan.FromHours(1), 3);
            Assert.Single(manager.GetComponents<GameTimer>());
        }

        /// <summary>
        /// Records, in order, which registered scene builders have run.
        /// </summary>
        List<string> built = new List<string>();

        void RegisterScenes()
        {
            EngineHost.RegisterScene("Menu", () => built.Add("Menu"));
            EngineHost.RegisterScene("Game", () => built.Add("Game"));
            // Building the loader scene creates the object that carries both the transition and
            // the loader.
            EngineHost.RegisterScene("SceneLoader", () =>
            {
                GameObject loader = new GameObject("Loader");
                loader.AddComponent<SceneLoaderTransition>();
                loader.AddComponent<SceneLoader>();
            });
            // Starting in Menu makes "Menu" the first entry in built.
            SceneManager.LoadScene("Menu");
        }

        [Fact]
        public void Job_SceneLoaderLoadsTheTargetThroughItsScene()
        {
            RegisterScenes();
            // This object belongs to the Menu scene, so the switch to Game must destroy it.
            GameObject menuObject = new GameObject("menuObject");
            SceneLoader.LoadScene("Game");
            // This second request comes while a load is already running. Since built ends as only
            // Menu and Game, it must be dropped.
            SceneLoader.LoadScene("Menu");
            Assert.True(SceneLoader.loading);
            EngineHost.Frame();
            EngineHost.Frame();
            // The handler is attached only after two frames have passed, when SceneLoader.instance
            // is expected to exist.
            List<float> progress = new List<float>();
            SceneLoader.instance.onUpdateLoader += p => progress.Add(p);
            RunUntil(() => !SceneLoader.loading);

            Assert.Equal(new[] { "Menu", "Game" }, built);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // A destroyed engine object compares equal to null, so this shows the Menu object was
            // destroyed.
            Assert.True(menuObject == null);
            Assert.False(SceneManager.GetSceneByName("SceneLoader").IsValid());
            Assert.True(progress.Count > 3);
            // Progress values must never fall and must end at exactly 1.
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(1f, progress.Last());

            SceneLoader.LoadScene("SceneLoader");
            Assert.False(SceneLoader.loading);
        }

        [Fact]
        public void SceneLoaderLoadsByIndexWithATransition()
        {
            RegisterScenes();
            List<float> cover = new List<float>();
            // Index 1 is expected to open "Game", as the assertion below shows; index 7 further
            // down has no scene, and loading stays false.
            SceneLoader.LoadScene(1, typeof(SceneLoaderTransition));
            EngineHost.Frame();
            EngineHost.Frame();
            SceneLoaderTransition transition = UnityEngine.Object.FindObjectOfType<SceneLoaderTransition>();
            // Samples the transition's own progress on each loader update; a maximum of 1 shows
            // that the cover fully closed before the transition object was destroyed.
            SceneLoader.instance.onUpdateLoader += p => cover.Add(transition.progress);
            RunUntil(() => !SceneLoader.loading);

            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, cover.Max());
            Assert.True(transition == null);
            SceneLoader.LoadScene(7);
            Assert.False(SceneLoader.loading);
        }

        [Fact]
        public void Job_OrientationManagerReportsTheStartAndDetectedChanges()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            OrientationManager.enabled = true;
            List<DeviceOrientation> seen = new List<DeviceOrientation>();
            // Enabling the manager reports the starting orientation once, on the first frame:
            // LandscapeLeft, matching the screen.
            OrientationManager.instance.onOrientationChange += o => seen.Add(o);
            EngineHost.Frame();
            Assert.Equal(new[] { DeviceOrientation.LandscapeLeft }, seen);

            // Under the default setup a switch to Portrait goes unreported, while LandscapeRight
            // is reported.
            Input.deviceOrientation = DeviceOrientation.Portrait;
            EngineHost.Run(0.5f);
            Input.deviceOrientation = DeviceOrientation.LandscapeRight;
            EngineHost.Run(0.5f);
            Assert.Equal(new[] { DeviceOrientation.LandscapeLeft, DeviceOrientation.LandscapeRight }, seen);

            // After this setup, FaceUp and Portrait are both reported.
            OrientationManager.instance.Setup(true, false, true);
            Input.deviceOrientation = DeviceOrientation.FaceUp;
            EngineHost.Run(0.5f);
            Input.deviceOrientation = DeviceOrientation.Portrait;
            EngineHost.Run(0.5f);
            Assert.Equal(new[] { DeviceOrientation.FaceUp, DeviceOrientation.Portrait }, seen.Skip(2));

            // Once disabled, the manager reports nothing more, so FaceDown leaves the count at 4.
            OrientationManager.enabled = false;
            Assert.False(OrientationManager.enabled);
            Input.deviceOrientation = DeviceOrientation.FaceDown;
            EngineHost.Run(0.5f);
            Assert.Equal(4, seen.Count);
        }

        [Fact]
        public void Job_PixelPerfectCameraAndTiledBackgroundFollowTheScreen()
        {
            GameObject camGO = Obj("Camera");
            Add<Camera>(camGO, c => c.orthographic = true);
            PixelPerfectCamera2D ppc = Add<PixelPerfectCamera2D>(camGO);
            GameObject bg = Obj("Background");
            Add<MeshRenderer>(bg);
            TiledBg2D tiles = Add<TiledBg2D>(bg, t => t.scaleHor = true);
            On(camGO, bg);
            EngineHost.Frame();

            Assert.Equal(4.5f, ppc.scale);
            Assert.Equal(80f, camGO.GetComponent<Camera>().orthographicSize);
            Assert.Equal(new Vector3(9 * 32, 32, 1), bg.transform.localScale);
            Assert.Equal(new Vector2(9, 1), bg.GetComponent<Renderer>().sharedMaterial.mainTextureScale);

            ppc.basedOn = PixelPerfectCamera2D.BasedOn.width;
            ppc.Resize();
            // Based on width the scale is 1280 / 240 ≈ 5.333, so the size is 720 / (2 × 5.333) =
            // 67.5.
            Assert.Equal(1280f / 240f, ppc.scale, 4);
            Assert.Equal(67.5f, camGO.GetComponent<Camera>().orthographicSize, 3);
        }

        [Fact]
        public void Job_FollowCamerasTrailTheirTarget()
        {
            GameObject target = Obj("Target");
            target.transform.position = new Vector3(0, 0, 10);
            GameObject camGO = Obj("Camera");
            SmoothFollow follow = Add<SmoothFollow>(camGO);
            On(target, camGO);
            EngineHost.Frame();
            // With no target the follower is disabled; assigning a target switches it on.
            Assert.False(follow.enabled);

            follow.target = target.transform;
            Assert.True(follow.enabled);
            EngineHost.Run(5f);
            // After five seconds the camera rests at the target plus (0, 8, -4) and faces along
            // (0, -8, 4), that is, toward the target.
            Assert.True((camGO.transform.position - new Vector3(0, 8, 6)).magnitude < 0.01f);
            Assert.True((camGO.transform.forward - (new Vector3(0, -8, 4)).normalized).magnitude < 0.01f);

            GameObject cam2D = Obj("Camera2D");
            Add<Camera>(cam2D, c => { c.orthographic = true; c.orthographicSize = 2; });
            GameObject limit = Obj("Limit");
            BoxCollider2D box = Add<BoxCollider2D>(limit, b => b.size = new Vector2(20, 10));
            // The camera and limit box go into private fields by reflection, since the component
            // does not expose them here.
            SmoothFollow2D follow2D = Add<SmoothFollow2D>(cam2D, f => { Set(f, "m_camera", cam2D.GetComponent<Camera>()); Set(f, "m_cameraLimit", box); });
            cam2D.transform.position = new Vector3(0, 0, -10);
            On(limit, cam2D);
            follow2D.target = target.transform;
            target.transform.position = new Vector3(0.5f, 0.5f, 0);
            // A half-unit move of the target leaves the camera where it was.
            EngineHost.Run(1f);
            Assert.Equal(new Vector3(0, 0, -10), cam2D.transform.position);
            target.transform.position = new Vector3(50, 50, 0);
            EngineHost.Run(5f);
            // The camera is held inside the 20×10 box: x = 10 - 2 × 1280/720 ≈ 6.444, half the box
            // width less the view's half-width, and y = 5 - 2 = 3.
            Assert.Equal(10 - 2 * 1280f / 720f, cam2D.transform.position.x, 3);
            Assert.Equal(3f, cam2D.transform.position.y, 3);
            Assert.Equal(-10f, cam2D.transform.position.z);
        }

        [Fact]
        public void Job_WayPointsGiveAnEndlessPathAndTheFollowerWalksIt()
        {
            GameObject path = Obj("Path");
            // Four points on the x axis at 0, 1, 2 and 3.
            Transform[] points = Enumerable.Range(0, 4).Select(i => { GameObject p = Obj("p" + i, null, path); p.transform.position = new Vector3(i, 0, 0); return p.transform; }).ToArray();
            YWayPointDefiner definer = Add<YWayPointDefiner>(path, d => d.wayPoints = points);
            On(path);
            IEnumerator<Transform> pingPong = definer.GetPathEnumerator();
            // PingPong turns back at each end (0,1,2,3,2,1,0,1). ClosedWay, started at index 2,
            // wraps from the last point to the first (2,3,0,1).
            Assert.Equal(new[] { 0, 1, 2, 3, 2, 1, 0, 1 }, Enumerable.Range(0, 8).Select(i => { pingPong.MoveNext(); return Array.IndexOf(points, pingPong.Current); }));
            definer.type = YWayPointDefiner.Type.ClosedWay;
            IEnumerator<Transform> closed = definer.GetPathEnumerator(2);
            Assert.Equal(new[] { 2, 3, 0, 1 }, Enumerable.Range(0, 4).Select(i => { closed.MoveNext(); return Array.IndexOf(points, closed.Current); }));
            definer.type = YWayPointDefiner.Type.PingPong;

            foreach (YWayPointFollow.FollowType type in Enum.GetValues(typeof(YWayPointFollow.FollowType)))
            {
                GameObject walker = Obj("Walker" + type);
                // Lerp walkers get speed 5 and the others get speed 2.
                Add<YWayPointFollow>(walker, f => { Set(f, "m_wayPointDefiner", definer); Set(f, "m_type", type); Set(f, "m_speed", type == YWayPointFollow.FollowType.Lerp ? 5f : 2f); });
                On(walker);
                Assert.Equal(Vector3.zero, walker.transform.position);
                EngineHost.Run(1.2f);
                // A walker moving steadily at speed 2 covers 2.4 units in 1.2 s (x = 2.4) and 8.4
                // units by 4.2 s, which on 0→3→0→ is again x = 2.4. All types must land in the
                // same band.
                Assert.InRange(walker.transform.position.x, 2.2f, 2.8f);
                EngineHost.Run(3f);
                Assert.InRange(walker.transform.position.x, 2.2f, 2.8f);
                // Deactivated so this walker stops moving before the next type is tested.
                walker.SetActive(false);
            }
        }

        [Fact]
        public void Job_ServerTimeComesFromTheFirstAddressThatAnswers()
        {
            using (TimeServer server = new TimeServer())
            {
                server.date = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                ServerTimeResponse? response = null;
                // The first address does not answer, so the time must come from the second.
                TimeU.GetServerTime(r => response = r, TimeServer.DeadUrl(), server.url);
                RunUntil(() => response.HasValue);
                Assert.True(response.Value.success);
                Assert.Equal(server.date, response.Value.date.ToUniversalTime());
                EngineHost.Frame();
                // The temporary coroutine object used for the request must be gone one frame after
                // the answer.
                Assert.Null(GameObject.Find("_Coroutine_getServerTime"));
            }
        }

        /// <summary>
        /// Counts how often OnInstantiated runs, to show that two reads of the instance create it
        /// only once.
        /// </summary>
        class Lazy : StaticInstance<Lazy>
        {
            public static int created;
            public static Lazy Get() { return instance; }
            protected override void OnInstantiated() { created++; }
        }

        /// <summary>
        /// Marked Hidden; its expected prefix is the bare class name.
        /// </summary>
        [MelmeraClass(GeneralClassType.Hidden)]
        class HiddenThing { }

        [Fact]
        public void Job_SingletonsKeepOneInstanceAndClassesLogWithPrefixes()
        {
            GameTimerManager first = Manager();
            GameObject second = Obj("Timers2");
            Add<GameTimerManager>(second);
            On(second);
            EngineHost.Frame();
            // The second manager's object is destroyed, and the first one stays the instance.
            Assert.True(second == null);
            Assert.Same(first, GameTimerManager.instance);
            Assert.Same(Lazy.Get(), Lazy.Get());
            Assert.Equal(1, Lazy.created);

            // Outside the editor, prefixes carry no color tags; with isEditor set, they do, and
            // the default enclosure is square brackets.
            Assert.Equal("(GameTimer)", typeof(GameTimer).GetClassLogPrefix(EnclosingType.Parentheses));
            Assert.Equal("{GameTimer}", new GameObject("x").AddComponent<GameTimer>().GetObjectClassLogPrefix(EnclosingType.Braces));
            Application.isEditor = true;
            Assert.Equal("[<color=#FFCD22FF>GameTimer</color>]", typeof(GameTimer).GetClassLogPrefix());
            // Reflection names a generic type with a backtick and its arity, hence Singleton`1.
            Assert.Equal("<<color=#A082FFFF>Singleton`1</color>>", typeof(Singleton<GameTimerManager>).GetClassLogPrefix(EnclosingType.AngleBrackets));
            Assert.Equal("HiddenThing", typeof(HiddenThing).GetClassLogPrefix(EnclosingType.None));
        }

        [Fact]
        public void Job_UnscaledParticlesRunWhilePausedAndTheInstallerIsNamed()
        {
            GameObject go = Obj("Particles");
            ParticleSystem ps = Add<ParticleSystem>(go);
            Add<UnscaledTimeParticle>(go);
            On(go);
            EngineHost.Run(0.5f);
            // At normal time scale the particle time stays 0. Once timeScale is 0, it advances by
            // the unscaled 0.5 s.
            Assert.Equal(0f, ps.time);
            Time.timeScale = 0f;
            EngineHost.Run(0.5f);
            Assert.Equal(0.5f, ps.time, 3);

            // Off Android, and on Android with no answer, the name is "Unknown". An answer comes
            // from AndroidJavaObject.Answers, and the editor gives "UnityEditor".
            Assert.Equal("Unknown", Melmera.Native.AndroidNative.GetInstallerPackageName());
            Application.platform = RuntimePlatform.Android;
            Assert.Equal("Unknown", Melmera.Native.AndroidNative.GetInstallerPackageName());
            AndroidJavaObject.Answers["getInstallerPackageName"] = "com.android.vending";
            Assert.Equal("com.android.vending", Melmera.Native.AndroidNative.GetInstallerPackageName());
            // Answers is static, so it is cleared here before the remaining checks.
            AndroidJavaObject.Answers.Clear();
            Application.isEditor = true;
            Assert.Equal("UnityEditor", Melmera.Native.AndroidNative.GetInstallerPackageName());
        }
    }
}

/*
 * Base for host-world tests. Its constructor resets the engine host, the analytics event lists,
 * debug output and time scale, so every test starts empty. Parallel runs are turned off because
 * that state is static and shared. Obj, Add and On build objects the way a scene loads them:
 * inactive roots are wired and then switched on. MakePlayer uses them to build a playable player
 * with its UI. HitRecorder gives tests a target that records the damage messages it receives.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from an empty world and builds its objects as a scene would:
    /// created inactive, wired, then switched on.</summary>
    public abstract class TestWorld
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so this reset runs before each one.
        /// </summary>
        protected TestWorld()
        {
            EngineHost.Reset();
            Melmera.DebugU.enabled = false;
            GameAnalyticsSDK.GameAnalytics.Events.Clear();
            EasyAnalytics.Instance.Events.Clear();
            Time.timeScale = 1f;
        }

        /// <summary>An inactive root, or an active child of parent.</summary>
        protected static GameObject Obj(string name, string tag = null, GameObject parent = null)
        {
            GameObject go = new GameObject(name);
            if (tag != null) go.tag = tag;
            // With false the child keeps its local values, so it sits at the parent's origin.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            else go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Runs setup right after AddComponent; while the root is inactive, fields are set before
        /// the component wakes.
        /// </summary>
        protected static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (setup != null) setup(c);
            return c;
        }

        /// <summary>
        /// Filled by MakePlayer for tests that use the player.
        /// </summary>
        protected GameObject player, lifeBarGO, attackGO, hitFx;
        protected PlayerController pc;
        protected GameObject[] weapons;
        protected UIButtonExtended attackButton;

        /// <summary>The player as the game's scene has it: life bar, attack button, hands with four
        /// weapons (each a melee Weapon) and two armors.</summary>
        protected void MakePlayer()
        {
            // The UI and effect objects are switched on before the player object is created.
            lifeBarGO = Obj("PlayerLifeBar");
            Add<UISlider>(lifeBarGO);
            attackGO = Obj("AttackButton", "AttackButton");
            attackButton = Add<UIButtonExtended>(attackGO);
            GameObject fx = Obj("Enemies_HitEffect");
            Add<ParticleSystem>(Obj("sparks", null, fx));
            GameObject target = Obj("SkillEffectTarget");
            target.transform.position = new Vector3(0, 1.2f, 0);
            On(lifeBarGO, attackGO, fx, target);

            player = Obj("warrior_opt", "Player");
            Add<CharacterController>(player);
            Add<PhotonView>(player);
            Add<SkillController>(player);
            Add<StatController>(player, s =>
            {
                // Damage starts at 12 and armor at 0, each with a maximum of 100.
                s.Stats = new[] { new StatController.StatEntry { Name = StatType.Damage, StartingValue = 12, StartingMaxValue = 100 }, new StatController.StatEntry { Name = StatType.Armor, StartingValue = 0, StartingMaxValue = 100 } };
                s.DefaultStatModifiers = new StatModifier[0];
            });
            Animation anim = Add<Animation>(player);
            // Each of the six clips lasts 0.5 s.
            foreach (string clip in new[] { Globals.ANIM_IDLE, Globals.ANIM_WALK, Globals.ANIM_RUN, Globals.ANIM_ATTACK1, Globals.ANIM_ATTACK2, Globals.ANIM_ATTACK3 })
                anim.AddClip(new AnimationClip { length = 0.5f }, clip);
            GameObject hand = Obj("WeaponHand", null, player);
            // A half-second mono clip: 22050 samples at 44100 Hz.
            Add<AudioSource>(hand, a => a.clip = AudioClip.Create("swing", 22050, 1, 44100, false));
            // Each weapon gets a collider and a Weapon component under the hand.
            weapons = Enumerable.Range(0, 4).Select(i => { GameObject w = Obj("Weapon" + i, null, hand); Add<BoxCollider>(w); Add<Weapon>(w); return w; }).ToArray();
            GameObject[] armors = Enumerable.Range(0, 2).Select(i => Obj("Armor" + i, null, player)).ToArray();
            GameObject shieldHand = Obj("ShieldHand", null, player);
            hitFx = Obj("HitEffect", null, player);
            Add<ParticleEmitter>(hitFx);
            // Wired while the player is still inactive, then switched on and given one frame.
            pc = Add<PlayerController>(player, p => { p.myAnimation = anim; p.weaponHand = hand; p.weapons = weapons; p.armors = armors; p.shieldHand = shieldHand; p.hitEffect = hitFx; });
            On(player);
            EngineHost.Frame();
        }

        /// <summary>
        /// Activates roots in argument order.
        /// </summary>
        protected static void On(params GameObject[] roots) { foreach (GameObject g in roots) g.SetActive(true); }

        /// <summary>
        /// True when any host log line starts with level and contains text.
        /// </summary>
        protected static bool Logged(string level, string text) { return EngineHost.Log.Any(l => l.StartsWith(level) && l.Contains(text)); }
    }

    /// <summary>A target as the host's enemies are: it records the hits its scripts receive.</summary>
    public class HitRecorder : MonoBehaviour
    {
        public readonly System.Collections.Generic.List<DamageInfo> hits = new System.Collections.Generic.List<DamageInfo>();
        public readonly System.Collections.Generic.List<object> messages = new System.Collections.Generic.List<object>();
        /// <summary>
        /// Every argument is kept in messages, and DamageInfo ones also go into hits.
        /// </summary>
        void Hit(object damage) { if (damage is DamageInfo) hits.Add((DamageInfo)damage); messages.Add(damage); }
        /// <summary>
        /// Adds only to hits.
        /// </summary>
        void ApplyDamage(DamageInfo damage) { hits.Add(damage); }
    }
}

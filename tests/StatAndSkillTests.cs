/*
 * Exercises StatController's modifier arithmetic and the Skill family's mana cost, cooldown,
 * movement and hit rules, with each test building a player and advancing simulated time.
 * StatsTests uses a player with Hp starting at 50 of a maximum of 100 and Mana at 10 of 20 with
 * floor clamping; SkillTests uses Mana from the test and Damage at 10 of 100. SkillObject gives
 * every skill five level entries for mana cost, damage and duration, so the expected numbers show
 * which entry a skill level selects. Enemies are HitRecorder dummies with sphere colliders whose
 * recorded hits and messages are the main assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StatsTests : TestWorld
    {
        /// <summary>
        /// Builds one stat entry; the clamp type defaults to RawFloat, meaning the value is not
        /// rounded.
        /// </summary>
        static StatController.StatEntry Entry(StatType name, float start, float max, StatClampType clamp = StatClampType.RawFloat)
        {
            return new StatController.StatEntry { Name = name, StartingValue = start, StartingMaxValue = max, ClampType = clamp };
        }

        /// <summary>
        /// Creates the Hp/Mana player with the given default modifiers and runs one frame so its
        /// start-up code applies them.
        /// </summary>
        StatController Player(params StatModifier[] defaults)
        {
            GameObject go = Obj("warrior_opt", "Player");
            StatController sc = Add<StatController>(go, s => { s.Stats = new[] { Entry(StatType.Hp, 50, 100), Entry(StatType.Mana, 10, 20, StatClampType.Floor) }; s.DefaultStatModifiers = defaults; });
            On(go);
            EngineHost.Frame();
            return sc;
        }

        [Fact]
        public void Job_StartAppliesDefaultsAndModifiersRecalculate()
        {
            // A default additive +10 lasting 5 s lifts Hp from 50 to 60.
            StatModifier timedDefault = new StatModifier(StatType.Hp, StatModifierType.Additive, 10, 5);
            StatController sc = Player(timedDefault);
            Assert.Equal(60, sc.GetStatValue(StatType.Hp));

            // Raising the maximum by 50 to 150 lets +80 show in full: 50 + 10 + 80 = 140; removing
            // the maximum clamps the value back to 100.
            StatModifier max = new StatModifier(StatType.Hp, StatModifierType.AdditiveMaxValue, 50, 0);
            sc.AddModifier(max);
            Assert.Equal(150, sc.GetStatMaxValue(StatType.Hp));
            sc.AddModifier(new StatModifier(StatType.Hp, StatModifierType.Additive, 80, 0));
            Assert.Equal(140, sc.GetStatValue(StatType.Hp));
            sc.RemoveModifier(max);
            Assert.Equal(100, sc.GetStatValue(StatType.Hp));

            // After 6 s the timed default has expired, yet the instance passed in still reports 5
            // s, so the controller does not count down the caller's object; 50 + 80 = 130 is still
            // clamped to 100.
            EngineHost.Run(6f);
            Assert.Equal(5, timedDefault.Duration);
            Assert.Equal(100, sc.GetStatValue(StatType.Hp));
            // Removing a new but equal +80 modifier works, so removal matches modifiers by value,
            // leaving the base 50.
            sc.RemoveModifier(new StatModifier(StatType.Hp, StatModifierType.Additive, 80, 0));
            Assert.Equal(50, sc.GetStatValue(StatType.Hp));
        }

        [Fact]
        public void InstantChangesTheBaseOnceAndPerSecondTicksEachSecond()
        {
            StatController sc = Player();
            // An instant +5 is folded into the starting value once, making it 55, and then
            // dropped, so only the per-second modifier remains.
            sc.AddModifier(new StatModifier(StatType.Hp, StatModifierType.Instant, 5, 0.05f));
            sc.AddModifier(new StatModifier(StatType.Hp, StatModifierType.AdditivePerSecond, 2, 0));
            EngineHost.Frame(0.1f);
            Assert.Equal(55, sc.GetStatStartingValue(StatType.Hp));
            Assert.Single(sc.modifiers);
            // Over about 3 s the per-second +2 adds 6, giving 55 + 6 = 61.
            EngineHost.Run(3.05f, 0.1f);
            Assert.Equal(61, sc.GetStatValue(StatType.Hp));
        }

        [Fact]
        public void ClampTypesAndRangeApplyAfterModifiers()
        {
            StatController sc = Player();
            // Mana clamping runs after modifiers: 10 + 0.7 floors to 10, and 10.7 + 50 is capped
            // at the maximum 20.
            sc.AddModifier(new StatModifier(StatType.Mana, StatModifierType.Additive, 0.7f, 0));
            Assert.Equal(10, sc.GetStatValue(StatType.Mana));
            sc.AddModifier(new StatModifier(StatType.Mana, StatModifierType.Additive, 50, 0));
            Assert.Equal(20, sc.GetStatValue(StatType.Mana));
            // AddStatValue returns the new value: 50 − 20 = 30.
            Assert.Equal(30, sc.AddStatValue(StatType.Hp, -20));
        }

        [Fact]
        public void ModifiersForUnknownStatsAreRefusedWithAnError()
        {
            StatController sc = Player();
            // Armor has no entry, so the modifier is rejected, an error is logged and the stat
            // reads 0.
            sc.AddModifier(new StatModifier(StatType.Armor, StatModifierType.Additive, 3, 0));
            Assert.Empty(sc.modifiers);
            Assert.True(Logged("Error", "doesn't exist"));
            Assert.Equal(0, sc.GetStatValue(StatType.Armor));
        }
    }

    public class SkillTests : TestWorld
    {
        protected StatController stats;

        /// <summary>
        /// Builds the caster without activating it; each test activates it together with its skill
        /// objects.
        /// </summary>
        protected void MakePlayer(float mana)
        {
            player = Obj("warrior_opt", "Player");
            stats = Add<StatController>(player, s =>
            {
                s.Stats = new[] { new StatController.StatEntry { Name = StatType.Mana, StartingValue = mana, StartingMaxValue = 100 }, new StatController.StatEntry { Name = StatType.Damage, StartingValue = 10, StartingMaxValue = 100 } };
                s.DefaultStatModifiers = new StatModifier[0];
            });
            Add<SkillController>(player);
            Add<CharacterController>(player);
        }

        protected static T SkillObject<T>(string name, System.Action<T> setup) where T : Skill
        {
            GameObject go = Obj(name);
            Add<SphereCollider>(go, c => c.isTrigger = true);
            // The setup callback runs after the defaults, so a test can override any of the level
            // arrays.
            return Add<T>(go, s => { s.manaCost = new float[] { 10, 12, 14, 16, 18 }; s.skillDamage = new float[] { 25, 30, 35, 40, 45 }; s.skillDuration = new float[] { 1, 1, 1, 1, 1 }; setup(s); });
        }

        /// <summary>
        /// Creates an active dummy target at a position; tag selects whether skills treat it as an
        /// enemy.
        /// </summary>
        protected static HitRecorder Enemy(string name, Vector3 at, string tag = "Enemy")
        {
            GameObject go = Obj(name, tag);
            go.transform.position = at;
            Add<SphereCollider>(go);
            HitRecorder r = Add<HitRecorder>(go);
            On(go);
            return r;
        }

        [Fact]
        public void Job_ProjectileChargesManaFliesAndHitsTheFirstEnemy()
        {
            MakePlayer(50);
            SkillProjectile fireball = SkillObject<SkillProjectile>("Fireball", s => { s.usesMana = true; s.maxDistance = 8; s.preWaitTime = 0.2f; s.skillLevel = 2; });
            HitRecorder enemy = Enemy("Skeleton", new Vector3(0, 0, 4));
            On(player, fireball.gameObject);
            EngineHost.Frame();

            // skillLevel 2 selects the second entries: mana 50 − 12 = 38 and later 30 damage, and
            // the skill stays on cooldown while the projectile is out.
            Assert.True(fireball.DoSkill(player, Vector3.zero, Quaternion.identity, Vector3.forward));
            Assert.Equal(38, stats.GetStatValue(StatType.Mana));
            Assert.False(fireball.IsReady(stats, false));
            EngineHost.Run(0.1f);
            // Before the 0.2 s pre-wait ends the projectile is at z = 1, and afterwards it moves
            // on past z = 1.5.
            Assert.Equal(1f, fireball.transform.position.z, 3);

            EngineHost.Run(0.3f);
            Assert.True(fireball.transform.position.z > 1.5f);
            // The caster's own controller is ignored and repeated contact with one enemy counts
            // once.
            fireball.SendMessage("OnTriggerEnter", player.GetComponent<CharacterController>());
            fireball.SendMessage("OnTriggerEnter", enemy.GetComponent<Collider>());
            fireball.SendMessage("OnTriggerEnter", enemy.GetComponent<Collider>());
            Assert.Single(enemy.hits);
            Assert.Equal(30, enemy.hits[0].damage);
            // Once the hit has resolved, the skill is ready again.
            EngineHost.Run(0.1f);
            Assert.True(fireball.IsReady(stats, false));
        }

        [Fact]
        public void ProjectileIsRefusedWithoutManaAndStopsAtMaxDistance()
        {
            MakePlayer(5);
            SkillProjectile fireball = SkillObject<SkillProjectile>("Fireball", s => { s.usesMana = true; s.maxDistance = 2; });
            On(player, fireball.gameObject);
            EngineHost.Frame();
            // Five mana is below the level-1 cost of 10, so the cast is refused and no mana is
            // taken.
            Assert.False(fireball.DoSkill(player, Vector3.zero, Quaternion.identity));
            Assert.Equal(5, stats.GetStatValue(StatType.Mana));

            fireball.usesMana = false;
            Assert.True(fireball.DoSkill(player, Vector3.zero, Quaternion.identity));
            // With mana use off, the projectile stops at the 2-unit maximum distance and disables
            // its collider.
            EngineHost.Run(1f);
            Assert.Equal(2f, fireball.transform.position.z, 1);
            Assert.False(fireball.GetComponent<Collider>().enabled);
        }

        [Fact]
        public void ProjectileWithAreaDamageCastsItsAuxSkillOnHit()
        {
            MakePlayer(50);
            SkillProjectile fireball = SkillObject<SkillProjectile>("Fireball", s => { s.maxDistance = 10; s.causesAreaDamageOnHit = true; });
            SkillFireballAux area = SkillObject<SkillFireballAux>("FireballArea", s => s.parentSkill = fireball);
            fireball.hitAuxSkill = area;
            HitRecorder wall = Enemy("Wall", new Vector3(0, 0, 3), "Untagged");
            HitRecorder enemy = Enemy("Skeleton", new Vector3(1, 0, 3));
            On(player, fireball.gameObject, area.gameObject);
            EngineHost.Frame();
            fireball.DoSkill(player, Vector3.zero, Quaternion.identity);
            EngineHost.Run(0.3f);

            // An untagged wall takes no direct hit, but the area skill is moved to the impact
            // point.
            fireball.SendMessage("OnTriggerEnter", wall.GetComponent<Collider>());
            Assert.Empty(wall.hits);
            Vector3 hitAt = area.transform.position;
            Assert.Equal(fireball.transform.position, hitAt);
            EngineHost.Frame();
            // The area skill, at default level 1, damages only the tagged enemy for 25 and uses
            // the impact point as its force point.
            area.SendMessage("OnTriggerEnter", wall.GetComponent<Collider>());
            area.SendMessage("OnTriggerEnter", enemy.GetComponent<Collider>());
            Assert.Empty(wall.hits);
            Assert.Equal(25, enemy.hits.Single().damage);
            Assert.Equal(hitAt, enemy.hits[0].forcePoint);
        }

        [Fact]
        public void Job_DashMovesTheCasterHitsAndShakesTheCamera()
        {
            MakePlayer(50);
            GameObject cam = Obj("_Main Camera", "MainCamera");
            Add<CameraShake>(cam);
            SkillDash dash = SkillObject<SkillDash>("Dash", s => { s.runSpeed = 10; s.maxDistance = 5; });
            HitRecorder enemy = Enemy("Skeleton", new Vector3(0, 0, 2));
            On(player, cam, dash.gameObject);
            EngineHost.Frame();

            // While dashing, collisions between the Player and Enemy layers are ignored and the
            // skill is not ready; a contact deals the level-1 25 damage.
            dash.DoSkill(player, Vector3.zero, Quaternion.identity);
            EngineHost.Run(0.2f, 0.1f);
            int playerLayer = LayerMask.NameToLayer("Player"), enemyLayer = LayerMask.NameToLayer("Enemy");
            Assert.True(Physics.GetIgnoreLayerCollision(playerLayer, enemyLayer));
            Assert.False(dash.IsReady(stats, false));
            dash.SendMessage("OnTriggerEnter", enemy.GetComponent<Collider>());
            Assert.Equal(25, enemy.hits.Single().damage);

            // After the dash the caster is at z = 4, layer collisions are restored, the skill is
            // ready and the camera is still shaking; 0.6 s later the camera is back at its rest
            // position.
            EngineHost.Run(0.4f, 0.1f);
            Assert.Equal(4f, player.transform.position.z, 3);
            Assert.False(Physics.GetIgnoreLayerCollision(playerLayer, enemyLayer));
            Assert.True(dash.IsReady(stats, false));
            Assert.NotEqual(Vector3.zero, cam.transform.localPosition);
            EngineHost.Run(0.6f, 0.1f);
            Assert.Equal(Vector3.zero, cam.transform.localPosition);
        }

        [Fact]
        public void Job_HitAllStrikesTheBossThenEachLiveEnemyOnePerInterval()
        {
            MakePlayer(50);
            SkillHitAll hitAll = SkillObject<SkillHitAll>("HitAll", s => { s.intervalBetweenHits = 0.5f; s.usesMana = true; });
            HitRecorder boss = Enemy("Boss", new Vector3(5, 0, 0));
            HitRecorder a = Enemy("A", new Vector3(1, 0, 0)), dead = Enemy("Dead", new Vector3(2, 0, 0)), b = Enemy("B", new Vector3(3, 0, 0));
            dead.gameObject.SetActive(false);
            On(player, hitAll.gameObject);
            // The enemy list holds a live enemy, an inactive one, a null entry and another live
            // one; the boss arrives separately.
            player.SendMessage("EnemiesReceiver", new[] { a.gameObject, dead.gameObject, null, b.gameObject });
            player.SendMessage("BossReceiver", boss.gameObject);
            EngineHost.Frame();

            // Cast costs 10 mana; the boss is hit first, then one live enemy per 0.5 s interval,
            // skipping the inactive and null entries, and the skill becomes ready only after the
            // last hit.
            Assert.True(hitAll.DoSkill(player, Vector3.zero, Quaternion.identity));
            Assert.Equal(40, stats.GetStatValue(StatType.Mana));
            EngineHost.Run(0.6f);
            Assert.Single(boss.hits);
            Assert.Empty(a.hits);
            Assert.False(hitAll.IsReady(stats, false));
            EngineHost.Run(0.5f);
            Assert.Single(a.hits);
            Assert.Empty(b.hits);
            EngineHost.Run(0.5f);
            Assert.Single(b.hits);
            Assert.Empty(dead.hits);
            EngineHost.Run(0.6f);
            Assert.True(hitAll.IsReady(stats, false));
        }

        [Fact]
        public void Job_SelfBuffAddsCasterBuffsForItsDuration()
        {
            MakePlayer(50);
            StatModifierByLevel buff = new StatModifierByLevel { StatName = StatType.Damage, ModifierType = StatModifierType.Additive, Amount = new float[] { 5, 7, 9, 11, 13 } };
            SkillSelfBuff rage = SkillObject<SkillSelfBuff>("Rage", s => { s.casterBuffs = new[] { buff }; s.skillLevel = 2; s.skillDuration = new float[] { 2, 2, 2, 2, 2 }; });
            On(player, rage.gameObject);
            EngineHost.Frame();

            // Level 2 selects the +7 buff: Damage 10 + 7 = 17 for the 2 s duration, then back to
            // 10 and ready.
            rage.DoSkill(player, Vector3.zero, Quaternion.identity);
            EngineHost.Frame();
            Assert.Equal(17, stats.GetStatValue(StatType.Damage));
            Assert.False(rage.IsReady(stats, false));
            EngineHost.Run(2.1f);
            Assert.Equal(10, stats.GetStatValue(StatType.Damage));
            Assert.True(rage.IsReady(stats, false));
        }

        [Fact]
        public void SelfBuffOnHitAddsOneSetPerReportedHit()
        {
            MakePlayer(50);
            StatModifierByLevel buff = new StatModifierByLevel { StatName = StatType.Damage, ModifierType = StatModifierType.Additive, Amount = new float[] { 1, 1, 1, 1, 1 } };
            SkillSelfBuff onHit = SkillObject<SkillSelfBuff>("OnHit", s => { s.casterBuffs = new[] { buff }; s.applyOnHit = true; s.skillDuration = new float[] { 3, 3, 3, 3, 3 }; });
            On(player, onHit.gameObject);
            EngineHost.Frame();
            // With applyOnHit set, casting alone adds nothing; each reported enemy hit adds one +1
            // set, so two hits give 10 + 2 = 12.
            onHit.DoSkill(player, Vector3.zero, Quaternion.identity);
            EngineHost.Run(0.1f);
            Assert.Equal(10, stats.GetStatValue(StatType.Damage));

            player.SendMessage("EnemyHasBeenHit");
            player.SendMessage("EnemyHasBeenHit");
            EngineHost.Run(0.2f);
            Assert.Equal(12, stats.GetStatValue(StatType.Damage));
        }
    }
}

/*
 * Covers the melee player controller, its weapons and the projectile arrow through the world
 * helpers: each test builds a player or arrow, sends the same Unity messages the game would
 * (OnPress, OnTriggerEnter, ChangeWeapon, Revive), advances simulated time and checks state,
 * animation, life and the hits recorded on dummy enemies. PlayerTests relies on MakePlayer to fill
 * the shared player, pc, weapons, attackGO, lifeBarGO and hitFx fields before any step uses them.
 * ArrowTests builds its own arrow with every effect object it switches between, plus the target it
 * flies toward and the Globals object.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : TestWorld
    {
        /// <summary>
        /// Moves the player sideways by speed × 0.02 per frame for three frames, so speed 5 gives
        /// 0.1 units and speed 15 gives 0.3 units per frame, which the controller must classify as
        /// walking and running.
        /// </summary>
        void Walk(float speed)
        {
            for (int i = 0; i < 3; i++)
            {
                player.GetComponent<CharacterController>().Move(new Vector3(speed * 0.02f, 0, 0));
                EngineHost.Frame();
            }
        }

        [Fact]
        public void Job_PlayerEquipsMovesAttacksAndTakesDamage()
        {
            MakePlayer();
            // Weapon 3 starts active and is saved under the weapon PlayerPrefs key; equipping
            // index 1 switches the active object, the saved index and pc.activeWeapon together.
            Assert.Equal(new[] { false, false, false, true }, weapons.Select(w => w.activeSelf));
            Assert.Equal(3, PlayerPrefs.GetInt(Profile.PLAYERPREF_WEAPON));

            player.SendMessage("ChangeWeapon", new ItemInfo { itemIndex = 1 });
            Assert.Equal(new[] { false, true, false, false }, weapons.Select(w => w.activeSelf));
            Assert.Equal(1, PlayerPrefs.GetInt(Profile.PLAYERPREF_WEAPON));
            Assert.Same(weapons[1].GetComponent<Weapon>(), pc.activeWeapon);

            Walk(5f);
            Assert.Equal(STATE.WALK, pc.state);
            Walk(15f);
            Assert.Equal(STATE.RUN, pc.state);
            // 0.1 s without movement returns the controller to idle.
            EngineHost.Run(0.1f);
            Assert.Equal(STATE.IDLE, pc.state);

            // A press followed by a frame and a release starts a single attack using the first
            // attack animation.
            attackGO.SendMessage("OnPress", true);
            EngineHost.Frame();
            attackGO.SendMessage("OnPress", false);
            Assert.Equal(STATE.ATTACK, pc.state);
            Assert.True(pc.myAnimation.IsPlaying(Globals.ANIM_ATTACK1));
            EngineHost.Run(0.15f);
            // A second attack press at 0.15 s does not keep the player attacking past another 0.15
            // s.
            pc.AttackButton();
            EngineHost.Run(0.15f);
            Assert.NotEqual(STATE.ATTACK, pc.state);

            // The RPC path applies damage like a direct call: 100 − 30 = 70 life and the life bar
            // at 70 / 100 = 0.7.
            player.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, 30f, false);
            Assert.Equal(70, pc.pseudoLife);
            Assert.Equal(0.7f, lifeBarGO.GetComponent<UISlider>().sliderValue, 3);
        }

        [Fact]
        public void HeldAttackButtonChainsAComboOfThreeSwings()
        {
            MakePlayer();
            // Holding the button chains the swings: the second animation plays by about 0.3 s and
            // the third after a further 0.25 s, and after release and 0.6 s the player is idle.
            attackGO.SendMessage("OnPress", true);
            EngineHost.Frame();
            EngineHost.Run(0.3f);
            Assert.True(pc.myAnimation.IsPlaying(Globals.ANIM_ATTACK2));
            EngineHost.Run(0.25f);
            Assert.True(pc.myAnimation.IsPlaying(Globals.ANIM_ATTACK3));
            attackGO.SendMessage("OnPress", false);
            EngineHost.Run(0.6f);
            Assert.Equal(STATE.IDLE, pc.state);
        }

        [Fact]
        public void DamageCostsAtLeastTheMinimumAndOnlyTheOwnerMovesTheLifeBar()
        {
            MakePlayer();
            // Damage below the minimum is raised to it: 0.05 and even −10 each cost 0.2, giving
            // 99.8 and then 99.6.
            pc.TakeDamage(0.05f, false);
            Assert.Equal(99.8f, pc.pseudoLife, 3);
            pc.TakeDamage(-10f, false);
            Assert.Equal(99.6f, pc.pseudoLife, 3);

            // Once the view is owned by another player, damage still lowers life to 99.6 − 50 =
            // 49.6, but the life bar keeps its last value 0.996.
            player.GetComponent<PhotonView>().owner = new PhotonPlayer(false, 2);
            pc.TakeDamage(50f, false);
            Assert.Equal(49.6f, pc.pseudoLife, 3);
            Assert.Equal(0.996f, lifeBarGO.GetComponent<UISlider>().sliderValue, 3);

            // While in the HIT state the player takes no damage.
            pc.state = STATE.HIT;
            pc.TakeDamage(10f, false);
            Assert.Equal(49.6f, pc.pseudoLife, 3);
        }

        [Fact]
        public void StoreMessagesChangeArmorAndReviveChargesTheCost()
        {
            MakePlayer();
            // RequireReceiver makes Unity log an error if no component handles ChangeArmor, so no
            // such error proves the message was received; armor 1 becomes the only active armor.
            player.SendMessage("ChangeArmor", 1, SendMessageOptions.RequireReceiver);
            Assert.Equal(new[] { false, true }, pc.armors.Select(a => a.activeSelf));
            Assert.False(Logged("Error", "ChangeArmor"));

            pc.pseudoLife = 10;
            pc.state = STATE.DEAD;
            // Revive costs 100 gold: with 0 gold the player stays dead; after adding 150 it
            // revives to full life and 150 − 100 = 50 gold remains.
            player.SendMessage("Revive", new ItemCost(100, ItemCost.CURRENCY_TYPE.GOLD));
            Assert.Equal(STATE.DEAD, pc.state);
            Profile.AddGold(150);
            player.SendMessage("Revive", new ItemCost(100, ItemCost.CURRENCY_TYPE.GOLD));
            Assert.Equal(STATE.IDLE, pc.state);
            Assert.Equal(100, pc.pseudoLife);
            Assert.Equal(50, Profile.gold);
        }

        [Fact]
        public void Job_WeaponHitsEachEnemyOnceWhileAttacking()
        {
            MakePlayer();
            Weapon weapon = pc.activeWeapon;
            GameObject enemyGO = Obj("Skeleton", "Enemy");
            enemyGO.transform.position = new Vector3(2, 0, 3);
            HitRecorder enemy = Add<HitRecorder>(enemyGO);
            Add<BoxCollider>(enemyGO);
            On(enemyGO);
            Collider contact = enemyGO.GetComponent<Collider>();

            // A contact outside an attack does nothing.
            weapon.SendMessage("OnTriggerEnter", contact);
            Assert.Empty(enemy.hits);

            pc.AttackButton();
            // Two contacts during one attack register one 12-damage melee hit, with the hit effect
            // placed 1.2 units above the enemy and the skill controller counting one enemy hit.
            weapon.SendMessage("OnTriggerEnter", contact);
            weapon.SendMessage("OnTriggerEnter", contact);
            Assert.Equal(12, enemy.hits.Single().damage);
            Assert.Equal(DamageInfo.ATTACK_TYPE.MELEE, enemy.hits[0].attackType);
            Assert.Equal(new Vector3(2, 1.2f, 3), GameObject.Find("Enemies_HitEffect").transform.position);
            Assert.True(GameObject.Find("Enemies_HitEffect").GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.Equal(1, player.GetComponent<SkillController>().enemiesHit);

            // After 0.3 s a new attack may hit the same enemy again, giving a second recorded hit.
            EngineHost.Run(0.3f);
            pc.AttackButton();
            weapon.SendMessage("OnTriggerEnter", contact);
            Assert.Equal(2, enemy.hits.Count);
        }

        [Fact]
        public void Job_SwordHitsWhenItsSoundIsNotPlaying()
        {
            MakePlayer();
            SwordCollision sword = Add<SwordCollision>(Obj("Sword", null, pc.weaponHand));
            GameObject enemyGO = Obj("Skeleton", "Enemy");
            HitRecorder enemy = Add<HitRecorder>(enemyGO);
            Add<BoxCollider>(enemyGO);
            On(enemyGO);

            pc.state = STATE.ATTACK;
            // A sword contact during an attack sends the enemy a damage message of 20 and emits
            // one hit particle; the immediate second contact is ignored, and after 0.6 s the sword
            // can hit again.
            sword.SendMessage("OnTriggerEnter", enemyGO.GetComponent<Collider>());
            sword.SendMessage("OnTriggerEnter", enemyGO.GetComponent<Collider>());
            Assert.Equal(new object[] { 20 }, enemy.messages);
            Assert.Equal(1, hitFx.GetComponent<ParticleEmitter>().particleCount);
            EngineHost.Run(0.6f);
            sword.SendMessage("OnTriggerEnter", enemyGO.GetComponent<Collider>());
            Assert.Equal(2, enemy.messages.Count);
        }

        [Fact]
        public void Job_PvpWeaponDamagesOtherPlayersThroughTheirView()
        {
            MakePlayer();
            // The fists get their own PhotonView, and the rival gets a view owned by another
            // player and an Animation holding every clip the multiplayer controller plays.
            WeaponMP fists = Add<WeaponMP>(Obj("Fists", null, pc.weaponHand), w => Add<PhotonView>(w.gameObject));
            GameObject other = Obj("rival", "Player");
            Add<PhotonView>(other, v => v.owner = new PhotonPlayer(false, 2));
            Add<CharacterController>(other);
            Animation anim = Add<Animation>(other);
            foreach (string clip in new[] { Globals.ANIM_WALK, Globals.ANIM_RUN, Globals.ANIM_ATTACK1, Globals.ANIM_ATTACK2, Globals.ANIM_ATTACK3 })
                anim.AddClip(new AnimationClip(), clip);
            PlayerControllerMP rival = Add<PlayerControllerMP>(other, p => p.myAnimation = anim);
            On(other);

            // Touching the attacker's own controller is ignored; touching the rival costs it 2.5
            // life, 100 to 97.5.
            fists.SendMessage("OnTriggerEnter", player.GetComponent<CharacterController>());
            Assert.Equal(100, pc.pseudoLife);
            fists.SendMessage("OnTriggerEnter", other.GetComponent<CharacterController>());
            Assert.Equal(97.5f, rival.pseudoLife);
            // A client that is not the master applies no damage, so the rival stays at 97.5.
            PhotonNetwork.isMasterClient = false;
            fists.SendMessage("OnTriggerEnter", other.GetComponent<CharacterController>());
            PhotonNetwork.isMasterClient = true;
            Assert.Equal(97.5f, rival.pseudoLife);

            // Writing the view sends and clears playerHit; reading that data back logs the hit as
            // an error message.
            fists.playerHit = true;
            PhotonStream write = new PhotonStream(true, null);
            fists.OnPhotonSerializeView(write, new PhotonMessageInfo());
            Assert.False(fists.playerHit);
            fists.OnPhotonSerializeView(new PhotonStream(false, write.ToArray()), new PhotonMessageInfo());
            Assert.True(Logged("Error", "(WeaponMP) Was Hit"));
        }
    }

    public class ArrowTests : TestWorld
    {
        /// <summary>
        /// Creates an arrow with an audio source and the ten effect objects it switches between,
        /// each set on its public field of the same name through reflection, plus a target at x =
        /// 10 and the Globals object.
        /// </summary>
        Arrow MakeArrow()
        {
            GameObject go = Obj("Arrow");
            Add<AudioSource>(go);
            Arrow arrow = Add<Arrow>(go);
            foreach (string f in new[] { "core", "sparks", "dragonCoreR", "dragonSparksR", "dragonCoreG", "dragonSparksG", "dragonCoreB", "dragonSparksB", "dragonCoreY", "dragonSparksY" })
            {
                GameObject fx = Obj(f, null, go);
                Add<ParticleSystem>(fx);
                typeof(Arrow).GetField(f).SetValue(arrow, fx);
            }
            GameObject target = Obj("SkillEffectTarget"), globals = Obj("_Main Camera");
            target.transform.position = new Vector3(10, 0, 0);
            Add<Globals>(globals);
            On(go, target, globals);
            EngineHost.Frame();
            return arrow;
        }

        [Fact]
        public void Job_ArrowFliesAtItsTargetAndAppliesItsDamageOnContact()
        {
            Arrow arrow = MakeArrow();
            DamageInfo fire = new DamageInfo(15, DamageInfo.ATTACK_TYPE.FIREBALL);
            // A FIREBALL launch shows the red dragon core instead of the plain core, and a second
            // Init while the arrow is flying is refused.
            Assert.True(arrow.Init(new LaunchPoint(Vector3.zero, Quaternion.identity), fire, null));
            Assert.True(arrow.dragonCoreR.activeSelf);
            Assert.False(arrow.core.activeSelf);
            Assert.True(arrow.dragonCoreR.GetComponent<ParticleSystem>().isPlaying);
            Assert.False(arrow.Init(new LaunchPoint(Vector3.zero, Quaternion.identity), fire, null));

            // After 0.5 s the arrow is at x = 5, so it flies at 10 units per second toward the
            // target at x = 10.
            EngineHost.Run(0.5f);
            Assert.Equal(5f, arrow.transform.position.x, 2);

            GameObject enemyGO = Obj("Skeleton", "Enemy");
            HitRecorder enemy = Add<HitRecorder>(enemyGO);
            Add<BoxCollider>(enemyGO);
            On(enemyGO);
            // An enemy contact passes the same DamageInfo instance to the enemy, switches to HIT
            // with the matching sparks, and after 0.6 s the arrow is idle and inactive.
            arrow.SendMessage("OnTriggerEnter", enemyGO.GetComponent<Collider>());
            Assert.Same(fire, enemy.hits.Single());
            Assert.Equal(FIREBALL_STATE.HIT, arrow.state);
            Assert.True(arrow.dragonSparksR.GetComponent<ParticleSystem>().isPlaying);
            EngineHost.Run(0.6f);
            Assert.Equal(FIREBALL_STATE.IDLE, arrow.state);
            Assert.False(arrow.gameObject.activeSelf);
        }

        [Fact]
        public void ArrowStopsAfterThreeSecondsAndIgnoresLogicColliders()
        {
            Arrow arrow = MakeArrow();
            arrow.Init(new LaunchPoint(Vector3.zero, Quaternion.identity), new DamageInfo(5, DamageInfo.ATTACK_TYPE.RANGED), null);
            Assert.True(arrow.core.activeSelf);
            GameObject logic = Obj("Logic", "LogicCollider");
            Add<BoxCollider>(logic);
            On(logic);
            // Objects tagged LogicCollider are ignored and the arrow keeps flying.
            arrow.SendMessage("OnTriggerEnter", logic.GetComponent<Collider>());
            Assert.Equal(FIREBALL_STATE.RUN, arrow.state);

            // After 3.1 s the arrow has stopped and turned off, having flown about 10 × 3 = 30
            // units, past its target.
            EngineHost.Run(3.1f);
            Assert.Equal(FIREBALL_STATE.IDLE, arrow.state);
            Assert.False(arrow.gameObject.activeSelf);
            Assert.InRange(arrow.transform.position.x, 29.5f, 30.5f);
        }
    }
}

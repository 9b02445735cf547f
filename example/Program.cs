// The host's part: builds a small scene from the game's own classes, runs frames and prints what
// the game's code computed. Physics is the host's: a contact is sent as OnTriggerEnter.
using System;
using UnityEngine;

/// <summary>The host's enemy: it takes the hits the game's scripts send it.</summary>
public class ExampleEnemy : MonoBehaviour
{
    /// <summary>
    /// Starts at 100, the figure the final printout gives as the life before the hit.
    /// </summary>
    public float life = 100f;
    /// <summary>
    /// Receives the DamageInfo sent to it by name and subtracts with no floor, so life can go below
    /// zero.
    /// </summary>
    void Hit(DamageInfo damage) { life -= damage.damage; }
}

public static class Program
{
    public static void Main()
    {
        EngineHost.Reset();

        GameObject player = new GameObject("warrior_opt");
        // Made inactive first so its components are added and their fields filled before it is
        // activated; the fireball is handled the same way.
        player.SetActive(false);
        player.tag = "Player";
        StatController stats = player.AddComponent<StatController>();
        stats.Stats = new[] { new StatController.StatEntry { Name = StatType.Mana, StartingValue = 50, StartingMaxValue = 100 } };
        stats.DefaultStatModifiers = new StatModifier[0];
        player.AddComponent<SkillController>();

        GameObject fireballGO = new GameObject("Fireball");
        fireballGO.SetActive(false);
        fireballGO.AddComponent<SphereCollider>().isTrigger = true;
        SkillProjectile fireball = fireballGO.AddComponent<SkillProjectile>();
        fireball.skillID = "SKILL_FIREBALL";
        fireball.usesMana = true;
        fireball.manaCost = new float[] { 12, 14, 16, 18, 20 };
        fireball.skillDamage = new float[] { 25, 30, 35, 40, 45 };
        fireball.skillDuration = new float[] { 2, 2, 2, 2, 2 };
        fireball.maxDistance = 10;
        fireball.preWaitTime = 0.2f;

        GameObject enemyGO = new GameObject("Skeleton");
        enemyGO.tag = "Enemy";
        // Six units along forward from the player, which is left at its default position; this is
        // inside the fireball's maxDistance of 10 and on the line the cast aims along.
        enemyGO.transform.position = new Vector3(0, 0, 6);
        Collider enemyCollider = enemyGO.AddComponent<SphereCollider>();
        ExampleEnemy enemy = enemyGO.AddComponent<ExampleEnemy>();

        player.SetActive(true);
        fireballGO.SetActive(true);
        // One frame after activation lets the new components start before the cast.
        EngineHost.Frame();

        float manaBefore = stats.GetStatValue(StatType.Mana);
        bool cast = fireball.DoSkill(player, player.transform.position, player.transform.rotation, Vector3.forward);
        Console.WriteLine("Fireball cast: " + cast + ", mana " + manaBefore + " -> " + stats.GetStatValue(StatType.Mana));

        bool hit = false;
        // At most 100 steps of 0.02 s, which is two seconds of game time; the loop ends at the
        // first contact.
        for (int frame = 0; frame < 100 && !hit; frame++)
        {
            EngineHost.Frame(0.02f);
            // Contact means an enabled fireball collider within 0.5 units of the enemy's centre.
            if (fireballGO.GetComponent<Collider>().enabled && Vector3.Distance(fireballGO.transform.position, enemyGO.transform.position) < 0.5f)
            {
                fireballGO.SendMessage("OnTriggerEnter", enemyCollider);
                hit = true;
                Console.WriteLine("Contact at t=" + Time.time.ToString("0.00") + "s, fireball at " + fireballGO.transform.position);
            }
        }
        // A further 0.1 s lets anything the game does after the contact run before life is read.
        EngineHost.Run(0.1f);
        Console.WriteLine("Skeleton life: 100 -> " + enemy.life);
        Console.WriteLine("Fireball ready again: " + fireball.IsReady(stats, false));
    }
}

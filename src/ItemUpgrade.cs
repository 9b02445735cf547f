/*
 * Maps stats to the upgrade rows a store shows and reads the amount each row has at a given level.
 * Awake fills the four static dictionaries, so every caller shares them, and they stay empty until
 * some ItemUpgrade has woken. The two GetAmountByType overloads split the rows. The item one reads
 * an item's buffsByLevel. The skill one reads the skill's own getters or its caster and enemy buff
 * arrays. Both send array lookups through FindAmountFromBuffArray, and StatAmountChanges builds on
 * the skill overload to compare level 1 with level 5.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemUpgrade : MonoBehaviour {
        /// <summary>
        /// Stat to the plain upgrade row; casterBuffsDct and enemyBuffsDct below do the same for
        /// the buffs a skill puts on its caster and on enemies.
        /// </summary>
        public static Dictionary<StatType, UpgradeType> statBuffsDct = new Dictionary<StatType, UpgradeType>();
        public static Dictionary<StatType, UpgradeType> casterBuffsDct = new Dictionary<StatType, UpgradeType>();
        public static Dictionary<StatType, UpgradeType> enemyBuffsDct = new Dictionary<StatType, UpgradeType>();
        /// <summary>
        /// Sprite name for each row; several rows share a sprite, such as SkillManaCost with Mana.
        /// </summary>
        public static Dictionary<UpgradeType, string> statIconsDct = new Dictionary<UpgradeType, string>();
        
        public enum UpgradeType {
                Armor = 0,
                Damage = 1,
                HP = 2,
                Mana = 3,
                SkillPower = 4,
                SkillDamage = 5,
                SkillManaCost = 6,
                SkillDuration = 7,
                VampirismHP = 8,
                CasterBuffDamage = 9,
                CasterBuffHP = 10,
                CasterBuffMana = 11,
                CasterBuffArmor = 12,
                CasterBuffSkillPower = 13,
                EnemyBuffDamage = 14,
                EnemyBuffHP = 15,
                EnemyBuffMana = 16,
                EnemyBuffArmor = 17,
                EnemyBuffSkillPower = 18,
        }
        
        /// <summary>
        /// Assigns through the indexer rather than Add, so a second ItemUpgrade waking rewrites the
        /// same keys with the same values instead of throwing on duplicate keys.
        /// </summary>
        private void Awake() {
                statBuffsDct[StatType.Armor] = UpgradeType.Armor;
                statBuffsDct[StatType.Damage] = UpgradeType.Damage;
                statBuffsDct[StatType.Hp] = UpgradeType.HP;
                statBuffsDct[StatType.Mana] = UpgradeType.Mana;
                statBuffsDct[StatType.SkillPower] = UpgradeType.SkillPower;
                casterBuffsDct[StatType.Damage] = UpgradeType.CasterBuffDamage;
                casterBuffsDct[StatType.Hp] = UpgradeType.CasterBuffHP;
                casterBuffsDct[StatType.Mana] = UpgradeType.CasterBuffMana;
                casterBuffsDct[StatType.Armor] = UpgradeType.CasterBuffArmor;
                casterBuffsDct[StatType.SkillPower] = UpgradeType.CasterBuffSkillPower;
                enemyBuffsDct[StatType.Damage] = UpgradeType.EnemyBuffDamage;
                enemyBuffsDct[StatType.Hp] = UpgradeType.EnemyBuffHP;
                enemyBuffsDct[StatType.Mana] = UpgradeType.EnemyBuffMana;
                enemyBuffsDct[StatType.Armor] = UpgradeType.EnemyBuffArmor;
                enemyBuffsDct[StatType.SkillPower] = UpgradeType.EnemyBuffSkillPower;
                statIconsDct[UpgradeType.Armor] = "stats_armor";
                statIconsDct[UpgradeType.Damage] = "stats_damage";
                statIconsDct[UpgradeType.HP] = "stats_hp";
                statIconsDct[UpgradeType.Mana] = "stats_mana";
                statIconsDct[UpgradeType.SkillPower] = "stats_skills";
                statIconsDct[UpgradeType.SkillDamage] = "stats_skilldamage";
                statIconsDct[UpgradeType.SkillManaCost] = "stats_mana";
                statIconsDct[UpgradeType.SkillDuration] = "stats_duration";
                statIconsDct[UpgradeType.VampirismHP] = "stats_vampirism";
                statIconsDct[UpgradeType.CasterBuffDamage] = "stats_damage";
                statIconsDct[UpgradeType.CasterBuffHP] = "stats_hp";
                statIconsDct[UpgradeType.CasterBuffMana] = "stats_mana";
                statIconsDct[UpgradeType.CasterBuffArmor] = "stats_armor";
                statIconsDct[UpgradeType.CasterBuffSkillPower] = "stats_skills";
                statIconsDct[UpgradeType.EnemyBuffDamage] = "stats_damage";
                statIconsDct[UpgradeType.EnemyBuffHP] = "stats_hp";
                statIconsDct[UpgradeType.EnemyBuffMana] = "stats_mana";
                statIconsDct[UpgradeType.EnemyBuffArmor] = "stats_armor";
                statIconsDct[UpgradeType.EnemyBuffSkillPower] = "stats_skills";
        }
        
        /// <summary>
        /// Only the five plain stat rows come from an item; any skill or buff row falls to the
        /// default and gives 0 without logging.
        /// </summary>
        public float GetAmountByType(UpgradeType type, ItemBuffs buffs, int level) {
                switch (type) {
                case UpgradeType.Armor:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Armor, level);
                case UpgradeType.Damage:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Damage, level);
                case UpgradeType.HP:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Hp, level);
                case UpgradeType.Mana:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Mana, level);
                case UpgradeType.SkillPower:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.SkillPower, level);
                default:
                        return 0f;
                }
        }
        
        /// <summary>
        /// VampirismHP is matched by modifier type, PerDamagePercent, rather than by stat; every
        /// other buff row is matched by stat. The five plain stat rows fall to the default here and
        /// give 0.
        /// </summary>
        public float GetAmountByType(UpgradeType type, Skill skill, int level) {
                switch (type) {
                case UpgradeType.SkillDamage:
                        return skill.GetSkillDamage(level);
                case UpgradeType.SkillManaCost:
                        return skill.GetManaCost(level);
                case UpgradeType.SkillDuration:
                        return skill.GetSkillDuration(level);
                case UpgradeType.VampirismHP:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatModifierType.PerDamagePercent, level);
                case UpgradeType.CasterBuffDamage:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Damage, level);
                case UpgradeType.CasterBuffHP:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Hp, level);
                case UpgradeType.CasterBuffMana:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Mana, level);
                case UpgradeType.CasterBuffArmor:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Armor, level);
                case UpgradeType.CasterBuffSkillPower:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.SkillPower, level);
                case UpgradeType.EnemyBuffDamage:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Damage, level);
                case UpgradeType.EnemyBuffHP:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Hp, level);
                case UpgradeType.EnemyBuffMana:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Mana, level);
                case UpgradeType.EnemyBuffArmor:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Armor, level);
                case UpgradeType.EnemyBuffSkillPower:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.SkillPower, level);
                default:
                        return 0f;
                }
        }
        
        /// <summary>
        /// Returns the amount of the first entry whose stat matches, so a later entry for the same
        /// stat is never read. Level is 1-based: level 1 reads Amount[0] and level 5 reads
        /// Amount[4]. A null or empty array, or no match, logs an error and gives 0.
        /// </summary>
        private float FindAmountFromBuffArray(StatModifierByLevel[] buffArray, StatType type, int level) {
                if (buffArray != null && buffArray.Length > 0) {
                        for (int index = 0; index < buffArray.Length; index++) {
                                if (buffArray[index].StatName == type) {
                                        return buffArray[index].Amount[level - 1];
                                }
                        }
                }
                // The message names the searched stat, but the array prints as its type name, not
                // its contents.
                Debug.LogError("(ItemUpgrade:FindAmountFromBuffArray) Couldn't find a(n) " + type + " buff in " + buffArray);
                return 0f;
        }
        
        /// <summary>
        /// Same search as above but matched on ModifierType; with several entries of that type only
        /// the first counts.
        /// </summary>
        private float FindAmountFromBuffArray(StatModifierByLevel[] buffArray, StatModifierType type, int level) {
                if (buffArray != null && buffArray.Length > 0) {
                        for (int index = 0; index < buffArray.Length; index++) {
                                if (buffArray[index].ModifierType == type) {
                                        return buffArray[index].Amount[level - 1];
                                }
                        }
                }
                Debug.LogError("(ItemUpgrade:FindAmountFromBuffArray) Couldn't find a(n) " + type + " buff in " + buffArray);
                return 0f;
        }
        
        /// <summary>
        /// Tells whether a row's amount differs between level 1 and level 5, by exact float
        /// comparison. With Amount {10, 12, 14, 16, 18} it compares 10 with 18 and returns true. A
        /// row the skill overload doesn't handle gives 0 both times and returns false, and so does
        /// a buff that isn't found, after logging twice. Buff arrays read here need at least five
        /// amounts.
        /// </summary>
        public bool StatAmountChanges(UpgradeType type, Skill skill) {
                return GetAmountByType(type, skill, 1) != GetAmountByType(type, skill, 5);
        }
}

/*
 * Holds an entity's health, level, experience, kills and allegiance, and applies damage, healing
 * and death. Stats are loaded from the object definition when a pooled entity is reused. On
 * recycle, allegiance is set to all bits. Incoming damage is reduced by armor minus armor
 * piercing, and each hit that lands spends one of the attacker's penetration charges. Death passes
 * experience and a kill to the killer and, through creators, up the chain. It adds score for
 * player characters, raises OnDeath, and can recycle the object.
 */
using Rules;
using System;
using UnityEngine;
using System.Collections;

public class CombatData : EntityComponent
{
	public delegate void CombatDataEvent();

    /// <summary>
    /// When true, Die hands the object back to EntityObjectManager for recycling.
    /// </summary>
    bool m_resetOnDeath = false;

	public float m_maxHealthPoints = 100.0f;
	public float m_healthLevel = 0.0f;
    private float m_healthPoints = 0.0f;
    private bool m_isAlive = true;
    private uint m_allegience = 0;

    public int m_level = 0;
    public float m_exp = 0.0f;

    /// <summary>
    /// -1 means no limit. Any other value counts the hits left before InvokePenetration makes this
    /// object kill itself.
    /// </summary>
    private int m_penetration = -1;

    public bool TakesDamage = true;

    public GameObject healthBar = null;

    public int kills = 0;

    public uint Allegiance{ get { return m_allegience; } }

    public bool IsAlive { get { return m_isAlive; } }

    public float MaxHitpoints { get { return m_maxHealthPoints; } }

    /// <summary>
    /// True when this object or its creator carries a GameplayInputHandler, so objects created by a
    /// player character count too. Needs an ObjectDescription on this object.
    /// </summary>
    public bool IsPlayerCharacter
    {
        get
        {
            GameplayInputHandler gameplayInputHandler = gameObject.GetComponent<GameplayInputHandler>();
            if(gameplayInputHandler != null)
            {
                return true;
            }
            GameObject creator = GetComponent<ObjectDescription>().Creator;
            if(creator != null && creator.GetComponent<GameplayInputHandler>())
                return true;
            return false;
        }
    }

    /// <summary>
    /// A ratio, not a percentage: 25 of 100 points gives 0.25.
    /// </summary>
    public float CurrentHealthPercent { get { return m_healthPoints / m_maxHealthPoints; } }

    protected override void entityEvent_OnInitialize(Hashtable data)
    {
        base.entityEvent_OnInitialize(data);
        m_entityController.OnEnterCollision += entityEvent_OnEnterCollision;
    }

    /// <summary>
    /// Rebuilds stats when a pooled object is reused. Max health is first set to the base value,
    /// and LevelSet then rescales it for the level. Health is refilled to full only at the end,
    /// overriding whatever LevelSet computed.
    /// </summary>
    protected override void entityEvent_OnReuse(Hashtable data)
    {
		m_maxHealthPoints = m_objectDefinition.health;
		m_healthLevel = m_objectDefinition.healthLevel;
        m_resetOnDeath = m_objectDefinition.resetOnDeath;
        m_penetration = m_objectDefinition.penetration;
        this.LevelSet(m_objectDefinition.level);
        this.SetAllegiance(GetComponent<ObjectDescription>().Allegiance);

        RulesMixin rulesComponent = RulesManager.Instance().callbacks.GetRulesMixin(gameObject);
        // Each status in the definition is applied with this object as both source and target.
        foreach (Status s in m_objectDefinition.statusList)
        {
            rulesComponent.AddStatus(s, gameObject, gameObject, -1);
        }

        m_healthPoints = m_maxHealthPoints;
        m_isAlive = true;
    }

    protected override void entityEvent_OnRecycle(Hashtable data)
    {
        uint previousAllegiance = 0;
		// OR-ing with uint.MaxValue sets every bit, so a recycled object has allegiance of all
		// ones.
		previousAllegiance |= uint.MaxValue;
        this.SetAllegiance(previousAllegiance);
    }

    /// <summary>
    /// Example: damage 30, armor 12 and armor piercing 5 give effective armor 7, so 23 damage is
    /// taken. If piercing exceeds armor, armor clamps to 0 and adds no extra damage.
    /// </summary>
    public void TakeDamage(float damage, GameObject damageSource)
    {
        if (m_isAlive)
        {
            CombatData sourceCombatData = damageSource.GetComponent<CombatData>();
            RulesMixin rulesComponent = RulesSystemCallbacks.Instance.GetRulesMixin(gameObject);
            float totalArmor = rulesComponent.GetModifier(ModifierType.Armor);
            totalArmor -= rulesComponent.GetModifier(ModifierType.ArmorPiercing);
            if(totalArmor < 0.0f)
                totalArmor = 0.0f;

            // Damage at or below armor is absorbed fully, and such a hit neither costs health nor
            // spends the attacker's penetration.
            float totalDamage = damage - totalArmor;

            if (totalDamage > 0.0f && TakesDamage == true)
            {
                m_healthPoints -= totalDamage;
                if (m_healthPoints < 0.0f)
                    m_healthPoints = 0.0f;
                // Each hit that lands spends one penetration charge on the damage source, which
                // may kill the source itself.
                sourceCombatData.InvokePenetration(gameObject);
                // An exact compare with zero works here because negatives were clamped to 0 just
                // above.
                if(m_healthPoints == 0.0f)
                    Die(damageSource);
            }
        }
    }

    /// <summary>
    /// Rewards and events run only on the first call while alive. Later calls only keep m_isAlive
    /// false.
    /// </summary>
    public void Die(GameObject killer)
    {
        if (m_isAlive)
        {
            Hashtable data = null;
            
            data = new Hashtable();
            data.Add(EntityEventData.ENTITY_DATA_KILLER, killer);
            // A null killer throws, so callers must pass a source. A self-kill skips all rewards
            // but still raises OnDeath.
            if(killer == null)
                throw new Exception(gameObject.name + " Died without a killer - this should be impossible");
            if(killer != gameObject)
            {
                CombatData killerCD = killer.GetComponent<CombatData>();
                // Experience given is the target's total value times expRewardValueRatio, so a
                // value of 40 at ratio 0.5 gives 20.
                float rewardValue = RulesSystemCallbacks.Instance.GetTotalValueFromTarget(gameObject);
                float expReward = rewardValue * m_objectDefinition.expRewardValueRatio;
                killerCD.AwardExp(expReward);
                killerCD.AwardKill();
                if(killerCD.IsPlayerCharacter)
                    Singleton<Scores>.Instance.AddScorePoints(100);
            }
            m_entityController.OnDeath(data);
            if(m_resetOnDeath)
                Singleton<EntityObjectManager>.Instance.Recycle(gameObject);
        }
        m_isAlive = false;
    }

    public void Heal(float heal, GameObject healSource)
    {
        m_healthPoints += heal;
        if (m_healthPoints > m_maxHealthPoints)
            m_healthPoints = m_maxHealthPoints;
    }

    public void SetAllegiance(uint allegiance)
    {
        m_allegience = allegiance;
    }

    public void InvokePenetration(GameObject target)
    {
        if (m_penetration != -1)
        {
            m_penetration--;
            if (m_penetration < 0)
            {
                
                Die(gameObject);
            }
        }
    }


    /// <summary>
    /// Keeps the health fraction across the change. Max is base + base × level × healthLevel, so
    /// base 100, healthLevel 0.1 and level 2 give 120, and a unit at half health ends at 60. Zero
    /// health is first treated as full, so the fraction is never 0.
    /// </summary>
    public void LevelSet(int level)
    {
        m_level = level;
        if (m_healthPoints == 0.0f)
        {
            m_healthPoints = m_maxHealthPoints;
        }
        float currentHealthPercentage = m_healthPoints / m_maxHealthPoints;
        m_maxHealthPoints = m_objectDefinition.health + m_objectDefinition.health * m_level * m_objectDefinition.healthLevel;
        m_healthPoints = m_maxHealthPoints * currentHealthPercentage;
    }

    public void LevelUp(int levelChange)
    {
        LevelSet(m_level + levelChange);
        m_entityController.OnLevelUp(null);
    }

    private void entityEvent_OnEnterCollision(Hashtable data)
    {
    }

    /// <summary>
    /// Experience also flows up to the creator's CombatData, recursively. The loop can level
    /// several times: with expForLevel 100 and modifier 0.5, 260 exp at level 0 costs 100 to reach
    /// level 1 and then 150 to reach level 2, leaving 10.
    /// </summary>
    internal void AwardExp(float expEarned)
    {
        GameObject creator = GetComponent<ObjectDescription>().Creator;
        if (creator != null && creator.GetComponent<CombatData>())
            creator.GetComponent<CombatData>().AwardExp(expEarned);
        m_exp += expEarned;
        float requiredExp = m_objectDefinition.expForLevel + m_objectDefinition.expForLevel * m_objectDefinition.expLevelModifier * m_level;
        while(m_exp >= requiredExp)
        {
            LevelUp(1);
            m_exp -= requiredExp;
            requiredExp = m_objectDefinition.expForLevel + m_objectDefinition.expForLevel * m_objectDefinition.expLevelModifier * m_level;
        }

        m_entityController.OnExpEarned(null);
    }

    /// <summary>
    /// Kills are credited to the creator chain as well as to this object.
    /// </summary>
    internal void AwardKill(int killValue = 1)
    {
        GameObject creator = GetComponent<ObjectDescription>().Creator;
        if (creator != null && creator.GetComponent<CombatData>())
            creator.GetComponent<CombatData>().AwardKill(killValue);
        kills += killValue;
    }
}

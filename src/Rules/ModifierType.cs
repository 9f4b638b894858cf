/*
 * Stat kinds a modifier can change, covering combat, movement, loot, camera shake and environment
 * values. Several stats come as a flat and a Percent pair, such as Health and HealthPercent.
 * Values are implicit, starting from None at zero, so inserting an entry shifts the value of every
 * later one.
 */
namespace Rules
{
    public enum ModifierType
	{
		None,
		Health,
		Power,
		Armor,
		Damage,
		DamageMultiplier,
		Heal,
		HealPerKill,
		ArmorPiercing,
		BigHitDamageDone,
		HugeHitDamageDone,
		XPBonus,
		LootValue,
		HealthPercent,
		ArmorPercent,
		PowerPercent,
		DamageReceivedPercent,
		NormalDamageDonePercent,
		BigHitDamageDonePercent,
		WeakHitDamageDonePercent,
		HugeHitDamageDonePercent,
		BigHitChance,
		WeakHitChance,
		HugeHitChance,
		Block,
		Deflect,
		Reflect,
		LootValuePercent,
		XPPercent,
		Speed,
		SpeedPercent,
		Stun,
		IgnoreGravity,
		Cooldown,
		CameraHorizontalShakeAmp,
		CameraHorizontalShakeSpeed,
		CameraVerticalShakeAmp,
		CameraVerticalShakeSpeed,
		Sunlight,
		Soil,
		Moisture,
		Temperature,
		CanopyTreeSupport,
		TopSpeed,
		TurnAcceleration,
		JumpAcceleration,
		TurnAssist,
		JumpAssist,
		JumpDisable,
		RetreatEnabled,
		MeleeDamage,
		MeleeArmorPiercing,
		RangedDamage,
		RangedArmorPiercing,
		LootFind,
		ScoreEarnedPercent,
		Invulnerable,
		LifeStealPercent,
		ProjectilePenetration,
		ProjectileSpeedPercent,
		WeaponChargeTimePercent
    }
}

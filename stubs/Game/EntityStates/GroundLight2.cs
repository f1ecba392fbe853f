// Stand-in for the Mercenary's ground swing (EntityStates.Merc.Weapon.GroundLight2), whose values other skills borrow.
using RoR2;
using UnityEngine;

namespace EntityStates.Merc.Weapon;

public partial class GroundLight2 : BasicMeleeAttack
{
    public static GameObject comboFinisherSwingEffectPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/MercSwordFinisherSlash");
    public static string slash1Sound = "Play_merc_sword_swing";
    public static string slash3Sound = "Play_merc_m1_hard_swing";

    public GroundLight2()
    {
        // The game fills these fields from the state's configuration asset rather than from a
        // constructor.
        baseDuration = 0.6f;
        damageCoefficient = 1.3f;
        hitBoxGroupName = "Sword";
        hitPauseDuration = 0.1f;
        shorthopVelocityFromHit = 6f;
        swingEffectPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/MercSwordSlash");
        hitEffectPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/OmniImpactVFXSlashMerc");
        impactSound = LegacyResourcesAPI.Load<NetworkSoundEventDef>("NetworkSoundEventDefs/nseMercSwordImpact");
    }
}

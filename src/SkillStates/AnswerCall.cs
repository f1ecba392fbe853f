/*
 * Skill state that answers the call. It plays an animation, and when the fire point is reached the
 * server gathers every living enemy that has ringing stacks. The server then consumes their stacks
 * and sends each target an orb whose damage grows with the stacks consumed. It also heals the
 * caster for the total stacks consumed, up to a cap. The scepter subclass changes the two virtual
 * hooks: it widens the search radius and spreads new stacks around each target that an orb kills.
 */
using System.Collections.Generic;
using EntityStates;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using RoR2.Orbs;
using UnityEngine;
using UnityEngine.Networking;

namespace JohnPorkMod.Survivors.JohnPork.SkillStates
{
    public class AnswerCall : BaseSkillState
    {
        public static float baseDuration = 0.75f;
        public static float fireFraction = 0.6f;

        private float duration;
        private bool hasFired;
        private Transform phoneProp;
        private CallPopup popup;

        protected virtual float RadiusMultiplier => 1f;
        protected virtual bool SpreadOnKill => false;

        public override void OnEnter()
        {
            base.OnEnter();
            // For example, at an attack speed of 1.5 the duration is 0.5 seconds, and the state
            // fires at 0.3 seconds.
            duration = baseDuration / attackSpeedStat;

            if (JohnPorkSurvivor.customModel)
            {
                PlayCrossfade("Gesture, Override", "Answer", "Answer.playbackRate", duration, 0.05f);
                uint soundId = Util.PlaySound("Play_JohnPork_Ringtone", gameObject);
                if (soundId == 0) Log.Warning("toque do especial: o Wwise recusou Play_JohnPork_Ringtone (id 0)");
                else Log.Debug("toque do especial tocando, id " + soundId);

                // The popup exists only with the custom model. Later calls to it are guarded with
                // a null test.
                popup = CallPopup.Spawn(characterBody);

                phoneProp = FindModelChild("PhoneProp");
                if (phoneProp) phoneProp.gameObject.SetActive(true);
            }
            else
            {
                PlayCrossfade("FullBody, Override", "GroundLight3", "GroundLight.playbackRate", duration, 0.05f);
                Util.PlaySound("Play_merc_R_end", gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // hasFired makes this run once. The sound and popup play on every instance, but the
            // damage and healing happen only on the server.
            if (!hasFired && fixedAge >= duration * fireFraction)
            {
                hasFired = true;
                if (JohnPorkSurvivor.customModel) Util.PlaySound("Play_JohnPork_Answer", gameObject);
                if (popup) popup.Answer();
                if (NetworkServer.active) Answer();
            }
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        private void Answer()
        {
            float range = JohnPorkConfig.answerRadius.Value * RadiusMultiplier;
            float sqrRange = range * range;
            Vector3 origin = characterBody.corePosition;
            TeamIndex team = GetTeam();
            bool isCrit = RollCrit();

            var targets = new List<CharacterBody>();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive) continue;
                if (!TeamManager.IsTeamEnemy(team, body.teamComponent.teamIndex)) continue;
                if (body.GetBuffCount(Ringing.buff) <= 0) continue;
                // When answerGlobal is on, distance is ignored. Otherwise squared distances are
                // compared, which avoids a square root.
                if (!JohnPorkConfig.answerGlobal.Value && (body.corePosition - origin).sqrMagnitude > sqrRange) continue;
                // Any world geometry between the two core positions excludes that target.
                if (JohnPorkConfig.answerRequiresLineOfSight.Value)
                    if (Physics.Linecast(origin, body.corePosition, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) continue;
                targets.Add(body);
            }

            Vector3 handPos = PhonePosition();

            if (JohnPorkVfx.callWave)
                EffectManager.SpawnEffect(JohnPorkVfx.callWave,
                    new EffectData { origin = characterBody.footPosition, scale = 3f }, true);
            JohnPorkVfx.Shake(characterBody.corePosition, targets.Count > 0 ? 1.4f : 0.6f, 0.35f, 30f);

            int totalStacks = 0;
            foreach (CharacterBody body in targets)
            {
                // Stacks are consumed even from a body with no main hurtbox. Those stacks still
                // count toward healing, but no orb is sent to that body.
                int stacks = Ringing.Consume(body);
                totalStacks += stacks;
                if (!body.mainHurtBox) continue;

                // For example, with a base of 2, a per-stack value of 0.5 and 4 stacks, the damage
                // is damageStat times 4.
                CallOrb orb = new CallOrb
                {
                    origin = handPos,
                    target = body.mainHurtBox,
                    attacker = gameObject,
                    damage = damageStat * (JohnPorkConfig.answerBaseDamage.Value + JohnPorkConfig.answerPerStackDamage.Value * stacks),
                    crit = isCrit,
                    procCoefficient = JohnPorkConfig.answerProc.Value,
                    stacks = stacks
                };

                // The spread runs only in the scepter variant, and only when the orb's hit kills
                // its target.
                if (SpreadOnKill)
                    orb.onArrived = (o, died) =>
                    {
                        if (!died || !o.target) return;
                        // morreu ali, o ringing se espalha para os inimigos em volta
                        Spread(new List<Vector3> { o.target.transform.position }, team);
                    };

                OrbManager.instance.AddOrb(orb);
            }

            if (totalStacks > 0)
            {
                // For example, 0.02 per stack with 5 stacks gives 0.1 of max health, limited by
                // answerHealMax.
                float heal = Mathf.Min(JohnPorkConfig.answerHealPerStack.Value * totalStacks, JohnPorkConfig.answerHealMax.Value);
                healthComponent.HealFraction(heal, new ProcChainMask());
            }
        }

        /// <summary>O aparelho nasce na mão mais perto da cabeça, que é a que ele segura.</summary>
        private Vector3 PhonePosition()
        {
            Transform head = FindModelChild("Head");
            Transform handL = FindModelChild("HandL");
            Transform handR = FindModelChild("HandR");
            // When all three bones exist, the hand nearer the head wins. Otherwise it falls back
            // to the right hand, then to the body's core.
            if (head && handL && handR)
                return (handL.position - head.position).sqrMagnitude < (handR.position - head.position).sqrMagnitude
                    ? handL.position
                    : handR.position;
            return handR ? handR.position : characterBody.corePosition;
        }

        private void Spread(List<Vector3> positions, TeamIndex team)
        {
            float range = JohnPorkConfig.scepterSpreadRadius.Value;
            float sqrRange = range * range;

            // A body within range of several origins gains stacks once per origin. Here a single
            // origin is passed in.
            foreach (Vector3 origin in positions)
                foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                {
                    if (!body || !body.healthComponent || !body.healthComponent.alive) continue;
                    if (!TeamManager.IsTeamEnemy(team, body.teamComponent.teamIndex)) continue;
                    if ((body.corePosition - origin).sqrMagnitude > sqrRange) continue;
                    Ringing.AddStacks(body, JohnPorkConfig.scepterSpreadStacks.Value);
                }
        }

        public override void OnExit()
        {
            // Hides the phone prop that OnEnter showed, however the state ends.
            if (phoneProp) phoneProp.gameObject.SetActive(false);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>Variante do cetro: mais alcance, e o ringing se espalha.</summary>
    public class AnswerCallScepter : AnswerCall
    {
        protected override float RadiusMultiplier => JohnPorkConfig.scepterRadiusMult.Value;
        protected override bool SpreadOnKill => true;
    }
}

/*
 * Declares each tunable value of the survivor as a BepInEx config entry and binds them all in Init
 * through Config.BindAndOptions, each with a numbered section, a key, a default and sometimes a
 * description. The fields stay null until Init runs, so anything reading Value, such as the
 * JohnPorkAssets prefab builders, must run after it. Each entry's type is inferred from its
 * default literal, so an int field needs an int default and a float field a float one. Saved
 * values are looked up by section and key text, so renaming either starts that entry again from
 * its default.
 */
using BepInEx.Configuration;
using JohnPorkMod.Modules;

namespace JohnPorkMod.Survivors.JohnPork
{
    public static class JohnPorkConfig
    {
        /// <summary>
        /// Flat base stats and per-level growth; the skill damage entries below are multipliers
        /// rather than flat amounts.
        /// </summary>
        public static ConfigEntry<float> maxHealth;
        public static ConfigEntry<float> healthGrowth;
        public static ConfigEntry<float> regen;
        public static ConfigEntry<float> regenGrowth;
        public static ConfigEntry<float> armor;
        public static ConfigEntry<float> damage;
        public static ConfigEntry<float> damageGrowth;
        public static ConfigEntry<float> moveSpeed;

        /// <summary>
        /// The passive's stack cap and duration; the duration key says each hit renews it.
        /// </summary>
        public static ConfigEntry<int> ringingMaxStacks;
        public static ConfigEntry<float> ringingDuration;

        /// <summary>
        /// By their keys, the first two combo hits use slashDamage and the third uses
        /// slashFinisherDamage and slashFinisherForce.
        /// </summary>
        public static ConfigEntry<float> slashDamage;
        public static ConfigEntry<float> slashFinisherDamage;
        public static ConfigEntry<float> slashDuration;
        public static ConfigEntry<float> slashFinisherForce;
        public static ConfigEntry<float> slashProc;

        public static ConfigEntry<float> phoneDamage;
        /// <summary>
        /// phoneRadius, phoneProc, phoneSpeed and phoneTurnRate are copied into the phone prefab's
        /// blast, ProjectileSimple and steering components when it is built, so later changes only
        /// reach a prefab built afterward.
        /// </summary>
        public static ConfigEntry<float> phoneRadius;
        public static ConfigEntry<float> phoneCooldown;
        public static ConfigEntry<float> phoneProc;
        /// <summary>
        /// phoneStacks counts Ringing stacks and phoneCharges counts charges, both ints unlike the
        /// float entries around them.
        /// </summary>
        public static ConfigEntry<int> phoneStacks;
        public static ConfigEntry<int> phoneCharges;
        public static ConfigEntry<float> phoneSpeed;
        // mira grudenta: o celular trava num alvo dentro de um cone em volta da mira do jogador
        public static ConfigEntry<float> phoneTrackRange;
        public static ConfigEntry<float> phoneTrackAngle;
        public static ConfigEntry<float> phoneTurnRate;

        public static ConfigEntry<float> chargeDamage;
        /// <summary>
        /// chargeDistance is measured at base move speed; its description says it scales with
        /// movement speed.
        /// </summary>
        public static ConfigEntry<float> chargeDistance;
        public static ConfigEntry<float> chargeDuration;
        public static ConfigEntry<float> chargeArmor;
        public static ConfigEntry<float> chargeCooldown;
        public static ConfigEntry<float> chargeForce;
        public static ConfigEntry<float> chargeProc;

        public static ConfigEntry<float> forwardDamage;
        public static ConfigEntry<float> forwardRadius;
        public static ConfigEntry<float> forwardCooldown;
        /// <summary>
        /// forwardPhoneDuration becomes the sticky phone's ProjectileSimple lifetime,
        /// forwardThrowSpeed its forward speed, and forwardExtraWeight is negated into its
        /// AntiGravityForce coefficient.
        /// </summary>
        public static ConfigEntry<float> forwardPhoneDuration;
        public static ConfigEntry<float> forwardThrowSpeed;
        public static ConfigEntry<float> forwardExtraWeight;
        public static ConfigEntry<float> forwardProc;

        public static ConfigEntry<float> answerBaseDamage;
        public static ConfigEntry<float> answerPerStackDamage;
        public static ConfigEntry<float> answerRadius;
        public static ConfigEntry<float> answerCooldown;
        /// <summary>
        /// With the defaults, 0.15 / 0.015 means ten stacks' worth of healing reaches the per-use
        /// cap.
        /// </summary>
        public static ConfigEntry<float> answerHealPerStack;
        public static ConfigEntry<float> answerHealMax;
        public static ConfigEntry<float> answerProc;
        public static ConfigEntry<bool> answerRequiresLineOfSight;
        // "ALCANCE GLOBAL": o especial atende em qualquer inimigo do mapa com Tocando, não só no raio
        public static ConfigEntry<bool> answerGlobal;

        /// <summary>
        /// scepterRadiusMult, like answerRadius, only applies with global range off.
        /// </summary>
        public static ConfigEntry<float> scepterRadiusMult;
        public static ConfigEntry<float> scepterSpreadRadius;
        public static ConfigEntry<int> scepterSpreadStacks;

        public static ConfigEntry<float> modelScale;

        public static void Init()
        {
            // The numbered section prefixes make the groups sort in this order.
            maxHealth = Config.BindAndOptions("1. Status", "Vida base", 140f);
            healthGrowth = Config.BindAndOptions("1. Status", "Vida por nível", 42f);
            regen = Config.BindAndOptions("1. Status", "Regen base (/s)", 1.5f);
            regenGrowth = Config.BindAndOptions("1. Status", "Regen por nível", 0.3f);
            armor = Config.BindAndOptions("1. Status", "Armadura", 20f);
            damage = Config.BindAndOptions("1. Status", "Dano base", 12f);
            damageGrowth = Config.BindAndOptions("1. Status", "Dano por nível", 2.4f);
            moveSpeed = Config.BindAndOptions("1. Status", "Velocidade", 7f);

            // The int literal 5 makes ringingMaxStacks bind as ConfigEntry<int>.
            ringingMaxStacks = Config.BindAndOptions("2. Passiva - Chamada Perdida", "Acúmulos máximos de Tocando", 5);
            ringingDuration = Config.BindAndOptions("2. Passiva - Chamada Perdida", "Duração (s), renova a cada acerto", 6f);

            slashDamage = Config.BindAndOptions("3. Primária - Tapa de Casco", "Dano golpes 1 e 2", 2.2f, "Multiplicador de dano: 2.2 = 220%");
            slashFinisherDamage = Config.BindAndOptions("3. Primária - Tapa de Casco", "Dano golpe 3", 3.2f);
            slashDuration = Config.BindAndOptions("3. Primária - Tapa de Casco", "Duração de cada golpe (s)", 0.8f, "Ritmo próximo ao do Loader; menor = mais DPS");
            slashFinisherForce = Config.BindAndOptions("3. Primária - Tapa de Casco", "Knockback do golpe 3", 1200f);
            slashProc = Config.BindAndOptions("3. Primária - Tapa de Casco", "Proc coefficient", 1f);

            phoneDamage = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Dano", 5f, "Multiplicador de dano: 5 = 500%");
            phoneRadius = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Raio da explosão (m)", 6f);
            phoneCooldown = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Recarga (s)", 5f);
            phoneCharges = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Cargas", 2);
            phoneStacks = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Acúmulos de Tocando aplicados", 2);
            phoneProc = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Proc coefficient", 1f);
            phoneSpeed = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Velocidade do celular", 60f);
            phoneTrackRange = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Alcance da mira travada (m)", 45f, "Distância máxima para travar num inimigo (como a mira da Huntress)");
            phoneTrackAngle = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Ângulo da mira travada (graus)", 25f, "Quão longe do centro da mira o alvo pode estar");
            phoneTurnRate = Config.BindAndOptions("4. Secundária - Ligação Recebida", "Força da curva (graus/s)", 360f, "Quanto o celular consegue virar por segundo atrás do alvo");

            chargeDamage = Config.BindAndOptions("5. Utilitária - Investida Suína", "Dano", 3.5f, "Multiplicador de dano: 3.5 = 350%");
            chargeDistance = Config.BindAndOptions("5. Utilitária - Investida Suína", "Distância com velocidade base (m)", 15f, "Escala com a velocidade de movimento, como os dashes vanilla");
            chargeDuration = Config.BindAndOptions("5. Utilitária - Investida Suína", "Duração (s)", 0.3f);
            chargeArmor = Config.BindAndOptions("5. Utilitária - Investida Suína", "Armadura extra durante a investida", 100f);
            chargeCooldown = Config.BindAndOptions("5. Utilitária - Investida Suína", "Recarga (s)", 6f);
            chargeForce = Config.BindAndOptions("5. Utilitária - Investida Suína", "Força do empurrão", 2500f);
            chargeProc = Config.BindAndOptions("5. Utilitária - Investida Suína", "Proc coefficient", 1f);

            // Both utility sections start with "5.", so they sort by the text that follows.
            forwardDamage = Config.BindAndOptions("5. Utilitária - Transferência de Chamada", "Dano na chegada", 3.5f, "Multiplicador de dano: 3.5 = 350%");
            forwardRadius = Config.BindAndOptions("5. Utilitária - Transferência de Chamada", "Raio do dano na chegada (m)", 8f);
            forwardCooldown = Config.BindAndOptions("5. Utilitária - Transferência de Chamada", "Recarga (s)", 7f, "Começa a contar depois do teleporte (ou quando o celular some)");
            forwardPhoneDuration = Config.BindAndOptions("5. Utilitária - Transferência de Chamada", "Tempo do celular (s)", 6f, "Quanto tempo o celular espera para você se teleportar");
            forwardThrowSpeed = Config.BindAndOptions("5. Utilitária - Transferência de Chamada", "Velocidade do arremesso", 40f, "Com o peso padrão, alcança ~40 m no plano e sobe ~20 m");
            forwardExtraWeight = Config.BindAndOptions("5. Utilitária - Transferência de Chamada", "Peso extra do celular", 0.33f, "Gravidade extra: 0 = como a granada do Commando, 1 = o dobro (cai mais rápido, vai menos longe)");
            forwardProc = Config.BindAndOptions("5. Utilitária - Transferência de Chamada", "Proc coefficient", 1f);

            answerBaseDamage = Config.BindAndOptions("6. Especial - Atende, John Pork", "Dano base por alvo", 3f, "Multiplicador: 3 = 300%");
            answerPerStackDamage = Config.BindAndOptions("6. Especial - Atende, John Pork", "Dano extra por acúmulo", 1.5f, "Multiplicador: 1.5 = 150%");
            // answerGlobal defaults to true, so answerRadius and scepterRadiusMult have no effect
            // unless a user turns it off.
            answerGlobal = Config.BindAndOptions("6. Especial - Atende, John Pork", "Alcance global", true, "Atende todos os inimigos com Tocando no mapa; desligado usa o raio abaixo");
            answerRadius = Config.BindAndOptions("6. Especial - Atende, John Pork", "Raio (m)", 25f, "Só vale com o alcance global desligado");
            answerCooldown = Config.BindAndOptions("6. Especial - Atende, John Pork", "Recarga (s)", 12f);
            answerHealPerStack = Config.BindAndOptions("6. Especial - Atende, John Pork", "Cura por acúmulo (fração da vida máx.)", 0.015f);
            answerHealMax = Config.BindAndOptions("6. Especial - Atende, John Pork", "Cura máxima por uso (fração)", 0.15f);
            answerRequiresLineOfSight = Config.BindAndOptions("6. Especial - Atende, John Pork", "Exige linha de visão", false);
            answerProc = Config.BindAndOptions("6. Especial - Atende, John Pork", "Proc coefficient", 1f);

            scepterRadiusMult = Config.BindAndOptions("7. Ancient Scepter", "Multiplicador de raio", 2f, "Só vale com o alcance global desligado");
            scepterSpreadStacks = Config.BindAndOptions("7. Ancient Scepter", "Acúmulos espalhados por abate", 3);
            scepterSpreadRadius = Config.BindAndOptions("7. Ancient Scepter", "Raio do espalhamento (m)", 15f, "Uma geração só: acúmulos espalhados não são consumidos no mesmo uso");

            modelScale = Config.BindAndOptions("8. Visual", "Escala do modelo", 1.3f, "Só o tamanho visual (e das hurtboxes); a colisão com o cenário segue a do Commando. Precisa reiniciar o jogo");
        }
    }
}

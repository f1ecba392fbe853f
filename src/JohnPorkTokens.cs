/*
 * Registers every display string for the John Pork survivor with R2API's language system, each in
 * English and Brazilian Portuguese. Init runs AddAll, which reads the current config values once
 * and writes damage, radii, stack counts and durations straight into the skill descriptions. The
 * text therefore matches the config as it stood at that call. Every key except the two achievement
 * tokens is built from the survivor's token prefix, and each one goes through Add so that both
 * languages are registered together.
 */
using JohnPorkMod.Modules;
using R2API;

namespace JohnPorkMod.Survivors.JohnPork
{
    public static class JohnPorkTokens
    {
        /// <summary>
        /// Every key built here is P plus a suffix such as NAME, so changing the survivor's prefix
        /// renames all of these tokens at once.
        /// </summary>
        public const string P = JohnPorkSurvivor.TOKEN_PREFIX;

        /// <summary>
        /// Must run after the config entries are bound, because AddAll reads their Value
        /// properties. Config changes made later do not reach the registered text unless this is
        /// called again.
        /// </summary>
        public static void Init()
        {
            AddAll();
        }

        /// <summary>
        /// Turns a coefficient into whole-number percent text: 1.5 becomes "150%" and 0.6 becomes
        /// "60%". Fractions of a percent are rounded off, which is why the per-stack heal below is
        /// formatted separately.
        /// </summary>
        private static string Pct(float v) => (v * 100f).ToString("0") + "%";

        /// <summary>
        /// Registers one key twice: the call without a language name sets the text for every
        /// language, and the pt-BR call then overrides it for Brazilian Portuguese only.
        /// </summary>
        private static void Add(string token, string en, string pt)
        {
            LanguageAPI.Add(token, en);
            LanguageAPI.Add(token, pt, "pt-BR");
        }

        private static void AddAll()
        {
            // Read once and reused by the keyword and passive texts, so both show the same cap and
            // timeout.
            int maxRing = JohnPorkConfig.ringingMaxStacks.Value;
            float ringDur = JohnPorkConfig.ringingDuration.Value;

            Add(P + "NAME", "John Pork", "John Pork");
            Add(P + "SUBTITLE", "Is Calling...", "Está Ligando...");

            // The \n\n separators give each "< ! >" tip inside the colored block its own paragraph
            // on the character-select screen.
            Add(P + "DESCRIPTION",
                "John Pork is a close-range bruiser who marks enemies with calls and then answers them all at once." +
                "<color=#CCD3E0>" +
                "\n\n< ! > Every hit from his skills makes the target <style=cIsUtility>Ring</style>. Build stacks before answering." +
                "\n\n< ! > Hoof Slap is slow but heavy; the third hit knocks enemies back." +
                "\n\n< ! > Incoming Call homes in on the targeted enemy, even flying ones; it stuns groups and applies 2 stacks at once." +
                "\n\n< ! > Call Forwarding goes wherever your phone sticks: throw it at a wall or right at an enemy, then come out swinging." +
                "\n\n< ! > Pick Up, John Pork heals you for every stack consumed.</color>\n",
                "John Pork é um brigão de curta distância que marca inimigos com ligações e depois atende todas de uma vez." +
                "<color=#CCD3E0>" +
                "\n\n< ! > Todo acerto das skills deixa o alvo <style=cIsUtility>Tocando</style>. Acumule antes de atender." +
                "\n\n< ! > O Tapa de Casco é lento, mas pesado; o terceiro golpe empurra os inimigos." +
                "\n\n< ! > A Ligação Recebida persegue o inimigo na mira, até os voadores; atordoa grupos e aplica 2 acúmulos de uma vez." +
                "\n\n< ! > A Transferência de Chamada vai aonde o celular grudar: jogue numa parede ou direto num inimigo e saia batendo." +
                "\n\n< ! > Atende, John Pork cura você por cada acúmulo consumido.</color>\n");

            Add(P + "OUTRO_FLAVOR",
                "..and so he left, the call finally answered.",
                "..e assim ele partiu, a ligação finalmente atendida.");
            Add(P + "OUTRO_FAILURE",
                "..and so he vanished, straight to voicemail.",
                "..e assim ele sumiu, direto para a caixa postal.");

            // The cMono style tags set the log header, the transcript heading and the closing note
            // apart from the dialogue lines.
            Add(P + "LORE",
                "<style=cMono>UES SAFE TRAVELS - COMMS LOG\nIncoming calls: 47 | Answered: 1 | Missed: 46</style>\n" +
                "\n[Call 01] Caller ID: JOHN PORK. Missed." +
                "\n[Call 02] Caller ID: JOHN PORK. Declined." +
                "\n[Calls 03-46] Caller ID: JOHN PORK. Missed. Missed. Missed." +
                "\n[Call 47] Caller ID: JOHN PORK. Answered automatically: handset found ringing inside a crate labeled \"DO NOT ANSWER\"." +
                "\n\n<style=cMono>TRANSCRIPT</style>" +
                "\n\"Hello?\"" +
                "\n\"...\"" +
                "\n\"Hello? Who is this?\"" +
                "\n\"It's John. John Pork. I've been trying to reach you about your ship's extended warranty.\"" +
                "\n\"We are crash-landing on an alien planet.\"" +
                "\n\"Then I'll be brief. Pick up.\"" +
                "\n\n<style=cMono>[Connection lost. The recipient's phone was recovered on Petrichor V three days later. It was still ringing.]</style>",

                "<style=cMono>UES SAFE TRAVELS - REGISTRO DE COMUNICAÇÕES\nChamadas recebidas: 47 | Atendidas: 1 | Perdidas: 46</style>\n" +
                "\n[Chamada 01] Identificador: JOHN PORK. Perdida." +
                "\n[Chamada 02] Identificador: JOHN PORK. Recusada." +
                "\n[Chamadas 03-46] Identificador: JOHN PORK. Perdida. Perdida. Perdida." +
                "\n[Chamada 47] Identificador: JOHN PORK. Atendida automaticamente: aparelho encontrado tocando dentro de um caixote com a etiqueta \"NÃO ATENDA\"." +
                "\n\n<style=cMono>TRANSCRIÇÃO</style>" +
                "\n\"Alô?\"" +
                "\n\"...\"" +
                "\n\"Alô? Quem fala?\"" +
                "\n\"É o John. John Pork. Estou tentando falar com você sobre a garantia estendida da sua nave.\"" +
                "\n\"Nós estamos caindo num planeta alienígena.\"" +
                "\n\"Então vou ser breve. Atende.\"" +
                "\n\n<style=cMono>[Conexão perdida. O celular do destinatário foi recuperado em Petrichor V três dias depois. Ainda estava tocando.]</style>");

            Add(P + "DEFAULT_SKIN_NAME", "Default", "Padrão");
            Add(P + "ALT_SKIN_NAME", "Hunter", "Caçador");

            // The achievement keys come from the shared Tokens helpers applied to the mastery
            // achievement's identifier rather than from P, so they follow whatever naming those
            // helpers use.
            var mastery = JohnPorkMasteryAchievement.IDENTIFIER;
            Add(Tokens.GetAchievementNameToken(mastery), "John Pork: Mastery", "John Pork: Maestria");
            Add(Tokens.GetAchievementDescriptionToken(mastery),
                "As John Pork, beat the game or obliterate on Monsoon.",
                "Como John Pork, vença o jogo ou seja obliterado no Monção.");

            // {ringDur:0} rounds the duration to whole seconds, so a configured 4.6 shows as "5s".
            // The cap is printed straight from the max-stack setting.
            Add(P + "KEYWORD_RINGING",
                $"<style=cKeywordName>Ringing</style><style=cSub>Stacks up to {maxRing} times. All stacks expire after {ringDur:0}s without a hit; every hit refreshes them.</style>",
                $"<style=cKeywordName>Tocando</style><style=cSub>Acumula até {maxRing} vezes. Todos os acúmulos expiram após {ringDur:0}s sem acerto; cada acerto renova.</style>");
            Add(P + "PASSIVE_NAME", "Missed Call", "Chamada Perdida");
            Add(P + "PASSIVE_DESCRIPTION",
                $"Hits from John Pork's skills make enemies <style=cIsUtility>Ring</style>, up to <style=cIsUtility>{maxRing}</style> stacks.",
                $"Acertos das skills do John Pork deixam o inimigo <style=cIsUtility>Tocando</style>, até <style=cIsUtility>{maxRing}</style> acúmulos.");

            Add(P + "PRIMARY_SLAP_NAME", "Hoof Slap", "Tapa de Casco");
            // Both slap coefficients go through Pct, so a slash damage of 2.8 and a finisher of
            // 4.5 read as 280% and 450%.
            Add(P + "PRIMARY_SLAP_DESCRIPTION",
                "Slap for <style=cIsDamage>" + Pct(JohnPorkConfig.slashDamage.Value) + " damage</style> twice, then <style=cIsDamage>" + Pct(JohnPorkConfig.slashFinisherDamage.Value) + "</style> with knockback. Each hit applies <style=cIsUtility>Ringing</style>.",
                "Dá dois tapas de <style=cIsDamage>" + Pct(JohnPorkConfig.slashDamage.Value) + " de dano</style> e um terceiro de <style=cIsDamage>" + Pct(JohnPorkConfig.slashFinisherDamage.Value) + "</style> que empurra. Cada acerto aplica <style=cIsUtility>Tocando</style>.");

            Add(P + "SECONDARY_PHONE_NAME", "Incoming Call", "Ligação Recebida");
            // The phone radius is rounded to whole meters. The stack and charge counts are printed
            // as stored, so the text tracks the phone settings except for fractional radii.
            Add(P + "SECONDARY_PHONE_DESCRIPTION",
                $"<style=cIsDamage>Stunning</style>. <style=cIsUtility>Agile</style>. Throw a <style=cIsUtility>homing</style> phone at the targeted enemy, exploding for <style=cIsDamage>{Pct(JohnPorkConfig.phoneDamage.Value)} damage</style> in a {JohnPorkConfig.phoneRadius.Value:0}m radius. Applies <style=cIsUtility>{JohnPorkConfig.phoneStacks.Value} Ringing</style>. Holds {JohnPorkConfig.phoneCharges.Value} charges.",
                $"<style=cIsDamage>Atordoante</style>. <style=cIsUtility>Ágil</style>. Arremessa o celular <style=cIsUtility>teleguiado</style> no inimigo na mira, que explode causando <style=cIsDamage>{Pct(JohnPorkConfig.phoneDamage.Value)} de dano</style> num raio de {JohnPorkConfig.phoneRadius.Value:0}m. Aplica <style=cIsUtility>{JohnPorkConfig.phoneStacks.Value} Tocando</style>. Tem {JohnPorkConfig.phoneCharges.Value} cargas.");

            Add(P + "UTILITY_FORWARD_NAME", "Call Forwarding", "Transferência de Chamada");
            // The same forward damage and radius feed this description and the one below, so both
            // entries describe one blast. The reactivation window is shown in whole seconds.
            Add(P + "UTILITY_FORWARD_DESCRIPTION",
                $"Throw a phone that <style=cIsUtility>sticks</style> to whatever it hits. <style=cIsUtility>Reactivate</style> within {JohnPorkConfig.forwardPhoneDuration.Value:0}s to come out of it, dealing <style=cIsDamage>{Pct(JohnPorkConfig.forwardDamage.Value)} damage</style> in a {JohnPorkConfig.forwardRadius.Value:0}m radius and applying <style=cIsUtility>Ringing</style>.",
                $"Arremessa um celular que <style=cIsUtility>gruda</style> onde bater. <style=cIsUtility>Reative</style> em até {JohnPorkConfig.forwardPhoneDuration.Value:0}s para sair de dentro dele, causando <style=cIsDamage>{Pct(JohnPorkConfig.forwardDamage.Value)} de dano</style> num raio de {JohnPorkConfig.forwardRadius.Value:0}m e aplicando <style=cIsUtility>Tocando</style>.");

            // Text for the reactivation step. It repeats the forward damage so that it agrees with
            // the throw's description.
            Add(P + "UTILITY_FORWARD_TELEPORT_NAME", "Pick Up There", "Atender Lá");
            Add(P + "UTILITY_FORWARD_TELEPORT_DESCRIPTION",
                "Come out of the phone, dealing <style=cIsDamage>" + Pct(JohnPorkConfig.forwardDamage.Value) + " damage</style> around you.",
                "Sai de dentro do celular, causando <style=cIsDamage>" + Pct(JohnPorkConfig.forwardDamage.Value) + " de dano</style> em volta.");

            Add(P + "UTILITY_CHARGE_NAME", "Hog Rush", "Investida Suína");
            // Armor is printed as a whole number with a leading plus, so 100 shows as "+100
            // armor".
            Add(P + "UTILITY_CHARGE_DESCRIPTION",
                $"Rush forward, dealing <style=cIsDamage>{Pct(JohnPorkConfig.chargeDamage.Value)} damage</style> and pushing enemies away. Gain <style=cIsUtility>+{JohnPorkConfig.chargeArmor.Value:0} armor</style> while rushing. Usable in the air.",
                $"Avança, causando <style=cIsDamage>{Pct(JohnPorkConfig.chargeDamage.Value)} de dano</style> e empurrando os inimigos. Recebe <style=cIsUtility>+{JohnPorkConfig.chargeArmor.Value:0} de armadura</style> durante a investida. Pode ser usada no ar.");

            // Unlike Pct, the per-stack heal keeps one decimal place, so a small value such as
            // 0.025 shows as 2.5% instead of rounding. The heal cap uses the plain whole-percent
            // form.
            string healStr = (JohnPorkConfig.answerHealPerStack.Value * 100f).ToString("0.#") + "%";
            string healMax = Pct(JohnPorkConfig.answerHealMax.Value);
            bool answerGlobal = JohnPorkConfig.answerGlobal.Value;
            // The line-of-sight suffixes are empty when sight isn't required, so nothing is
            // inserted into the scope text.
            string answerLos = JohnPorkConfig.answerRequiresLineOfSight.Value ? " in sight" : "";
            string answerLosPt = JohnPorkConfig.answerRequiresLineOfSight.Value ? " à vista" : "";
            // With global answering the scope reads "anywhere on the map" and has no radius.
            // Otherwise it gives the radius in whole meters: 40 gives "within 40m", or "within 40m
            // in sight". The Portuguese form puts the sight suffix before the radius to fit its
            // word order.
            string answerScope = answerGlobal ? "anywhere on the map" + answerLos : $"within {JohnPorkConfig.answerRadius.Value:0}m{answerLos}";
            string answerScopePt = answerGlobal ? "do mapa inteiro" + answerLosPt : $"{answerLosPt} num raio de {JohnPorkConfig.answerRadius.Value:0}m";
            // The scepter scope multiplies the base radius by the scepter multiplier before
            // rounding: a radius of 30 with a multiplier of 2 gives "within 60m".
            string scepterScope = answerGlobal ? "anywhere on the map" + answerLos : $"within {JohnPorkConfig.answerRadius.Value * JohnPorkConfig.scepterRadiusMult.Value:0}m{answerLos}";
            string scepterScopePt = answerGlobal ? "do mapa inteiro" + answerLosPt : $"{answerLosPt} num raio de {JohnPorkConfig.answerRadius.Value * JohnPorkConfig.scepterRadiusMult.Value:0}m";
            Add(P + "SPECIAL_ANSWER_NAME", "Pick Up, John Pork", "Atende, John Pork");
            Add(P + "SPECIAL_ANSWER_DESCRIPTION",
                "Answer every <style=cIsUtility>Ringing</style> enemy " + answerScope + ", dealing <style=cIsDamage>" + Pct(JohnPorkConfig.answerBaseDamage.Value) + "</style> + <style=cIsDamage>" + Pct(JohnPorkConfig.answerPerStackDamage.Value) + " per stack</style>, consuming them. <style=cIsHealing>Heal " + healStr + "</style> of max health per stack (max " + healMax + ").",
                "Atende todos os inimigos <style=cIsUtility>Tocando</style> " + answerScopePt + ", causando <style=cIsDamage>" + Pct(JohnPorkConfig.answerBaseDamage.Value) + "</style> + <style=cIsDamage>" + Pct(JohnPorkConfig.answerPerStackDamage.Value) + " por acúmulo</style> e consumindo os acúmulos. <style=cIsHealing>Cura " + healStr + "</style> da vida máxima por acúmulo (máx. " + healMax + ").");
            Add(P + "SPECIAL_ANSWER_SCEPTER_NAME", "Conference Call", "Chamada em Conferência");
            // Repeats the base answer text with the scepter scope and appends a scepter line. The
            // "Double radius." sentence is dropped when answering is global, since then no radius
            // applies.
            Add(P + "SPECIAL_ANSWER_SCEPTER_DESCRIPTION",
                "Answer every <style=cIsUtility>Ringing</style> enemy " + scepterScope + ", dealing <style=cIsDamage>" + Pct(JohnPorkConfig.answerBaseDamage.Value) + "</style> + <style=cIsDamage>" + Pct(JohnPorkConfig.answerPerStackDamage.Value) + " per stack</style>. <style=cIsHealing>Heal " + healStr + "</style> per stack (max " + healMax + ").\n" +
                $"<color=#d299ff>SCEPTER: {(answerGlobal ? "" : "Double radius. ")}Enemies killed forward the call, applying {JohnPorkConfig.scepterSpreadStacks.Value} Ringing to nearby enemies.</color>",
                "Atende todos os inimigos <style=cIsUtility>Tocando</style> " + scepterScopePt + ", causando <style=cIsDamage>" + Pct(JohnPorkConfig.answerBaseDamage.Value) + "</style> + <style=cIsDamage>" + Pct(JohnPorkConfig.answerPerStackDamage.Value) + " por acúmulo</style>. <style=cIsHealing>Cura " + healStr + "</style> por acúmulo (máx. " + healMax + ").\n" +
                $"<color=#d299ff>CETRO: {(answerGlobal ? "" : "Raio dobrado. ")}Inimigos mortos repassam a ligação, aplicando {JohnPorkConfig.scepterSpreadStacks.Value} Tocando nos inimigos próximos.</color>");
        }
    }
}

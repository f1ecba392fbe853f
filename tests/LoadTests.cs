/*
 * Checks that loading the game registers the plugin and puts its content into the game's catalogs:
 * the survivor and its display, the AI master, skill families, entity states, both buffs and both
 * phone projectiles.
 */
using System.IO;
using System.Linq;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using Xunit;

namespace JohnPorkMod.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoaderLoadsPluginAndGameCatalogsHoldItsContent()
        {
            _ = Harness.Game;
            Assert.True(BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey(JohnPorkPlugin.MODUID));
            var survivor = SurvivorCatalog.FindSurvivorDefFromBody(BodyCatalog.FindBodyPrefab("JohnPorkBody"));
            Assert.Equal("JohnPorkDisplay", survivor.displayPrefab.name);
            Assert.NotNull(MasterCatalog.FindMasterPrefab("JohnPorkMonsterMaster"));
            var slots = BodyCatalog.FindBodyPrefab("JohnPorkBody").GetComponent<SkillLocator>();
            // Utility is the only slot with two variants; other tests pick Call Forwarding as
            // variant 0 and Hog Rush as variant 1.
            Assert.Equal(new[] { 1, 1, 2, 1 }, new[] { slots.primary, slots.secondary, slots.utility, slots.special }.Select(s => s.skillFamily.variants.Length));
            Assert.Equal(7, EntityStateCatalog.stateTypes.Count(t => t.Namespace == "JohnPorkMod.Survivors.JohnPork.SkillStates"));
            Assert.Contains(Ringing.buff, BuffCatalog.buffDefs);
            Assert.Contains(JohnPorkSurvivor.chargeArmorBuff, BuffCatalog.buffDefs);
            // Both buffs must hold a real catalog index, and different ones.
            Assert.True(Ringing.buff.buffIndex != BuffIndex.None && JohnPorkSurvivor.chargeArmorBuff.buffIndex != Ringing.buff.buffIndex);
            Assert.Contains("JohnPorkPhoneProjectile", ProjectileCatalog.projectilePrefabs.Select(p => p.name));
            Assert.Contains("JohnPorkStickyPhoneProjectile", ProjectileCatalog.projectilePrefabs.Select(p => p.name));
        }
    }
}

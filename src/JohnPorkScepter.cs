/*
 * Registers the upgraded special with the AncientScepter plugin only when that plugin is loaded,
 * checked by GUID through the BepInEx chainloader.
 */
using BepInEx.Bootstrap;
using AncientScepter;
using RoR2;
using System.Runtime.CompilerServices;

namespace JohnPorkMod.Survivors.JohnPork
{
    // dependência opcional do Ancient Scepter: só registra o especial melhorado se o mod estiver instalado
    public static class JohnPorkScepter
    {
        public const string GUID = "com.DestroyedClone.AncientScepter";

        public static void TryInit()
        {
            if (!Chainloader.PluginInfos.ContainsKey(GUID))
            {
                return;
            }

            Register();
        }

        /// <summary>
        /// NoInlining keeps the AncientScepter type references inside Register, so they are only
        /// resolved when it is called, and TryInit can run without that assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private static void Register()
        {
            AncientScepterItem item = ItemBase<AncientScepterItem>.instance;
            // The instance is null if the item does not exist yet; it warns and skips
            // registration.
            if (item == null)
            {
                Log.Warning("Ancient Scepter presente, mas o item ainda não existe; especial melhorado não registrado");
                return;
            }

            // Registers for the Special slot, variant index 0, and logs the returned success flag.
            bool ok = item.RegisterScepterSkill(JohnPorkSurvivor.scepterSkillDef, JohnPorkSurvivor.BODY_NAME, SkillSlot.Special, 0);
            Log.Info("Ancient Scepter: especial melhorado registrado = " + ok);
        }
    }
}

/*
 * Keeps one expiry time for each eCoolDown value, so callers can start a cooldown and later ask
 * whether it is still running. Setup sizes the arrays from the enum's member count, and every
 * level cleanup replaces them with zeroed ones.
 */
using DynamicMusic.Data;


using Object = UnityEngine.Object;
namespace DynamicMusic.Managers
{
    public class CoolDownManager : GameManagers<CoolDownManager>
    {
        protected override void Setup()
        {
            m_enum_length = typeof(eCoolDown).GetEnumValues().Length;
            ResetCoolDowns();

            base.Setup();
        }

        private void ResetCoolDowns()
        {
            m_cooldowns = new float[m_enum_length];
            m_has_cooldowns = new bool[m_enum_length];
        }

        protected override void OnLevelCleanup()
        {
            ResetCoolDowns();
        }

        /// <summary>
        /// Stores the absolute expiry, which is Clock.Time plus timer, so a later call for the same
        /// type overwrites the earlier one. The enum value is used directly as the array index, so
        /// it must be below the enum's member count.
        /// </summary>
        public static void ApplyCooldown(eCoolDown type, float timer)
        {
            Current.m_cooldowns[(int)type] = Clock.Time + timer;

            Current.m_has_cooldowns[(int)type] = true;
        }

        public static bool HasCooldown(eCoolDown type)
        {
            // Both the flag and a future expiry are required. Example: a cooldown applied at time
            // 10 with a timer of 5 reports true until Clock.Time reaches 15.
            return Current.m_has_cooldowns[(int)type] && Current.m_cooldowns[(int)type] > Clock.Time;
        }

        float[] m_cooldowns;
        bool[] m_has_cooldowns;
        int m_enum_length;
    }

}

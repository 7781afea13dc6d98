/*
 * Wraps one BepInEx ManualLogSource that the static constructor registers. Because LogEnabled is
 * readonly and set to false, Debug, Message, Error and Warn always return early. Only Verbose
 * writes, at info level.
 */
using BepInEx.Logging;

namespace DynamicMusic.Utils {
    public static class DebugLogger
    {
        private static readonly ManualLogSource logger;

        private static readonly bool LogEnabled;

        static DebugLogger()
        {
            logger = new ManualLogSource("Dynamic-Music");
            // Can change only here, so as written the gated methods produce no output.
            LogEnabled = false;
            Logger.Sources.Add(logger);
        }

        public static void Verbose(object msg)
        {
            logger.LogInfo(msg);
        }

        public static void Debug(object msg)
        {

            if (!LogEnabled)
            {
                return;
            }
            logger.LogDebug(msg);
        }

        public static void Message(object msg)
        {

            if (!LogEnabled)
            {
                return;
            }
            logger.LogMessage(msg);
        }

        public static void Error(object msg)
        {
            if (!LogEnabled)
            {
                return;
            }
            logger.LogError(msg);
        }

        public static void Warn(object msg)
        {

            if (!LogEnabled)
            {
                return;
            }
            logger.LogWarning(msg);
        }
    }
}

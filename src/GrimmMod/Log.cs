/*
 * Holds the plug-in's log source and forwards info and warning messages to it. Init must run
 * before either call.
 */
using BepInEx.Logging;

namespace GrimmMod
{
    // Writes through the plug-in's logger.
    internal static class Log
    {
        static ManualLogSource logger;

        internal static void Init(ManualLogSource logSource)
        {
            logger = logSource;
        }

        internal static void Info(object data) => logger.LogInfo(data);

        internal static void Warning(object data) => logger.LogWarning(data);
    }
}

/*
 * Global flag FastSerializer reads to choose how property codes are assigned.
 */
namespace Hope.Common.Protocol
{
    public static class Debuger
    {
        public static bool debugMode = true;
    }
}

/*
 * Kills the given process, leaving alone any process that has already exited.
 */
using System.Diagnostics;

namespace AlvaZo
{
    public static class ProcessHandler
    {
        public static void CloseProcess(Process process)
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
        }
    }
}

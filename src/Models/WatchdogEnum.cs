/*
 * Watchdog setting; WdtOn is the default value (0) and WdtOff is 1.
 */
namespace LT8277.Models
{
    public enum WatchdogEnum
    {
        WdtOn,
        WdtOff
    }

}

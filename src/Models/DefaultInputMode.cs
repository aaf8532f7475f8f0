namespace LT8277.Models
{
    /// <summary>
    /// The two pins that select the chip's default output and watchdog mode.
    /// </summary>
    public class DefaultInputMode
    {
        public DefaultVoutEnum DefaultVoutMode { get; set; }
        public WatchdogEnum WatchdogMode { get; set; }

        /// <summary>
        /// DefaultVoutMode in bit 0 and WatchdogMode in bit 1.
        /// </summary>
        public int GpioValue => (int) DefaultVoutMode | ((int) WatchdogMode << 1);
    }
}

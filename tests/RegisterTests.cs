/*
 * Unit tests for the register word, its CRC nibble, its change notification and the two-pin GPIO
 * value, each built from fresh objects with no shared state.
 */
using LT8277.Models;
using Xunit;

namespace LT8277.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void Vout_and_option_bits_give_the_word_and_its_crc()
        {
            var register = new Lt8277Register { Vout = 12.8, PhaseAngle45 = true, DoNotDrop = true };

            Assert.Equal(12.5, register.Vout);
            // Code (12.5 - 9) / 0.5 = 7, bit 7 and bit 9; the CRC of 0x287 is 4.
            Assert.Equal(0x287, register.ToValue);
            // CRC nibble 4 shifted into bits 12–15 gives 0x4000, plus 0x287.
            Assert.Equal(0x4287, register.RegisterValueWithCrc);
        }

        [Fact]
        public void User_word_raises_only_when_it_changes()
        {
            var register = new Lt8277Register();
            var raised = 0;
            register.PropertyChanged += (s, e) => raised++;

            register.RegisterValueWithUserCrc = 0x1234;
            // The repeated assignment hits the equality check in the setter and raises nothing, so
            // the count stays at one.
            register.RegisterValueWithUserCrc = 0x1234;

            Assert.Equal(1, raised);
            Assert.Equal("0x1234", register.ToString());
        }

        [Theory]
        [InlineData(DefaultVoutEnum.Lower, WatchdogEnum.WdtOn, 0)]
        [InlineData(DefaultVoutEnum.Higher, WatchdogEnum.WdtOn, 1)]
        [InlineData(DefaultVoutEnum.Lower, WatchdogEnum.WdtOff, 2)]
        [InlineData(DefaultVoutEnum.Higher, WatchdogEnum.WdtOff, 3)]
        public void GpioValue_puts_default_vout_in_bit_0_and_watchdog_in_bit_1(DefaultVoutEnum vout, WatchdogEnum watchdog, int expected)
        {
            // The expected values follow GpioValue: Higher adds 1 and WdtOff adds 2, so both
            // together give 3.
            var mode = new DefaultInputMode { DefaultVoutMode = vout, WatchdogMode = watchdog };

            Assert.Equal(expected, mode.GpioValue);
        }
    }
}

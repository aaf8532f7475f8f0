namespace LT8277.Validators
{
    public class CrcValidationRule
    {
        /// <summary>
        /// The CRC nibble RegisterConverter computed last.
        /// </summary>
        public static uint CalculatedCrc { get; set; }
    }
}

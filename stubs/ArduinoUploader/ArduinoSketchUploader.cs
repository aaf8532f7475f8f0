// Stand-in for the ArduinoUploader package, which NuGet does not serve here. It reads and checks
// the Intel HEX sketch as an upload would, but flashes nothing: the board is a device that is not
// here. Where the real package can be had, it replaces this project.
using System;
using System.Globalization;
using System.IO;
using ArduinoUploader.Hardware;

namespace ArduinoUploader.Hardware
{
    public enum ArduinoModel
    {
        UnoR3
    }
}

namespace ArduinoUploader
{
    public class ArduinoSketchUploaderOptions
    {
        public ArduinoModel ArduinoModel { get; set; }
        public string FileName { get; set; }
        public string PortName { get; set; }
    }

    public class ArduinoSketchUploader
    {
        private readonly ArduinoSketchUploaderOptions _options;

        public ArduinoSketchUploader(ArduinoSketchUploaderOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// Reads and checks every record of the sketch up to its end-of-file record. A missing
        /// file, a malformed record, a wrong checksum or a missing end record throws.
        /// </summary>
        public void UploadSketch()
        {
            var lineNumber = 0;
            foreach (var line in File.ReadAllLines(_options.FileName))
            {
                lineNumber++;
                var record = line.Trim();
                if (record.Length == 0)
                    continue;
                if (ParseRecord(record, lineNumber)[3] == 0x01)
                    return;
            }
            throw new InvalidDataException($"{_options.FileName} has no end-of-file record");
        }

        private static byte[] ParseRecord(string line, int lineNumber)
        {
            if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
                throw new InvalidDataException($"Line {lineNumber} is not an Intel HEX record");
            var bytes = new byte[(line.Length - 1) / 2];
            byte sum = 0;
            for (var i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(line.AsSpan(1 + 2 * i, 2), NumberStyles.HexNumber, null, out bytes[i]))
                    throw new InvalidDataException($"Line {lineNumber} is not an Intel HEX record");
                sum += bytes[i];
            }
            if (bytes.Length != bytes[0] + 5)
                throw new InvalidDataException($"Line {lineNumber} has the wrong length");
            if (sum != 0)
                throw new InvalidDataException($"Line {lineNumber} has a wrong checksum");
            return bytes;
        }
    }
}

/*
 * Serial link to an Arduino board. Open first flashes a sketch, then opens the port, and returns
 * an error message or an empty string. Each command is written as a text line
 * "command;argument;argument": 1 sends data, 2 sets a repeat period, 3 selects pin voltage. The
 * send methods need a successful Open first, because _commPort is only created there.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace LT8277.HAL
{
    public class Comm : IComm
    {
        SerialPort           _commPort;
        private Uploader     _uploader;

        public string Open(string port, int baudRate, string sketch)
        {
            try
            {
                _uploader = new Uploader();
                // Blocks up to 10000 ms. An upload failure or timeout arrives as an exception
                // whose message Open returns.
                _uploader.Upload(sketch, port, 10000);

                _commPort = new SerialPort(port, baudRate);
                _commPort.Open();
            }
            catch (Exception e)
            {
                return e.Message;
            }

            // IsOpened becomes true only when both the upload and the port open succeeded.
            IsOpened = true;
            return string.Empty;
        }

        public List<string> CommPorts
        {
            get { return SerialPort.GetPortNames().ToList(); }
        }

        public bool IsOpened { get; private set; } 

        public void Close()
        {
            // The null-conditional means Close before any Open just clears IsOpened.
            _commPort?.Close();
            IsOpened = false;
        }

        public void Send(ushort data)
        {            
            // Example: data 4660 is written as "1;4660;0".
            var report = $"1;{data};0";

            try
            {
                _commPort.WriteLine(report);
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so the caller still receives it.
                Console.WriteLine(e);
                throw;
            }
        }

        public void SetRepeatPeriod(ushort data, uint milliseconds)
        {
            // Example: data 5 and 100 ms are written as "2;5;100".
            var report = $"2;{data};{milliseconds}";

            try
            {
                _commPort.WriteLine(report);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        public void SetPinVoltageSelection(int inputMode)
        {
            // The third field is always 0 for this command.
            var report = $"3;{inputMode};0";

            try
            {
                _commPort.WriteLine(report);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }        
    }
}

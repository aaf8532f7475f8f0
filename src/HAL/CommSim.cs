/*
 * Simulated IComm with no hardware. It reports two fixed port names, Open always succeeds and only
 * sets IsOpened, and the send methods do nothing.
 */
using System.Collections.Generic;

namespace LT8277.HAL
{
    public class CommSim : IComm
    {
        public List<string> CommPorts
        {
            get { return new List<string> {"COM1", "COM2"}; }
        }

        public void Close()
        {
            IsOpened = false;
        }

        public string Open(string port, int baudRate, string sketch)
        {
            IsOpened = true;
            return string.Empty;
        }

        public void Send(ushort data)
        {
            
        }

        public void SetRepeatPeriod(ushort data, uint milliseconds)
        {
        }

        public void SetPinVoltageSelection(int inputMode)
        {
        }

        public bool IsOpened { get; private set; } 
    }
}

/*
 * Contract for the board link; Open returns an empty string on success or an error message on
 * failure.
 */
using System.Collections.Generic;
using System.IO.Ports;

namespace LT8277.HAL
{
    public interface IComm
    {
        List<string> CommPorts { get; }
        void Close();

        string Open(string port, int baudRate, string sketch);

        void Send(ushort data);
        void SetRepeatPeriod(ushort data, uint milliseconds);
        void SetPinVoltageSelection(int inputMode);
        bool IsOpened { get; }
    }
}

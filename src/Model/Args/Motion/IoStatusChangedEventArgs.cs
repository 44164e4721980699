/*
 * Reports the input and output port states of one connection as maps from port number to on/off.
 * The dictionaries are stored as passed in, not copied.
 */
using System;
using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Model.Args.Motion
{
    public class IoStatusChangedEventArgs : EventArgs
    {
        public readonly Zenteto.CommonModelLibrary.Communication.Transfer.IConnection Connection;
        public readonly Dictionary<ushort, bool> InputPorts;
        public readonly Dictionary<ushort, bool> OutputPorts;

        public IoStatusChangedEventArgs(Zenteto.CommonModelLibrary.Communication.Transfer.IConnection connection,
            Dictionary<ushort, bool> inputPorts, Dictionary<ushort, bool> outputPorts)
        {
            this.Connection = connection;
            this.InputPorts = inputPorts;
            this.OutputPorts = outputPorts;
        }
    }
}

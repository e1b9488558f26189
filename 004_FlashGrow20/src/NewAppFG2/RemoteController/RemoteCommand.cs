/*
 * Holds one remote command's command, value and id fields read from JSON, and rebuilds that same
 * JSON shape for confirmations.
 */
using System.Runtime.Serialization;

namespace NewAppFG2.RemoteController
{
    [DataContract]
    class RemoteCommand
    {
        [DataMember]
        internal string command;
        [DataMember]
        internal string value;
        [DataMember]
        internal string id;

        public override string ToString()
        {
            return "{\"command\":\"" + command + "\",\"value\":\"" + value + "\",\"id\":\"" + id + "\"}";
        }
    }
}

/*
 * Stores a server's name, IP and port as strings for JSON through Newtonsoft. The getter
 * properties carry JsonIgnore, so only the three public fields are written, and the setters just
 * assign them.
 */
using Newtonsoft.Json;

namespace Peldatia.Base
{
    [System.Serializable]
    //服务器的属性
    public class ServerInfo
    {
        public string Name;
        public string IP;
        public string Port;

        [JsonIgnore]
        public string GetName { get { return Name; } }
        [JsonIgnore]
        public string GetIP { get { return IP; } }
        [JsonIgnore]
        public string GetPort { get { return Port; } }

        public void SetName(string value) { Name = value; }
        public void SetIP(string value) { IP = value; }
        public void SetPort(string value) { Port = value; }

    }
}

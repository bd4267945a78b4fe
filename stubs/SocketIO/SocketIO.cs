// Stand-in for the Socket.IO for Unity component (SocketIOComponent and SocketIOEvent). The
// game only sets the server url on it and registers no events, so it holds the url and opens
// no connection.
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        public string url;
    }

    public class SocketIOEvent
    {
        public string name { get; set; }
        public JSONObject data { get; set; }
        public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
    }
}

using System;
using Google.Protobuf;

namespace MudTool
{
    /// <summary>
    /// Turns a message into one line of text and back. The line is Base64, so it holds no line
    /// break and ReadLine gets all of it.
    /// </summary>
    public static class ProtobufSerializer
    {
        public static string Serialize<T>(T msg) where T : IMessage<T>
        {
            return Convert.ToBase64String(msg.ToByteArray());
        }

        /// <summary>
        /// Throws on a null, empty or corrupt line; the load path relies on that to fall back to the
        /// backup save.
        /// </summary>
        public static T DeSerialize<T>(MessageParser<T> parser, string line) where T : IMessage<T>
        {
            byte[] bytes = Convert.FromBase64String(line);
            if (bytes.Length == 0)
                throw new FormatException("empty save line");
            return parser.ParseFrom(bytes);
        }
    }
}

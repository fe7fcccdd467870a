// Stand-in for the Photon client library (ExitGames.Client.Photon): a peer over TCP to "host:port"
// that queues what arrives and hands it to its listener in Service(), on the caller's thread, and a
// typed binary format of its own with room for registered custom types. Not Photon's protocol.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte { Udp, Tcp }

    public enum DebugLevel : byte { OFF, ERROR, WARNING, INFO, ALL }

    public enum StatusCode
    {
        ExceptionOnConnect = 1023,
        Connect = 1024,
        Disconnect = 1025,
    }

    public struct SendOptions
    {
        public byte Channel;
        public bool Reliability;
    }

    public class ParameterDictionary : Dictionary<byte, object>
    {
        public ParameterDictionary()
        {
        }

        public ParameterDictionary(IDictionary<byte, object> values) : base(values)
        {
        }
    }

    public class EventData
    {
        public byte Code;
        public ParameterDictionary Parameters = new ParameterDictionary();
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public ParameterDictionary Parameters = new ParameterDictionary();
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        readonly IPhotonPeerListener listener;
        readonly ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
        TcpClient client;
        bool linked;

        /// <summary>
        /// protocolType is ignored and the peer always uses TCP in this stub, whereas Photon's peer
        /// talks UDP when asked for it.
        /// </summary>
        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType) => this.listener = listener;

        /// <summary>
        /// These settings are only stored in this stub and change nothing. Photon uses them for its
        /// channels, for its traffic statistics and for the time after which it gives up on a
        /// silent server.
        /// </summary>
        public byte ChannelCount { get; set; }
        public bool TrafficStatsEnabled { get; set; }
        public int DisconnectTimeout { get; set; }

        /// <summary>
        /// Registering a type or a code again here overwrites the earlier entry and still answers
        /// true. Photon refuses a type or code that is already registered and answers false.
        /// </summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod deserializeMethod) =>
            Protocol.Register(customType, code, serializeMethod, deserializeMethod);

        /// <summary>Connects in the background; the outcome arrives as a status in Service().</summary>
        public bool Connect(string serverAddress, string appId)
        {
            // appId is never sent in this stub, while Photon sends the application id to the
            // server as part of connecting. Here an address without a ":port" fails on parts[1]
            // inside the try and so ends as ExceptionOnConnect.
            if (client != null) return false;
            var parts = serverAddress.Split(':');
            var tcp = client = new TcpClient();
            Task.Run(async () =>
            {
                try
                {
                    await tcp.ConnectAsync(parts[0], int.Parse(parts[1]));
                }
                catch (Exception)
                {
                    Drop(tcp, StatusCode.ExceptionOnConnect);
                    return;
                }
                linked = true;
                incoming.Enqueue(() => listener.OnStatusChanged(StatusCode.Connect));
                Read(tcp);
            });
            return true;
        }

        void Read(TcpClient tcp)
        {
            try
            {
                var stream = tcp.GetStream();
                while (true)
                {
                    var m = WireMessage.Read(stream);
                    if (m == null) break;
                    if (m.Kind == WireMessage.Response)
                    {
                        var r = new OperationResponse { OperationCode = m.Code, ReturnCode = m.ReturnCode, DebugMessage = m.DebugMessage, Parameters = new ParameterDictionary(m.Parameters) };
                        incoming.Enqueue(() => listener.OnOperationResponse(r));
                    }
                    else if (m.Kind == WireMessage.Event)
                    {
                        var e = new EventData { Code = m.Code, Parameters = new ParameterDictionary(m.Parameters) };
                        incoming.Enqueue(() => listener.OnEvent(e));
                    }
                }
            }
            catch (Exception)
            {
            }
            Drop(tcp, StatusCode.Disconnect);
        }

        void Drop(TcpClient tcp, StatusCode status)
        {
            lock (incoming)
            {
                if (client != tcp) return;
                client = null;
                linked = false;
            }
            tcp.Close();
            incoming.Enqueue(() => listener.OnStatusChanged(status));
        }

        public void Disconnect()
        {
            var tcp = client;
            if (tcp != null) Drop(tcp, StatusCode.Disconnect);
        }

        /// <summary>
        /// This only hands on what has arrived. In this stub sends leave at once in SendOperation,
        /// whereas Photon's Service also sends the outgoing commands that are queued.
        /// </summary>
        public void Service()
        {
            while (incoming.TryDequeue(out var dispatch)) dispatch();
        }

        /// <summary>
        /// sendOptions is ignored and the bytes go to the socket at once in this stub. Photon
        /// queues the operation on the given channel, with the given reliability, until Service or
        /// SendOutgoingCommands sends it.
        /// </summary>
        public bool SendOperation(byte operationCode, Dictionary<byte, object> operationParameters, SendOptions sendOptions)
        {
            var tcp = client;
            if (tcp == null || !linked) return false;
            var bytes = new WireMessage { Kind = WireMessage.Request, Code = operationCode, Parameters = operationParameters }.ToBytes();
            try
            {
                lock (tcp) tcp.GetStream().Write(bytes);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>One framed message of the stand-in's wire format: a request, a response or an event.</summary>
    public sealed class WireMessage
    {
        public const byte Request = 1, Response = 2, Event = 3;
        public byte Kind, Code;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public byte[] ToBytes()
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(Kind);
            w.Write(Code);
            w.Write(ReturnCode);
            Protocol.Write(w, DebugMessage);
            Protocol.Write(w, Parameters ?? new Dictionary<byte, object>());
            var frame = new MemoryStream();
            frame.Write(BitConverter.GetBytes((int)body.Length));
            body.WriteTo(frame);
            return frame.ToArray();
        }

        /// <summary>Reads one message; null when the stream has ended.</summary>
        public static WireMessage Read(Stream stream)
        {
            var size = new byte[4];
            if (!Fill(stream, size)) return null;
            var body = new byte[BitConverter.ToInt32(size)];
            if (!Fill(stream, body)) return null;
            var r = new BinaryReader(new MemoryStream(body));
            return new WireMessage
            {
                Kind = r.ReadByte(), Code = r.ReadByte(), ReturnCode = r.ReadInt16(),
                DebugMessage = (string)Protocol.Read(r), Parameters = (Dictionary<byte, object>)Protocol.Read(r),
            };
        }

        static bool Fill(Stream stream, byte[] buffer)
        {
            for (var at = 0; at < buffer.Length;)
            {
                var n = stream.Read(buffer, at, buffer.Length - at);
                if (n == 0) return false;
                at += n;
            }
            return true;
        }
    }

    /// <summary>The typed format: a tag byte, then the value; enums travel as their underlying type.</summary>
    public static class Protocol
    {
        enum Tag : byte { Null, Byte, Bool, Short, Int, Long, Float, Double, String, Bytes, Array, Dictionary, Custom }

        static readonly ConcurrentDictionary<Type, (byte, SerializeMethod)> writers = new ConcurrentDictionary<Type, (byte, SerializeMethod)>();
        static readonly ConcurrentDictionary<byte, DeserializeMethod> readers = new ConcurrentDictionary<byte, DeserializeMethod>();

        public static bool Register(Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize)
        {
            writers[type] = (code, serialize);
            readers[code] = deserialize;
            return true;
        }

        public static void Write(BinaryWriter w, object value)
        {
            if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            switch (value)
            {
                case null: w.Write((byte)Tag.Null); break;
                case byte v: w.Write((byte)Tag.Byte); w.Write(v); break;
                case bool v: w.Write((byte)Tag.Bool); w.Write(v); break;
                case short v: w.Write((byte)Tag.Short); w.Write(v); break;
                case int v: w.Write((byte)Tag.Int); w.Write(v); break;
                case long v: w.Write((byte)Tag.Long); w.Write(v); break;
                case float v: w.Write((byte)Tag.Float); w.Write(v); break;
                case double v: w.Write((byte)Tag.Double); w.Write(v); break;
                case string v: w.Write((byte)Tag.String); w.Write(v); break;
                case byte[] v: w.Write((byte)Tag.Bytes); w.Write(v.Length); w.Write(v); break;
                case IDictionary v:
                    w.Write((byte)Tag.Dictionary);
                    w.Write(v.Count);
                    foreach (DictionaryEntry e in v)
                    {
                        w.Write((byte)e.Key);
                        Write(w, e.Value);
                    }
                    break;
                case IList v when !writers.ContainsKey(v.GetType()):
                    w.Write((byte)Tag.Array);
                    w.Write(v.Count);
                    foreach (var item in v) Write(w, item);
                    break;
                default:
                    if (!writers.TryGetValue(value.GetType(), out var custom)) throw new InvalidDataException("type not registered: " + value.GetType());
                    var bytes = custom.Item2(value);
                    w.Write((byte)Tag.Custom);
                    w.Write(custom.Item1);
                    w.Write(bytes.Length);
                    w.Write(bytes);
                    break;
            }
        }

        public static object Read(BinaryReader r)
        {
            switch ((Tag)r.ReadByte())
            {
                case Tag.Null: return null;
                case Tag.Byte: return r.ReadByte();
                case Tag.Bool: return r.ReadBoolean();
                case Tag.Short: return r.ReadInt16();
                case Tag.Int: return r.ReadInt32();
                case Tag.Long: return r.ReadInt64();
                case Tag.Float: return r.ReadSingle();
                case Tag.Double: return r.ReadDouble();
                case Tag.String: return r.ReadString();
                case Tag.Bytes: return r.ReadBytes(r.ReadInt32());
                case Tag.Array: return Enumerable.Range(0, r.ReadInt32()).Select(_ => Read(r)).ToArray();
                case Tag.Dictionary:
                    var dic = new Dictionary<byte, object>();
                    for (var n = r.ReadInt32(); n > 0; n--) dic[r.ReadByte()] = Read(r);
                    return dic;
                case Tag.Custom:
                    var code = r.ReadByte();
                    var bytes = r.ReadBytes(r.ReadInt32());
                    if (!readers.TryGetValue(code, out var deserialize)) throw new InvalidDataException("custom type not registered: " + code);
                    return deserialize(bytes);
                default: throw new InvalidDataException("unknown type tag");
            }
        }
    }
}

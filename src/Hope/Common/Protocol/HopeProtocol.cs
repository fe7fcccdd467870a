using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using MongoDB.Bson;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// Marks a property that travels over the network under Code. Ignore keeps it off the wire.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class NetworkDataMemberAttribute : Attribute
    {
        public byte Code { get; set; }
        public bool Ignore { get; set; }
    }

    /// <summary>
    /// The custom type codes and the helpers that the generated serializers call. A serialized
    /// member is its code, a type tag and the value.
    /// </summary>
    public static class HopeProtocol
    {
        public enum CustomTypeCodes : byte
        {
            CreatureAttribute = 1,
            ObjectId,
            BattleUnitId,
            Gain,
            Spell,
            DateTime,
            IntInt,
        }

        const byte IntTag = 1;

        private static readonly Dictionary<Type, CustomTypeCodes> RegisteredTypes = new Dictionary<Type, CustomTypeCodes>();

        public static void registType<T>(CustomTypeCodes code)
        {
            RegisteredTypes[typeof(T)] = code;
        }

        public static byte[] SerializeObjectId(object customObject)
        {
            return ((ObjectId)customObject).ToByteArray();
        }

        public static object DeserializeObjectId(byte[] data)
        {
            return new ObjectId(data);
        }

        /// <summary>
        /// Writes one int member; generate writes its code and type tag before the value.
        /// </summary>
        public static void Serialize(int value, byte code, MemoryStream ms, bool generate)
        {
            if (generate)
            {
                ms.WriteByte(code);
                ms.WriteByte(IntTag);
            }
            ms.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Reads every member written by Serialize into dic, keyed by its code.
        /// </summary>
        public static void Deserialize(byte[] data, Dictionary<byte, object> dic)
        {
            var at = 0;
            while (at < data.Length)
            {
                var code = data[at];
                var tag = data[at + 1];
                if (tag != IntTag)
                {
                    throw new InvalidDataException($"unknown type tag {tag} for code {code}");
                }
                dic[code] = BitConverter.ToInt32(data, at + 2);
                at += 6;
            }
        }

        /// <summary>
        /// An expression that runs body once for every item of collection, with loopVar set to it.
        /// </summary>
        public static Expression ForEach(Expression collection, ParameterExpression loopVar, Expression body)
        {
            var enumerator = Expression.Variable(typeof(IEnumerator), "enumerator");
            var end = Expression.Label("end");
            return Expression.Block(new[] { enumerator },
                Expression.Assign(enumerator, Expression.Call(Expression.Convert(collection, typeof(IEnumerable)), typeof(IEnumerable).GetMethod("GetEnumerator"))),
                Expression.Loop(
                    Expression.IfThenElse(Expression.Call(enumerator, typeof(IEnumerator).GetMethod("MoveNext")),
                        Expression.Block(new[] { loopVar },
                            Expression.Assign(loopVar, Expression.Convert(Expression.Property(enumerator, "Current"), loopVar.Type)),
                            body),
                        Expression.Break(end)),
                    end));
        }
    }

    /// <summary>
    /// Fills the [NetworkDataMember] properties of an object from a dictionary keyed by their codes.
    /// </summary>
    public static class NetworkDataContract<T>
    {
        public static void Deserialize(Dictionary<byte, object> dic, T target)
        {
            foreach (var p in typeof(T).GetProperties())
            {
                var member = p.GetCustomAttribute<NetworkDataMemberAttribute>();
                if (member == null || member.Ignore || !p.CanWrite || !dic.TryGetValue(member.Code, out var value))
                {
                    continue;
                }
                if (value is IList items && !p.PropertyType.IsInstanceOfType(value))
                {
                    var list = (IList)Activator.CreateInstance(p.PropertyType);
                    foreach (var item in items)
                    {
                        list.Add(item);
                    }
                    value = list;
                }
                else if (p.PropertyType.IsEnum)
                {
                    value = Enum.ToObject(p.PropertyType, value);
                }
                p.SetValue(target, value);
            }
        }
    }
}

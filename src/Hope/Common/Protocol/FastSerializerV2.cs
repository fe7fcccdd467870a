/*
 * Builds, once per type T, two compiled delegates that map the public properties of T to protocol
 * calls on HopeProtocol: one that writes each selected property into its own byte-array slot, and
 * one that decodes bytes into a dictionary and then copies values into a new T. Both walk the
 * properties in the same order and pick them with the same rule, so the byte code given to a
 * property when writing matches the key read back for it. Which properties take part, and which
 * code they get, depend on NetworkDataMemberAttribute and on Debuger.debugMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.IO;
using MongoDB.Bson;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// Each closed T has its own pair of static fields, so expression building and compiling run
    /// once per type on first use, not on every call.
    /// </summary>
    public static class FastSerializerV2<T>
    {
        /// <summary>
        /// Stays null when T is a value type, string or ObjectId, because GetSerializeFunc returns
        /// before building anything for those.
        /// </summary>
        private static readonly Func<T, byte[][]> serializeFunc = GetSerializeFunc();

        /// <summary>
        /// Stays null for value types and string; unlike the serializer, ObjectId is not excluded
        /// here.
        /// </summary>
        static readonly Func<byte[], T> deserializeFunc = GetDeserializeFunc();

        static Func<T, byte[][]> GetSerializeFunc()
        {
            ParameterExpression paramX = Expression.Parameter(typeof(T), "x");
            ParameterExpression paramList = Expression.Parameter(typeof(byte[][]), "ms");
            List<Expression> body = new();

            // The tag rises for every public property, skipped ones included, so in debug mode a
            // property's code is its 1-based position; with three properties where the second is
            // ignored, the third still gets code 3.
            byte tag = 0;
            if (!typeof(T).IsClass || typeof(T) == typeof(string) || typeof(T) == typeof(ObjectId))
                return null;

            // Holds one empty array per included property; these become the initial elements of
            // the returned byte[][].
            List<Expression> buffers = new();
            foreach (var property in typeof(T).GetProperties())
            {
                tag++;
                var attribute = property.GetCustomAttribute(typeof(NetworkDataMemberAttribute)) as NetworkDataMemberAttribute;
                // Outside debug mode a property needs the attribute to take part; in debug mode
                // untagged properties are taken too, and Ignore set to true excludes a property in
                // both modes.
                if ((attribute != null || Debuger.debugMode) && attribute?.Ignore != true)
                {
                    // The slot is added before a serializer is chosen, so the slot index stays
                    // aligned with the included-property count even when the type has no matching
                    // method.
                    buffers.Add(Expression.Constant(new byte[0], typeof(byte[])));
                    var propertyInfo = typeof(T).GetProperty(property.Name);
                    MemberExpression call = Expression.Property(paramX, propertyInfo);
                    // In debug mode the positional tag is used and the attribute's Code is
                    // disregarded; otherwise the attribute must be present, since attribute.Code
                    // is read directly.
                    ConstantExpression code = Expression.Constant(Debuger.debugMode ? tag : attribute.Code, typeof(byte));
                    ConstantExpression flag = Expression.Constant(true, typeof(bool));

                    if (property.PropertyType.IsEnum)
                    {
                        // Enum values are converted to byte before the call, so only an enum's
                        // byte value is passed to Serialize.
                        MethodInfo info = typeof(HopeProtocol).GetMethod("Serialize", new[] { typeof(byte), typeof(byte), typeof(MemoryStream), typeof(bool) });
                        body.Add(Expression.Call(info, Expression.Convert(call, typeof(byte)), code, paramList, flag));
                    }
                    else if (property.PropertyType.IsGenericType
                        && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                        && property.PropertyType.GetGenericArguments()[0].IsClass
                        && property.PropertyType.GetGenericArguments()[0] != typeof(string))
                    {
                        Type itemType = property.PropertyType.GetGenericArguments()[0];
                        // Lists of class items other than string take the first HopeProtocol
                        // method named SerializeListCustom, closed over the element type.
                        MethodInfo info = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "SerializeListCustom");
                        info = info.MakeGenericMethod(itemType);
                        body.Add(Expression.Call(info, call, code, paramList, flag));
                    }
                    else
                    {
                        // Matching is on the exact property type, so nullable forms, arrays and
                        // other collection types fall through with an empty name.
                        string funName = "";
                        Type propertyType = property.PropertyType;
                        if (propertyType == typeof(int))
                            funName = "SerializeInt";
                        else if (propertyType == typeof(List<int>))
                            funName = "SerializeIntList";
                        else if (propertyType == typeof(byte))
                            funName = "SerializeByte";
                        else if (propertyType == typeof(List<byte>))
                            funName = "SerializeByteList";
                        else if (propertyType == typeof(short))
                            funName = "SerializeShort";
                        else if (propertyType == typeof(List<short>))
                            funName = "SerializeShortList";
                        else if (propertyType == typeof(double))
                            funName = "SerializeDouble";
                        else if (propertyType == typeof(List<double>))
                            funName = "SerializeDoubleList";
                        else if (propertyType == typeof(long))
                            funName = "SerializeLong";
                        else if (propertyType == typeof(List<long>))
                            funName = "SerializeLongList";
                        else if (propertyType == typeof(float))
                            funName = "SerializeFloat";
                        else if (propertyType == typeof(List<float>))
                            funName = "SerializeFloatList";
                        else if (propertyType == typeof(bool))
                            funName = "SerializeBool";
                        else if (propertyType == typeof(List<bool>))
                            funName = "SerializeBoolList";
                        else if (propertyType == typeof(string))
                            funName = "SerializeString";
                        else if (propertyType == typeof(List<string>))
                            funName = "SerializeStringList";

                        if (!string.IsNullOrEmpty(funName))
                        {
                            MethodInfo info = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == funName);
                            // The slot for this property is the last one added, so the first
                            // included property writes to ms[0] and the second to ms[1].
                            Expression buffer = Expression.ArrayAccess(paramList, Expression.Constant(buffers.Count - 1, typeof(int)));
                            body.Add(Expression.Call(info, call, code, buffer, flag));
                        }
                        else
                        {
                            // An unsupported property adds no call, and its slot keeps the empty
                            // array it started with; generation continues with the next property.
                            Console.WriteLine("funName not supported for " + propertyType?.ToString());
                        }
                    }
                }
            }

            BlockExpression block = Expression.Block(body);
            LabelTarget returnTarget = Expression.Label(typeof(byte[][]));
            // ms is a block variable, so each call of the delegate builds a fresh outer array from
            // the slot list, runs the per-property calls in property order and returns that array.
            return Expression.Lambda<Func<T, byte[][]>>(
                Expression.Block(new[] { paramList },
                    Expression.Assign(paramList, Expression.NewArrayInit(typeof(byte[]), buffers)),
                    block,
                    Expression.Return(returnTarget, paramList),
                    Expression.Label(returnTarget, paramList)),
                paramX).Compile();
        }

        static Func<byte[], T> GetDeserializeFunc()
        {
            ParameterExpression bytesParam = Expression.Parameter(typeof(byte[]), "b");
            ParameterExpression paramX = Expression.Parameter(typeof(T), "x");
            ParameterExpression dicParam = Expression.Parameter(typeof(Dictionary<byte, object>), "dic");

            if (!typeof(T).IsClass || typeof(T) == typeof(string))
                return null;

            List<Expression> body = new();
            byte tag = 0;
            foreach (var property in typeof(T).GetProperties())
            {
                tag++;
                var attribute = property.GetCustomAttribute(typeof(NetworkDataMemberAttribute)) as NetworkDataMemberAttribute;
                if ((attribute != null || Debuger.debugMode) && attribute?.Ignore != true)
                {
                    // Chosen exactly as in the serializer, so a value decoded under a given code
                    // lands on the same property that wrote it.
                    byte code = Debuger.debugMode ? tag : attribute.Code;
                    MemberExpression target = Expression.Property(paramX, typeof(T).GetProperty(property.Name));
                    // Any generic property implementing IList is read by its first generic argument as
                    // the element type.
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetInterfaces().FirstOrDefault(p => p == typeof(IList)) != null)
                    {
                        // The first HopeProtocol method named ConvertList is closed over the
                        // element type and given the decoded dictionary, the code and the property
                        // of x.
                        MethodInfo info = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "ConvertList")
                            .MakeGenericMethod(property.PropertyType.GetGenericArguments()[0]);
                        body.Add(Expression.Call(info, dicParam, Expression.Constant(code, typeof(byte)), target));
                    }
                    else
                    {
                        // Every other property, enums and single class values included, goes
                        // through ConvertSingle closed over the property type itself.
                        MethodInfo info = typeof(HopeProtocol).GetMethods().FirstOrDefault(p => p.Name == "ConvertSingle")
                            .MakeGenericMethod(property.PropertyType);
                        body.Add(Expression.Call(info, dicParam, Expression.Constant(code, typeof(byte)), target));
                    }
                }
            }

            BlockExpression block = Expression.Block(body);
            LabelTarget returnTarget = Expression.Label(typeof(T));
            // The order matters: the dictionary and a new T built through its parameterless
            // constructor come first, HopeProtocol.Deserialize then fills the dictionary from the
            // bytes, and only after that do the per-property conversions read it before x is
            // returned.
            return Expression.Lambda<Func<byte[], T>>(
                Expression.Block(new[] { dicParam, paramX },
                    Expression.Assign(dicParam, Expression.New(typeof(Dictionary<byte, object>))),
                    Expression.Assign(paramX, Expression.New(typeof(T))),
                    Expression.Call(typeof(HopeProtocol).GetMethod("Deserialize", new[] { typeof(byte[]), typeof(Dictionary<byte, object>) }), bytesParam, dicParam),
                    block,
                    Expression.Return(returnTarget, paramX),
                    Expression.Label(returnTarget, paramX)),
                bytesParam).Compile();
        }
    }
}

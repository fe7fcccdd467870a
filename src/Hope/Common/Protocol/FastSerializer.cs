/*
 * Turns instances of T into bytes and back through two delegates compiled once per type from its
 * public writable properties. Each property gets a one-byte code: in debug mode its position among
 * writable properties, otherwise the Code of its NetworkDataMemberAttribute, with unattributed
 * properties dropped. Ignore is honoured in both modes. Serialization writes each property into a
 * fresh MemoryStream through HopeProtocol methods chosen by property type; deserialization has
 * HopeProtocol fill a code-to-object dictionary from the bytes and assigns each property whose
 * code is present. Both sides number properties alike, so they agree when built under the same
 * debug setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq.Expressions;
using System.Linq;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// 快速序列和反序列化，用Expression生成表达式树
    /// </summary>
    public static class FastSerializer<T>
    {
       
        /// <summary>
        /// Both delegates are built by the static initializer, so Debuger.debugMode is read once
        /// then for this T; they are null for value types and string.
        /// </summary>
        private static readonly Func<T, MemoryStream> serializeFunc = GetSerializeFunc();
        private static readonly Func<byte[], T> deserializeFunc = GetDeserializeFunc();

        private static Func<T, MemoryStream> GetSerializeFunc()
        {
            var x = Expression.Parameter(typeof(T), "x");
            var ms = Expression.Parameter(typeof(MemoryStream), "ms");
            var list = new List<Expression>();
            byte count = 0;
            if (!typeof(T).IsClass || typeof(T) == typeof(string))
            {
                return null;
            }
            foreach (var p in typeof(T).GetProperties())
            {
                if (p.CanWrite)
                {
                    // The counter advances before the skip checks, so an ignored property still
                    // uses up its position and later debug codes do not shift.
                    ++count;
                    var NetworkDataMember = (NetworkDataMemberAttribute)p.GetCustomAttribute(typeof(NetworkDataMemberAttribute));
                    if(NetworkDataMember !=null && NetworkDataMember.Ignore){
                        continue;
                    }
                    if(NetworkDataMember == null && !Debuger.debugMode){
                        continue;
                    }
                    var property = typeof(T).GetProperty(p.Name);
                    var exp = Expression.Property(x, property);
                    // In debug mode the code is the 1-based position: the third writable property
                    // gets 3 even if the second is ignored.
                    var code = Expression.Constant(Debuger.debugMode ? count : NetworkDataMember.Code, typeof(byte));
                    var generate =  Expression.Constant(true, typeof(bool));      
                    if (p.PropertyType.IsEnum)
                    {
                        var method = typeof(HopeProtocol).GetMethod("Serialize", new[] { typeof(byte),typeof(byte), typeof(MemoryStream), typeof(bool)});

                        // Enums are narrowed to byte and written through the byte overload.
                        list.Add(Expression.Call(method,Expression.Convert(exp, typeof(byte)), code, ms,generate));
                    }

                    else if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>) && p.PropertyType.GetGenericArguments()[0].IsClass && p.PropertyType.GetGenericArguments()[0] != typeof(string))
                    {
                        var type =  p.PropertyType.GetGenericArguments()[0];
                        
                        // Lists whose elements are classes other than string go to the first
                        // method named SerializeListCustom, closed over the element type.
                        var method = typeof(HopeProtocol).GetMethods().FirstOrDefault(m => m.Name == "SerializeListCustom");
                        method = method.MakeGenericMethod(new[] { type });
                        list.Add(Expression.Call(method, exp, code, ms,generate));
                    }
                    else
                    {
                        // Every other property needs a Serialize overload whose first parameter is
                        // exactly the property type.
                        var method = typeof(HopeProtocol).GetMethod("Serialize", new[] { p.PropertyType, typeof(byte), typeof(MemoryStream),typeof(bool)});
                        list.Add(Expression.Call(method, exp, code, ms,generate));
                    }
                }
            }
            var method_ = Expression.Block(list);
            var returnTarget = Expression.Label(typeof(MemoryStream));
            

            // The stream is created inside the delegate, so each call writes into a new stream and
            // returns it.
            return Expression.Lambda<Func<T, MemoryStream>>(Expression.Block(new[]{ms},Expression.Assign(ms,Expression.New(typeof(MemoryStream))), method_, Expression.Return(returnTarget, ms),
            Expression.Label(returnTarget, ms)),
                x).Compile();
        }

        private static Func<byte[], T> GetDeserializeFunc()
        {
            var b = Expression.Parameter(typeof(byte[]), "b");
            var x = Expression.Parameter(typeof(T), "x");
            var dic = Expression.Parameter(typeof(Dictionary<byte, object>), "dic");
            if (!typeof(T).IsClass || typeof(T) == typeof(string))
            {
                return null;
            }
            var list = new List<Expression>();
            byte count = 0;
            foreach (var p in typeof(T).GetProperties())
            {
                if (p.CanWrite)
                {
                    ++count;
                    var NetworkDataMember = (NetworkDataMemberAttribute)p.GetCustomAttribute(typeof(NetworkDataMemberAttribute));
                    if(NetworkDataMember !=null && NetworkDataMember.Ignore){
                        continue;
                    }
                    if(NetworkDataMember == null && !Debuger.debugMode){
                        continue;
                    }
                    var code = Debuger.debugMode ? count : NetworkDataMember.Code;
                    // Any generic property implementing IList takes this path, whatever its
                    // element type.
                    if (p.PropertyType.IsGenericType && p.PropertyType.GetInterfaces().FirstOrDefault(i=>i == typeof(IList)) != null)
                    {
                        var type = p.PropertyType.GetGenericArguments()[0];
                        var assign = Expression.Assign(Expression.Property(x, p.Name), Expression.New(p.PropertyType));
                        // The stored value is cast to object[]; each element is cast to the list's
                        // element type and added to a new list that is assigned to the property.
                        var exp = Expression.Convert(Expression.Property(dic, "Item", Expression.Constant(code, typeof(byte))), typeof(object[]));
                        
                        var loopVar = Expression.Parameter(typeof(object), "loopVar");
                        var add = Expression.Call(Expression.Property(x, p.Name), "Add",null, Expression.Convert(loopVar, type));
                        var forEach = HopeProtocol.ForEach(exp, loopVar, add);

                        var containsMethod = typeof(IDictionary<byte, object>).GetMethod("ContainsKey");
                        var containsKey = Expression.Call(dic, containsMethod, Expression.Constant(code, typeof(byte)));

                        // The new list is assigned only when the code is present, so a missing
                        // code leaves the value the constructor set.
                        list.Add(Expression.IfThen(containsKey, Expression.Block(assign, forEach)));
                    }
                    else
                    {
                        // Logs each non-list property once, while the delegate is being built.
                        Console.WriteLine($"========= {typeof(T)},{p.Name},{p.PropertyType}");
                        var property = Expression.Property(x, p.Name);
                        // The cast unboxes or converts the stored object to the property type, so
                        // its runtime type must fit that type.
                        var exp = Expression.Convert(Expression.Property(dic, "Item", Expression.Constant(code, typeof(byte))), p.PropertyType);
                        var containsMethod = typeof(IDictionary<byte, object>).GetMethod("ContainsKey");
                        var containsKey = Expression.Call(dic, containsMethod, Expression.Constant(code, typeof(byte)));
                        // Absent codes are skipped, leaving the property as the parameterless
                        // constructor set it.
                        list.Add(Expression.IfThen(containsKey, Expression.Block(Expression.Assign(property, exp))));
                    }
                }
            }
            var method = Expression.Block(list);
            var returnTarget = Expression.Label(typeof(T));
            // T needs a public parameterless constructor; HopeProtocol.Deserialize fills dic from
            // the bytes before any assignment runs.
            return Expression.Lambda<Func<byte[], T>>
            (Expression.Block(new[]{dic,x},Expression.Assign(dic,Expression.New(typeof(Dictionary<byte, object>))),Expression.Assign(x, Expression.New(typeof(T))), Expression.Call(typeof(HopeProtocol).GetMethod("Deserialize", new[] { typeof(byte[]), typeof(Dictionary<byte, object>) }), b, dic),
             method, Expression.Return(returnTarget, x),
                Expression.Label(returnTarget, x)), b).Compile();
        }
        public static byte[] Serialize(object t)
        {
            // The argument is cast to T, so another type throws InvalidCastException; ToArray
            // copies out the written bytes.
            return serializeFunc((T)t).ToArray();
        }
        public static object Deserialize(byte[] b)
        {
            // Returns the new T typed as object; callers cast it back.
            return deserializeFunc(b);
        }
    }
}

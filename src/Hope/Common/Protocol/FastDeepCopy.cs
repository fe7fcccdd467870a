/*
 * Builds, once per type T, a compiled expression-tree delegate that copies the public writable
 * properties of one instance into another and returns the target. Value-like properties are
 * assigned directly, List<> properties go through CopyList of their element type, and other class
 * properties recurse into CopyObject of their own type after missing instances are created on both
 * sides. Generic properties that are not List<> are left untouched.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;

namespace Hope.Common.Protocol
{
    public static class FastDeepCopy<T>
    {
        /// <summary>
        /// Built by the static initializer; null when T is a value type or string, so CopyObject
        /// can only run for other class types.
        /// </summary>
        private static readonly Func<T, T, T> copyFunc = GetDeepCopyFunc();
        private static Func<T,T,T> GetDeepCopyFunc()
        {
            var x = Expression.Parameter(typeof(T), "x");
            var y = Expression.Parameter(typeof(T), "y");
            var list = new List<Expression>();
            if (!typeof(T).IsClass || typeof(T) == typeof(string))
            {
                return null;
            }
            foreach (var p in typeof(T).GetProperties())
            {
                if (p.CanWrite)
                {
                    var property = typeof(T).GetProperty(p.Name);

                    var exp = Expression.Property(x, property);
                    var exp2 = Expression.Property(y, property);
                    // Any value type, string, enum or ObjectId is copied by assignment, so a
                    // struct carries over whatever references it holds.
                    if (p.PropertyType.IsPrimitive || p.PropertyType.Equals(typeof(string)) || p.PropertyType.IsEnum || p.PropertyType == typeof(MongoDB.Bson.ObjectId) || p.PropertyType.IsValueType)
                    {
                        var assign = Expression.Assign(exp2, exp);
                        list.Add(assign);
                    }
                    else
                    {
                        // A null source property is replaced with a new instance, so copying can
                        // change the source; this and the target's initialisation need a public
                        // parameterless constructor on the property type.
                        var propertyInit = Expression.Block(
                        Expression.IfThen(Expression.Equal(exp, Expression.Constant(null)), Expression.Assign(exp, Expression.New(p.PropertyType))));
                        var propertyCopy = Expression.Block(
                        Expression.IfThen(Expression.Equal(exp2, Expression.Constant(null)), Expression.Assign(exp2, Expression.New(p.PropertyType))));
                        if (p.PropertyType.IsGenericType)
                        {
                            if (p.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                            {
                                //递归调用
                                System.Console.WriteLine("copy list property " + p.Name + ",type is " + p.PropertyType);
                                // The list's element type selects FastDeepCopy<E>.CopyList, called
                                // with the source list and the target's list.
                                var call = Expression.Call(typeof(FastDeepCopy<>).MakeGenericType(p.PropertyType.GetGenericArguments()[0]).GetMethod("CopyList", new[] { p.PropertyType, p.PropertyType }), exp, exp2);
                                var block = Expression.Block(propertyInit, propertyCopy, call);
                                list.Add(block);
                            }
                        }
                        else
                        {
                            //递归调用
                            var call = Expression.Call(typeof(FastDeepCopy<>).MakeGenericType(p.PropertyType).GetMethod("CopyObject", new[] { p.PropertyType, p.PropertyType }), exp, exp2);
                            // Nested class properties are filled in place in the target's existing
                            // or newly created instance rather than replacing its reference.
                            var block = Expression.Block(propertyInit, propertyCopy, call);
                            list.Add(block);
                        }
                    }

                }

            }
            var returnTarget = Expression.Label(typeof(T));

            // The return label yields y as the block's value, so the delegate returns the target
            // it filled.
            list.Add(Expression.Return(returnTarget, y));
            list.Add(Expression.Label(returnTarget, y));
            var method = Expression.Block(list);
            return Expression.Lambda<Func<T,T,T>>(method,x,y).Compile();


        }

        public static T CopyObject(T tIn,T tOut)
        {
            return copyFunc(tIn,tOut);
        }

        /// <summary>
        /// Fills tOut with the items of tIn: the copy gets a list of its own holding the same items.
        /// </summary>
        public static List<T> CopyList(List<T> tIn, List<T> tOut)
        {
            // Clearing first drops whatever the target held, so afterwards both lists hold the
            // same items in the same order.
            tOut.Clear();
            tOut.AddRange(tIn);
            return tOut;
        }
    }
}

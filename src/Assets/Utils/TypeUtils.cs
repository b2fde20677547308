using System;
using System.Collections.Generic;
using System.Reflection;

namespace Tornevio
{
    public static class TypeUtils
    {
        /// <summary>
        /// Methods of the type and of all its base types, private methods of base types too
        /// </summary>
        public static List<MethodInfo> GetAllMethods(Type type, BindingFlags flags)
        {
            var methods = new List<MethodInfo>(type.GetMethods(flags));
            for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                methods.AddRange(Array.FindAll(baseType.GetMethods(flags | BindingFlags.DeclaredOnly), m => m.IsPrivate));
            return methods;
        }
    }
}

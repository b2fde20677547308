/*
 * Uses reflection over the game assembly and the loaded assemblies that reference it to find the
 * concrete types deriving from a given generic base, keyed by that base's first type argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class ReflectionHelper
{
    /// <summary>
    /// Game assembly and all loaded assemblies that use it
    /// </summary>
    public static List<Assembly> GetAvailableAssemblies()
    {
        Assembly game = typeof(ReflectionHelper).Assembly;
        // Dynamic assemblies are skipped before their references are read.
        return new List<Assembly>(Array.FindAll(AppDomain.CurrentDomain.GetAssemblies(), asm => asm == game ||
            (!asm.IsDynamic && Array.Exists(asm.GetReferencedAssemblies(), name => name.FullName == game.FullName))));
    }

    /// <summary>
    /// Generic argument -> non-abstract type derived from passed generic type definition
    /// </summary>
    public static Dictionary<Type, Type> GetAllGenericEditors(Type genericDefinition)
    {
        var editors = new Dictionary<Type, Type>();
        foreach (Assembly asm in GetAvailableAssemblies())
        {
            foreach (Type type in asm.GetTypes())
            {
                if (type.IsAbstract || type.IsGenericTypeDefinition)
                    continue;
                // Walks up the base chain and stops at the nearest match; for example, a FooEditor
                // deriving from Editor<Foo>, searched with typeof(Editor<>), maps Foo to
                // FooEditor.
                for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == genericDefinition)
                    {
                        // A later type for the same argument overwrites an earlier one.
                        editors[baseType.GetGenericArguments()[0]] = type;
                        break;
                    }
                }
            }
        }
        return editors;
    }
}

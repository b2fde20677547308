/*
 * Calls a public static method, chosen by type and method name, with int, float or string
 * arguments stored on the component. A type is kept as an assembly kind plus its full name so it
 * can be serialized. SetUsedType and SetMethod resolve that type by reflection, list its callable
 * methods and rebuild the argument entries from the chosen method's parameters. DoActionImpl
 * resolves the type again when triggered, finds the overload whose parameter types match the
 * stored values and invokes it without an instance. GetSuitableTypes builds a sorted list, once,
 * of the types in the two searched assemblies that have at least one such method.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescription(Name = "Call Method", TargetUnused = true)]
public class ActionCallMethod : ActionBase
{
    /// <summary>
    /// Which assembly TypeEntry.TypeName is looked up in; Unknown is the default and makes
    /// GetRealType throw.
    /// </summary>
    public enum AssemblyType
    {
        Unknown,
        Engine,
        Local
    }

    /// <summary>
    /// Picks which ParameterEntry field holds the value; GetParam returns null for Unknown.
    /// </summary>
    public enum ParameterType
    {
        Unknown,
        Integer,
        Float,
        String,
        Object
    }

    /// <summary>
    /// Only types from the assembly containing ActionBase or the one containing Application can be
    /// stored here.
    /// </summary>
    [Serializable]
    public class TypeEntry
    {
        public AssemblyType AssemblyOfType;

        public string TypeName = string.Empty;

        public void SetType( Type t )
        {
            var assembly = t.Assembly;
            // A type from any other assembly makes this throw before TypeName is touched, so the
            // entry keeps its previous state.
            if ( assembly == typeof(ActionBase).Assembly )
                AssemblyOfType = AssemblyType.Local;
            else if ( assembly == typeof(Application).Assembly )
                AssemblyOfType = AssemblyType.Engine;
            else
                throw new ArgumentException( string.Format( "Can't use this type [{0}] - assembly !", t ) );

            TypeName = t.FullName;
        }

        /// <summary>
        /// Throws InvalidOperationException rather than returning null when the assembly kind is
        /// Unknown, the name is empty or the name isn't found, so callers can use the result
        /// directly.
        /// </summary>
        public Type GetRealType()
        {
            Assembly assembly = null;
            switch ( AssemblyOfType )
            {
                case AssemblyType.Local:
                    assembly = typeof(ActionBase).Assembly;
                    break;

                case AssemblyType.Engine:
                    assembly = typeof(Application).Assembly;
                    break;

                case AssemblyType.Unknown:
                    throw new InvalidOperationException( "Attempt to GetType, but assembly is unknown !" );
            }

            if ( string.IsNullOrEmpty( TypeName ) )
                throw new InvalidOperationException( "Attempt to GetType, but TypeName is unknown !" );

            // Assembly.GetType needs the namespace-qualified name, which is what SetType stores
            // from FullName.
            var type = assembly.GetType( TypeName );
            if ( type == null )
                throw new InvalidOperationException( string.Format( "Fail to GetType( '{0}' ) when assembly is [{1}]", TypeName, AssemblyOfType ) );

            return type;
        }
    }

    [Serializable]
    public class ParameterEntry
    {
        public int IntParam;

        public float FloatParam;

        public string Name = string.Empty;

        public ParameterType ParameterType = ParameterType.Integer;

        public string StringParam = string.Empty;

        public UnityEngine.Object ObjectParam;

        /// <summary>
        /// Boxes the field selected by ParameterType; for example Float with FloatParam 2.5 yields
        /// a boxed 2.5f, while Object yields null when nothing is assigned.
        /// </summary>
        public object GetParam()
        {
            object value = null;
            switch ( ParameterType )
            {
                case ParameterType.Integer:
                    value = IntParam;
                    break;

                case ParameterType.Float:
                    value = FloatParam;
                    break;

                case ParameterType.String:
                    value = StringParam;
                    break;

                case ParameterType.Object:
                    value = ObjectParam;
                    break;
            }

            return value;
        }
    }

    public TypeEntry UsedType = new TypeEntry();

    public string MethodName = string.Empty;

    string[] m_methodsList;

    /// <summary>
    /// One entry per parameter of the chosen method, in declaration order, as filled by SetMethod.
    /// </summary>
    public List<ParameterEntry> CallParameters = new List<ParameterEntry>();

    protected override void DoActionImpl( GameObject target )
    {
        // With no type or no method set, triggering does nothing instead of throwing.
        if ( !string.IsNullOrEmpty( UsedType.TypeName ) && !string.IsNullOrEmpty( MethodName ) )
        {
            var type = UsedType.GetRealType();
            // The overload is chosen by the runtime types of the stored values, with a null value
            // matched as UnityEngine.Object; for example entries Integer 3 and String "a" look up
            // MethodName(int, string).
            var method = type.GetMethod( MethodName, CallParameters.Select( p => p.GetParam() != null ? p.GetParam().GetType() : typeof(UnityEngine.Object) ).ToArray() );
            if ( method == null )
                throw new InvalidOperationException( string.Format( "Can't call method [{0}] on [{1}]", MethodName, type ) );

            if ( 0 == CallParameters.Count )
            {
                // The target is null because only static methods are ever listed.
                method.Invoke( null, null );
                return;
            }

            // Arguments keep the order of CallParameters, which follows the method's parameter
            // order.
            var parameters = new object[CallParameters.Count];
            for ( int i = 0; i < CallParameters.Count; i++ )
                parameters[i] = CallParameters[i].GetParam();

            method.Invoke( null, parameters );
        }
    }

    /// <summary>
    /// Choosing a type resets the method to the first suitable one, or clears it when the type has
    /// none.
    /// </summary>
    public void SetUsedType( Type t )
    {
        UsedType.SetType( t );
        var suitableMethods = SuitableMethods;
        SetMethod( suitableMethods.Length > 0 ? suitableMethods[0] : string.Empty );
    }

    /// <summary>
    /// Overloads share a name, so a name appears once per overload; an empty array is returned when
    /// no type is set.
    /// </summary>
    public string[] SuitableMethods
    {
        get
        {
            if ( string.IsNullOrEmpty( UsedType.TypeName ) )
                return new string[0];

            var methods = GetSuitableMethods( UsedType.GetRealType() );

            var stringMethods = new string[methods.Count];
            for ( int i = 0; i < methods.Count; i++ )
                stringMethods[i] = methods[i].Name;

            return stringMethods;
        }
    }


    /// <summary>
    /// The entry gets the parameter's name and a type from int, float or string; its value fields
    /// keep their defaults of 0, 0 and an empty string.
    /// </summary>
    private static ParameterEntry ParamEntryFromInfo( ParameterInfo paramInfo )
    {
        var pType = paramInfo.ParameterType;

        var entry = new ParameterEntry {
            Name = paramInfo.Name
        };

        if ( pType == typeof(int) )
            entry.ParameterType = ParameterType.Integer;
        else if ( pType == typeof(float) )
            entry.ParameterType = ParameterType.Float;
        else if ( pType == typeof(string) )
            entry.ParameterType = ParameterType.String;

        if ( entry.ParameterType == ParameterType.Unknown )
            throw new InvalidOperationException( string.Format( "Unsupported parameter type [{0}]", pType ) );

        return entry;
    }

    /// <summary>
    /// Setting the same name again keeps the existing argument values; any other name clears them
    /// first. If the name isn't found it throws after clearing, leaving MethodName empty. Among
    /// overloads of one name the first returned by GetSuitableMethods is used.
    /// </summary>
    public void SetMethod( string methodName )
    {
        if ( methodName == MethodName )
            return;

        MethodName = string.Empty;
        CallParameters.Clear();
        if ( !string.IsNullOrEmpty( methodName ) )
        {
            var type = UsedType.GetRealType();
            var method = GetSuitableMethods( type ).Find( m => m.Name == methodName );
            if ( method == null )
                throw new ArgumentException( string.Format( "Can't set method [{0}] form type [{1}]", methodName, UsedType.TypeName ) );

            var parameters = method.GetParameters();
            foreach ( var paramInfo in parameters )
                CallParameters.Add( ParamEntryFromInfo( paramInfo ) );

            // Assigned last, so MethodName is non-empty only once its parameters are built.
            MethodName = methodName;
        }
    }

    /// <summary>
    /// True when every parameter is int, float or string, including methods with no parameters.
    /// </summary>
    private static bool CanCall( MethodInfo mi )
    {
        var parameters = mi.GetParameters();
        foreach ( var pi in parameters )
        {
            if ( pi.ParameterType != typeof(int) && pi.ParameterType != typeof(float) && pi.ParameterType != typeof(string) )
                return false;
        }

        return true;
    }


    /// <summary>
    /// Public static methods of t, skipping compiler-generated property accessors (special names
    /// starting get_ or set_) and methods whose parameters fail CanCall.
    /// </summary>
    private static List<MethodInfo> GetSuitableMethods( Type t )
    {
        var supportedMethods = new List<MethodInfo>();

        var methods = t.GetMethods( BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static );
        if ( methods.Length > 0 )
        {
            Predicate<MethodInfo> methodTreatedAsProperty = m =>
                m.IsSpecialName && ( m.Name.StartsWith( "get_" ) || m.Name.StartsWith( "set_" ) );

            foreach ( var m in methods )
            {
                if ( methodTreatedAsProperty( m ) )
                    continue;

                if ( !CanCall( m ) )
                    continue;

                supportedMethods.Add( m );
            }
        }

        return supportedMethods;
    }

    /// <summary>
    /// TypeNames[i] is the full name of Types[i]; both are built together in GetSuitableTypes.
    /// </summary>
    public class SuitableTypeEntries
    {
        public string[] TypeNames;

        public List<Type> Types = new List<Type>();
    }

    /// <summary>
    /// Computed on the first GetSuitableTypes call and then reused.
    /// </summary>
    static SuitableTypeEntries m_suitableTypes;

    /// <summary>
    /// Later calls return the same cached object without rescanning the assemblies.
    /// </summary>
    public static SuitableTypeEntries GetSuitableTypes()
    {
        if ( m_suitableTypes == null )
        {
            m_suitableTypes = new SuitableTypeEntries();

            Action<Assembly> appendAssembly = asm =>
            {
                foreach ( Type t in asm.GetTypes() )
                {
                    if ( GetSuitableMethods( t ).Count > 0 )
                        m_suitableTypes.Types.Add( t );
                }
            };


            appendAssembly( typeof(ActionBase).Assembly );
            appendAssembly( typeof(Application).Assembly );

            // Sorted by full name so TypeNames, built next, follows the same order.
            m_suitableTypes.Types.Sort( ( t1, t2 ) => t1.FullName.CompareTo( t2.FullName ) );

            m_suitableTypes.TypeNames = new string[m_suitableTypes.Types.Count];
            for ( int i = 0; i < m_suitableTypes.Types.Count; i++ )
                m_suitableTypes.TypeNames[i] = m_suitableTypes.Types[i].FullName;
        }

        return m_suitableTypes;
    }
}

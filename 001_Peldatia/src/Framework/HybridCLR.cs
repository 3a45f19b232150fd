using System;
using System.Reflection;

namespace Peldatia.Framework;

/// <summary>
/// The hooks Entry.Start sets: how a type is found, how a hotfix assembly is loaded from its bytes
/// (dll, pdb) and how a static method of it is invoked by type and method name.
/// </summary>
public static class HybridCLR
{
    public static Func<string, Type> FindType;
    public static Func<string, byte[], byte[], Assembly> LoadAssembly;
    public static Action<Assembly, string, string> InvokeMethod;

    /// <summary>
    /// The assembly whose types serve reflection helpers such as INeedJConverters: this one.
    /// </summary>
    public static Assembly GetReflectionHelperAssembly()
    {
        return typeof(INeedJConverters).Assembly;
    }
}

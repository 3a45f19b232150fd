/*
 * Startup glue. Start hands the host's assembly loader and reflection invoker to
 * Framework.HybridCLR, installs a type lookup that tries this assembly before Type.GetType, and
 * registers Json converters. JitPrewarm runs the static constructor of each listed type on
 * EffectRoot, one type per frame after a first empty frame.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;

namespace Peldatia.Framework;

public static class Entry
{
    static readonly List<Type> JitPrewarmTypes = new()
    {
        typeof(Vector4),
        typeof(CommandBuffer),
        typeof(ProtoContractAttribute),
    };
    
    public static void Start(
        Func<string, byte[],  byte[], Assembly> AssemblyLoader, 
        Action<Assembly, string, string> ReflectionInvoker
    ) {
        // Type.GetType with a name that is not assembly-qualified searches only the calling
        // assembly and the core library, so this assembly is tried first.
        Framework.HybridCLR.FindType = (full) => Assembly.GetExecutingAssembly().GetType(full) ?? Type.GetType(full);
        Framework.HybridCLR.LoadAssembly = AssemblyLoader;
        Framework.HybridCLR.InvokeMethod = ReflectionInvoker;
        RegisterJsonConverter();
    }
    
    public static void JitPrewarm()
    {
        EffectRoot.Instance.StartCoroutine(JitPrewarmCoroutine());
    }
    
    static IEnumerator JitPrewarmCoroutine()
    {
        yield return null;
        foreach (var startType in JitPrewarmTypes)
        {
            JitPrewarm(startType);
            yield return null;
        }
    }

    /// <summary>
    /// RunClassConstructor runs a static constructor at most once, so calling this again for the
    /// same type does nothing.
    /// </summary>
    public static void JitPrewarm(Type t)
    {
        RuntimeHelpers.RunClassConstructor(t.TypeHandle);
    }

    /// <summary>
    /// Creates every type in the helper assembly that implements INeedJConverters with its
    /// parameterless constructor, and merges the converters it returns. The HashSet compares
    /// converters by reference, so two instances of one converter class both stay. The new
    /// DefaultSettings replace any earlier ones and apply to every JsonConvert call made without
    /// settings, including LanguageData's table loading.
    /// </summary>
    static void RegisterJsonConverter()
    {
        var cvts = new HashSet<JsonConverter>();
        foreach (var type in Framework.HybridCLR.GetReflectionHelperAssembly().GetTypes())
        {
            if (type.GetInterface(nameof(INeedJConverters)) != null)
            {
                var inst = (INeedJConverters)Activator.CreateInstance(type);
                cvts.UnionWith(inst.GetJsonConverters());
            }
        }
        JsonConvert.DefaultSettings = () => new JsonSerializerSettings()
        {
            Converters = new List<JsonConverter>(cvts),
        };
    }
}

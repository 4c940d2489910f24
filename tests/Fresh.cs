// Runs a test body as a fresh process would: in a new load context with its own copy of the game, the
// stand-ins, the host and these tests, so that every static starts from its initial value. A body may
// capture strings, numbers and the test object; two Fresh.Run calls on one folder are two runs of the
// game on the same saved data.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

public static class Fresh
{
    static readonly string[] s_own = { "Game", "Stubs", "Host", "Game.Tests" };

    class Context : AssemblyLoadContext
    {
        public Context() : base(isCollectible: true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            return Array.IndexOf(s_own, name.Name) < 0 ? null
                : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    public static void Run(Action body)
    {
        Context context = new Context();
        try
        {
            Assembly tests = context.LoadFromAssemblyName(typeof(Fresh).Assembly.GetName());
            MethodBase method = tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
            method.Invoke(Copy(body.Target, tests), null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
        }
    }

    /// <summary>The body's closure, made again in the other context.</summary>
    static object Copy(object target, Assembly tests)
    {
        if (target == null)
        {
            return null;
        }
        Type type = tests.GetType(target.GetType().FullName, true);
        FieldInfo singleton = type.GetField("<>9", BindingFlags.Static | BindingFlags.Public);
        if (singleton != null)
        {
            return singleton.GetValue(null);
        }
        if (!type.Name.StartsWith("<"))
        {
            return Activator.CreateInstance(type);
        }
        object copy = RuntimeHelpers.GetUninitializedObject(type);
        foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            object value = field.GetValue(target);
            bool plain = value == null || value is string || value.GetType().IsPrimitive;
            type.GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(copy, plain ? value : Copy(value, tests));
        }
        return copy;
    }
}

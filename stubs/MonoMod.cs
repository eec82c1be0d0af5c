// Stand-in for MonoMod.RuntimeDetour: hooks in MonoMod's form, the detours themselves handed on to
// Lib.Harmony. A hooked method runs its hooks, the newest first; each gets an orig delegate that calls
// the next hook, and the last one's calls the original method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private readonly MethodBase from;
        private readonly Delegate to;

        public Hook(MethodBase from, Delegate to)
        {
            this.from = from;
            this.to = to;
        }

        public void Apply() => HookGen.HookEndpointManager.Add(from, to);
    }
}

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour");
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();
        [ThreadStatic] private static MethodBase runOriginal;

        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out List<Delegate> methodHooks))
            {
                hooks[method] = methodHooks = new List<Delegate>();
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
            }
            methodHooks.Insert(0, hookDelegate);
        }

        public static void Remove(MethodBase method, Delegate hookDelegate)
        {
            if (hooks.TryGetValue(method, out List<Delegate> methodHooks))
            {
                methodHooks.Remove(hookDelegate);
            }
        }

        // Runs before the original body; the body itself runs only when the chain reaches it.
        private static bool Prefix(object __instance, object[] __args, MethodBase __originalMethod)
        {
            if (runOriginal == __originalMethod)
            {
                runOriginal = null;
                return true;
            }
            Call(__originalMethod, hooks[__originalMethod].ToArray(), 0, __instance, __args);
            return false;
        }

        private static void Call(MethodBase method, Delegate[] chain, int index, object instance, object[] args)
        {
            if (index == chain.Length)
            {
                runOriginal = method;
                method.Invoke(instance, BindingFlags.DoNotWrapExceptions, null, args, null);
                return;
            }
            Delegate hookDelegate = chain[index];
            // orig takes the same values as the hooked call: the instance first, then its arguments.
            Type origType = hookDelegate.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;
            ParameterExpression[] origParameters = origType.GetMethod("Invoke").GetParameters()
                .Select(parameter => Expression.Parameter(parameter.ParameterType)).ToArray();
            Action<object[]> next = values => Call(method, chain, index + 1, values[0], values.Skip(1).ToArray());
            Delegate orig = Expression.Lambda(origType,
                Expression.Invoke(Expression.Constant(next),
                    Expression.NewArrayInit(typeof(object), origParameters.Select(parameter => Expression.Convert(parameter, typeof(object))))),
                origParameters).Compile();
            hookDelegate.Method.Invoke(hookDelegate.Target, BindingFlags.DoNotWrapExceptions, null, new object[] { orig, instance }.Concat(args).ToArray(), null);
        }
    }
}

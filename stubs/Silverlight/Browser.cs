// Stand-in for the Silverlight runtime: the System.Windows.Browser types that the plug-in calls. The
// host's page is a set of functions that the host program sets (PluginHost.SetPageFunction).
using System.Collections.Generic;

namespace System.Windows.Browser
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ScriptableMemberAttribute : Attribute
    {
    }

    public static class HtmlPage
    {
        internal static readonly Dictionary<string, object> ScriptableObjects = new Dictionary<string, object>();

        public static HtmlWindow Window { get; } = new HtmlWindow();

        /// <summary>Keeps the object under its name, so that the page can call its [ScriptableMember] methods.</summary>
        public static void RegisterScriptableObject(string scriptKey, object instance)
        {
            ScriptableObjects[scriptKey] = instance;
        }
    }

    public sealed class HtmlWindow
    {
        internal readonly Dictionary<string, Func<object[], object>> Functions = new Dictionary<string, Func<object[], object>>();
        internal Action<string> Messages;

        /// <summary>Calls the function that the page set under that name and returns its result.</summary>
        public object Invoke(string name, params object[] args)
        {
            Func<object[], object> function;
            if (!Functions.TryGetValue(name, out function))
                throw new InvalidOperationException("Failed to Invoke: " + name);
            return function(args);
        }

        /// <summary>Hands the script text to the host.</summary>
        public object Eval(string code)
        {
            Messages?.Invoke("eval: " + code);
            return null;
        }

        public void Alert(string message)
        {
            Messages?.Invoke("alert: " + message);
        }
    }
}

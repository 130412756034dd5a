using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace TaxDeed.Application.Tests
{
    /// <summary>
    /// An instance of interface T whose calls go to a handler by method name (getters are
    /// "get_Name"); a call the handler leaves null returns the type's default.
    /// </summary>
    public class Fake<T> : RealProxy where T : class
    {
        private readonly Func<string, object[], object> _on;
        private Fake(Func<string, object[], object> on) : base(typeof(T)) { _on = on; }

        public static T Of(Func<string, object[], object> on = null)
        {
            return (T)new Fake<T>(on ?? ((n, a) => null)).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            var ret = _on(call.MethodName, call.Args);
            if (ret == null && type.IsValueType && type != typeof(void)) ret = Activator.CreateInstance(type);
            return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
        }
    }
}

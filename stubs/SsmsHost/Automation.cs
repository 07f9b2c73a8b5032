// Part of the SSMS stand-in: the EnvDTE automation objects SSMS hands the package (DTE2, Events2,
// TextDocumentKeyPressEvents, StatusBar). Each is a transparent proxy of the EnvDTE interface that
// forwards a call to the same-named public member of a plain object here or in TextEditor.cs.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;
using EnvDTE80;

namespace SsmsHost
{
    public class ComObject : RealProxy
    {
        private readonly object _target;

        private ComObject(Type type, object target) : base(type)
        {
            _target = target;
        }

        public static T Wrap<T>(object target) => (T)new ComObject(typeof(T), target).GetTransparentProxy();

        public static object Unwrap(object value) => value != null && RemotingServices.IsTransparentProxy(value) && RemotingServices.GetRealProxy(value) is ComObject comObject ? comObject._target : value;

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = _target.GetType().GetMethods().FirstOrDefault(x => x.Name == call.MethodName && x.GetParameters().Length == call.ArgCount);
            if (method == null)
                return new ReturnMessage(new NotImplementedException(call.MethodBase.DeclaringType.Name + "." + call.MethodName + " is not part of the SSMS stand-in"), call);
            try
            {
                var result = method.Invoke(_target, call.Args.Select(Unwrap).ToArray());
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
        }
    }

    /// <summary>
    /// DTE2: the events, the status bar and ExecuteCommand (Query.Execute runs the selection).
    /// </summary>
    public class Dte
    {
        private readonly HostForm _host;
        private readonly Events2Object _events;

        public Dte(HostForm host, TextEditor editor)
        {
            _host = host;
            _events = new Events2Object(editor);
            StatusBar = ComObject.Wrap<StatusBar>(new StatusBarObject(host));
        }

        public Events Events => ComObject.Wrap<EnvDTE80.Events2>(_events);

        public StatusBar StatusBar { get; }

        /// <summary>
        /// CommandArgs is ignored, and any name but Query.Execute throws ArgumentException; the
        /// DTE2 ExecuteCommand of Visual Studio runs whichever named command is registered, with
        /// its arguments.
        /// </summary>
        public void ExecuteCommand(string CommandName, string CommandArgs)
        {
            if (CommandName != "Query.Execute")
                throw new ArgumentException("The SSMS stand-in has no command " + CommandName);
            _host.ExecuteQuery();
        }
    }

    public class Events2Object
    {
        private readonly TextEditor _editor;

        public Events2Object(TextEditor editor)
        {
            _editor = editor;
        }

        /// <summary>
        /// The TextDocument argument is ignored: the events always come from the one query editor,
        /// whereas in Visual Studio a document given here limits the events to that document.
        /// </summary>
        public TextDocumentKeyPressEvents get_TextDocumentKeyPressEvents(TextDocument TextDocument) => ComObject.Wrap<TextDocumentKeyPressEvents>(_editor);
    }

    public class StatusBarObject
    {
        private readonly HostForm _host;

        public StatusBarObject(HostForm host)
        {
            _host = host;
        }

        public string Text
        {
            get => _host.StatusText;
            set => _host.StatusText = value;
        }
    }
}

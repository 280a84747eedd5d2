// Stand-in for Windows PowerShell's System.Management.Automation: cmdlet base, attributes, results, errors.
using System;
using System.Collections.Generic;

namespace System.Management.Automation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CmdletAttribute : Attribute
    {
        public CmdletAttribute(string verbName, string nounName)
        {
            VerbName = verbName;
            NounName = nounName;
        }

        public string VerbName { get; }
        public string NounName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParameterAttribute : Attribute
    {
    }

    /// <summary>A compiled cmdlet: its [Parameter] properties are bound from the command line, then ProcessRecord runs.</summary>
    public abstract class Cmdlet
    {
        internal List<object> Output;

        protected virtual void ProcessRecord()
        {
        }

        /// <summary>
        /// Calls only ProcessRecord, and once. PowerShell also calls BeginProcessing before it and
        /// EndProcessing after it, and calls ProcessRecord once per piped input object.
        /// </summary>
        internal void Run()
        {
            ProcessRecord();
        }

        public void WriteObject(object sendToPipeline)
        {
            Output.Add(sendToPipeline);
        }
    }

    public class PSObject
    {
        public PSObject(object obj)
        {
            ImmediateBaseObject = obj;
        }

        public object ImmediateBaseObject { get; }
    }

    public class PSSnapInInfo
    {
        internal PSSnapInInfo()
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class ParseException : RuntimeException
    {
        public ParseException(string message) : base(message) { }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string message) : base(message) { }
    }

    public class ParameterBindingException : RuntimeException
    {
        public ParameterBindingException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class PSSnapInException : RuntimeException
    {
        public PSSnapInException(string message) : base(message) { }
    }
}

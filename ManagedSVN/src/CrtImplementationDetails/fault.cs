/*
 * Defines serializable exception types and a singleton stack of handlers that run when the app
 * domain unloads or the process exits. ModuleLoadExceptionHandlerException carries a second,
 * nested exception beside the inner one, saves it under a fixed key when serialized, and prints
 * both in ToString. ModuleUninitializer is built once by its static constructor, which subscribes
 * it to both events. AddHandler pushes handlers and SingletonDomainUnload invokes them, both under
 * one shared lock.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class Exception : System.Exception
    {
        protected Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public Exception(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadException : System.Exception
    {
        /// <summary>
        /// Message text for a further failure that follows the primary exception.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
        
        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public ModuleLoadException(string message) : base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders: {0} is the runtime type, {1} the message, {2} the inner (primary)
        /// exception text and {3} the nested exception text.
        /// </summary>
        private const string formatString = 
            "\n" +
            "{0}: {1}\n" +
            "--- Start of primary exception ---\n" +
            "{2}\n" +
            "--- End of primary exception ---\n" +
            "\n" +
            "--- Start of nested exception ---\n" +
            "{3}\n" +
            "--- End of nested exception ---\n";

        private System.Exception _nestedException;
        
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            const string kName = "NestedException";
            // Reads back what GetObjectData stores under the same key, so the two keys must stay
            // equal or deserialization fails.
            _nestedException = (System.Exception)info.GetValue(kName, typeof(System.Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public System.Exception NestedException
        {
            get
            {
                return _nestedException;
            }
            
            set
            {
                _nestedException = value;
            }
        }

        public override string ToString()
        {
            // Null parts become empty strings, so string.Format still fills every placeholder.
            string nestedExceptionString = (_nestedException is null) ? string.Empty : _nestedException.ToString();
            string innerExceptionString = InnerException is null ? string.Empty : InnerException.ToString();
            string message = Message is null ? string.Empty : Message;

            string returnValue = string.Format(formatString, GetType(), message, innerExceptionString, nestedExceptionString);
            return returnValue;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            
            const string kName = "NestedException";
            // Stored with the declared type System.Exception, matching the type the serialization
            // constructor asks for when reading it back.
            info.AddValue(kName, NestedException, typeof(System.Exception));
        }
    }

    internal class ModuleUninitializer : System.Collections.Stack
    {
        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload, so a handler cannot be pushed while the
        /// stack is being walked.
        /// </summary>
        static readonly object @lock;
        
        internal static readonly ModuleUninitializer _ModuleUninitializer;
        
        [SecurityCritical]
        static ModuleUninitializer()
        {
            @lock = new object();
            // Creating the instance here subscribes it to the unload events once per app domain,
            // before any handler can be added.
            _ModuleUninitializer = new ModuleUninitializer();
        }
        
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // The same delegate handles both events, so the stacked handlers run again for each of
            // the two events that is raised.
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
        
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            // Marks the lock region that follows as constrained, so its code is prepared in
            // advance.
            RuntimeHelpers.PrepareConstrainedRegions();
            lock(@lock)
            {
                // Stack enumeration yields the most recently pushed handler first, so handlers run
                // in reverse order of registration.
                foreach(EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
        }
        
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            lock(@lock)
            {
                // Prepares the handler ahead of time, so calling it during unload needs less work,
                // such as JIT compilation, that could fail.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
        }
    }
    
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException() : base()
        {
        }
    }
}

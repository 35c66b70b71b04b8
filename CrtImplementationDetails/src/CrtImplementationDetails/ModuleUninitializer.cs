/*
 * Runs registered EventHandler callbacks when the current AppDomain unloads or the process exits.
 * One static instance is built when the class initializes, and its constructor subscribes its
 * unload method to both events. AddHandler pushes handlers onto the inherited Stack, and the
 * unload method enumerates that stack. Both hold the same lock, so registration and the unload
 * pass never overlap. Stack enumeration starts at the top, so handlers run newest first.
 */
using System;
using System.Threading;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Collections;
using Microsoft.Win32.SafeHandles;



namespace CrtImplementationDetails
{
    class ModuleUninitializer : System.Collections.Stack
    {
        static Object lock_ = new Object();

        /// <summary>
        /// Creating this instance runs the private constructor once, which is what hooks the unload
        /// and exit events.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        [System.Security.SecuritySafeCritical]  // auto-generated
        private ModuleUninitializer()
        {
            EventHandler d = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += d;
            // The same delegate serves both events, so each raised event runs every handler still
            // on the stack.
            AppDomain.CurrentDomain.ProcessExit += d;
        }

        [System.Security.SecuritySafeCritical]  // auto-generated
        internal void AddHandler(EventHandler handler)
        {
            bool tookLock = false;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // The ref overload sets tookLock only once the lock is held, so the finally block
                // exits only a lock it took.
                Monitor.Enter(lock_, ref tookLock);

                // Prepares the handler ahead of time so it can later run inside the constrained
                // region of the unload method.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (tookLock)
                    Monitor.Exit(lock_);
            }
        }

        [System.Security.SecurityCritical]  // auto-generated
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool tookLock = false;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Monitor.Enter(lock_, ref tookLock);

                // For example, if A is pushed and then B, B runs before A.
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
            finally
            {
                if (tookLock)
                    Monitor.Exit(lock_);
            }
        }
    }
}

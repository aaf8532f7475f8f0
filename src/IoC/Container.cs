/*
 * Process-wide singleton holding a Ninject kernel loaded with Module, created on first access
 * under double-checked locking.
 */
using System;
using Ninject;

namespace LT8277.IoC
{
    public class Container
    {
        public IKernel Kernel { get; private set; }

        private Container()
        {
            Kernel = new StandardKernel();
            Kernel.Load(new Module());
        }

        /// <summary>
        /// The volatile field lets the unlocked null check see a fully constructed instance
        /// published by another thread.
        /// </summary>
        private static volatile Container instance = null;
        private static object syncRoot = new Object();
        public static Container Instance
        {
            get 
            {
                if (instance == null) 
                {
                    lock (syncRoot) 
                    {
                        // The second check inside the lock stops two threads that both passed the
                        // first check from each building a container.
                        if (instance == null) 
                            instance = new Container();
                    }
                }
                return instance;
            }
        }
    }
}

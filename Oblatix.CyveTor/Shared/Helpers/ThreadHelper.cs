/*
 * Runs an action on a thread-pool thread by adapting it to the pool's callback, which takes a
 * state object.
 */
using System;
using System.Threading;

namespace Oblatix.CyveTor.Shared.Helpers
{
    public static class ThreadHelper
    {
        public static void QueueUserWorkItem(Action work)
        {
            ThreadPool.QueueUserWorkItem(_ => work());
        }
    }
}

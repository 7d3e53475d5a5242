/*
 * Runs an action on each item in order; an exception from the action stops the rest.
 */
using System;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared.Helpers
{
    public static class EnumerableHelper
    {
        public static void Each<T>(IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}

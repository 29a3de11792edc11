// Stand-in for the game server's API (the host is not rebuilt): shared utilities and the marker for
// runtime state kept out of saved files.
using System;
using System.Collections.Generic;

namespace Eco.Shared.Utils
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }
    }
}

namespace Eco.Shared.Serialization
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}

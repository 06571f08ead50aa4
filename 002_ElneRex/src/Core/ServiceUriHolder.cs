/*
 * Shares one service address across the program through a static field, null until set.
 */
using System;

namespace Core
{
    internal sealed class ServiceUriHolder
    {
        internal static Uri ServiceUri;
    }
}

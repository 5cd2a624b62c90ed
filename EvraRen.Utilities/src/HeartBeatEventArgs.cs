/*
 * Carries no data; its internal constructor limits creation to this assembly.
 */
using System;
namespace EvraRen.Utilities
{
    public class HeartBeatEventArgs : EventArgs
    {
        internal HeartBeatEventArgs()
        {
        }
    }
}

/*
 * Matches a buffered incoming packet to its handler by checking the first byte against Id and the
 * remaining byte count against Length. The base rule wants an exact payload length, or any length
 * when Length is negative, while the subclass accepts any whole number of fixed-size records.
 */
using System;
using System.Collections.Generic;

namespace EvraRen.Domain.Testers
{
    public class PacketAction
    {
        public PacketAction(byte id, int length, Action<byte[]> action)
        {
            Id = id;
            Length = length;
            ProcessPacketDataAction = action;
        }

        public byte Id { get; private set; }

        protected int Length { get; private set; }

        public Action<byte[]> ProcessPacketDataAction { get; private set; }

        public virtual bool IsInArray(IReadOnlyList<byte> arr)
        {
            if (arr == null || arr.Count == 0)
            {
                return false;
            }

            if (arr[0] != Id)
            {
                return false;
            }

            // Length excludes the id byte: Length 3 accepts a 4-byte buffer, and -1 accepts any
            // non-empty buffer.
            return Length < 0 || arr.Count - 1 == Length;
        }
    }

    public class PacketActionVariableCount : PacketAction
    {
        public PacketActionVariableCount(byte id, int length, Action<byte[]> action) : base(id, length, action)
        {
        }

        public override bool IsInArray(IReadOnlyList<byte> arr)
        {
            if (arr == null || arr.Count == 0)
            {
                return false;
            }

            if (arr[0] != Id)
            {
                return false;
            }
            
            // With Length 4, payloads of 0, 4 or 8 bytes pass and 5 bytes do not.
            return (arr.Count - 1) % Length == 0;
        }
    }
}

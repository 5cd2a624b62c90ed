/*
 * Queue-based exchange of width lines: append the tracked line or line sets, or update from queued
 * sets.
 */
using EvraRen.Domain.DataTypes.Geometry;
using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IWidthTrackable
    {
        void AppendWidthTrackedLine(Queue<DoubleLine> queue);
        void AppendWidthLines(Queue<DoubleLine[]> queue);
        void UpdateWidthLines(Queue<DoubleLine[]> linesQueue);
    }
}

/*
 * Keeps an editable list of polygon vertices with one optional perspective estimate per vertex. A
 * component can decorate another component that is not itself a decorator: it copies that
 * component's vertex list and subscribes to its private add and remove events. AddVertex,
 * RemoveVertex and the estimate members act on the decorated component, and the decorator's own
 * list follows those changes through the events. Deserialization restores the subscriptions and
 * converts the legacy estimate list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>
    /// IsReference keeps object identity in the serialized graph, so after deserialization a
    /// decorator still refers to the same instance as the component it decorates.
    /// </summary>
    [DataContract(IsReference = true)]
    public class PolygonComponent : IEditablePolygon, ICorrelationEstimated
    {
        #region Constructors

        /// <summary>
        /// Starts with one null estimate per vertex so the estimate list stays index-aligned with
        /// the vertex list.
        /// </summary>
        public PolygonComponent(params DoublePoint[] initVertices)
        {
            this._vertices = initVertices.ToList();
            this._estimates = initVertices.Select(item => new PerspectiveTransformMatrix?()).ToList();
        }

        /// <summary>
        /// A decorator gets its own copy of the vertices but no estimate list of its own; Estimates
        /// and SetEstimate read through to the decorated component. Nesting is rejected, because
        /// the component being decorated must not be a decorator itself.
        /// </summary>
        internal PolygonComponent(PolygonComponent componentToDecorate)
        {
            if (componentToDecorate == null)
            {
                throw new ArgumentNullException("componentToDecorate");
            }
            LegacyContract.Requires<ArgumentException>(componentToDecorate.IsDecorator == false);

            this._decoratedPolygonComponent = componentToDecorate;

            this._vertices = componentToDecorate.Vertices.ToList();

            this.RegisterDecorateeEvents();
        }

        #endregion

        #region Properties and Member Variables

        [DataMember(Name = "DecoratedPolygonComponent", EmitDefaultValue = false)]
        private readonly PolygonComponent _decoratedPolygonComponent;

        internal bool IsDecorator { get { return this._decoratedPolygonComponent != null; } }

        private PolygonComponent SourcePrimitive
        {
            get { return this.IsDecorator ? this._decoratedPolygonComponent : this; }
        }

        #endregion

        #region IEditablePolygon members

        [DataMember(Name = "Vertices")]
        private readonly List<DoublePoint> _vertices;
        public IReadOnlyList<DoublePoint> Vertices { get { return this._vertices; } }

        public event EventHandler VerticesChanged;

        private event EventHandler<VertexAddedEventArgs> VertexAdded;

        /// <summary>
        /// Changes the source component and adds a null estimate there, keeping both lists the same
        /// length. The VertexAdded event then lets decorators append the same location to their own
        /// copy.
        /// </summary>
        public void AddVertex(DoublePoint location)
        {
            this.SourcePrimitive._vertices.Add(location);
            this.SourcePrimitive._estimates.Add(null);
            this.SourcePrimitive.VertexAdded.SafeInvoke(this.SourcePrimitive, new VertexAddedEventArgs(location));
            this.SourcePrimitive.VerticesChanged.SafeInvoke(this.SourcePrimitive);
        }

        /// <summary>
        /// Unlike adding and removing, this writes only this instance's list and raises only this
        /// instance's VerticesChanged. No event reaches any other component.
        /// </summary>
        public void MoveVertex(int vertexIndex, DoublePoint newLocation)
        {
            this._vertices[vertexIndex] = newLocation;
            VerticesChanged.SafeInvoke(this);
        }

        private event EventHandler<VertexRemovedEventArgs> VertexRemoved;

        /// <summary>
        /// The index must be valid for the source's lists. Decorators remove the same index through
        /// VertexRemoved, which relies on their lists matching the source's.
        /// </summary>
        public void RemoveVertex(int vertexIndex)
        {
            this.SourcePrimitive._vertices.RemoveAt(vertexIndex);
            this.SourcePrimitive._estimates.RemoveAt(vertexIndex);
            this.SourcePrimitive.VertexRemoved.SafeInvoke(this.SourcePrimitive, new VertexRemovedEventArgs(vertexIndex));
            this.SourcePrimitive.VerticesChanged.SafeInvoke(this.SourcePrimitive);
        }

        #endregion

        #region IEstimated members

        [DataMember(Name = "EstimatesV2")]
        private List<PerspectiveTransformMatrix?> _estimates;
        [DataMember(Name = "Estimates")]
        private List<PerspectiveTransformMatrix> _legacyEstimates;

        public IReadOnlyList<PerspectiveTransformMatrix?> Estimates { get { return this.SourcePrimitive._estimates; } }
        public void SetEstimate(int index, PerspectiveTransformMatrix? value)
        {
            this.SourcePrimitive._estimates[index] = value;
        }

        /// <summary>
        /// Allowed only on a non-decorator. Every estimate is enqueued in vertex order, null
        /// entries included.
        /// </summary>
        public void AppendCorrelationEstimates(Queue<PerspectiveTransformMatrix?> queue)
        {
            LegacyContract.Requires<InvalidOperationException>(this.IsDecorator == false);

            this.Estimates.ForEach(queue.Enqueue);
        }

        #endregion

        #region Function methods

        /// <summary>
        /// If the primitive is a decorator, syncs up with the _decoratedPolygonComponent events to keep those lists in sync.
        /// </summary>
        private void RegisterDecorateeEvents()
        {
            // The handlers capture this decorator. Event subscriptions are not serialized, which
            // is why OnDeserialized calls this method again.
            this._decoratedPolygonComponent.VertexAdded += (sender, args) =>
            {
                this._vertices.Add(args.Location);
                this.VerticesChanged.SafeInvoke(this);
            };
            this._decoratedPolygonComponent.VertexRemoved += (sender, args) =>
            {
                this._vertices.RemoveAt(args.Index);
                this.VerticesChanged.SafeInvoke(this);
            };
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this.IsDecorator)
            {
                this.RegisterDecorateeEvents();
            }
            else
            {
                // Legacy estimates were stored as non-nullable values; invalid ones become null in
                // the new list.
                if (this._legacyEstimates != null)
                {
                    this._estimates = this._legacyEstimates
                        .Select(item => item.IsValid ? new PerspectiveTransformMatrix?(item) : null).ToList();

                    this._legacyEstimates = null; // We don't want to serialized legacy estimates anymore.
                }
            }
        }

        private void ObjectInvariant()
        {
        }

        #endregion

        #region Nested Types

        private class VertexAddedEventArgs : EventArgs
        {
            public VertexAddedEventArgs(DoublePoint location)
            {
                this.Location = location;
            }

            public DoublePoint Location { get; private set; }
        }

        private class VertexRemovedEventArgs : EventArgs
        {
            public VertexRemovedEventArgs(int index)
            {
                this.Index = index;
            }

            public int Index { get; private set; }
        }
        #endregion
    }
}

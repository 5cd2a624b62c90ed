/*
 * Edits the graph-data choices of tracked primitives: which value types a primitive shows, its
 * selector flags and its shown vector type. Each editing method looks up the primitive(s) through
 * ReferenceData, changes them, then raises DataChanged with a reason naming what changed. Changing
 * value types also clears a primitive's untracked width line through
 * UnsetGraphDataRelatedProperties. SetGraphDataTypesAsDefault is the exception: it writes the
 * current selection into the shared ComputationSettings and raises no event.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
	public class DataTypeModifier : ReferenceDataModifierBase
	{
		internal DataTypeModifier(IReferenceTrackedData referenceData) : base(referenceData)
		{
		}

		/// <summary>
		/// Adds the value type if it is absent and removes it if present, so calling this twice
		/// with the same type restores the original selection.
		/// </summary>
		public void ToggleGraphDataValueType(PrimitiveType type, int primitiveIndex, GraphDataValueType valueType)
		{
			ReferencePrimitiveBase p = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);

			if (p.SelectedValueTypes.Contains(valueType)) {
				p.SelectedValueTypes.Remove(valueType);
			} else {
				p.SelectedValueTypes.Add(valueType);
			}
			// This runs after the selection changes and before the event, so listeners never see
			// the new value types alongside a stale width line.
			UnsetGraphDataRelatedProperties(p);
			
			ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GraphDataValueTypesChanged, type));
		}

		public void SetGraphDataTypes(PrimitiveType type, int primitiveIndex, IEnumerable<GraphDataValueType> graphTypes)
		{
			ReferencePrimitiveBase p = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
			p.SelectedValueTypes.Clear();
			// Clearing first makes the given sequence replace the selection, not extend it; an
			// empty sequence leaves no value types selected.
			graphTypes.ForEach(item => p.SelectedValueTypes.Add(item));
			UnsetGraphDataRelatedProperties(p);

			ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GraphDataValueTypesChanged, type));
		}

		/// <summary>
		/// Applies the same list to every primitive of the type but raises one event at the end,
		/// even when no primitive of that type exists.
		/// </summary>
		public void SetGraphDataTypesForAll(PrimitiveType type, ICollection<GraphDataValueType> graphTypes)
		{
			foreach (ReferencePrimitiveBase p in ReferenceData.FindPrimitivesByType(type)) {
				p.SelectedValueTypes.Clear();
				foreach (GraphDataValueType gt in graphTypes) {
					p.SelectedValueTypes.Add(gt);
				}
				UnsetGraphDataRelatedProperties(p);
			}
				
			ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GraphDataValueTypesChanged, type));
		}

		public void SetGraphDataTypesAsDefault(PrimitiveType type, int primitiveIndex)
		{
			ReferencePrimitiveBase p = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
			var settings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
			// Stores a copy of the current selection as the default for the whole primitive type,
			// so later edits to this primitive's selection do not change it.
			settings.DefaultPrimitiveGraphData[type] = p.SelectedValueTypes.ToArray();
		}

		public void ToggleGraphDataSelectorType(PrimitiveType type, GraphDataSelectorType selectorType)
		{
			// XOR flips only the bits in selectorType; passing a combined flag value toggles each
			// of its bits on its own.
			GetPrimitive<IGraphDataSelectorTypes>(type, -1).GraphDataSelectorTypes ^= selectorType;
			ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GraphDataSelectorTypesChanged));
		}

		public void SetShownVectorType(PrimitiveType type, int primitiveIndex, GraphDataValueType vectorType)
		{
			GetPrimitive<IVectorSelectionInfo>(type, primitiveIndex).ShownVectorType = vectorType;
			ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other));
		}

		/// <summary>
		/// Only a primitive that implements ISingleWidthLine, does not track its width and holds a
		/// valid line is affected; its line is replaced with a default DoubleLine.
		/// </summary>
		private void UnsetGraphDataRelatedProperties(ReferencePrimitiveBase primitive)
		{
			var widthLineInfo = primitive as ISingleWidthLine;

			if (widthLineInfo != null && !widthLineInfo.IsWidthTracked) {
				var line = widthLineInfo.WidthLine;
				if (line.IsValid) {
					widthLineInfo.WidthLine = new DoubleLine();
				}
			}
		}
	}
}

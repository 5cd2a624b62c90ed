/*
 * Holds one aggregated point: the largest E1 value, the E2 value paired with it, a group number
 * and a description naming the project and, optionally, the grid and section. One constructor
 * picks the pair from parallel per-point arrays, and the other stores the values as given.
 */
using System;
using EvraRen.Domain.Properties;

namespace EvraRen.Domain.Repository.ProjectAggregation
{
    public class FlcData
    {
        public double? E1Max { get; private set; }
        public double? E2Min { get; private set; }
        
        public int Group { get; set; }
        public FlcDataDescription Description { get; private set; }

        /// <summary>
        /// The arrays are parallel, and E2 is read at the index of the largest E1. For example, e1
        /// {0.1, null, 0.3, 0.2} with e2 {-0.05, null, -0.1, 0.0} gives E1Max 0.3 and E2Min -0.1.
        /// An empty e1 array throws IndexOutOfRangeException.
        /// </summary>
        internal FlcData(double?[] e1Values, double?[] e2Values, int groupName, FlcDataDescription description)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            var e1MaxIndex = this.FindE1Max(e1Values);
            this.Group = groupName;
            this.Description = description;
            this.E1Max = e1Values[e1MaxIndex];
            this.E2Min = e2Values[e1MaxIndex];
        }

        /// <summary>
        /// The second value is stored as E2Min.
        /// </summary>
        internal FlcData(double? e1Max, double? e2Max, int groupName, FlcDataDescription description)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            this.E1Max = e1Max;
            this.E2Min = e2Max;
            this.Group = groupName;
            this.Description = description;
        }
        
        /// <summary>
        /// An element replaces the current best while the best is still null, or when it is
        /// strictly greater. Ties keep the earlier index, and nulls after a value are skipped. For
        /// example, {null, 0.2, null, 0.2, 0.5} gives index 4, while an all-null array gives the
        /// last index.
        /// </summary>
        private int FindE1Max(double?[] e1Values)
        {
            double? result = null;
            var index = 0;
            for (var i = 0; i < e1Values.Length; i++)
            {
                if (result != null && !(e1Values[i] > result))
                {
                    continue;
                }

                index = i;
                result = e1Values[i];
            }
            return index;
        }
    }
    
    public class FlcDataDescription
    {
        [LocalizedDisplayName("project")]
        public string ProjectName { get; private set; }
       
        public string GridName { get; private set; }
        
        public string SectionName { get; private set; }

        public FlcDataDescription(string projectName, string gridName = null, string sectionName = null)
        {
            // A project name is required, because ToString and the grouped names rely on it.
            if (string.IsNullOrEmpty(projectName))
            {
                throw new ArgumentException("Value cannot be null or empty.", "projectName");
            }

            this.ProjectName = projectName;
            this.GridName = gridName;
            this.SectionName = sectionName;
        }

        public override string ToString()
        {
            return this.ProjectName;
        }
    }
}

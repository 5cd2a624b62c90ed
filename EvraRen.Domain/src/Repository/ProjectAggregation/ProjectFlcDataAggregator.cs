/*
 * Collects points from a series of project storages, which must be added first, and then
 * summarizes or exports them. AddProjectStorage accepts a project only if it has a time-slice mark
 * and exactly one scene with a grid area. It then reads each qualifying scene at that slice,
 * either one point per selected path or one point for the whole grid. All points from one accepted
 * project share a group number taken from AggregatedProjectCount, which is incremented afterwards.
 * GetGroupedPoints averages each group, and ExportToCsvFile writes one row per collected point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Properties;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.ProjectAggregation
{
    public class ProjectFlcDataAggregator
    {
        /// <summary>
        /// Kept in the order points were added. CSV rows and group membership both come from this
        /// list.
        /// </summary>
        private readonly List<FlcData> _dataOfProjects = new List<FlcData>();
 
        public IReadOnlyList<FlcData> Projects
        {
            get { return this._dataOfProjects; }
        }

        public int AggregatedProjectCount { get; private set; }

        /// <summary>
        /// Averages the non-null E1Max values and the non-null E2Min values of each group
        /// separately, so the two averages can use different counts. For example, E1Max {0.3, null}
        /// and E2Min {-0.1, -0.2} give 0.3 and -0.15. Project names are joined with commas and
        /// repeat once per point.
        /// </summary>
        public IReadOnlyList<FlcData> GetGroupedPoints()
        {
            var calculatedValues = new List<FlcData>();
            foreach (var group in this._dataOfProjects.Select(item => item.Group).Distinct())
            {
                var groupValues = this._dataOfProjects.Where(item => item.Group == group).ToArray();
                var e1MaxValues = groupValues.Where(item => item.E1Max != null).Select(item => item.E1Max.Value).ToList();
                var e2MaxValues = groupValues.Where(item => item.E2Min != null).Select(item => item.E2Min.Value).ToList();
                double? groupAverageE1Max = e1MaxValues.Count > 0 ? (double?)e1MaxValues.Average() : null;
                double? groupAverageE2Max = e2MaxValues.Count > 0 ? (double?)e2MaxValues.Average() : null;
                var names = groupValues.Select(item => item.Description.ProjectName);
                var surfaceDescription = new FlcDataDescription(string.Join(",",names));
                calculatedValues.Add(new FlcData(groupAverageE1Max, groupAverageE2Max, group, surfaceDescription));
            }

            // Sorted by ascending E2Min, and a group whose E2Min is null sorts first.
            return calculatedValues.OrderBy(item => item.E2Min).ToList();
        }

        public void AddProjectStorage(ProjectStorage projectStorage)
        {
            if (projectStorage == null)
            {
                throw new ArgumentNullException();
            }

            // Without a time-slice mark, the project adds nothing and does not advance the group
            // counter.
            if (projectStorage.TimeSliceMark == null)
            {
                return;
            }

            // Exactly one scene must have a grid area on its first camera; zero or several cause
            // the project to be skipped without counting it.
            var firstGridAreas = projectStorage.SceneStorages.Select(storage => storage.CameraStorages[0].ReferenceData.GetGridArea()).Where(area => area != null);
            if (firstGridAreas.Count() != 1)
            {
                return;
            }

            var selectedTimeSlice = projectStorage.TimeSliceMark.Value;

            foreach (var sceneStorage in projectStorage.SceneStorages)
            {
                var gridArea = sceneStorage.CameraStorages[0].ReferenceData.GetGridArea();
                // A scene contributes only when both E1 and E2 were selected on its grid and
                // data exists for the marked time slice.
                if (gridArea != null && gridArea.SelectedValueTypes.Contains(GraphDataValueType.StrainE2) && gridArea.SelectedValueTypes.Contains(GraphDataValueType.StrainE1) && sceneStorage.ComputedData[selectedTimeSlice] != null)
                {
                    var projectName = projectStorage.FilePaths.ProjectFileName;
                    if (gridArea.SelectedPaths != null)
                    {
                        this.ExtractFlcDataFromPaths(sceneStorage.ComputedData[selectedTimeSlice], projectName, gridArea);
                    }
                    else
                    {
                        this.ExtractFlcData(sceneStorage.ComputedData[selectedTimeSlice], projectName, gridArea);
                    }
                }
            }

            // Counts every accepted project, even one whose scenes contributed no points, so the
            // next project gets the next group number.
            this.AggregatedProjectCount++;
        }

        /// <summary>
        /// Whole-grid arrays become a single point, with E2 taken where E1 peaks. If either array
        /// is null, nothing is added.
        /// </summary>
        private void ExtractFlcData(RealTrackedData computedData, string projectName, IGridInfo gridInfo)
        {
            var e1Values = computedData.ExtractFlcData(GraphDataValueType.StrainE1);

            var e2Values = computedData.ExtractFlcData(GraphDataValueType.StrainE2);
            if (e1Values != null && e2Values != null)
            {
                var description = new FlcDataDescription(projectName, gridInfo.Name);
                // Grid points get the number of projects already counted as group, so every grid
                // point forms its own group, apart from the path points of other projects.
                var flcData = new FlcData(e1Values, e2Values, this.AggregatedProjectCount, description);
                this._dataOfProjects.Add(flcData);
            }
        }

        /// <summary>
        /// Each selected path becomes its own point, named after the path, and all of them share
        /// the current group number.
        /// </summary>
        private void ExtractFlcDataFromPaths(RealTrackedData computedData, string projectName, IGridInfo gridInfo)
        {
            if (computedData == null)
            {
                throw new ArgumentNullException("computedData");
            }

            if (gridInfo == null)
            {
                throw new ArgumentNullException("gridInfo");
            }

            if (string.IsNullOrEmpty(projectName))
            {
                throw new ArgumentException("Value cannot be null or empty.", "projectName");
            }

            double?[] elmax;
            double?[] elmin;
            computedData.ExtractFlcData(gridInfo, out elmax, out elmin);

            if (elmax != null && elmin != null)
            {
                // One maximum and one minimum per selected path are required, because they are
                // matched to paths by index.
                if (elmax.Length != gridInfo.SelectedPaths.Length || elmin.Length != gridInfo.SelectedPaths.Length)
                {
                    throw new InvalidOperationException("Extracted major or minor data length must be equal to number of selected paths.");
                }

                var group = this.AggregatedProjectCount;
                for (var i = 0; i < gridInfo.SelectedPaths.Length; i++)
                {
                    var description = new FlcDataDescription(projectName, gridInfo.Name, gridInfo.SelectedPaths[i].Name);
                    var flcData = new FlcData(elmax[i], elmin[i], group, description);
                    this._dataOfProjects.Add(flcData);
                }
            }
        }

        /// <summary>
        /// The headers come first. A null exporter throws before anything is written.
        /// </summary>
        public void ExportToCsvFile(CsvStreamExporter exporter)
        {
            this.ExportCsvHeaders(exporter);
            this.ExportCsvValues(exporter);
        }
        
        private void ExportCsvHeaders(CsvStreamExporter exporter)
        {
            if (exporter == null)
            {
                throw new ArgumentNullException();
            }

            exporter.Export(new[]
            {
                Common.project,
                Common.group,
                Common.eMax,
                Common.eMin
            }, true);
        }
        
        private void ExportCsvValues(CsvStreamExporter exporter)
        {
            if (exporter == null)
            {
                throw new ArgumentNullException();
            }

            for (var i = 0; i < this._dataOfProjects.Count; i++)
            {
                var project = this.Projects[i];
                // Each point is written in two calls: the project name and group as text, then the
                // two nullable values. Only the second call passes true, as the header call does.
                exporter.Export(new[] {project.Description.ProjectName,project.Group.ToString()},false);
                exporter.Export(new double?[]
                {
                    project.E1Max,
                    project.E2Min
                }, true);
            }
        }
    }
}

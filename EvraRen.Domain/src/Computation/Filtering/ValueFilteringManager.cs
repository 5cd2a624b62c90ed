/*
 * Keeps ValueFilter presets as files in the value filters folder, reads which are active from
 * ComputationSettings.ActiveFilterNames, and supplies the combined output of the active filters as
 * external graph data. The constructor loads every preset file and resolves series indices against
 * the reference graph data. Add, update, delete and activation changes each invalidate the
 * project's external graph data, so results built on filters are recomputed.
 */
using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

// ReSharper disable once CheckNamespace
namespace EvraRen.Domain.Computation.Filtering
{
  public class ValueFilteringManager : PresetActivityManager<ValueFilter>, IExternalGraphDataProvider
  {
    private readonly string _filterFileExtension;
    private readonly ProjectStorage _projectStorage;
    private readonly string _valueFiltersFolder;

    internal ValueFilteringManager(ProjectStorage projectStorage, ILicenseMapper licenseMapper)
    {
      _projectStorage = projectStorage;
      var paths = new AppFilePaths(licenseMapper);
      _valueFiltersFolder = paths.ValueFiltersFolder;
      _filterFileExtension = paths.ValueFilterFileExtension;

      LoadAllFromFolder(_valueFiltersFolder, _filterFileExtension);
      UpdateSourceGraphDataIndices();
    }

    public void AddFilter(ValueFilter filter)
    {
      // The manager must be set first, because the IsActive setter goes through it.
      filter.SetManager(this);
      filter.IsActive = true;
      filter.UpdateIndices(_projectStorage);
      _projectStorage.InvalidateExternalGraphData();
      AddPreset(filter);
    }

    public void UpdateFilter(ValueFilter originalFilter, ValueFilter newFilter)
    {
      // Indices are resolved on the new filter before it replaces the original.
      newFilter.UpdateIndices(_projectStorage);
      _projectStorage.InvalidateExternalGraphData();
      UpdatePresetAndSave(originalFilter, newFilter);
    }

    public void DeleteFilter(ValueFilter preset)
    {
      _projectStorage.InvalidateExternalGraphData();
      Delete(preset);
    }

    protected override string GetFilePath(ValueFilter filter)
    {
      // Empty names are rejected; other names are made file-safe with ReplaceInvalidCharacters and
      // given the filter extension.
      if (string.IsNullOrEmpty(filter.Name))
      {
        throw new System.ArgumentException("Invalid filter name. Must not be empty.");
      }

      return Path.Combine(_valueFiltersFolder, filter.Name.ReplaceInvalidCharacters() + FormattableString.Invariant($".{_filterFileExtension}"));
    }

    public override ValueFilter LoadFromFile(string filePath)
    {
      var preset = base.LoadFromFile(filePath);
      if (preset != null)
      {
        preset.SetManager(this);
        // Name is not serialized, so it always comes from the file name.
        preset.Name = Path.GetFileNameWithoutExtension(filePath);
      }

      return preset;
    }

    //Funnily enough for the filters we want to explicitly invoke computation update, because we cannot say in advance, what the changed filter was used for.
    // (further more the presets are not ordered and there is not a straightforward correspondence between an active
    // state of a filter preset and an active state of the results.)
    public void SetPresetNameAsActiveWithNotification(string filterName, bool activeNotInactive)
    {
      // Also raises the preset-changed notification, which add and update do not do here.
      SetPresetNameAsActive(filterName, activeNotInactive);
      _projectStorage.InvalidateExternalGraphData();
      OnPresetChanged();
    }

    protected override System.Collections.Generic.ICollection<string> GetActivePresetNames()
    {
      var computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
      return computationSettings.ActiveFilterNames;
    }

    public System.Collections.Generic.IReadOnlyList<GraphDataUnitBase> GetGraphData(int frameIndex, bool isReference)
    {
      // A reference request maps to frame -1, which ValueFilter treats as the reference; outputs
      // are concatenated in active preset order.
      return GetActivePresets().SelectMany(item => item.GetGraphData(_projectStorage, isReference ? -1 : frameIndex)).ToArray();
    }

    public void UpdateSourceGraphDataIndices()
    {
      // Covers every loaded preset, active or not.
      Presets.ForEach(item =>
      {
        item.UpdateIndices(_projectStorage);
      });
    }
  }
}

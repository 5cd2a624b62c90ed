/*
 * Replaces the reference primitives of each scene's first camera in the current project with those
 * from another project, scene by scene. Both projects must have the same number of scenes, with
 * matching storage types at each position. If not, false is returned before anything changes. The
 * project id provider is advanced past each imported primitive's id.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Services
{
    static class ProbeImporterService
    {
        public static bool ImportProbes(ProjectStorage currentStorage, ProjectStorage anotherStorage)
        {
            // Scenes are paired by position, so the count must match before any reference data is
            // touched.
            if (currentStorage.SceneStorages.Count != anotherStorage.SceneStorages.Count)
            {
                return false;
            }

            for (int i = 0; i < currentStorage.SceneStorages.Count; i++)
            {
                if (currentStorage.SceneStorages[i].GetType() != anotherStorage.SceneStorages[i].GetType())
                {
                    return false;
                }
            }

            for (int i = 0; i < currentStorage.SceneStorages.Count; i++)
            {
                ReferenceTrackedData currentRef = currentStorage.SceneStorages[i].CameraStorages[0].ReferenceData; //We use only 1st cam now
                ReferenceTrackedData anotherRef = anotherStorage.SceneStorages[i].CameraStorages[0].ReferenceData;

                // The current primitives are removed and the imported ones added while a complex
                // operation is flagged, and the flag is cleared for each scene once its copy is
                // done.
                currentRef.SetComplexOperationInProgress(true);
                currentRef.RemoveEverything();

                foreach (ReferencePrimitiveBase primitive in anotherRef.AllPrimitives)
                {
                    currentRef.AddPrimitive(primitive);
                    // GetId is called until it returns a value no lower than the primitive's id.
                    // For example, with Id 5 the loop stops once the provider issues 5 or more;
                    // with Id 0 it never runs.
                    for (int i1 = 0; i1 < primitive.Id; i1 = UniqueIdService.Instance.ProjectIdProvider.GetId(primitive.UniqueIdType))
                    {
                        //primitive.UniqueIdType leads to exception -> id already exists. To fix this, we nullify the last ids by "empty" call.
                    }
                }
                currentRef.SetComplexOperationInProgress(false);
            }

            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SpinnakerNET.GUI.WPFControls
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Runs the action on each item in order; an exception from the action stops the loop and
        /// propagates.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }
    }

    //
    // Summary:
    //     This class extends ObservableCollection to include the Refresh method.
    //     User can refresh all controls by calling CameraControlCollection.Refresh. 
    //
    public class CameraControlCollection : ObservableCollection<BaseClass>
    {
        /// <summary>
        /// Refresh all child camera controls for the subscription group.
        /// </summary>
        public void Refresh()
        {
            // Refreshes each control in collection order; one control that throws stops the rest.
            this.ForEach(x => x.Refresh());
        }

        /// <summary>
        /// Check if the collection has control by checking the ControlID
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public bool Contains(BaseClass control)
        {
            BaseClass item;
            try
            {
                // Matching is by ControlID, not by reference. First throws when nothing matches,
                // so false comes from the catch; a control whose ID is null is skipped and never
                // matches.
                item = this.First(x => x.GetControlID() != null && x.GetControlID().Equals(control.GetControlID()));
                if (item != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Find a specific control by reading "Name" attribute and control this has.
        /// </summary>
        /// <param name="name">This is the Name attribute defined in the XML for each control.</param>
        /// <returns></returns>
        public BaseClass FindControlByControlID(string name)
        {
            // First throws InvalidOperationException when no control has this ID; the caller has
            // to handle it.
            BaseClass item = (from x in this
                              where x.GetControlID() != null && x.GetControlID().Equals(name)
                              select x).First<BaseClass>();
            return item;
        }

        /// <summary>
        /// Find a specific control by reading the node name that the control linked to in Camera firmware.
        /// </summary>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public List<BaseClass> FindControlByNodeName(string nodeName)
        {
            try
            {
                // Returns an empty list when nothing matches; a control whose node name is null
                // is skipped.
                List<BaseClass> item = (from x in this
                                        where x.GetNodeToControl() != null && x.GetNodeToControl().Equals(nodeName)
                                        select x).ToList<BaseClass>();
                return item;
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Throws on the first ControlID shared by two controls. Null or empty IDs are skipped, so
        /// several controls may leave the ID unset. This is O(n²) and reports each pair from both
        /// sides.
        /// </summary>
        internal void CheckDuplicatedControlID()
        {
            for (int row = 0; row < this.Count; row++)
            {
                string originalControllID = this[row].GetControlID();
                if ((originalControllID == null) || (originalControllID.Length == 0))
                {
                    continue;
                }
                else
                {
                    for (int col = 0; col < this.Count; col++)
                    {
                        if (row == col)
                        {
                            continue;
                        }
                        else
                        {
                            if (originalControllID.Equals(this[col].GetControlID()))
                            {
                                throw new InvalidOperationException(string.Format("Duplicated ControlID for {0}", originalControllID));
                            }
                        }
                    }
                }
            }
        }
    }
}

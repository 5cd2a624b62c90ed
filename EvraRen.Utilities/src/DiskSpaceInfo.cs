/*
 * Estimates how long the remaining disk space lasts at a given data rate and grades that time
 * against two thresholds. Create sets all inputs at once, while the parameterless constructor
 * leaves the remaining space unknown, which keeps Status at NotAvailable.
 */
using System;


namespace EvraRen.Utilities
{
    public class DiskSpaceInfo
    {
        public DiskSpaceInfo()
            : this(null)
        {
        }

        public DiskSpaceInfo(int? remainingSpaceMB)
        {
            RemainingSpaceMB = remainingSpaceMB;
        }


        public int? RemainingSpaceMB { get; private set; }
        public double? DataFlowMBperS { get; set; }
        public TimeSpan ThresholdForFail { get; set; }
        public TimeSpan ThresholdForWarning { get; set; }

        public TimeSpan? RemainingTime
        {
            get
            {
                if (RemainingSpaceMB == null)               return null;
                if (DataFlowMBperS == null || DataFlowMBperS <= 0) return null;

                // For example, 1000 MB remaining at 4 MB/s gives 250 seconds; a missing or
                // non-positive rate returns null above, so there is no division by zero and no
                // negative time.
                return TimeSpan.FromSeconds(RemainingSpaceMB.Value / DataFlowMBperS.Value);
            }
        }

        public DiskSpaceInfoStatus Status
        {
            get
            {
                if (RemainingTime == null) return DiskSpaceInfoStatus.NotAvailable;
                // Checked from the warning threshold down and with strict comparisons: with
                // warning at 10 minutes and fail at 2 minutes, 5 minutes gives Warning, while
                // exactly 2 minutes gives Fail.
                if (RemainingTime > ThresholdForWarning) return DiskSpaceInfoStatus.Safe;
                if (RemainingTime > ThresholdForFail) return DiskSpaceInfoStatus.Warning;
                
                return DiskSpaceInfoStatus.Fail;
            }
        }


        public static DiskSpaceInfo Create(int? remainingSpaceMB, double? dataFlowMBperS, TimeSpan thresholdForFail, TimeSpan thresholdForWarning)
        {
            return new DiskSpaceInfo(remainingSpaceMB)
            {
                DataFlowMBperS = dataFlowMBperS,
                ThresholdForFail = thresholdForFail,
                ThresholdForWarning = thresholdForWarning
            };
        }
    }
}

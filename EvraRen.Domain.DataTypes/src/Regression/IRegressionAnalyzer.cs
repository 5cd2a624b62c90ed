/*
 * Fits regression points and returns the fitted curve as a function of x.
 */
using System;
using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Regression
{
    public interface IRegressionAnalyzer
    {
        Func<double, double> Fit(ICollection<RegressionPoint> data);
    }
}

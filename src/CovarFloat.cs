using System;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using System.Text.RegularExpressions;

/// <summary>
/// Native format serializes the fields directly, so every field must stay a blittable value type.
/// </summary>
[Serializable]
[Microsoft.SqlServer.Server.SqlUserDefinedAggregate(Format.Native)]

public struct CovarFloat
{
    // subtraction may lead to rounding errors, theanswer is an intermediate solution, private variables should not be in the public domain
    private double theanswer;
    private double sumproduct;  // sum of products
    private double sum1;        // sum of parameter 1
    private double sum2;        // sum of parameter 2
    private int count; 
      
    public void Init()
    {
        theanswer = 0;
        sumproduct = 0;
        sum1 = 0;
        sum2 = 0;
        count = 0;
    }
    /// <summary>
    /// A row counts only when both values are present, so the sums and count always cover the same
    /// rows.
    /// </summary>
    public void Accumulate(Nullable<double> Value1, Nullable<double> Value2)
    {
        if (!Value1.HasValue)
        {
            return;
        }

        if (!Value2.HasValue)
        {
            return;
        }

        sum1 += Value1.Value;
        sum2 += Value2.Value;
        sumproduct += Value1.Value * Value2.Value;
        count++;
    }
    /// <summary>
    /// Merging works because all four running totals are plain sums; order of merging does not
    /// matter.
    /// </summary>
    public void Merge(CovarFloat Group)
    {
        sum1 += Group.sum1;
        sum2 += Group.sum2;
        sumproduct += Group.sumproduct;
        count += Group.count;
    }
    public Nullable<double> Terminate()
    {
        if (count == 0) return null;
        {
             // Population covariance as E[xy] - E[x]E[y]. For (1,2),(3,6): (20 - 8*4/2)/2 = 2.
             theanswer = (sumproduct - ((sum2 * sum1) / count))/ count ;
            return theanswer;
        }
    }
}

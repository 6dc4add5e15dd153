/*
 * Computes a SQL Server aggregate of population covariance over pairs of decimal values. Init
 * clears the running sums, Accumulate adds each pair with both values present, and Merge combines
 * partial groups. Terminate derives the result from the sums, and Read and Write carry the state
 * between calls in a fixed binary layout.
 */
using System;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using System.Text.RegularExpressions;
using System.IO;

[Serializable]
[Microsoft.SqlServer.Server.SqlUserDefinedAggregate(Format.UserDefined, MaxByteSize = 1000, IsNullIfEmpty = true)]

public struct CovarPop : IBinarySerialize
{
    // subtraction may lead to rounding errors, theanswer is an intermediate solution, private variables should not be in the public domain
    private decimal theanswer;
    private decimal sumproduct;  // sum of products
    private decimal sum1;        // sum of parameter 1
    private decimal sum2;        // sum of parameter 2
    private int count; 
      
    public void Init()
    {
         theanswer = 0;
        sumproduct = 0 ;
        sum1 = 0;
        sum2 = 0;
        count = 0;
    }
    public void Accumulate([SqlFacet(Precision = 20, Scale = 10)]Nullable<decimal> Value1, [SqlFacet(Precision = 20, Scale = 10)]Nullable<decimal> Value2)
    {
        if (!Value1.HasValue)
        {
            return;
        }

        if (!Value2.HasValue)
        {
            return;
        }

        // A pair reaches here only when both values are present, so count equals the number of
        // complete pairs.
        sum1 += Value1.Value;
        sum2 += Value2.Value;
        sumproduct += Value1.Value * Value2.Value;
        count++;
    }
    /// <summary>
    /// theanswer is not merged because Terminate recomputes it from the sums.
    /// </summary>
    public void Merge(CovarPop Group)
    {
        sum1 += Group.sum1;
        sum2 += Group.sum2;
        sumproduct += Group.sumproduct;
        count += Group.count;
    }
    [return: SqlFacet(Precision = 20, Scale = 10)] 
    public Nullable<decimal> Terminate()
    {
        if (count == 0) return null;
        {
             // Pairs (1,2) and (3,4) give sumproduct 14, sum1 4, sum2 6, count 2, so (14 - 24/2)/2
             // = 1.
             theanswer = (sumproduct - ((sum2 * sum1) / count))/ count ;
            return theanswer;
        }
    }
    /// <summary>
    /// Fields are read in the same order and types that Write writes them, or the restored state
    /// would be misaligned.
    /// </summary>
    public void Read(BinaryReader r)
    {
        theanswer = r.ReadDecimal();
        sumproduct = r.ReadDecimal();
        sum1 = r.ReadDecimal();
        sum2 = r.ReadDecimal();
        count = r.ReadInt32();
    }
    public void Write(BinaryWriter w)
    {
        w.Write(theanswer);
        w.Write(sumproduct);
        w.Write(sum1);
        w.Write(sum2);
        w.Write(count);
    }
}

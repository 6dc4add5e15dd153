/*
 * Tests that each aggregate combines two partial groups into the population covariance of rows
 * where both values are present. Each test checks that rows with a null on either side are
 * ignored. CovarPop's partial state is written with Write and read back with Read before the
 * merge.
 */
using System.IO;
using Xunit;

public class CovarTests
{
    // Population covariance of (1,2), (3,6), (5,1): means 3 and 3, (-4 + 0 - 4) / 3 = -2/3.
    [Fact]
    public void CovarFloatSkipsNullRowAndMerges()
    {
        CovarFloat a = new CovarFloat(), b = new CovarFloat();
        a.Init();
        b.Init();
        a.Accumulate(1, 2);
        b.Accumulate(3, 6);
        // This null-y row must be ignored, because the expected -2/3 counts only three pairs.
        a.Accumulate(2, null);
        a.Accumulate(5, 1);
        a.Merge(b);
        // Doubles are compared to 12 decimal places to allow for rounding.
        Assert.Equal(-2.0 / 3, a.Terminate().Value, 12);
    }

    [Fact]
    public void CovarPopMergesStateThroughWriteAndRead()
    {
        CovarPop a = new CovarPop(), b = new CovarPop(), stored = new CovarPop();
        a.Init();
        b.Init();
        a.Accumulate(1, 2);
        b.Accumulate(3, 6);
        b.Accumulate(null, 4);
        a.Accumulate(5, 1);
        MemoryStream stream = new MemoryStream();
        b.Write(new BinaryWriter(stream));
        // Rewind so Read starts at the bytes Write produced.
        stream.Position = 0;
        stored.Read(new BinaryReader(stream));
        a.Merge(stored);
        // Decimals are compared exactly, so Terminate must give the same rounded value as -2m / 3.
        Assert.Equal(-2m / 3, a.Terminate());
    }

    [Fact]
    public void GroupWithoutCompleteRowTerminatesToNull()
    {
        CovarFloat f = new CovarFloat();
        CovarPop p = new CovarPop();
        f.Init();
        p.Init();
        f.Accumulate(1, null);
        p.Accumulate(null, 2);
        Assert.Null(f.Terminate());
        Assert.Null(p.Terminate());
    }
}

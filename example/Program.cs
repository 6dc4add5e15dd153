// Stands in for SQL Server, which cannot run here: it feeds the rows of a CSV file to both
// aggregates as a parallel plan does, with two partial groups merged into one.
using System;
using System.Globalization;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        CovarFloat[] floats = new CovarFloat[2];
        CovarPop[] pops = new CovarPop[2];
        for (int i = 0; i < 2; i++)
        {
            floats[i].Init();
            pops[i].Init();
        }
        int rows = 0;
        foreach (string line in File.ReadAllLines(args[0]))
        {
            string[] fields = line.Split(',');
            int i = rows++ % 2;
            floats[i].Accumulate(ToDouble(fields[0]), ToDouble(fields[1]));
            pops[i].Accumulate(ToDecimal(fields[0]), ToDecimal(fields[1]));
        }
        floats[0].Merge(floats[1]);
        // Format.UserDefined: the server stores the partial state with Write and restores it with Read.
        MemoryStream stream = new MemoryStream();
        pops[1].Write(new BinaryWriter(stream));
        stream.Position = 0;
        CovarPop stored = new CovarPop();
        stored.Read(new BinaryReader(stream));
        pops[0].Merge(stored);
        Console.WriteLine("CovarFloat: " + (floats[0].Terminate()?.ToString() ?? "NULL"));
        Console.WriteLine("CovarPop: " + (pops[0].Terminate()?.ToString() ?? "NULL"));
    }

    private static double? ToDouble(string field)
    {
        return field == "" ? (double?)null : double.Parse(field, CultureInfo.InvariantCulture);
    }

    private static decimal? ToDecimal(string field)
    {
        return field == "" ? (decimal?)null : decimal.Parse(field, CultureInfo.InvariantCulture);
    }
}

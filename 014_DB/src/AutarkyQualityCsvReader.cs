using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;

//Handler if the csv files are of the exact same format as the autarky quality export
public sealed class AutarkyQualityCsvReader
{
    //Reads an autarky quality CSV file
    public List<DateColorRange> ReadAutarkyQualityCSVFile(string path)
    {
        List<DateColorRange> autarkyQualityCollection = new List<DateColorRange>();
        using (StreamReader reader = new StreamReader(path))
        {
            while (!reader.EndOfStream)
            {
                // Splits on plain commas, so a field that itself contains a comma shifts the
                // columns and the line fails to parse.
                string[] line = reader.ReadLine().Split(',');
                // Header lines and malformed rows throw here and are skipped, so one bad line
                // never stops the whole file.
                try
                {
                    // Parsing uses the current culture, so dates and decimal separators must match
                    // the machine's locale.
                    DateColorRange autarkyQuality = new DateColorRange() { Date = DateTime.Parse(line[0]), RangeRed = float.Parse(line[1]), RangeGreen = float.Parse(line[2]) };
                    autarkyQualityCollection.Add(autarkyQuality);
                }
                catch(Exception ex)
                {
                    SolarTelemetry.Log<AutarkyQualityCsvReader>(ex.Message, LogLevel.Debug, null, null, ex);
                }
            }
        }
        // Returns an empty list for an empty file or when no row parses.
        return autarkyQualityCollection;
    }
}

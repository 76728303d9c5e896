// Read a CSV file using a stream reader.
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reused by ReadRow: existing items are overwritten in place and surplus ones are removed, so one
/// instance can be passed for every line.
/// </summary>
public class CsvRow : List<string>
{
    public string LineText { get; set; }
}

public class CsvFileReader : StreamReader
{
    public CsvFileReader(Stream stream)
        : base(stream)
    {
    }
    public CsvFileReader(string filename)
        : base(filename)
    {
    }

    /// <summary>
    /// Reads exactly one line, so a quoted field cannot span lines. Returns false on an empty line
    /// or end of stream, so a blank line also stops a read loop. A trailing comma adds no empty
    /// last field: "a," gives one field.
    /// </summary>
    public bool ReadRow(CsvRow row)
    {
        row.LineText = ReadLine();
        if (String.IsNullOrEmpty(row.LineText))
            return false;

        int pos = 0;
        int rows = 0;

        while (pos < row.LineText.Length)
        {
            string value;

            // Special handling for quoted field
            if (row.LineText[pos] == '"')
            {
                // Skip initial quote
                pos++;

                // Parse quoted value
                int start = pos;
                while (pos < row.LineText.Length)
                {
                    // Test for quote character
                    if (row.LineText[pos] == '"')
                    {
                        // Found one
                        pos++;

                        // If two quotes together, keep one
                        // Otherwise, indicates end of value
                        if (pos >= row.LineText.Length || row.LineText[pos] != '"')
                        {
                            // Step back so pos rests on the closing quote; the comma-eating loop
                            // below skips it. An unclosed quote takes the rest of the line as the
                            // value.
                            pos--;
                            break;
                        }
                    }
                    pos++;
                }
                value = row.LineText.Substring(start, pos - start);
                // Example: "a""b",c gives a"b then c. Any text between a closing quote and the
                // next comma is dropped.
                value = value.Replace("\"\"", "\"");
            }
            else
            {
                // Parse unquoted value
                int start = pos;
                while (pos < row.LineText.Length && row.LineText[pos] != ',')
                    pos++;
                value = row.LineText.Substring(start, pos - start);
            }

            // Add field to list
            if (rows < row.Count)
                row[rows] = value;
            else
                row.Add(value);
            rows++;

            // Eat up to and including next comma
            while (pos < row.LineText.Length && row.LineText[pos] != ',')
                pos++;
            if (pos < row.LineText.Length)
                pos++;
        }
        // Delete any unused items
        while (row.Count > rows)
            row.RemoveAt(rows);

        // Return true if any columns read
        return (row.Count > 0);
    }
}

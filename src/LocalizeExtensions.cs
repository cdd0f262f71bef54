/*
 * Splits comma-separated translation text into rows of fields with a character-by-character state
 * machine that handles quoted fields and doubled quotes. Characters build up in one field string,
 * finished fields collect in a list, and each row is stored as a string array.
 */
using System.Collections.Generic;

public static class LocalizeExtensions
{
    public static List<string[]> SpecialParserForSolbeRa(string data)
    {
        List<string[]> rows = new List<string[]>();
        List<string> fields = new List<string>();
        // 0 is outside quotes, 1 is inside a quoted field, and 2 is just after a quote seen inside
        // one.
        int quoteState = 0;
        string field = string.Empty;
        // Set once an unquoted field takes its first character; until then a comma or quote acts
        // as a separator or an opening quote.
        bool unquotedStarted = false;
        foreach (char ch in data)
        {
            switch (quoteState)
            {
                case 0:
                    if (unquotedStarted)
                    {
                        if (ch == ',')
                        {
                            fields.Add(field);
                            unquotedStarted = false;
                            field = string.Empty;
                            continue;
                        }
                        // In an unquoted field every character except a comma is kept, newlines
                        // included, so such a field never ends a row.
                        field += ch.ToString();
                        continue;
                    }
                    // A comma with no field in progress adds nothing, so empty unquoted fields are
                    // not stored.
                    if (ch == ',')
                    {
                        field = string.Empty;
                        continue;
                    }
                    if (ch == '"')
                    {
                        ++quoteState;
                        continue;
                    }
                    field += ch.ToString();
                    unquotedStarted = true;
                    continue;
                case 1:
                    if (ch == '"')
                    {
                        ++quoteState;
                        continue;
                    }
                    field += ch.ToString();
                    continue;
                default:
                    // A second quote is an escaped quote: "y""z" gives y"z, and reading returns to
                    // state 1.
                    if (ch == '"')
                    {
                        field += ch.ToString();
                        quoteState = 1;
                        continue;
                    }
                    if (ch == ',')
                    {
                        fields.Add(field);
                        quoteState = 0;
                        field = string.Empty;
                        continue;
                    }
                    // Rows end only on a newline right after a closing quote.
                    if (ch == '\n')
                    {
                        fields.Add(field);
                        rows.Add(fields.ToArray());
                        fields.Clear();
                        field = string.Empty;
                        quoteState = 0;
                        continue;
                    }
                    // Any other character after a closing quote, such as a carriage return, is
                    // skipped.
                    continue;
            }
        }
        // Text without a final newline still keeps its fields, a just-closed quoted or unquoted one
        // included, as the last row.
        if (quoteState == 2 || unquotedStarted)
            fields.Add(field);
        if (fields.Count > 0)
            rows.Add(fields.ToArray());
        return rows;
    }
}

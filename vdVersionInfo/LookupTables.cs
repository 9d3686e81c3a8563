/*
 * Two shared static string-to-integer dictionaries, null until assigned elsewhere.
 */
using System.Collections.Generic;

internal class LookupTables
{
    internal static Dictionary<string, int> NameIndex;
    internal static Dictionary<string, int> KeyIndex;
}

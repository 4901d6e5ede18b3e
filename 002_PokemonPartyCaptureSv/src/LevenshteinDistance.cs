/*
 * Computes edit distance while keeping only two rows of the table, so memory grows with t's length
 * alone.
 */
using System;

namespace PokemonPartyCaptureSv;

public static class LevenshteinDistance
{
    /// <summary>
    /// The fewest insertions, deletions and substitutions that turn s into t.
    /// </summary>
    public static int Compute(string s, string t)
    {
        var previous = new int[t.Length + 1];
        var current = new int[t.Length + 1];
        for (int j = 0; j <= t.Length; j++)
        {
            previous[j] = j;
        }
        for (int i = 1; i <= s.Length; i++)
        {
            current[0] = i;
            for (int j = 1; j <= t.Length; j++)
            {
                int cost = s[i - 1] == t[j - 1] ? 0 : 1;
                // Example: s "ab", t "b": the row for 'a' is [1,1], the row for 'b' is [2,1], so
                // the result is 1.
                current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
            }
            (previous, current) = (current, previous);
        }
        // The swap leaves the last row in previous; with s empty no row is computed, and the
        // result is t.Length.
        return previous[t.Length];
    }
}

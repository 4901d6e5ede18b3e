/*
 * Checks that LevenshteinDistance.Compute counts identical strings, one substitution, one
 * insertion, one deletion and an empty string correctly.
 */
using PokemonPartyCaptureSv;
using Xunit;

namespace PokemonPartyCaptureSv.Tests
{
    public class LevenshteinDistanceTests
    {
        [Theory]
        [InlineData("ピカチュウ", "ピカチュウ", 0)]
        [InlineData("ピカチュウ", "ピカチユウ", 1)]
        [InlineData("ピカチュウ", "ピカチュウー", 1)]
        [InlineData("ピカチュウ", "ピカチュ", 1)]
        [InlineData("", "ライチュウ", 5)]
        public void ComputeCountsInsertionsDeletionsAndSubstitutions(string s, string t, int expected)
        {
            Assert.Equal(expected, LevenshteinDistance.Compute(s, t));
            // Swapping the arguments must give the same count, since an insertion one way is a
            // deletion the other way.
            Assert.Equal(expected, LevenshteinDistance.Compute(t, s));
        }
    }
}

/*
 * Checks the Resources strings under the invariant culture and under English. Each public static
 * string property must be non-empty in that culture's own resource set. The three folder names may
 * hold no character that Windows bars from file names. The app name and URL are fixed, and only
 * the invariant-culture enemy folder name contains 相手.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using PokemonPartyCaptureSv.Properties;
using Xunit;

namespace PokemonPartyCaptureSv.Tests
{
    public class ResourcesTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("en")]
        public void EveryStringIsPresentAndKeepsItsRules(string language)
        {
            Resources.Culture = CultureInfo.GetCultureInfo(language);
            var keys = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToList();
            // Without parents: a key missing from the English file is not filled in from the Japanese one.
            var set = Resources.ResourceManager.GetResourceSet(Resources.Culture, true, false);
            // Stops the loop from passing with nothing to check if reflection finds almost no
            // properties.
            Assert.True(keys.Count > 80);
            foreach (var key in keys)
            {
                Assert.False(string.IsNullOrEmpty(set.GetString(key.Name)), key.Name);
            }
            foreach (var folder in new[] { Resources.StringEnemyParty, Resources.StringMyParty, Resources.StringBattleResult })
            {
                Assert.True(folder.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) < 0, folder);
            }
            Assert.Equal("PokemonPartyCaptureSv", Resources.StringAppName);
            Assert.Equal("http://localhost:8080/", Resources.StringAppUrl);
            // The empty name selects the invariant culture, so only there must the enemy folder
            // name contain the marker.
            Assert.Equal(language == "", Resources.StringEnemyParty.Contains("相手"));
            Assert.DoesNotContain("相手", Resources.StringMyParty);
        }
    }
}

/*
 * Checks that each language's server tables cover every game named in that language's XAML
 * resource dictionary, that one lookup result carries nothing from an earlier call, and that every
 * resource key read in source exists in each dictionary. Src and Dictionary locate and load those
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using pelvaNor;
using Xunit;

namespace pelvaNor.Tests
{
    public class ServerTableTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The keys also choose which dictionaries the third test checks.
        /// </summary>
        private static readonly Dictionary<string, Func<string, Dictionary<string, Dictionary<int, string>>>> Tables = new()
        {
            ["ru-RU"] = ServersRu.ServerListGet,
            ["eu-US"] = ServersEu.ServerListGet,
            ["la-MX"] = ServersLa.ServerListGet
        };

        /// <summary>
        /// CallerFilePath supplies this file's compile-time path, so the source tree is found
        /// relative to it, not the working directory.
        /// </summary>
        private static string Src([CallerFilePath] string here = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here)!, "..", "..", "src"));

        private static XElement Dictionary(string lang) =>
            XElement.Load(Path.Combine(Src(), "Resources", "Language", "lang." + lang + ".xaml"));

        [Theory]
        [InlineData("ru-RU")]
        [InlineData("eu-US")]
        [InlineData("la-MX")]
        public void EveryGameInTheRegionListHasServers(string lang)
        {
            // Single throws unless exactly one element has the key GameList; each child's text is
            // one game name.
            var games = Dictionary(lang).Elements()
                .Single(e => (string)e.Attribute(X + "Key") == "GameList")
                .Elements().Select(e => e.Value).ToList();

            Assert.NotEmpty(games);
            foreach (var game in games)
                Assert.True(Tables[lang](game).Count > 0, lang + ": no servers for " + game);
        }

        [Fact]
        public void UnknownGameIsEmptyAndASecondCallHoldsOnlyItsOwnServers()
        {
            Assert.Empty(ServersEu.ServerListGet("Crowfall"));

            // The earlier lookup lets the next asserts show the Aion result holds none of this
            // call's servers.
            ServersRu.ServerListGet("Silkroad");
            var aion = ServersRu.ServerListGet("Aion");

            Assert.Contains("Асгард", aion.Keys);
            Assert.DoesNotContain("Hyperion 1", aion.Keys);
            Assert.Equal("geo.auth.example", aion["Сервер авторизации"].First().Value);
        }

        [Fact]
        public void EveryResourceKeyTheCodeReadsIsInEachDictionary()
        {
            // Only literal keys written as Resources["..."] are captured; keys built at runtime
            // are not seen.
            var used = Directory.GetFiles(Src(), "*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "Resources\\[\"([^\"]*)\"\\]"))
                .Select(m => m.Groups[1].Value).Distinct().ToList();

            // Guards against the pattern matching nothing, which would let the loop pass
            // vacuously.
            Assert.Contains("MtrButtonStop", used);
            foreach (var lang in Tables.Keys)
            {
                var keys = Dictionary(lang).Elements().Select(e => (string)e.Attribute(X + "Key")).ToHashSet();
                Assert.Empty(used.Except(keys));
            }
        }
    }
}

/*
 * Returns the endpoints of a named game for one region as a map from display name to a
 * port-to-host map, rebuilt from constants on every call. ServerListGet empties its one static
 * dictionary and refills it for the matching case, so each call returns the same instance. A
 * caller that kept an earlier result sees it replaced by the next call, or emptied by a game that
 * matches nothing. The English display keys here match those in ServersLa but not those in
 * ServersRu.
 */
using System.Collections.Generic;

namespace pelvaNor
{
    public class ServersEu
    {
        #region "Переменные"

        /// <summary>
        /// One instance shared by all calls. Each outer key is a display name, and its inner map
        /// pairs a port with a host; one entry cannot list the same port twice, though ports may
        /// share a host.
        /// </summary>
        private static Dictionary<string, Dictionary<int, string>> ServersList =
            new Dictionary<string, Dictionary<int, string>>();

        #endregion

        #region функции и процедуры

        /// <summary>
        /// Returns the shared dictionary itself, not a copy. A game string that matches no case,
        /// null included, falls through the switch and returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, Dictionary<int, string>> ServerListGet(string game)
        {
            // Clearing first is what keeps Add from throwing on names already added by an earlier
            // call.
            if (ServersList.Count > 0) ServersList.Clear();
            switch (game)
            {
                // The auth entry has a single port; each game entry lists both of its ports on one
                // host.
                case "Lineage 2":
                    ServersList.Add("Auth server", new Dictionary<int, string> { { 2106, "203.0.113.1" } });
                    ServersList.Add("Core",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.2" }, { 17453, "203.0.113.2" }
                        });
                    ServersList.Add("Orfen", new Dictionary<int, string>
                    {
                        { 7777, "203.0.113.3" },
                        { 17453, "203.0.113.3" }
                    });

                    break;
                // One auth entry, then nine game entries, each with both ports on its own host and
                // none sharing a host with another.
                case "Lineage 2 Essence":
                    ServersList.Add("Auth server", new Dictionary<int, string> { { 2106, "203.0.113.4" } });
                    ServersList.Add("Eva",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.5" }, { 17453, "203.0.113.5" }
                        });
                    ServersList.Add("Mint",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.6" }, { 17453, "203.0.113.6" }
                        });
                    ServersList.Add("Sienna",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.7" }, { 17453, "203.0.113.7" }
                        });
                    ServersList.Add("Battle 1",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.8" }, { 17453, "203.0.113.8" }
                        });
                    ServersList.Add("Olymp 1",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.9" }, { 17453, "203.0.113.9" }
                        });
                    ServersList.Add("Battle 2",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.10" }, { 17453, "203.0.113.10" }
                        });
                    ServersList.Add("Olymp 2",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.11" }, { 17453, "203.0.113.11" }
                        });
                    ServersList.Add("Battle Eva",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.12" }, { 17453, "203.0.113.12" }
                        });
                    ServersList.Add("Olymp Eva",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.13" }, { 17453, "203.0.113.13" }
                        });

                    break;
                // A second auth port, then four entries with only port 17453, each on its own
                // host. The sixteen zone entries reuse the first two of those hosts. Zones 1–4 use
                // ports 10001–10004 on the first host, zones 5–8 the same ports on the second
                // host. Zones 9–12 use 10005–10008 on the first host, and zones 13–16 use those
                // ports on the second. For example, zone 10 resolves to port 10006 on the first
                // host, and zone 15 to port 10007 on the second.
                case "Ragnarok Prime":
                    ServersList.Add("Auth server", new Dictionary<int, string> { { 6800, "203.0.113.14" } });
                    ServersList.Add("Frost 1", new Dictionary<int, string> { { 17453, "203.0.113.15" } });
                    ServersList.Add("Frost 2", new Dictionary<int, string> { { 17453, "203.0.113.16" } });
                    ServersList.Add("Frost 3", new Dictionary<int, string> { { 17453, "203.0.113.17" } });
                    ServersList.Add("Frost 4", new Dictionary<int, string> { { 17453, "203.0.113.18" } });
                    ServersList.Add("Zone Server 1", new Dictionary<int, string> { { 10001, "203.0.113.15" } });
                    ServersList.Add("Zone Server 2", new Dictionary<int, string> { { 10002, "203.0.113.15" } });
                    ServersList.Add("Zone Server 3", new Dictionary<int, string> { { 10003, "203.0.113.15" } });
                    ServersList.Add("Zone Server 4", new Dictionary<int, string> { { 10004, "203.0.113.15" } });
                    ServersList.Add("Zone Server 5", new Dictionary<int, string> { { 10001, "203.0.113.16" } });
                    ServersList.Add("Zone Server 6", new Dictionary<int, string> { { 10002, "203.0.113.16" } });
                    ServersList.Add("Zone Server 7", new Dictionary<int, string> { { 10003, "203.0.113.16" } });
                    ServersList.Add("Zone Server 8", new Dictionary<int, string> { { 10004, "203.0.113.16" } });
                    ServersList.Add("Zone Server 9", new Dictionary<int, string> { { 10005, "203.0.113.15" } });
                    ServersList.Add("Zone Server 10", new Dictionary<int, string> { { 10006, "203.0.113.15" } });
                    ServersList.Add("Zone Server 11", new Dictionary<int, string> { { 10007, "203.0.113.15" } });
                    ServersList.Add("Zone Server 12", new Dictionary<int, string> { { 10008, "203.0.113.15" } });
                    ServersList.Add("Zone Server 13", new Dictionary<int, string> { { 10005, "203.0.113.16" } });
                    ServersList.Add("Zone Server 14", new Dictionary<int, string> { { 10006, "203.0.113.16" } });
                    ServersList.Add("Zone Server 15", new Dictionary<int, string> { { 10007, "203.0.113.16" } });
                    ServersList.Add("Zone Server 16", new Dictionary<int, string> { { 10008, "203.0.113.16" } });
                    break;
            }

            return ServersList;
        }

        #endregion
    }
}

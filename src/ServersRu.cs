/*
 * Gives the endpoints of a named game for this region, as the other regional classes do: display
 * name mapped to a port-to-host map, rebuilt from constants on each call and returned as the same
 * static instance. Unlike the other classes, most auth entries here use a Cyrillic key. A caller
 * that looks up the auth entry by the English key used there finds nothing. Several game strings
 * also appear in ServersEu, but with different hosts, names and layouts, so the class a caller
 * picks decides which endpoints come back.
 */
using System.Collections.Generic;

namespace pelvaNor
{
    public class ServersRu
    {

        #region "Переменные"

        /// <summary>
        /// Shared across calls and overwritten by each one; a reference kept by a caller changes
        /// when ServerListGet runs again.
        /// </summary>
        private static Dictionary<string, Dictionary<int, string>> ServersList = new Dictionary<string, Dictionary<int, string>>();

        #endregion
        #region функции и процедуры

        /// <summary>
        /// The string must match a case label exactly, including case and spacing; anything else,
        /// null included, returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, Dictionary<int, string>> ServerListGet(string game)
        {
            // Without this Clear, the next call's Add would throw ArgumentException on keys
            // already present from the previous game.
            if (ServersList.Count > 0) ServersList.Clear();
            switch (game)
            {
                // Two auth entries on different ports and hosts. Each of the six game entries has
                // its own host for 7777, but all six share one host for 17453, so that host
                // appears in six inner maps.
                case "Aion Classic":
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 2106, "203.0.113.23" } });
                    ServersList.Add("Сервер авторизации NP", new Dictionary<int, string> { { 6600, "203.0.113.24" } });
                    ServersList.Add("Гардарика", new Dictionary<int, string>
                    {
                        { 7777, "203.0.113.25" },
                        { 17453, "203.0.113.26" }
                    });
                    ServersList.Add("Межсервер №1", new Dictionary<int, string>
                    {
                        { 7777, "203.0.113.27" },
                        { 17453, "203.0.113.26" }
                    });
                    ServersList.Add("Межсервер №2", new Dictionary<int, string>
                    {
                        { 7777, "203.0.113.28" },
                        { 17453, "203.0.113.26" }
                    });
                    ServersList.Add("Дерадикон", new Dictionary<int, string>
                    {
                        { 7777, "203.0.113.29" },
                        { 17453, "203.0.113.26" }
                    });
                    ServersList.Add("Межсервер №3", new Dictionary<int, string>
                    {
                        { 7777, "203.0.113.30" },
                        { 17453, "203.0.113.26" }
                    });
                    ServersList.Add("Межсервер №4", new Dictionary<int, string>
                    {
                        { 7777, "203.0.113.31" },
                        { 17453, "203.0.113.26" }
                    });

                    break;
                // The auth entry here is a host name rather than a dotted address, so a caller
                // that parses every value as an IP address would fail on it.
                case "Aion":
                    // This case has one auth entry and three game entries, each game entry keeping
                    // both ports on one host.
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 2106, "geo.auth.example" } });
                    ServersList.Add(
                        "Асгард",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.32" }, { 17453, "203.0.113.32" }
                        });
                    ServersList.Add(
                        "Межсервер",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.33" }, { 17453, "203.0.113.33" }
                        });
                    ServersList.Add(
                        "Battle",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.34" }, { 17453, "203.0.113.34" }
                        });
                    break;
                // The auth entry holds seven ports on one host, the largest inner map in this
                // class; each of the fifteen numbered entries after it has only port 27931, on a
                // separate host.
                case "Gran Saga":
                    ServersList.Add("Auth",
                        new Dictionary<int, string>
                        {
                            { 443, "203.0.113.35" }, { 8080, "203.0.113.35" }, { 1337, "203.0.113.35" },
                            { 1339, "203.0.113.35" }, { 8990, "203.0.113.35" }, { 8989, "203.0.113.35" },
                            { 27931, "203.0.113.35" }
                        });
                    // The numbered keys differ only in their trailing number, and each maps its
                    // one port to its own host.
                    ServersList.Add("Магнус 1",
                        new Dictionary<int, string> { { 27931, "203.0.113.36" } });
                    ServersList.Add("Магнус 2",
                        new Dictionary<int, string> { { 27931, "203.0.113.37" } });
                    ServersList.Add("Магнус 3",
                        new Dictionary<int, string> { { 27931, "203.0.113.38" } });
                    ServersList.Add("Магнус 4",
                        new Dictionary<int, string> { { 27931, "203.0.113.39" } });
                    ServersList.Add("Магнус 5",
                        new Dictionary<int, string> { { 27931, "203.0.113.40" } });
                    ServersList.Add("Магнус 6",
                        new Dictionary<int, string> { { 27931, "203.0.113.41" } });
                    ServersList.Add("Магнус 7",
                        new Dictionary<int, string> { { 27931, "203.0.113.42" } });
                    ServersList.Add("Магнус 8",
                        new Dictionary<int, string> { { 27931, "203.0.113.43" } });
                    ServersList.Add("Магнус 9",
                        new Dictionary<int, string> { { 27931, "203.0.113.44" } });
                    ServersList.Add("Магнус 10",
                        new Dictionary<int, string> { { 27931, "203.0.113.45" } });
                    ServersList.Add("Магнус 11",
                        new Dictionary<int, string> { { 27931, "203.0.113.46" } });
                    ServersList.Add("Магнус 12",
                        new Dictionary<int, string> { { 27931, "203.0.113.47" } });
                    ServersList.Add("Магнус 13",
                        new Dictionary<int, string> { { 27931, "203.0.113.48" } });
                    ServersList.Add("Магнус 14",
                        new Dictionary<int, string> { { 27931, "203.0.113.49" } });
                    ServersList.Add("Магнус 15",
                        new Dictionary<int, string> { { 27931, "203.0.113.50" } });
                    break;
                // One auth entry on 2106, then six game entries, each pairing 7777 and 17453 on
                // its own host.
                case "Lineage 2":
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 2106, "203.0.113.51" } });
                    ServersList.Add("Hatos",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.52" }, { 17453, "203.0.113.52" }
                        });
                    ServersList.Add("Elcardia",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.53" }, { 17453, "203.0.113.53" }
                        });
                    ServersList.Add("Airin",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.54" }, { 17453, "203.0.113.54" }
                        });
                    ServersList.Add("LionelHunter",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.55" }, { 17453, "203.0.113.55" }
                        });
                    ServersList.Add("Cadmus",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.56" }, { 17453, "203.0.113.56" }
                        });
                    ServersList.Add("Faris",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.57" }, { 17453, "203.0.113.57" }
                        });
                    break;
                // Same layout as the previous case, with four game entries instead of six.
                case "Lineage 2 Legacy":
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 2106, "203.0.113.58" } });
                    ServersList.Add("Gran Kain",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.59" }, { 17453, "203.0.113.59" }
                        });
                    ServersList.Add("Valakas",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.60" }, { 17453, "203.0.113.60" }
                        });
                    ServersList.Add("Antharas",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.61" }, { 17453, "203.0.113.61" }
                        });
                    ServersList.Add("Lindvior",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.62" }, { 17453, "203.0.113.62" }
                        });
                    break;
                // An auth entry and sixteen game entries, each with 7777 and 17453 on a single
                // host of its own. Keys such as the Battle and Olymp ones also appear in the
                // ServersEu case for this game string but map to other hosts.
                case "Lineage 2 Essence":
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 2106, "203.0.113.63" } });
                    ServersList.Add("Eva 1",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.64" }, { 17453, "203.0.113.64" }
                        });
                    ServersList.Add("Eva 2",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.65" }, { 17453, "203.0.113.65" }
                        });
                    ServersList.Add("Lilac",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.66" }, { 17453, "203.0.113.66" }
                        });
                    ServersList.Add("Ruby",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.67" }, { 17453, "203.0.113.67" }
                        });
                    ServersList.Add("Sapphire",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.68" }, { 17453, "203.0.113.68" }
                        });
                    ServersList.Add("Wolf",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.69" }, { 17453, "203.0.113.69" }
                        });
                    ServersList.Add("Wolf2",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.70" }, { 17453, "203.0.113.70" }
                        });
                    ServersList.Add("Peach",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.71" }, { 17453, "203.0.113.71" }
                        });
                    ServersList.Add("Battle 1",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.72" }, { 17453, "203.0.113.72" }
                        });
                    ServersList.Add("Olymp 1",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.73" }, { 17453, "203.0.113.73" }
                        });
                    ServersList.Add("Battle 2",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.74" }, { 17453, "203.0.113.74" }
                        });
                    ServersList.Add("Olymp 2",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.75" }, { 17453, "203.0.113.75" }
                        });
                    ServersList.Add("Battle Eva",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.76" }, { 17453, "203.0.113.76" }
                        });
                    ServersList.Add("Olymp Eva",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.77" }, { 17453, "203.0.113.77" }
                        });
                    ServersList.Add("Battle Wolf",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.78" }, { 17453, "203.0.113.78" }
                        });
                    ServersList.Add("Olymp Wolf",
                        new Dictionary<int, string>
                        {
                            { 7777, "203.0.113.79" }, { 17453, "203.0.113.79" }
                        });
                    break;
                // No entry in this case shares the two-port layout. The three auth and lobby
                // entries each hold one port. The two lobby entries share a host on different
                // ports, 12100 and 10900.
                case "Blade&Soul":
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 6600, "203.0.113.80" } });
                    ServersList.Add("Сервер авторизации лобби",
                        new Dictionary<int, string> { { 12100, "203.0.113.81" } });
                    ServersList.Add("Сервер лобби", new Dictionary<int, string> { { 10900, "203.0.113.81" } });
                    // One entry with port 17453 alone, followed by two entries on port 10100 and
                    // two on port 11900, each on a separate host.
                    ServersList.Add("Frost", new Dictionary<int, string> { { 17453, "203.0.113.82" } });
                    ServersList.Add("Аметист", new Dictionary<int, string> { { 10100, "203.0.113.83" } });
                    ServersList.Add("Рубин", new Dictionary<int, string> { { 10100, "203.0.113.84" } });
                    ServersList.Add("Арена 1", new Dictionary<int, string> { { 11900, "203.0.113.85" } });
                    ServersList.Add("Арена 2", new Dictionary<int, string> { { 11900, "203.0.113.86" } });
                    break;
                // Auth and all three numbered entries use port 39190, on different hosts. Each
                // numbered entry also adds 17453 on its own host.
                case "Point Blank":
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 39190, "203.0.113.87" } });
                    ServersList.Add("Server 001",
                        new Dictionary<int, string>
                        {
                            { 39190, "203.0.113.88" }, { 17453, "203.0.113.88" }
                        });
                    ServersList.Add("Server 002",
                        new Dictionary<int, string>
                        {
                            { 39190, "203.0.113.89" }, { 17453, "203.0.113.89" }
                        });
                    ServersList.Add("Server 003",
                        new Dictionary<int, string>
                        {
                            { 39190, "203.0.113.90" }, { 17453, "203.0.113.90" }
                        });
                    break;
                // Auth on 6800, then four entries with only 17453, each on its own host. The zone
                // layout below differs from the ServersEu version of this case.
                case "Ragnarok Prime":
                    ServersList.Add("Сервер авторизации", new Dictionary<int, string> { { 6800, "203.0.113.91" } });
                    ServersList.Add("Frost 1", new Dictionary<int, string> { { 17453, "203.0.113.92" } });
                    ServersList.Add("Frost 2", new Dictionary<int, string> { { 17453, "203.0.113.93" } });
                    ServersList.Add("Frost 3", new Dictionary<int, string> { { 17453, "203.0.113.94" } });
                    ServersList.Add("Frost 4", new Dictionary<int, string> { { 17453, "203.0.113.95" } });
                    // Zones come in groups of four per host, using ports 10001–10004 each time:
                    // zones 1–4 on the first 17453 host, 5–8 on the second, 9–12 on the third,
                    // 13–16 on the fourth. For example, zone 10 is the second of its group, so it
                    // resolves to port 10002 on the third host.
                    ServersList.Add("Zone Server 1",
                        new Dictionary<int, string> { { 10001, "203.0.113.92" } });
                    ServersList.Add("Zone Server 2",
                        new Dictionary<int, string> { { 10002, "203.0.113.92" } });
                    ServersList.Add("Zone Server 3",
                        new Dictionary<int, string> { { 10003, "203.0.113.92" } });
                    ServersList.Add("Zone Server 4",
                        new Dictionary<int, string> { { 10004, "203.0.113.92" } });
                    ServersList.Add("Zone Server 5",
                        new Dictionary<int, string> { { 10001, "203.0.113.93" } });
                    ServersList.Add("Zone Server 6",
                        new Dictionary<int, string> { { 10002, "203.0.113.93" } });
                    ServersList.Add("Zone Server 7",
                        new Dictionary<int, string> { { 10003, "203.0.113.93" } });
                    ServersList.Add("Zone Server 8",
                        new Dictionary<int, string> { { 10004, "203.0.113.93" } });
                    ServersList.Add("Zone Server 9",
                        new Dictionary<int, string> { { 10001, "203.0.113.94" } });
                    ServersList.Add("Zone Server 10",
                        new Dictionary<int, string> { { 10002, "203.0.113.94" } });
                    ServersList.Add("Zone Server 11",
                        new Dictionary<int, string> { { 10003, "203.0.113.94" } });
                    ServersList.Add("Zone Server 12",
                        new Dictionary<int, string> { { 10004, "203.0.113.94" } });
                    ServersList.Add("Zone Server 13",
                        new Dictionary<int, string> { { 10001, "203.0.113.95" } });
                    ServersList.Add("Zone Server 14",
                        new Dictionary<int, string> { { 10002, "203.0.113.95" } });
                    ServersList.Add("Zone Server 15",
                        new Dictionary<int, string> { { 10003, "203.0.113.95" } });
                    ServersList.Add("Zone Server 16",
                        new Dictionary<int, string> { { 10004, "203.0.113.95" } });
                    break;
                // Two auth entries share port 15779 on different hosts, so a caller keyed by port
                // alone cannot tell them apart.
                case "Silkroad":
                    ServersList.Add("Сервер авторизации 1",
                        new Dictionary<int, string> { { 15779, "203.0.113.96" } });
                    ServersList.Add("Сервер авторизации 2",
                        new Dictionary<int, string> { { 15779, "203.0.113.97" } });
                    // The five entries in this group share one host, on consecutive ports
                    // 32230–32234. Entry n uses port 32229 + n, so entry 3 is port 32232.
                    ServersList.Add("Hyperion 1",
                        new Dictionary<int, string> { { 32230, "203.0.113.98" } });
                    ServersList.Add("Hyperion 2",
                        new Dictionary<int, string> { { 32231, "203.0.113.98" } });
                    ServersList.Add("Hyperion 3",
                        new Dictionary<int, string> { { 32232, "203.0.113.98" } });
                    ServersList.Add("Hyperion 4",
                        new Dictionary<int, string> { { 32233, "203.0.113.98" } });
                    ServersList.Add("Hyperion 5",
                        new Dictionary<int, string> { { 32234, "203.0.113.98" } });
                    // Same five consecutive ports as the previous group, on a second host; entries
                    // with the same number in both groups differ only in host.
                    ServersList.Add("Chronos 1", new Dictionary<int, string> { { 32230, "203.0.113.99" } });
                    ServersList.Add("Chronos 2", new Dictionary<int, string> { { 32231, "203.0.113.99" } });
                    ServersList.Add("Chronos 3", new Dictionary<int, string> { { 32232, "203.0.113.99" } });
                    ServersList.Add("Chronos 4", new Dictionary<int, string> { { 32233, "203.0.113.99" } });
                    ServersList.Add("Chronos 5", new Dictionary<int, string> { { 32234, "203.0.113.99" } });
                    break;
            }

            // The same dictionary returned by every call, filled for this game or empty.
            return ServersList;
        }

        #endregion
    }
}

/*
 * Same lookup as the other regional server classes for a shorter list of games: one static
 * dictionary is cleared and refilled on each call and then returned. Unknown or null game strings
 * give an empty result.
 */
using System.Collections.Generic;

namespace pelvaNor
{
    public class ServersLa
    {
        #region "Переменные"

        private static Dictionary<string, Dictionary<int, string>> ServersList = new Dictionary<string, Dictionary<int, string>>();

        #endregion

        #region функции и процедуры

        public static Dictionary<string, Dictionary<int, string>> ServerListGet(string game)
        {
            if (ServersList.Count > 0) ServersList.Clear();
            switch (game)
            {
                case "Royal Quest":
                    // The auth port here differs from the game entry's ports. In the next case,
                    // the auth entry and the game entry share a port number on different hosts.
                    ServersList.Add("Auth server", new Dictionary<int, string> { { 8080, "203.0.113.19" } });
                    ServersList.Add("Game", new Dictionary<int, string>
                    {
                        { 4254, "203.0.113.20" },
                        { 17453, "203.0.113.20" }
                    });
                    break;
                case "RF Online":
                    ServersList.Add("Auth server", new Dictionary<int, string> { { 27780, "203.0.113.21" } });
                    ServersList.Add("Argo",
                        new Dictionary<int, string>
                        {
                            { 27780, "203.0.113.22" }, { 17453, "203.0.113.22" }
                        });
                    break;
            }

            return ServersList;
        }
        #endregion
    }
}

using System.Collections.Generic;

namespace RocketMan.Common
{
    /// <summary>
    /// Captions picked at random for the start game and game over dialogs.
    /// </summary>
    public static class Captions
    {
        public static readonly List<string> START_GAME = new List<string>
        {
            "Strap in, rocket man!",
            "Fuel's cheap, gravity's free",
            "Mind the birds",
            "Helmet optional"
        };

        public static readonly List<string> GAME_OVER = new List<string>
        {
            "Gravity wins again",
            "That's gonna leave a mark",
            "Houston, we have a problem",
            "Nice landing. Sort of."
        };
    }
}

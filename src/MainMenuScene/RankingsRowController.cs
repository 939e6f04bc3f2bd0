/*
 * Holds references to one leaderboard row's texts and flag, filled in by
 * RankingsDialogController.DrawLeaderboard.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.MainMenuScene
{
    public class RankingsRowController : MonoBehaviour
    {
        public Text rankingText;
        public Text playerInitialsText;
        public Text scoreText;
        public Image flagImage;
    }
}

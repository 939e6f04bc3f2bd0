/*
 * Hides the help dialog when its close button is pressed and raises HelpDialogClosed, which
 * UIManager handles by re-enabling the menu buttons.
 */
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.MainMenuScene
{
    public class HowToPlayDialogController : MonoBehaviour
    {
        public Button closeButton;

        private void Start()
        {
            closeButton.onClick.AddListener(() =>
            {
                CloseDialog();
            });
        }

        private void CloseDialog()
        {
            this.gameObject.SetActive(false);
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.HelpDialogClosed));
        }
    }
}

/*
 * Wires the dialog's confirm and cancel buttons to events. Confirm raises GameEnded and cancel
 * raises EndGameRequestCancelled, and both then raise ButtonClicked, in that order. The listeners
 * are added in Awake and not removed here.
 */
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class EndGameConfirmationDialogController : MonoBehaviour
    {
        public Button confirmButton;
        public Button cancelButton;

        void Awake()
        {
            confirmButton.onClick.AddListener(HandleConfirmButtonClick);
            cancelButton.onClick.AddListener(HandleCancelButtonClick);
        }

        private void HandleConfirmButtonClick()
        {
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GameEnded));
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        private void HandleCancelButtonClick()
        {
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.EndGameRequestCancelled));
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }
    }
}

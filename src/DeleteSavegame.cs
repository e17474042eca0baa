/*
 * Wipes the player's savegame after a confirmation modal. A click plays the click sound and a
 * short shrinking punch tween. When the tween ends, the modal is opened under the object tagged
 * UIContainer. Confirming replaces the local and uploaded save with an empty GameState and spends
 * every available coin.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeleteSavegame : MonoBehaviour
{
    private Button _deleteButton;

    // Start is called before the first frame update
    void Start()
    {
        _deleteButton = GetComponent<Button>();
        _deleteButton.onClick.AddListener(PunchAndDeleteSavegame);
    }

    private void PunchAndDeleteSavegame()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // onComplete is assigned rather than chained, so TryDeleteSavegame runs once the 0.4
        // second punch ends.
        _deleteButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.InBounce).SetLoops(0).onComplete = TryDeleteSavegame;
    }

    private void TryDeleteSavegame()
    {
        //Pop up, Are you sure?

        var modalScreen = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)),
            GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;

        // The "as GameObject" cast yields null for a non-GameObject instance, and then no modal is
        // set up.
        if (modalScreen != null)
        {
            modalScreen.GetComponent<ModalScreenHandler>()
            .SetUpModal(I2.Loc.ScriptLocalization.Warning, I2.Loc.ScriptLocalization.Delete_savegame_warning,
            () =>
            {
                QuizAudioPlayer.Instance.PlaySecondaryButtonSound();

                // The lists are created explicitly so the saved and uploaded empty state carries
                // empty collections.
                GameState emptyState = new GameState();
                emptyState.FinishedGamesChallengeObjects = new System.Collections.Generic.List<FinishedChallengeObject>();
                emptyState.PendingChallengeObjects = new System.Collections.Generic.List<PendingGameObject>();

                emptyState.Save();
                GameManager.CurrentGameState = emptyState;
                // Passing the whole current balance to SpendCoins spends all of it.
                GameManager.SpendCoins(GameManager.AvailableCoins);
                GamesparksSavegameSerializer.UploadSavegame(emptyState);

                // Listeners are cleared before the modal is destroyed, in both the confirm and the
                // cancel callbacks.
                modalScreen.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(modalScreen);

            },
            () =>
            {
                QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
                modalScreen.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(modalScreen);
            }, false, null, string.Empty, string.Empty);
        }
    }
}

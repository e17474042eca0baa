/*
 * Switches four tab panels and their headers (finished, active, waiting, friends) so that one pair
 * is visible. The attached button toggles between the finished pair and the active pair, and
 * CloseWindow puts the finished pair back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleFinishedButton : MonoBehaviour {
    public GameObject FinishedGamesGameObject, ActiveGameObject, WaitingGameObject, FriendsGameObject,
        FinishedHeader, ActiveHeader, WaitingHeader, FriendsHeader;

    void Start() {
        // Only the state of FinishedGamesGameObject is read: if it is visible the tap shows the
        // active pair, otherwise it shows the finished pair, whatever else was open.
        GetComponent<Button>().onClick.AddListener(() => {
            if(FinishedGamesGameObject.activeSelf) {
                FriendsGameObject.SetActive(false);
                FriendsHeader.SetActive(false);

                FinishedGamesGameObject.SetActive(false);
                FinishedHeader.SetActive(false);

                WaitingGameObject.SetActive(false);
                WaitingHeader.SetActive(false);

                ActiveGameObject.SetActive(true);
                ActiveHeader.SetActive(true);

            } else {

                FinishedGamesGameObject.SetActive(true);
                FinishedHeader.SetActive(true);

                ActiveGameObject.SetActive(false);
                ActiveHeader.SetActive(false);

                WaitingGameObject.SetActive(false);
                WaitingHeader.SetActive(false);

                FriendsGameObject.SetActive(false);
                FriendsHeader.SetActive(false);
            }
        });
    }

    #region Back Buttons
    /// <summary>
    /// Used when the back button is clicked
    /// </summary>
    public void CloseWindow() {
        // Sets the same state as a tap made while the finished panel is hidden, without checking
        // it first.
        FinishedGamesGameObject.SetActive(true);
        FinishedHeader.SetActive(true);

        ActiveGameObject.SetActive(false);
        ActiveHeader.SetActive(false);

        WaitingGameObject.SetActive(false);
        WaitingHeader.SetActive(false);

        FriendsGameObject.SetActive(false);
        FriendsHeader.SetActive(false);
    }
    #endregion
}

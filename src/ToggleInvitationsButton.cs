/*
 * Does the same tab switching for the invitations panel, which is paired with WaitingHeader. A tap
 * shows invitations and hides the other panels, or, if invitations are already visible, returns to
 * the active panel and its header.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleInvitationsButton : MonoBehaviour {
    public GameObject InvitationsGameObject, FinishedGameObject, ActiveGameObject, FriendsGameObject,
        FinishedHeader, ActiveHeader, WaitingHeader, FriendsHeader;

    void Start() {
        GetComponent<Button>().onClick.AddListener(() => {
            // Only the active state of InvitationsGameObject itself decides the branch.
            if(InvitationsGameObject.activeSelf) {
                FriendsGameObject.SetActive(false);
                FriendsHeader.SetActive(false);

                InvitationsGameObject.SetActive(false);
                WaitingHeader.SetActive(false);

                FinishedGameObject.SetActive(false);
                FinishedHeader.SetActive(false);

                ActiveGameObject.SetActive(true);
                ActiveHeader.SetActive(true);

            } else {

                InvitationsGameObject.SetActive(true);
                WaitingHeader.SetActive(true);

                FinishedGameObject.SetActive(false);
                FinishedHeader.SetActive(false);

                ActiveGameObject.SetActive(false);
                ActiveHeader.SetActive(false);

                FriendsGameObject.SetActive(false);
                FriendsHeader.SetActive(false);
            }
        });
    }
}

/*
 * Switches a games panel between two views, and needs a Button on the same GameObject. Pressing
 * the button while the finished-games section is shown switches to active games; any other press
 * shows finished games. Each section's content object and header are toggled together, and each
 * press leaves exactly one pair visible. The waiting and friends sections are only ever hidden
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleFriendsButton : MonoBehaviour
{
    public GameObject FinishedGamesGameObject;
    public GameObject ActiveGameObject;
    public GameObject WaitingGameObject;
    public GameObject FriendsGameObject;

    public GameObject FinishedHeader;
    public GameObject ActiveHeader;
    public GameObject WaitingHeader;
    public GameObject FriendsHeader;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // Only the finished section's own active flag picks the branch; with friends or
            // waiting shown, a press goes to finished games.
            if (FinishedGamesGameObject.activeSelf)
            {
                FriendsGameObject.SetActive(false);
                FriendsHeader.SetActive(false);
                
                FinishedGamesGameObject.SetActive(false);
                FinishedHeader.SetActive(false);
                
                WaitingGameObject.SetActive(false);
                WaitingHeader.SetActive(false);
                
                ActiveGameObject.SetActive(true);
                ActiveHeader.SetActive(true);
            }
            else
            {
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
}

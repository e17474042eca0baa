/*
 * Keeps the children of this transform in step with the finished duels held by
 * MultiplayerGameManager. It builds one card per finished duel at start and, whenever the shared
 * changed flag is set, destroys all cards and builds them again; filling clears that flag, so each
 * change causes one rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinishedChallengesContainerUpdater : MonoBehaviour {
    public AlternativeUIHandler UiHandler;

    void Start() {
        FillWithChallenges();
    }

    private void Update() {

        if(MultiplayerGameManager.FinishedChallengesChanged) {
            ClearAllChallenges();
            FillWithChallenges();
        }
    }

    private void ClearAllChallenges() {

        //Clear old events
        if(transform.childCount > 0) {
            List<GameObject> goList = new List<GameObject>();
            // The children are copied to a list before they are destroyed; Destroy takes effect at
            // the end of the frame, so the old cards remain until then.
            foreach(Transform child in transform) {
                goList.Add(child.gameObject);
            }
            goList.ForEach(child => {
                if(child != null) {
                    Destroy(child);
                }
            });
        }
    }

    private void FillWithChallenges() {

        //Load new events
        var challenges = MultiplayerGameManager.FinishedChallengeObjects;
        challenges.Reverse();
        foreach(var matchObject in challenges) {
            var matchInstance = Instantiate(MultiplayerGameManager.Instance.BigMultiplayerChallengeGameObject, transform);
            matchInstance.GetComponent<MultiplayerChallengeObject>().SetUpFinishedObject(matchObject);
        }

        MultiplayerGameManager.FinishedChallengesChanged = false;
    }
}

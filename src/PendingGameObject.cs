/*
 * Serializable record of a challenge's id, challenger name and challenger id, copied from a
 * ChallengeObject once at construction.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PendingGameObject
{
    public String ChallengeId;

    public String ChallengerName;

    public String ChallengerId;

    public PendingGameObject(ChallengeObject challenge)
    {
        ChallengeId = challenge.GetChallengeId();
        ChallengerName = challenge.GetChallengerName();
        ChallengerId = challenge.GetChallengerId();
    }
}

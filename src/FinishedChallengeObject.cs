/*
 * Holds a flat, serializable record of a finished challenge, copied once from ChallengeObject's
 * getters. WinnerId holds "Error" when there is no winner entry, and MatchDataJson may be null.
 */
using System;

[Serializable]
public class FinishedChallengeObject
{
    public string ChallengedName;
    public string ChallengeId;
    public string ChallengerName;
    public string ChallengerId;
    public string WinnerId;
    public string MatchDataJson;

    public FinishedChallengeObject(ChallengeObject challenge)
    {
        ChallengedName = challenge.GetChallengedName();
        ChallengeId = challenge.GetChallengeId();
        ChallengerName = challenge.GetChallengerName();
        ChallengerId = challenge.GetChallengerId();
        WinnerId = challenge.GetOutcomeData();
        MatchDataJson = challenge.GetGameData();
    }
}

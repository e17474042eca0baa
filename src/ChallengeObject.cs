/*
 * Wraps at most one challenge payload from any of eight GameSparks response or message types and
 * gives uniform getters for the fields they share. Each constructor stores its argument in the
 * matching field and leaves the other seven null, so every getter checks the fields in a fixed
 * order and reads from the first non-null one. When no field is set, the getters fall back to
 * null, an empty string, "Error" or 0, depending on the method. FinishedChallengeObject reads
 * several of these getters to build a flat copy of a finished challenge.
 */
using System.Linq;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;

[System.Serializable]
public class ChallengeObject
{
    /// <summary>
    /// Only the field matching the constructor that ran is assigned; the rest stay null and act as
    /// the type tag that every getter tests.
    /// </summary>
    private ListChallengeResponse._Challenge _listChallenge;
    private GetChallengeResponse._Challenge _getChallenge;
    private ChallengeStartedMessage._Challenge _startedChallenge;
    private ChallengeTurnTakenMessage._Challenge _takenChallenge;
    private ChallengeDrawnMessage._Challenge _drawnChallenge;
    private ChallengeLostMessage._Challenge _lostChallenge;
    private ChallengeWonMessage._Challenge _wonChallenge;
    private ChallengeIssuedMessage._Challenge _issuedChallenge;

    /// <summary>
    /// Each constructor stores the reference as given, with no check; passing null leaves all eight
    /// fields null, so every getter returns its fallback value.
    /// </summary>
    public ChallengeObject(ListChallengeResponse._Challenge responseChallengeInstance)
    {
        _listChallenge = responseChallengeInstance;
    }

    public ChallengeObject(GetChallengeResponse._Challenge responseChallengeInstance)
    {
        _getChallenge = responseChallengeInstance;
    }

    public ChallengeObject(ChallengeStartedMessage._Challenge challengeInstance)
    {
        _startedChallenge = challengeInstance;
    }

    public ChallengeObject(ChallengeTurnTakenMessage._Challenge challenge)
    {
        _takenChallenge = challenge;
    }

    public ChallengeObject(ChallengeDrawnMessage._Challenge responseChallengeInstance)
    {
        _drawnChallenge = responseChallengeInstance;
    }

    public ChallengeObject(ChallengeLostMessage._Challenge responseChallengeInstance)
    {
        _lostChallenge = responseChallengeInstance;
    }

    public ChallengeObject(ChallengeWonMessage._Challenge responseChallengeInstance)
    {
        _wonChallenge = responseChallengeInstance;
    }

    public ChallengeObject(ChallengeIssuedMessage._Challenge responseChallengeInstance)
    {
        _issuedChallenge = responseChallengeInstance;
    }

    /// <summary>
    /// Returns the stored payload's State string, or null when no payload is stored.
    /// </summary>
    public string GetState()
    {
        if (_listChallenge != null)
            return _listChallenge.State;
        else if (_getChallenge != null)
            return _getChallenge.State;
        else if (_startedChallenge != null)
            return _startedChallenge.State;
        else if (_takenChallenge != null)
            return _takenChallenge.State;
        else if (_drawnChallenge != null)
            return _drawnChallenge.State;
        else if (_lostChallenge != null)
            return _lostChallenge.State;
        else if (_wonChallenge != null)
            return _wonChallenge.State;
        else if (_issuedChallenge != null)
            return _issuedChallenge.State;

        return null;
    }

    /// <summary>
    /// Dereferences Challenger directly, so it relies on the payload carrying a challenger; null
    /// comes back only when no payload is stored.
    /// </summary>
    public string GetChallengerId()
    {
        if (_listChallenge != null)
            return _listChallenge.Challenger.Id;
        else if (_getChallenge != null)
            return _getChallenge.Challenger.Id;
        else if (_startedChallenge != null)
            return _startedChallenge.Challenger.Id;
        else if (_takenChallenge != null)
            return _takenChallenge.Challenger.Id;
        else if (_drawnChallenge != null)
            return _drawnChallenge.Challenger.Id;
        else if (_lostChallenge != null)
            return _lostChallenge.Challenger.Id;
        else if (_wonChallenge != null)
            return _wonChallenge.Challenger.Id;
        else if (_issuedChallenge != null)
            return _issuedChallenge.Challenger.Id;

        return null;
    }

    /// <summary>
    /// Takes the name of the first entry in Challenged. LINQ First() throws
    /// InvalidOperationException if that list is empty, whereas GetChallengedId uses
    /// FirstOrDefault.
    /// </summary>
    public string GetChallengedName()
    {
        if (_listChallenge != null)
            return _listChallenge.Challenged.First().Name;
        else if (_getChallenge != null)
            return _getChallenge.Challenged.First().Name;
        else if (_startedChallenge != null)
            return _startedChallenge.Challenged.First().Name;
        else if (_takenChallenge != null)
            return _takenChallenge.Challenged.First().Name;
        else if (_drawnChallenge != null)
            return _drawnChallenge.Challenged.First().Name;
        else if (_lostChallenge != null)
            return _lostChallenge.Challenged.First().Name;
        else if (_wonChallenge != null)
            return _wonChallenge.Challenged.First().Name;
        else if (_issuedChallenge != null)
            return _issuedChallenge.Challenged.First().Name;

        return null;
    }

    /// <summary>
    /// Uses FirstOrDefault, so an empty Challenged list yields string.Empty rather than an
    /// exception. It also returns string.Empty, not null, when no payload is stored, so callers
    /// test for empty rather than null.
    /// </summary>
    public string GetChallengedId()
    {
        if (_listChallenge != null)
        {
            // Only the first challenged player is read; with two entries, the second is ignored.
            var first = _listChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        if (_getChallenge != null)
        {
            var first = _getChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        if (_startedChallenge != null)
        {
            var first = _startedChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        if (_takenChallenge != null)
        {
            var first = _takenChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        if (_drawnChallenge != null)
        {
            var first = _drawnChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        if (_lostChallenge != null)
        {
            var first = _lostChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        if (_wonChallenge != null)
        {
            var first = _wonChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        if (_issuedChallenge != null)
        {
            var first = _issuedChallenge.Challenged.FirstOrDefault();
            return first != null ? first.Id : string.Empty;
        }

        // Reached only when all eight fields are null.
        return string.Empty;
    }

    /// <summary>
    /// Same lookup order as GetChallengerId, returning the challenger's display name instead of the
    /// id.
    /// </summary>
    public string GetChallengerName()
    {
        if (_listChallenge != null)
            return _listChallenge.Challenger.Name;
        else if (_getChallenge != null)
            return _getChallenge.Challenger.Name;
        else if (_startedChallenge != null)
            return _startedChallenge.Challenger.Name;
        else if (_takenChallenge != null)
            return _takenChallenge.Challenger.Name;
        else if (_drawnChallenge != null)
            return _drawnChallenge.Challenger.Name;
        else if (_lostChallenge != null)
            return _lostChallenge.Challenger.Name;
        else if (_wonChallenge != null)
            return _wonChallenge.Challenger.Name;
        else if (_issuedChallenge != null)
            return _issuedChallenge.Challenger.Name;

        return null;
    }

    /// <summary>
    /// Reads the "gameData" string from the payload's ScriptData. The branches are chained with
    /// else-if, so a payload that lacks the key does not fall through to later fields; control
    /// drops to the final return null.
    /// </summary>
    public string GetGameData()
    {
        if (_listChallenge != null)
        {
            // The key check limits the lookup to payloads that carry gameData; a payload without
            // it ends at the null return below.
            if (_listChallenge.ScriptData.ContainsKey("gameData"))
                return _listChallenge.ScriptData.GetString("gameData");
        }
        else if (_getChallenge != null)
        {
            if (_getChallenge.ScriptData.ContainsKey("gameData"))
                return _getChallenge.ScriptData.GetString("gameData");
        }
        else if (_startedChallenge != null)
        {
            if (_startedChallenge.ScriptData.ContainsKey("gameData"))
                return _startedChallenge.ScriptData.GetString("gameData");
        }
        else if (_takenChallenge != null)
        {
            if (_takenChallenge.ScriptData.ContainsKey("gameData"))
                return _takenChallenge.ScriptData.GetString("gameData");
        }
        else if (_drawnChallenge != null)
        {
            if (_drawnChallenge.ScriptData.ContainsKey("gameData"))
                return _drawnChallenge.ScriptData.GetString("gameData");
        }
        else if (_lostChallenge != null)
        {
            if (_lostChallenge.ScriptData.ContainsKey("gameData"))
                return _lostChallenge.ScriptData.GetString("gameData");
        }
        else if (_wonChallenge != null)
        {
            if (_wonChallenge.ScriptData.ContainsKey("gameData"))
                return _wonChallenge.ScriptData.GetString("gameData");
        }
        else if (_issuedChallenge != null)
        {
            if (_issuedChallenge.ScriptData.ContainsKey("gameData"))
                return _issuedChallenge.ScriptData.GetString("gameData");
        }

        return null;
    }

    /// <summary>
    /// Returns the payload's NextPlayer value as stored, or null when no payload is set.
    /// </summary>
    public string GetNextPlayer()
    {
        if (_listChallenge != null)
            return _listChallenge.NextPlayer;
        else if (_getChallenge != null)
            return _getChallenge.NextPlayer;
        else if (_startedChallenge != null)
            return _startedChallenge.NextPlayer;
        else if (_takenChallenge != null)
            return _takenChallenge.NextPlayer;
        else if (_drawnChallenge != null)
            return _drawnChallenge.NextPlayer;
        else if (_lostChallenge != null)
            return _lostChallenge.NextPlayer;
        else if (_wonChallenge != null)
            return _wonChallenge.NextPlayer;
        else if (_issuedChallenge != null)
            return _issuedChallenge.NextPlayer;
        return null;
    }

    /// <summary>
    /// Returns the payload's ChallengeId, or null when no payload is set; FinishedChallengeObject
    /// copies this value as its id.
    /// </summary>
    public string GetChallengeId()
    {
        if (_listChallenge != null)
            return _listChallenge.ChallengeId;
        else if (_getChallenge != null)
            return _getChallenge.ChallengeId;
        else if (_startedChallenge != null)
            return _startedChallenge.ChallengeId;
        else if (_takenChallenge != null)
            return _takenChallenge.ChallengeId;
        else if (_drawnChallenge != null)
            return _drawnChallenge.ChallengeId;
        else if (_lostChallenge != null)
            return _lostChallenge.ChallengeId;
        else if (_wonChallenge != null)
            return _wonChallenge.ChallengeId;
        else if (_issuedChallenge != null)
            return _issuedChallenge.ChallengeId;
        return null;
    }

    /// <summary>
    /// Only drawn, lost and won payloads are considered. The other five types, and a missing
    /// "winner" key, all give the literal string "Error", which FinishedChallengeObject stores as
    /// WinnerId. For any of the three outcome types, whatever is under "winner" is passed through
    /// unchanged.
    /// </summary>
    public string GetOutcomeData()
    {
        if (_drawnChallenge != null)
        {
            if (_drawnChallenge.ScriptData.ContainsKey("winner"))
                return _drawnChallenge.ScriptData.GetString("winner");
            return "Error";
        }

        if (_lostChallenge != null)
        {
            if (_lostChallenge.ScriptData.ContainsKey("winner"))
                return _lostChallenge.ScriptData.GetString("winner");
            return "Error";
        }

        if (_wonChallenge != null)
        {
            if (_wonChallenge.ScriptData.ContainsKey("winner"))
                return _wonChallenge.ScriptData.GetString("winner");
            return "Error";
        }

        return "Error";
    }

    /// <summary>
    /// Returns the rank of the other side relative to the signed-in account. If
    /// GSAuthentication.AccountId equals the challenger id, the local player is the challenger and
    /// the opponent's rank is read from "challengedRank"; otherwise it is read from
    /// "challengerRank". When GetInt returns null, ?? turns it into 0. Example: the local account
    /// issued the challenge and ScriptData holds challengedRank 12 and challengerRank 7, so the
    /// result is 12.
    /// </summary>
    public int GetOpponentRank()
    {
        if (_listChallenge != null)
        {
            // Equals is called on the challenger id, so Challenger.Id must be set; a null
            // AccountId compares unequal and takes the challenger-rank branch.
            if (_listChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _listChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _listChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        if (_getChallenge != null)
        {
            if (_getChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _getChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _getChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        if (_takenChallenge != null)
        {
            if (_takenChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _takenChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _takenChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        if (_drawnChallenge != null)
        {
            if (_drawnChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _drawnChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _drawnChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        if (_lostChallenge != null)
        {
            if (_lostChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _lostChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _lostChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        if (_wonChallenge != null)
        {
            if (_wonChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _wonChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _wonChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        if (_issuedChallenge != null)
        {
            if (_issuedChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _issuedChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _issuedChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        // The started payload is checked last here, unlike in the other getters; because at most
        // one field is set, the order does not change the result.
        if (_startedChallenge != null)
        {
            if (_startedChallenge.Challenger.Id.Equals(GSAuthentication.AccountId))
                return _startedChallenge.ScriptData.GetInt("challengedRank") ?? 0;
            return _startedChallenge.ScriptData.GetInt("challengerRank") ?? 0;
        }

        // No payload stored, so the rank defaults to 0.
        return 0;
    }
}

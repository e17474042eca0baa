/*
 * Converts a MultiplayerMatch to a compact JSON string and back. Writing builds the text by
 * concatenation with short keys. These are q (round JSON), p1 (player one id), p1a/p2a (answer
 * codes), h1/h2 (hint flags 0 or 1), r (current round), pr (questions per round) and nq (next
 * question). Reading parses with SimpleJSON and leaves field mapping to
 * MultiplayerMatch.InitializeWithJson.
 */
using GameSparks.Core;
using SimpleJSON;
using UnityEngine;


public static class MultiplayerQuizSerializer
{


    public static string MultiplayerMatchToJson(MultiplayerMatch match)
    {

        // A null match produces a null string, not "{}".
        if (match == null)
        {
            return null;
        }

        string matchJson = "{";

        //Add the questions

        matchJson += "\"q\":[";
        foreach (QuizRound round in match.RoundsToPlay)
        {
            // Each round's stored RoundJson is inserted verbatim, followed by a comma.
            matchJson += round.RoundJson + ",";
        }
        // Drops the last character, the trailing comma, and closes the array. Rounds A and B give
        // "A,B," and then "A,B]".
        matchJson = matchJson.Substring(0, matchJson.Length - 1) + "]";

        //Add player one id

        matchJson += ",\"p1\":\"" + match.PlayerOneId;

        //Player one anwers

        matchJson += "\",\"p1a\":[";

        // Answers are coded NotAnswered=0, CorrectAnswer=1, WrongAnswer=2. Any other enum value
        // adds nothing to the array.
        foreach (MultiplayerMatch.Answer answer in match.PlayerOneAnswers)
        {
            switch (answer)
            {
                case MultiplayerMatch.Answer.NotAnswered:
                    matchJson += "0,";
                    break;
                case MultiplayerMatch.Answer.CorrectAnswer:
                    matchJson += "1,";
                    break;
                case MultiplayerMatch.Answer.WrongAnswer:
                    matchJson += "2,";
                    break;
                default:
                    break;
            }
        }
        matchJson = matchJson.Substring(0, matchJson.Length - 1) + "]";

        //Player two answers

        matchJson += ",\"p2a\":[";

        foreach (MultiplayerMatch.Answer answer in match.PlayerTwoAnswers)
        {
            switch (answer)
            {
                case MultiplayerMatch.Answer.NotAnswered:
                    matchJson += "0,";
                    break;
                case MultiplayerMatch.Answer.CorrectAnswer:
                    matchJson += "1,";
                    break;
                case MultiplayerMatch.Answer.WrongAnswer:
                    matchJson += "2,";
                    break;
                default:
                    break;
            }
        }
        matchJson = matchJson.Substring(0, matchJson.Length - 1) + "]";

        //Player Hint Used

        if(match.PlayerOneUsedHint)
        {
            matchJson += ",\"h1\":1";
        }
        else
        {
            matchJson += ",\"h1\":0";
        }

        if (match.PlayerTwoUsedHint)
        {
            matchJson += ",\"h2\":1";
        }
        else
        {
            matchJson += ",\"h2\":0";
        }

        //Current Round
        matchJson += ",\"r\":" + match.CurrentRound;

        //Questions Per Round
        matchJson += ",\"pr\":" + match.QuestionsPerRound;

        //Next question
        matchJson += ",\"nq\":" + match.NextQuestion;

        matchJson += "}";

        return matchJson;

    }

    /// <summary>
    /// The whole JSON text is parsed first. A fresh MultiplayerMatch then fills itself from the
    /// parsed node.
    /// </summary>
    public static MultiplayerMatch JsonToMultiplayerMatch(string json)
    {
        JSONNode matchJson = JSON.Parse(json);

        MultiplayerMatch returnMatch = new MultiplayerMatch();

        returnMatch.InitializeWithJson(matchJson);

        return returnMatch;
    }

}

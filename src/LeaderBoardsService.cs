/*
 * Builds the score list for a level's leaderboard window from platform scores plus five
 * placeholder entries, and hands it to OnScoresReceive. LoadScores queries the platform board and
 * then builds the list, LoadScoresAndCheck builds it without a query, and SendScore reports to the
 * same board id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GartaLin.Components;

public class LeaderBoardsService: MonoBehaviour
{
    /// <summary>
    /// Receives the finished list, sorted by descending score; nothing is delivered while it is
    /// null.
    /// </summary>
    public static Action<UILeaderboardWindow.sScoreRecord[]> OnScoresReceive;

	public static void LoadScoresAndCheck(int level)
	{
		// Passing null skips the platform query, so the listener gets only the five placeholder
		// records.
		LeaderBoardsService.OnScoresLoaded(null, level);
	}
    
    public static void LoadScores(int level)
    {
		ILeaderboard lb = Social.CreateLeaderboard ();
		lb.id = "Leaderboard" + level.ToString();
        // The success flag is ignored; the list is built either way from whatever scores the board
        // then holds.
        lb.LoadScores(result =>
        {
            LeaderBoardsService.OnScoresLoaded(lb, level);
        });
    }

    public static void OnScoresLoaded(ILeaderboard leaderboard, int level)
    {
        List<UILeaderboardWindow.sScoreRecord> scores = new List<UILeaderboardWindow.sScoreRecord>();

		int leftT = UILeaderboardWindow.GetTimeLeftOnGold(level);
		int gameT = UILeaderboardWindow.GetTimeOnGold(level);

		if (leaderboard != null)
		{
	        foreach (var entity in leaderboard.scores)
	        {
	            UILeaderboardWindow.sScoreRecord rec = new UILeaderboardWindow.sScoreRecord();
	            rec.profile = entity.userID;
	            // The score is cast from long to int, and every platform entry gets the same gold
	            // time.
	            rec.score = (int)entity.value;
				rec.time = gameT;
	            scores.Add(rec);
	        }
		}

		// Placeholder scores scale from the gold time left: with leftT 100 they are 500, 450, 250,
		// 125 and 75, each with time -1.
		scores.Add (new UILeaderboardWindow.sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser0"), time = -1, score = leftT * 5, current = false });
		scores.Add (new UILeaderboardWindow.sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser1"), time = -1, score = (int)(leftT * 5 * 0.9f), current = false });
		scores.Add (new UILeaderboardWindow.sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser2"), time = -1, score = (int)(leftT * 5 * 0.5f), current = false });
		scores.Add (new UILeaderboardWindow.sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser3"), time = -1, score = (int)(leftT * 5 * 0.25f), current = false });
		scores.Add (new UILeaderboardWindow.sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser4"), time = -1, score = (int)(leftT * 5 * 0.15f), current = false });

        if (OnScoresReceive!=null)
            OnScoresReceive.Invoke(scores.OrderByDescending(x => x.score).ToArray());
    }

    public static void SendScore(int level, int score)
    {
        // Reported to the board LoadScores reads.
        Social.ReportScore(score, "Leaderboard" + level.ToString(), result => { });
    }
}

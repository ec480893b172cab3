/*
 * Start authenticates once through Unity's Social API and logs a failure to analytics. Both public
 * methods go through Report with the board ID set in the inspector.
 */
using UnityEngine;

/// <summary>
/// Signs in to the phone's game service and reports to its two leaderboards.
/// </summary>
public class GooglePlay : MonoBehaviour
{
    [SerializeField]
    string highScoreBoard;
    [SerializeField]
    string highTurnsBoard;

    void Start()
    {
        Social.localUser.Authenticate((bool success) => {
            if (!success)
            {
                MyAnalytics.LogFail("google play sign in");
            }
        });
    }

    public void HighScore(int score)
    {
        Report(score, highScoreBoard);
    }

    public void HighTurns(int turns)
    {
        Report(turns, highTurnsBoard);
    }

    void Report(int value, string board)
    {
        // A score reported before sign-in completes is dropped, not queued.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(value, board, (bool success) => { });
        }
    }
}

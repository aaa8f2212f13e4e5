/*
 * Connects to Google Play Games: it activates the platform when enabled, signs in at start and
 * keeps its object across scene loads. Static helpers, used by GameController, report a score to
 * the one leaderboard and open the leaderboard screen.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayServices : MonoBehaviour
{
    public static PlayServices Instance;

    public const string LEADERBOARD_ID = "LEADERBOARD_ID_PLACEHOLDER";

    public void Awake()
    {
        // Overwritten by each copy's Awake.
        Instance = this;

        DontDestroyOnLoad(this);
    }

    private void OnEnable()
    {
        PlayGamesPlatform.Activate();
    }

    // Use this for initialization
    void Start()
    {
        Login();
    }
    public void Login()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Login Success");
                string userID = Social.localUser.id;
                Debug.Log("USERSSSSS " + userID);
            }
            else
            {
                Debug.Log("Login Failed");
            }
        });
    }

    public static void ReportScore(long score)
    {
        // The result callback is empty, so a failed report is not handled.
        Social.ReportScore(score, LEADERBOARD_ID, (bool success) =>
        {
        });
    }

    public static void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }
}

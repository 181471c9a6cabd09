/*
 * Wraps Google Play Games for sign-in, leaderboard reporting and display, rank lookup, and cloud
 * saved games. Start configures the platform with saved games enabled and activates it as the
 * Social implementation, so the other methods depend on Start having run. Sign-in copies the local
 * user's id and name into DataManager's user data. Loading and saving both open the same named
 * slot with automatic conflict resolution, then hand the returned metadata to a private read or
 * commit step that answers through the caller's callback. A screenshot taken by TakeScreenShot is
 * kept in a field and attached as the cover image of the next save.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using SavedGameRequestStatus = GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus;

public class GameSocialManager : GameObjectSingleton<GameSocialManager>
{
    /// <summary>
    /// Last screenshot taken; it stays null until TakeScreenShot runs, and while it is null saves
    /// carry no cover image.
    /// </summary>
    Texture2D savedImage;

    /// <summary>
    /// Name of the single cloud save slot that both LoadSavedGame and SaveGame open.
    /// </summary>
    readonly string FILENAME = "WH_SAVE";
    
    public void LoginToSocial(UnityEngine.Events.UnityAction<bool> onComplete)
    {
        // When the user is already authenticated, no prompt is shown; the stored id and name are
        // still refreshed and success is reported at once.
        if (Social.localUser.authenticated)
        {
            Debug.LogWarning("WH LoginToSocial authenticated");
            DataManager.Instance.UserData.sid = Social.localUser.id;
            DataManager.Instance.UserData.userName = Social.localUser.userName;
            onComplete(true);
        }
        else
        {
            // Authenticate answers asynchronously, so onComplete is called from inside this
            // callback with the result.
            Social.localUser.Authenticate((bool success) =>
            {
                Debug.LogWarning($"WH LoginToSocial Authenticate {success}");
                if (success)
                {
                    DataManager.Instance.UserData.sid = Social.localUser.id;
                    DataManager.Instance.UserData.userName = Social.localUser.userName;
                    onComplete(true);
                }
                else
                {
                    onComplete(false);
                }
            });
        }
    }
    
    public void ReportStage(int stage)
    {
        // The stage number itself is reported as the score; on success the main UI ranking is
        // refreshed if that UI exists.
        Social.ReportScore(stage, "YOUR_LEADERBOARD_ID", success =>
        {
            if (success)
            {
                if (UIMain.Instance != null)
                {
                    UIMain.Instance.UpdateRankingData();
                }
            }
        });
    }

    public void ShowLeaderBoard()
    {
        LoadingPop.ShowPopup();
        
        // After the authentication attempt finishes, the callback shows the weekly leaderboard and
        // refreshes the ranking without branching on the result.
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(success =>
            {
                LoadingPop.HidePopup();
                PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID", LeaderboardTimeSpan.Weekly, null);
                
                if (UIMain.Instance != null)
                {
                    UIMain.Instance.UpdateRankingData();
                }
            });
        }
        else
        {
            LoadingPop.HidePopup();
            PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID", LeaderboardTimeSpan.Weekly, null);
            if (UIMain.Instance != null)
            {
                UIMain.Instance.UpdateRankingData();
            }
        }
    }

    public void LoadRanking(string boardID, UnityEngine.Events.UnityAction<long> onRankResult)
    {
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(success =>
            {
                // Requests up to 100 public weekly scores centered on the player and passes back
                // only the player's rank, or 0 when the response carries no player score.
                PlayGamesPlatform.Instance.LoadScores(boardID, LeaderboardStart.PlayerCentered, 100,
                    LeaderboardCollection.Public, LeaderboardTimeSpan.Weekly, (LeaderboardScoreData data) =>
                    {
                        onRankResult(data.PlayerScore != null ? data.PlayerScore.rank : 0);
                    });
            });
        }
        else
        {
            PlayGamesPlatform.Instance.LoadScores(boardID, LeaderboardStart.PlayerCentered, 100,
                LeaderboardCollection.Public, LeaderboardTimeSpan.Weekly, (LeaderboardScoreData data) =>
                {
                    onRankResult(data.PlayerScore != null ? data.PlayerScore.rank : 0);
                });
        }
    }

    public void LoadSavedGame(UnityEngine.Events.UnityAction<byte[]> onLoadGameData)
    {
        // Opening yields only metadata; the bytes are read afterwards in LoadGameData. When copies
        // conflict, the one with the longest playtime is kept.
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(FILENAME, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, data) =>
            {
                if (status == SavedGameRequestStatus.Success)
                {
                    LoadGameData(data, onLoadGameData);
                }
                else
                {
                    // A failed open reports null, the same as a failed read, so callers see null
                    // for any failure.
                    onLoadGameData(null);
                }
            });
    }

    public void SaveGame(byte[] savedData, TimeSpan totalPlaytime, UnityEngine.Events.UnityAction<bool> onResult)
    {
        // The slot has to be opened first to get the metadata that CommitUpdate requires.
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(FILENAME, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, data) =>
            {
                if (status == SavedGameRequestStatus.Success)
                {
                    SaveGameData(data, savedData, totalPlaytime, onResult);
                }
                else
                {
                    onResult(false);
                }
            });
    }

    public void TakeScreenShot()
    {
        savedImage = new Texture2D(1024, 700);
        // The source region is the full screen width with a height scaled to the 1024:700 ratio;
        // for example, a 1080-wide screen gives 1080*700/1024 = 738 pixels after integer division.
        savedImage.ReadPixels(new Rect(0,0, Screen.width, Screen.width * 700 / 1024), 0, 0);
    }

    protected void Start()
    {
        // EnableSavedGames switches on the SavedGame client that the load and save methods use.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();
        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Play Games platform. This will make it the default
        // implementation of Social.Active
        PlayGamesPlatform.Activate();
    }

    void LoadGameData(ISavedGameMetadata savedGameMetadata, UnityEngine.Events.UnityAction<byte[]> onLoadGameData)
    {
        // Reads the contents of the opened slot; the data goes to the callback on success and null
        // goes to it on failure.
        PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(savedGameMetadata, (status, data) =>
        {
            if (status == SavedGameRequestStatus.Success)
            {
                onLoadGameData(data);
            }
            else
            {
                onLoadGameData(null);
            }
        });
    }

    void SaveGameData(ISavedGameMetadata savedGameMetadata, byte[] savedData, TimeSpan totalPlaytime,
        UnityEngine.Events.UnityAction<bool> onResult)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Records the total playtime, which the UseLongestPlaytime conflict strategy compares, and
        // a description stamped with GameManager.Now.
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder()
            .WithUpdatedPlayedTime(totalPlaytime)
            .WithUpdatedDescription("Saved game at " + GameManager.Now);
        
        // A PNG cover image is added only if a screenshot was taken earlier.
        if (savedImage != null)
        {
            byte[] pngData = savedImage.EncodeToPNG();
            builder = builder.WithUpdatedPngCoverImage(pngData);
        }

        SavedGameMetadataUpdate updatedMetadata = builder.Build();

        // Writes the bytes and the updated metadata together and reduces the status to true or
        // false for the caller.
        savedGameClient.CommitUpdate(savedGameMetadata, updatedMetadata, savedData, (status, data) =>
        {
            if (status == SavedGameRequestStatus.Success)
            {
                onResult(true);
            }
            else
            {
                onResult(false);
            }
        });
    }
}

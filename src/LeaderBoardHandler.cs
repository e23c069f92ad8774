/*
 * Fetches a leaderboard in one of two orderings, by level or by coin, puts the parsed users in the
 * shared Define.mBestScores list and has the looping scroll rect rebuild its rows from it. Start
 * loads the level ordering; a toggle change picks the ordering from the toggle's name; RefreshData
 * repeats the mode that last loaded successfully.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardHandler : MonoBehaviour {

    public LoopVerticalScrollRect vScroll;

    public BetterToggleGroup modeToggle;

    int currentMode;

    void Start() {
        GetByLevel();
    }

    /// <summary>
    /// Subscribing here and removing in OnDisable keeps a disabled handler from reacting to toggle
    /// changes.
    /// </summary>
    void OnEnable() {        
        modeToggle.OnChange += OnModeChange;
    }

    void OnDisable() {
        modeToggle.OnChange -= OnModeChange;
    }

    void OnModeChange(Toggle newActive) {
        // Only a toggle named "0" means level; any other name falls through to the coin ordering.
        if (newActive.name == "0") {
            GetByLevel();
        } else {
            GetByCoin();
        }
    }

    public void RefreshData() {
        if (currentMode == 0) {
            GetByLevel();
        } else {
            GetByCoin();
        }
    }

    public void GetByLevel() {        
        RequestClient.Instance.GetListBestScores((bool success, string data, long responseCode) => {
            if (success) {
                // The mode is set only on success, so a failed request leaves the previous mode
                // and rows in place.
                currentMode = 0;
                Define.mBestScores = JsonHelper.FromJsonToList<User>(data);
                // totalCount is set before RefreshCells so the scroll rect builds one cell per
                // user.
                vScroll.totalCount = Define.mBestScores.Count;
                vScroll.RefreshCells();
            }
        });        
    }

    public void GetByCoin() {
        RequestClient.Instance.GetListBestScoresByCoin((bool success, string data, long responseCode) => {
            if (success) {
                currentMode = 1;
                Define.mBestScores = JsonHelper.FromJsonToList<User>(data);
                vScroll.totalCount = Define.mBestScores.Count;
                vScroll.RefreshCells();
            }
        });
    }

}

/*
 * Fills one leaderboard row from Define.mBestScores at the index the scroll rect passes, showing
 * rank, name, level and a shortened score. It then loads the avatar through AppUtils.GetCachedWWW,
 * whose callback starts the GetUserAvatar coroutine.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LeaderRowCallback : MonoBehaviour {

    [Header("UI")]
    public Text rank;

    public Text userName;

    public Text coin;

    public Text level;

    public Image avatar;

    private void ScrollCellIndex(int idx) {
        if (Define.mBestScores != null) {
            User user = Define.mBestScores.ElementAt(idx);
            // Rank is the zero-based cell index plus one, so index 0 shows "1".
            rank.text = (idx + 1).ToString();
            userName.text = user.name;            
            float percent;
            level.text = "Lv." + AppUtils.GetLevel(user.level, out percent);
            var c = user.best_score;
            // The score is cut to two decimals with a suffix, e.g. 999 stays "999", 1500 becomes
            // "1.50K", 2500000 becomes "2.50M".
            if (c < 1000) {
                coin.text = c.ToString();
            } else if (c < 1000000) {
                coin.text = (c / 1000f).ToString("F2") + "K";
            } else if (c < 1000000000) {
                coin.text = (c / 1000000f).ToString("F2") + "M";
            } else {
                coin.text = (c / 1000000000f).ToString("F2") + "B";
            }
            AppUtils.GetCachedWWW(user.picture, (www, filePath, useWeb) => {
                StartCoroutine(GetUserAvatar(www, filePath, useWeb));
            });
        }
    }

    /// <summary>
    /// When isWeb is true the downloaded bytes are written to filePath; when false the data came
    /// from filePath, and on error that file is deleted.
    /// </summary>
    IEnumerator GetUserAvatar(WWW www, string filePath, bool isWeb) {
        yield return www;
        if (www.error == null) {
            if (isWeb) {
                File.WriteAllBytes(filePath, www.bytes);
            }
            Texture2D texture = www.texture;
            // The sprite covers the whole texture with its pivot at the bottom-left corner.
            avatar.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
        } else {
            if (!isWeb) {
                File.Delete(filePath);
            }            
        }
        // Dispose runs on both the success and error paths, after the texture has been read.
        www.Dispose();
    }
}

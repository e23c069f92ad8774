/*
 * Grants one reward unit per full 10 minutes since the last stored reward time, which is kept as
 * text in PlayerPrefs.
 */
using UnityEngine;
using System;

public class RewardManager : MonoBehaviour
{
    public static void CheckOfflineReward(Action<int> action)
    {
        string lastTimeString = PlayerPrefs.GetString("LastRewardedTime");
        if (string.IsNullOrEmpty(lastTimeString))
        {
            // The first call ever only records now, so nothing is granted yet.
            lastTimeString = Convert.ToString(DateTime.Now);
            PlayerPrefs.SetString("LastRewardedTime", lastTimeString);
        }
        DateTime lastTime = Convert.ToDateTime(lastTimeString);
        DateTime now = DateTime.Now;
        TimeSpan spawnTime = now.Subtract(lastTime);
        Debug.Log(spawnTime.ToString());
        if (spawnTime.TotalMinutes >= 10)
        {
            Debug.Log("New Reward!");
            // The cast happens before the division, so 25.7 minutes becomes 25 and then 2 units;
            // the stored time then moves to now, so the leftover minutes are not carried forward.
            action((int)spawnTime.TotalMinutes / 10);

            string nowString = Convert.ToString(now);
            Debug.Log(nowString);
            PlayerPrefs.SetString("LastRewardedTime", nowString);
        }
    }
}

/*
 * A player's record as JSON carries it, from the server or kept offline.
 */
using System;

[Serializable]
public class User
{
    public string id;
    public string name;
    public string email;
    public string picture;
    public string spinner;
    public int coin;
    public int level;
    public int best_score;
    public bool remove_ads;
}

/*
 * The sign-in reply as JsonUtility reads it: token and user.
 */
using System;

[Serializable]
public class AuthenUser
{
    public string token;
    public User user;
}

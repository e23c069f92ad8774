using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility reads no top-level array, so the array is wrapped in an object first.
/// </summary>
public class JsonHelper
{
    public static List<T> FromJsonToList<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");
        return wrapper.Items;
    }

    [Serializable]
    private class Wrapper<T>
    {
        public List<T> Items;
    }
}

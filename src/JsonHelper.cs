/*
 * JSON for saves, cloud data and server answers through JsonUtility; a list at the top is wrapped
 * as {"Items":[...]}.
 */
using UnityEngine;

public static class JsonHelper
{
    public static T FromJson<T>(this string json)
    {
        return JsonUtility.FromJson<T>(json);
    }

    public static string ToJson<T>(T obj)
    {
        return JsonUtility.ToJson(obj);
    }

    public static T[] ListFromJson<T>(this string json)
    {
        return FromJson<Wrapper<T>>(json).Items;
    }

    public static string ListToJson<T>(T[] list)
    {
        return ToJson(new Wrapper<T> { Items = list });
    }

    /// <summary>
    /// Wraps a bare JSON array so that ListFromJson can read it.
    /// </summary>
    public static string FixJson(this string json)
    {
        return "{\"Items\":" + json + "}";
    }

    private class Wrapper<T>
    {
        public T[] Items;
    }
}

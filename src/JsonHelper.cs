/*
 * JSON for saves, cloud data and server answers, in JsonUtility's manner: public instance fields
 * only (no properties), a loaded list or object replaces the field's initial value, and a list
 * at the top is wrapped as {"Items":[...]}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public static class JsonHelper
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
    };

    public static T FromJson<T>(this string json)
    {
        return JsonConvert.DeserializeObject<T>(json, settings);
    }

    public static string ToJson<T>(T obj)
    {
        return JsonConvert.SerializeObject(obj, settings);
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

    private class FieldResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
        }
    }
}

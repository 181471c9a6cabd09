// Stand-in for Unity's UnityEngine.JsonUtility, handing on to Newtonsoft.Json with Unity's field rules (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        private sealed class FieldsOnly : DefaultContractResolver
        {
            /// <summary>
            /// Unlike Unity, nested classes need no [Serializable] attribute here, and dictionaries
            /// are serialized too, by Newtonsoft's own contracts.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => objectType
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.CustomAttributes.Any(a => a.AttributeType.Name == "SerializeField")))
                .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }
}

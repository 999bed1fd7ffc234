using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Json.Converters
{
    /// <summary>
    /// Maps an object to the members marked with JsonAttribute, under their keys, and nothing
    /// else.
    /// </summary>
    internal class KeyedContractResolver : DefaultContractResolver
    {
        private const BindingFlags DeclaredMembers =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            // A class with constructors that all take arguments (UserNote takes a User) is built
            // without running any, and then filled from the text.
            if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }

        protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            var contract = base.CreateDictionaryContract(objectType);
            // Enum keys are written as their numbers, as enum values are.
            var keyType = contract.DictionaryKeyType;
            if (keyType != null && keyType.IsEnum)
            {
                contract.DictionaryKeyResolver = name => Convert.ToString(
                    Convert.ChangeType(Enum.Parse(keyType, name), Enum.GetUnderlyingType(keyType)), CultureInfo.InvariantCulture);
            }
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var levels = new List<List<JsonProperty>>();
            var keys = new HashSet<string>();
            // From the class itself down to its bases, so that a member of a subclass hides a base
            // member of the same key; written base members first.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var level = new List<JsonProperty>();
                foreach (var member in t.GetMembers(DeclaredMembers)
                             .Where(m => m is FieldInfo || m is PropertyInfo).OrderBy(m => m.MetadataToken))
                {
                    var attribute = member.GetCustomAttribute<JsonAttribute>(false);
                    if (attribute == null || attribute.IsTransient || member.IsDefined(typeof(JsonSkipAttribute), false))
                        continue;
                    var key = attribute.Name ?? member.Name;
                    if (!keys.Add(key))
                        continue;

                    var property = base.CreateProperty(member, memberSerialization);
                    property.PropertyName = key;
                    var propertyInfo = member as PropertyInfo;
                    property.Readable = propertyInfo == null || propertyInfo.GetGetMethod(true) != null;
                    property.Writable = propertyInfo != null
                        ? propertyInfo.GetSetMethod(true) != null
                        : !((FieldInfo) member).IsInitOnly;
                    // A member is set to the value read; one that cannot be set (a get-only
                    // collection) is filled in place.
                    property.ObjectCreationHandling = property.Writable ? ObjectCreationHandling.Replace : ObjectCreationHandling.Reuse;
                    level.Add(property);
                }
                levels.Insert(0, level);
            }
            return levels.SelectMany(l => l).ToList();
        }
    }
}

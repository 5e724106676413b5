/*
 * Photo kinds, written to JSON as the strings Detection, Before and After instead of 1 to 3.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Frigg.Model.Enum;

[JsonConverter(typeof(StringEnumConverter))]
[Serializable]
public enum TypePhoto
{
    [EnumMember(Value = "Detection")] DETECTION = 1,
    [EnumMember(Value = "Before")] BEFORE = 2,
    [EnumMember(Value = "After")] AFTER = 3,
}

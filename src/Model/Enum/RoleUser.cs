/*
 * User roles, serialised by Json.NET as their EnumMember strings, such as "No user". CLIENT
 * triggers client loading in checkAuthorization.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Frigg.Model.Enum;

[JsonConverter(typeof(StringEnumConverter))]
[Serializable]
public enum RoleUser
{
    [EnumMember(Value = "Administrateur")] ADMINISTRATEUR = 1,
    [EnumMember(Value = "Operateur")] OPERATEUR = 2,
    [EnumMember(Value = "Client")] CLIENT = 3,
    [EnumMember(Value = "No user")] NO_USER = 4,
    [EnumMember(Value = "Error")] ERROR = 5
}

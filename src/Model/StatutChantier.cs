/*
 * Site statuses, serialised to JSON as their French EnumMember labels, accented ones included.
 * getTypeStatutByName takes one of these values to find its TypeStatut id.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Frigg.Model;

[JsonConverter(typeof(StringEnumConverter))]
[Serializable]
public enum StatutChantier
{
    [EnumMember(Value = "Demander")] DEMANDER = 1,
    [EnumMember(Value = "Attribuer")] ATTRIBUER = 2,
    [EnumMember(Value = "Démarrer")] DEMARRER = 3,
    [EnumMember(Value = "Réaliser")] REALISER = 4,
    [EnumMember(Value = "Valider")] VALIDER = 5,
    [EnumMember(Value = "Annuler")] ANNULER = 6
}

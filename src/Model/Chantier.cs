/*
 * Chantier is a stored worksite: AddChantier's properties plus the row id. It can be built from a
 * data reader row and written back with updateChantier. A worksite goes into the table through
 * AddChantier's insert and is read and updated through this class.
 */
using Npgsql;

namespace Frigg.Model
{
    public class Chantier : AddChantier
    {
        /// <summary>
        /// Overwritten by the reader constructor; it only keeps 1 when the object comes from the
        /// parameterless constructor.
        /// </summary>
        public int id { get; set; } = 1;

        public Chantier() { }

        /// <summary>
        /// Reads back what the inserts and the update write: the status is stored as the TypeStatut
        /// id, equal to the StatutChantier number, and the treated surface into surface. A detection
        /// has no operator, treated surface or finish date: those keep the property's default.
        /// </summary>
        public Chantier(NpgsqlDataReader reader)
        {
            // The direct casts need non-NULL values; DBNull in any of these columns throws
            // InvalidCastException.
            id = (int)reader["id"];
            name = (string)reader["name"];
            numeroAddress = (string)reader["numero_address"];
            address = (string)reader["address"];
            address2 = (string)reader["address2"];
            quartier = (string)reader["quartier"];
            codeZip = (string)reader["code"];
            city = (string)reader["city"];
            country = (string)reader["country"];
            lat = (double)reader["latitude"];
            lng = (double)reader["longitude"];
            // as string turns DBNull into null, the same null that the inserts and the update
            // write back as DBNull.
            commentaire = reader["commentaire"] as string;
            idClient = (int)reader["id_client"];
            idOperateur = reader["id_operateur"] as int? ?? default;
            createdBy = (int)reader["created_by"];
            createdAt = (DateTime)reader["created_at"];
            finishAt = reader["finish_at"] as DateTime? ?? default;
            detection = (bool)reader["detection"];
            // as float? gives a value only when the column comes back as a boxed float; DBNull
            // gives 0.
            surface = reader["surface_treat"] as float? ?? default;
            statut = (StatutChantier)(int)reader["statut"];
        }

        /// <summary>
        /// Writes the editable fields back by id. id_client, created_by, created_at and detection
        /// keep their stored values. The status comes from idStatut, not from the statut property.
        /// </summary>
        public NpgsqlCommand updateChantier(NpgsqlConnection connection, int idStatut)
        {

            string sql = "UPDATE Chantier SET name = @name, numero_address = @numero_adress, address = @address, address2 = @address2, quartier = @quartier, code = @code, city = @city, country = @country, longitude = @longitude, latitude = @latitude, commentaire = @commentaire, statut = @statut, surface_treat = @surface, id_operateur = @id_operateur, finish_at = @finish_at WHERE id = @id;";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@id", id);
            cmd.Parameters.AddWithValue("@name", name);
            cmd.Parameters.AddWithValue("@numero_adress", numeroAddress);
            cmd.Parameters.AddWithValue("@address", address);
            cmd.Parameters.AddWithValue("@address2", address2);
            cmd.Parameters.AddWithValue("@quartier", quartier);
            cmd.Parameters.AddWithValue("@code", codeZip);
            cmd.Parameters.AddWithValue("@city", city);
            cmd.Parameters.AddWithValue("@country", country);
            cmd.Parameters.AddWithValue("@longitude", lng);
            cmd.Parameters.AddWithValue("@latitude", lat);
            cmd.Parameters.AddWithValue("@commentaire", (object?)commentaire ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@id_operateur", idOperateur);
            // finish_at is reset to the current time on each update, whatever finishAt holds.
            cmd.Parameters.AddWithValue("@finish_at", DateTime.Now);

            cmd.Parameters.AddWithValue("@statut", idStatut);
            cmd.Parameters.AddWithValue("@surface", surface);
            return cmd;
        }
    }
}

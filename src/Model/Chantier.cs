using Npgsql;

namespace Frigg.Model
{
    /// <summary>
    /// A stored work site: AddChantier plus its row id.
    /// </summary>
    public class Chantier : AddChantier
    {
        public int id { get; set; } = 1;
        /// <summary>
        /// Update version of the insert. finish_at is reset to the server time on every update, and
        /// created_by, id_client and detection are left untouched.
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
            cmd.Parameters.AddWithValue("@commentaire", commentaire);
            cmd.Parameters.AddWithValue("@id_operateur", idOperateur);
            cmd.Parameters.AddWithValue("@finish_at", DateTime.Now);

            cmd.Parameters.AddWithValue("@statut", idStatut);
            cmd.Parameters.AddWithValue("@surface", surface);
            return cmd;
        }
    }
}

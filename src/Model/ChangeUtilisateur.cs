/*
 * Builds an UPDATE that sets email, name, forname and mobile on the Utilisateur row whose id
 * matches. Every one of the four columns is overwritten, so the caller must also send the current
 * value of any field it leaves unchanged.
 */
using Npgsql;

namespace Frigg.Model
{
    public class ChangeUtilisateur
    {

        public int id { get; set; }
        public string email { get; set; } = "";
        public string? name { get; set; }
        public string? forname { get; set; }
        public string? mobile { get; set; }
        public NpgsqlCommand generateCommandUpdate(NpgsqlConnection connection)
        {
            string sql = "UPDATE Utilisateur SET email = @email, name = @name, forname = @forname, mobile = @mobile WHERE id = @id;";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@id", id);
            cmd.Parameters.AddWithValue("@email", email);
            cmd.Parameters.AddWithValue("@name", name);
            cmd.Parameters.AddWithValue("@forname", forname);
            cmd.Parameters.AddWithValue("@mobile", mobile);
            return cmd;
        }
    }
}

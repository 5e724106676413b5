/*
 * Carries a new user and builds the INSERT into Utilisateur. The password is passed through the
 * database's crypt function, so the stored value is computed by PostgreSQL and not in this code.
 * The email is lowercased before it is stored.
 */
using Frigg.Model.Enum;
using Newtonsoft.Json;
using Npgsql;

namespace Frigg.Model
{
    public class AddUser
    {
        public string email { get; set; } = "bb@mail.example";
        public string name { get; set; } = "Bross";
        public string forname { get; set; } = "Mario";
        public string sexe { get; set; } = "M.";
        public string? password { get; set; }
        public string? mobile { get; set; }
        /// <summary>
        /// With Newtonsoft, the role is read and written as its enum name, for example "OPERATEUR",
        /// rather than as its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RoleUser role { get; set; } = RoleUser.OPERATEUR;
        public bool enabled { get; set; } = true;
        public int idClient { get; set; }
        public NpgsqlCommand generateCommandInsert(NpgsqlConnection connection)
        {
            string sql = "INSERT INTO Utilisateur (email, name, forname, password, mobile, sexe, id_role, enabled) VALUES(@email, @name, @forname, crypt(@password, @salt), @mobile, @sexe, @id_role, @enabled);";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            // ToLower uses the current culture, so "A@X" is stored as "a@x".
            cmd.Parameters.AddWithValue("@email", email.ToLower());
            cmd.Parameters.AddWithValue("@name", name);
            cmd.Parameters.AddWithValue("@forname", forname);
            cmd.Parameters.AddWithValue("@password", password);
            cmd.Parameters.AddWithValue("@sexe", sexe);
            cmd.Parameters.AddWithValue("@mobile", mobile);            
            cmd.Parameters.AddWithValue("@enabled", enabled);

            return cmd;
        }
    }
}

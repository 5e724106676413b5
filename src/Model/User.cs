/*
 * Builds a Utilisateur from a database row and adds client, token and expire, which that
 * constructor leaves unset.
 */
using Npgsql;

namespace Frigg.Model
{
    public class User : Utilisateur
    {
        public Client client { get; set; }
        
        public String token { get; set; }

        public DateTime expire { get; set; }

        public User(NpgsqlDataReader reader)
        {
            // TryParse ignores case, so a role name in any casing still maps to its member. Any
            // value that does not parse becomes ERROR instead of throwing.
            if (!System.Enum.TryParse(reader["name_role"].ToString(), true, out Enum.RoleUser roleUser))
            {
                roleUser = Enum.RoleUser.ERROR;
            }

            id = (int)reader["id"];
            email = (string)reader["email"];
            name = (string)reader["name"];
            forname = (string)reader["forname"];
            sexe = (string)reader["sexe"];
            mobile = (string)reader["mobile"];
            enabled = (bool)reader["enabled"];
            role = roleUser;
        }


    }
}

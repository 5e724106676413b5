/*
 * Represents an application user with identity fields and a role. It can be built in three ways:
 * from a database row, from explicit values with a password, or from explicit values with an empty
 * password. The parameterless constructor keeps the preset defaults below. The role is serialised
 * to JSON by name, and a role text that cannot be parsed from a row becomes ERROR instead of
 * throwing.
 */
using Frigg.Model.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Npgsql;

namespace Frigg.Model
{
    public class Utilisateur
    {
        /// <summary>
        /// Stays -1 unless a constructor with an id sets it.
        /// </summary>
        public int id 
        { 
            get; 
            set;
        } = -1;

        /// <summary>
        /// Only the parameterless constructor keeps these preset email, name, forname and sexe
        /// values; the other constructors overwrite them.
        /// </summary>
        public String email
        {
            get;
            set;
        } = "operator@company.example";

        public String name 
        { 
            get; 
            set;
        } = "Bross";

        public String forname
        { 
            get; 
            set;
        } = "Mario";

        public String sexe
        {
            get;
            set;
        } = "M.";

        public String password
        {
            get;
            set;
        }

        public String mobile
        {
            get;
            set;
        }

        public bool enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Newtonsoft.Json writes and reads this enum as its member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public RoleUser role 
        { 
            get; 
            set; 
        } = RoleUser.OPERATEUR;

        public Utilisateur() { }

        /// <summary>
        /// Like the Contrat reader constructor, it casts each column directly, so a NULL column
        /// throws. password is never read and stays null.
        /// </summary>
        public Utilisateur(NpgsqlDataReader reader) 
        {
            // Enum here resolves to the Frigg.Model.Enum namespace, so the framework type has to
            // be written as System.Enum.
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

        /// <summary>
        /// enabled is not a parameter here, so it keeps its default value of false.
        /// </summary>
        public Utilisateur(int id, string email, string name, string forname, string sexe, string password, string mobile, RoleUser role)
        {
            this.id = id; 
            this.email = email; 
            this.name = name;
            this.forname = forname;
            this.sexe = sexe;
            this.password = password;
            this.mobile = mobile;
            this.role = role;
        }

        /// <summary>
        /// password is set to an empty string instead of being left null.
        /// </summary>
        public Utilisateur(int id, string email, string name, string forname, string sexe, string mobile, RoleUser role)
        {
            this.id = id;
            this.email = email;
            this.name = name;
            this.forname = forname;
            this.sexe = sexe;
            this.password = "";
            this.mobile = mobile;
            this.role = role;
        }

    }
}

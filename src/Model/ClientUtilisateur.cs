/*
 * A client together with its users. The constructor reads the client columns of the current row
 * and starts an empty user list. addUtilisateur then appends one Utilisateur per row from the same
 * or a later reader position.
 */
using Npgsql;

namespace Frigg.Model
{
    public class ClientUtilisateur : Client
    {
        public List<Utilisateur> utilisateurs { get; set; } = null!;

        /// <summary>
        /// base(reader) already reads every client column. The assignments below read the same
        /// columns again and give the same values.
        /// </summary>
        public ClientUtilisateur(NpgsqlDataReader reader) : base(reader)
        {
            id = (int)reader["id"];
            name = (string)reader["name"];
            raisonSocial = (string)reader["raison_social"];
            numeroAddress = (string)reader["numero_address"];
            address = (string)reader["address"];
            address2 = (string)reader["address2"];
            codeZip = (string)reader["code"];
            city = (string)reader["city"];
            country = (string)reader["country"];
            lat = (double)(decimal)reader["latitude"];
            lng = (double)(decimal)reader["longitude"];
            dataBase = (string)reader["data_base"];
            detection = (bool)reader["detection"];
            enabled = (bool)reader["enabled"];
            dateCreation = (DateTime) reader["date_creation"];
            configuration = (string)reader["configuration_filtre"];
            // Unlike Client's constructor, this direct string cast throws when config_photo is
            // NULL, so the column must be non-NULL for this class.
            string conf= (string)reader["config_photo"];
            if(!String.IsNullOrEmpty(conf))
                configPhoto = Newtonsoft.Json.JsonConvert.DeserializeObject < List<ConfigPhoto >> (conf);
            // The list is created here, which is why addUtilisateur can be called right after
            // construction.
            utilisateurs = new List<Utilisateur>();
        }

        /// <summary>
        /// Each call builds one Utilisateur from the reader's current row. The reader must sit on a
        /// row that has the columns Utilisateur reads.
        /// </summary>
        public void addUtilisateur(NpgsqlDataReader reader)
        {
            utilisateurs.Add(new Utilisateur(reader));
        }

    }
}

/*
 * Holds a new client's data and builds a parameterized INSERT into Client. The statement has no
 * RETURNING clause, so it yields no id. The photo rules are stored as one JSON text column.
 * Client's constructor reads that column back, and Client's update writes it again the same way.
 */
using Npgsql;
using Newtonsoft.Json;

namespace Frigg.Model
{
    public class AddClient
    {
        public string name { get; set; } = "";

        public string raisonSocial { get; set; } = "";
        public string numeroAddress { get; set; } = "";
        public string address { get; set; } = "";
        public string address2 { get; set; } = "";
        public string codeZip { get; set; } = "";
        public string city { get; set; } = "";
        public string country { get; set; } = "France";
        public double lat { get; set; }
        public double lng { get; set; }
        /// <summary>
        /// Starts as an empty list, so a client with no photo rules is stored as the JSON text "[]"
        /// rather than as NULL.
        /// </summary>
        public List<ConfigPhoto> configPhoto { get; set; } = new();
        public string configuration { get; set; } = "";
        public string dataBase { get; set; } = "";
        public bool detection { get; set; }
        /// <summary>
        /// A new client is enabled and located in France unless the request says otherwise.
        /// </summary>
        public bool enabled { get; set; } = true;
        /// <summary>
        /// dateCreation is taken from the property, not from the clock. Left unset, it is
        /// default(DateTime), 0001-01-01 00:00:00, and that value is written.
        /// </summary>
        public DateTime dateCreation { get; set; }


        public NpgsqlCommand generateCommandInsert(NpgsqlConnection connection)
        {
            string sql = "INSERT INTO Client (name, address, code, city, country, longitude, latitude, raison_social, numero_address, address2, data_base, detection, enabled, date_creation, configuration_filtre, config_photo) " +
                "VALUES(@name, @address, @code, @city, @country, @longitude, @latitude, @raison_social, @numero_adress, @address2_compl, @data_base, @detection, @enabled, @date_creation, @configuration_filtre, @config_photo); ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@name", name);
            cmd.Parameters.AddWithValue("@address", address);
            cmd.Parameters.AddWithValue("@code", codeZip);
            cmd.Parameters.AddWithValue("@city", city);
            cmd.Parameters.AddWithValue("@country", country);
            cmd.Parameters.AddWithValue("@longitude", lng);
            cmd.Parameters.AddWithValue("@latitude", lat);
            cmd.Parameters.AddWithValue("@raison_social", raisonSocial);
            cmd.Parameters.AddWithValue("@numero_adress", numeroAddress);
            cmd.Parameters.AddWithValue("@address2_compl", address2);
            cmd.Parameters.AddWithValue("@data_base", dataBase);
            cmd.Parameters.AddWithValue("@detection", detection);
            cmd.Parameters.AddWithValue("@enabled", enabled);
            cmd.Parameters.AddWithValue("@date_creation", dateCreation); 
            cmd.Parameters.AddWithValue("@configuration_filtre", configuration);
            // Newtonsoft turns the list into a JSON array of objects with type, min and max.
            // Client's constructor parses this text back into ConfigPhoto objects.
            cmd.Parameters.AddWithValue("@config_photo", JsonConvert.SerializeObject(configPhoto));

            return cmd;
        }
    }
}

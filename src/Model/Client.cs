/*
 * A stored client: AddClient's fields plus the row id, read from a data reader row and written
 * back with generateCommandUpdate. The photo rules go through Newtonsoft JSON in config_photo on
 * both paths. This keeps read and write symmetric.
 */
using Newtonsoft.Json;
using Npgsql;

namespace Frigg.Model
{
    public class Client : AddClient
    {
        /// <summary>
        /// Stays -1 when built with the parameterless constructor; the reader constructor replaces
        /// it with the row id.
        /// </summary>
        public int id { get; set; } = -1;
        public Client() { }
        public Client(NpgsqlDataReader reader)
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
            // A numeric column comes back as a boxed decimal. It has to be unboxed as decimal
            // before converting, because casting the object straight to double throws
            // InvalidCastException.
            lat = (double)(decimal)reader["latitude"];
            lng = (double)(decimal)reader["longitude"];
            dataBase = (string)reader["data_base"];
            detection = (bool)reader["detection"];
            enabled = (bool)reader["enabled"];
            dateCreation = (DateTime)reader["date_creation"];
            configuration = (string)reader["configuration_filtre"];
            // A NULL or empty config_photo leaves configPhoto as the empty list it starts with.
            string? conf = reader["config_photo"] as string;
            if (!String.IsNullOrEmpty(conf))
                configPhoto = JsonConvert.DeserializeObject<List<ConfigPhoto>>(conf);
        }
        /// <summary>
        /// Every column is overwritten, including date_creation, so the object must hold the full
        /// current row, usually by having been read with the constructor above.
        /// </summary>
        public NpgsqlCommand generateCommandUpdate(NpgsqlConnection connection)
        {
            string sql = "UPDATE Client SET name=@name, address = @address, code = @code, city = @city, country = @country, longitude = @longitude, latitude = @latitude, raison_social = @raison_social, numero_address = @numero_adress, address2 = @address2_compl, data_base = @data_base, detection = @detection, enabled = @enabled, date_creation = @date_creation, configuration_filtre = @configuration_filtre, config_photo = @config_photo " +
                "WHERE id = @id;";
           
            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@id", id);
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
            cmd.Parameters.AddWithValue("@config_photo", JsonConvert.SerializeObject(configPhoto));
            return cmd;
        }
    }
}

using Npgsql;

namespace Frigg.Model
{
    public class ClientShort
    {
        public int id { get; set; } = -1;
        public string name { get; set; } = "";
        public string raisonSocial { get; set; } = "";
        public string address { get; set; } = "";
        public string codeZip { get; set; } = "";
        public string city { get; set; } = "";
        public double lat { get; set; }
        public double lng { get; set; }

        /// <summary>
        /// Street number, street and address2 are joined with single spaces, so an empty address2
        /// leaves a trailing space. As in Client, the numeric latitude and longitude are unboxed as
        /// decimal before converting to double.
        /// </summary>
        public ClientShort(NpgsqlDataReader reader)
        {
            id = (int)reader["id"];
            name = (string)reader["name"];
            raisonSocial = (string)reader["raison_social"];
            address = (string)reader["numero_address"]
              + " " + reader["address"]
              + " " + reader["address2"];
            codeZip = (string)reader["code"];
            city = (string)reader["city"];
            lat = (double)(decimal)reader["latitude"];
            lng = (double)(decimal)reader["longitude"];

        }
 
    }
}

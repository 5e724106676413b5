/*
 * Carries the data for a detection and builds an INSERT into the same Chantier table as
 * AddChantier, through the same IInsertChantier signature. It omits operator, treated surface and
 * finish date. Chantier's reader therefore keeps the property defaults for those columns on a
 * detection row. The statement returns the new row's id.
 */
using Frigg.Model.Interface;
using Npgsql;

namespace Frigg.Model
{
    public class AddDetection : IInsertChantier
    {
        public string name { get; set; } = "";
        public string numeroAddress { get; set; } = "";
        public string address { get; set; } = "";
        public string address2 { get; set; } = "";
        public double lat { get; set; }
        public double lng { get; set; }

        public string quartier { get; set; } = "";
        public string codeZip { get; set; } = "";
        public string city { get; set; } = "";
        public string country { get; set; } = "France";
        public int idClient { get; set; }     
        public int createdBy { get; set; }  
        public string? commentaire { get; set; }
        public bool detection { get; set; }
        public StatutChantier statut { get; set; }
        /// <summary>
        /// Unlike AddChantier, photos here is a list of integers rather than uploaded files. Like
        /// tags, it is not part of the insert.
        /// </summary>
        public List<int> photos { get; set; } = null!;
        public Dictionary<string, string> tags { get; set; } = null!;

        public NpgsqlCommand generateCommandInsert(NpgsqlConnection connection, int idStatut)
        {
            
            // The surface column gets the literal 1 in the SQL itself, not a bound value.
            string sql = "INSERT INTO Chantier (name, numero_address, address, address2, quartier, code, city, country, longitude, latitude, commentaire, id_client, created_by, created_at, detection, statut, surface) " +
                "VALUES(@name, @numero_adress, @address, @address2_compl, @quartier, @code, @city, @country, @longitude, @latitude, @commentaire, @id_client, @created_by, @created_at, @detection, @statut, 1) RETURNING id; ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@name", name);
            cmd.Parameters.AddWithValue("@numero_adress", numeroAddress);
            cmd.Parameters.AddWithValue("@address", address);
            cmd.Parameters.AddWithValue("@address2_compl", address2);
            cmd.Parameters.AddWithValue("@quartier", quartier);
            cmd.Parameters.AddWithValue("@code", codeZip);
            cmd.Parameters.AddWithValue("@city", city);
            cmd.Parameters.AddWithValue("@country", country);
            cmd.Parameters.AddWithValue("@longitude", lng);
            cmd.Parameters.AddWithValue("@latitude", lat);
            // A null commentaire becomes DBNull.Value, so the column is stored as SQL NULL.
            cmd.Parameters.AddWithValue("@commentaire", (object?)commentaire ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@id_client", idClient);
            cmd.Parameters.AddWithValue("@created_by", createdBy);
            // created_at takes the clock when the command is built. The status comes from the
            // idStatut argument, not the statut property.
            cmd.Parameters.AddWithValue("@created_at", DateTime.Now);
            cmd.Parameters.AddWithValue("@detection", detection);
            cmd.Parameters.AddWithValue("@statut", idStatut);
            return cmd;
        }


    }
}

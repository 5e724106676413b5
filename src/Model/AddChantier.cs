/*
 * Carries the data for a new worksite and turns it into a parameterized INSERT into Chantier that
 * ends with RETURNING id, so running the command yields the new row's id. It shares the
 * IInsertChantier interface and the generateCommandInsert(connection, idStatut) signature with
 * AddDetection. Chantier extends this class, so the properties here are also what a read row fills
 * and what updateChantier writes back.
 */
using Frigg.Model.Interface;
using Npgsql;

namespace Frigg.Model
{
    public class AddChantier : IInsertChantier
    {
        /// <summary>
        /// The text fields default to an empty string, so a field the request leaves out is sent as
        /// '' rather than as a missing parameter.
        /// </summary>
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
        public int idOperateur { get; set; }
        public int createdBy { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime finishAt { get; set; }
        public string? date { get; set; }
        public string? commentaire { get; set; }
        public bool detection { get; set; }
        public StatutChantier statut { get; set; }

        public float surface { get; set; }
        public float surfaceTraite { get; set; }

        /// <summary>
        /// These collections start as null! and are not part of this insert. Whatever fills the
        /// object must set them before other code reads them.
        /// </summary>
        public List<int> supports { get; set; } = null!;
        public List<int> prestations { get; set; } = null!;
        public List<AddPhoto> photos { get; set; } = null!;
        public Dictionary<string, string> tags { get; set; } = null!;

        public NpgsqlCommand generateCommandInsert(NpgsqlConnection connection, int idStatut)
        {
          
            // The status column takes the idStatut argument, not the statut property. The surface
            // property goes into surface_treat.
            string sql = "INSERT INTO Chantier (name, numero_address, address, address2, quartier, code, city, country, longitude, latitude, commentaire, id_client, created_by, created_at, detection, statut, surface_treat, id_operateur, finish_at) " +
                "VALUES(@name, @numero_adress, @address, @address2_compl, @quartier, @code, @city, @country, @longitude, @latitude, @commentaire, @id_client, @created_by, @created_at, @detection, @statut, @surface, @id_operateur,@finish_at) RETURNING id; ";

            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@name", name);
            cmd.Parameters.AddWithValue("@numero_adress", numeroAddress);
            cmd.Parameters.AddWithValue("@address", address);
            cmd.Parameters.AddWithValue("@address2_compl", address2);
            cmd.Parameters.AddWithValue("@quartier", quartier);
            cmd.Parameters.AddWithValue("@code", codeZip);
            cmd.Parameters.AddWithValue("@city", city);
            cmd.Parameters.AddWithValue("@country", country);
            // Parameters are matched by name, so the column order in the SQL text need not follow
            // the binding order.
            cmd.Parameters.AddWithValue("@longitude", lng);
            cmd.Parameters.AddWithValue("@latitude", lat);
            // Npgsql needs DBNull.Value for SQL NULL, so a null commentaire is passed as that.
            cmd.Parameters.AddWithValue("@commentaire", (object?)commentaire ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@id_client", idClient);
            cmd.Parameters.AddWithValue("@id_operateur", idOperateur);
            cmd.Parameters.AddWithValue("@created_by", createdBy);
            // created_at and finish_at both take the clock when the command is built; the
            // createdAt and finishAt properties are not read. The two clock reads are separate, so
            // the values can differ by a few ticks.
            cmd.Parameters.AddWithValue("@created_at", DateTime.Now);
            cmd.Parameters.AddWithValue("@finish_at", DateTime.Now);
            cmd.Parameters.AddWithValue("@detection", detection);
            cmd.Parameters.AddWithValue("@statut", idStatut);
            cmd.Parameters.AddWithValue("@surface", surface);
            return cmd;
        }


    }
}

/*
 * Describes one spreadsheet row of a contract. ExcelMapper fills the properties by matching each
 * ExcelColumnName header text, and generateCommandInsert binds them into a parameterized INSERT
 * into Contrat_Minodex. The statement ends with RETURNING id, so running it yields the new row's
 * id. Several values pass through three names: sheet header, property and table column. Each one
 * has to be followed separately when one of them changes.
 */
using ExcelMapper;
using Npgsql;

namespace Frigg.Model
{
    public class AddContrat
    {
        /// <summary>
        /// The attribute string is the header text in the sheet. Renaming the property is harmless,
        /// but changing the string stops files that use the old header from filling it.
        /// </summary>
        [ExcelColumnName("num")]
        public string numeroAddress { get; set; } = "";

        [ExcelColumnName("address")]
        public string address { get; set; } = "";

        [ExcelColumnName("address2")]
        public string address2 { get; set; } = "";

        /// <summary>
        /// lat is bound to latitude and lng to longitude by parameter name, whatever the order in
        /// the SQL text.
        /// </summary>
        [ExcelColumnName("lat")]
        public double lat { get; set; }
        [ExcelColumnName("lng")]
        public double lng { get; set; }

        [ExcelColumnName("social_reason")]
        public string socialReason { get; set; }

        /// <summary>
        /// The map_file header fills pathFilePdf, which is written to the file_pdf column.
        /// </summary>
        [ExcelColumnName("map_file")]
        public string pathFilePdf { get; set; }

        /// <summary>
        /// Contract number, type ids, quantity and district are integers here and are written to
        /// the database as integers.
        /// </summary>
        [ExcelColumnName("num_contract")]
        public int numeroContrat { get; set; }

        [ExcelColumnName("id_type_contract")]
        public int idTypeContrat { get; set; }

        [ExcelColumnName("quantity")]
        public int quantity { get; set; }

        [ExcelColumnName("id_type_habitation")]
        public int idTypeHabitation { get; set; }

        [ExcelColumnName("amount")]
        public double amount { get; set; }

        [ExcelColumnName("treatment")]
        public bool treatment { get; set; }

        /// <summary>
        /// Unlike its neighbours, treatmentAt has an empty-string default, which is why it is bound
        /// without a ?? fallback.
        /// </summary>
        [ExcelColumnName("year_treatment")]
        public string treatmentAt { get; set; } = ""; 

        /// <summary>
        /// ref_painting_city fills refPaintingLyon, which is written back to ref_painting_city.
        /// ref_painting_htp fills refPaintingRenvoTia, which goes to ref_painting_renvotia.
        /// </summary>
        [ExcelColumnName("ref_painting_city")]
        public string refPaintingLyon { get; set; }

        [ExcelColumnName("ref_painting_htp")]
        public string refPaintingRenvoTia { get; set; }

        [ExcelColumnName("comment")]
        public string commentaire { get; set; }

        [ExcelColumnName("district")]
        public int district { get; set; }
        [ExcelColumnName("client_name")]
        public string clientName { get; set; }
        [ExcelColumnName("shop_name")]
        public string shopName { get; set; }

      
        /// <summary>
        /// The sheet's enabled column is copied as given and is written to the row's enabled
        /// column.
        /// </summary>
        [ExcelColumnName("enabled")]
        public bool enabled { get; set; }

        /// <summary>
        /// The photo header fills pathPhoto, which is written to the photo column.
        /// </summary>
        [ExcelColumnName("photo")]
        public string pathPhoto { get; set; }
        /// <summary>
        /// Inserts into Contrat_Minodex and returns the new id. created_at and updated_at both take
        /// the server time when the command is built.
        /// </summary>
        public NpgsqlCommand generateCommandInsert(NpgsqlConnection connection)
        {
            
            // Several string properties have no default, so an empty spreadsheet cell can leave
            // them null. As in ContractMap, such a text is written as an empty string.
            string sql = "INSERT INTO Contrat_Minodex (created_at, updated_at, numero_adress, address, address2_compl, longitude, latitude, social_reason, file_pdf, numero_contract, id_type_contract, quantity, id_type_habitation, amount, treatment, treatment_at, ref_painting_city, ref_painting_renvotia, commentaire, district, client_name, shop_name, enabled, photo) " +
                "VALUES (@created_at, @updated_at, @numero_adress, @address, @address2_compl, @longitude, @latitude, @social_reason, @file_pdf, @numero_contract, @id_type_contract, @quantity, @id_type_habitation, @amount, @treatment, @treatment_at, @ref_painting_city, @ref_painting_renvotia, @commentaire, @district, @client_name, @shop_name, @enabled, @photo) RETURNING id;";


            NpgsqlCommand cmd = new NpgsqlCommand(sql, connection);
            // created_at and updated_at come from two separate reads of the clock, so they can
            // differ by a few ticks.
            cmd.Parameters.AddWithValue("@created_at", DateTime.Now);
            cmd.Parameters.AddWithValue("@updated_at", DateTime.Now);
            cmd.Parameters.AddWithValue("@numero_adress", numeroAddress);
            cmd.Parameters.AddWithValue("@address", address);
            cmd.Parameters.AddWithValue("@address2_compl", address2);
            cmd.Parameters.AddWithValue("@longitude", lng);
            cmd.Parameters.AddWithValue("@latitude", lat);
            cmd.Parameters.AddWithValue("@social_reason", socialReason ?? "");
            cmd.Parameters.AddWithValue("@file_pdf", pathFilePdf ?? "");
            cmd.Parameters.AddWithValue("@numero_contract", numeroContrat);
            cmd.Parameters.AddWithValue("@id_type_contract", idTypeContrat);
            cmd.Parameters.AddWithValue("@quantity", quantity);
            cmd.Parameters.AddWithValue("@id_type_habitation", idTypeHabitation);
            cmd.Parameters.AddWithValue("@amount", amount);
            cmd.Parameters.AddWithValue("@treatment", treatment);
            cmd.Parameters.AddWithValue("@treatment_at", treatmentAt);
            cmd.Parameters.AddWithValue("@ref_painting_city", refPaintingLyon ?? "");           
            cmd.Parameters.AddWithValue("@ref_painting_renvotia", refPaintingRenvoTia ?? "");
            cmd.Parameters.AddWithValue("@commentaire", commentaire ?? "");           
            cmd.Parameters.AddWithValue("@district", district);            
            cmd.Parameters.AddWithValue("@client_name", clientName ?? "");
            cmd.Parameters.AddWithValue("@shop_name", shopName ?? "");
            cmd.Parameters.AddWithValue("@enabled", enabled);
            cmd.Parameters.AddWithValue("@photo", pathPhoto ?? "");

            return cmd;
        }

    }
}

/*
 * Maps one contract record between three forms: a PostgreSQL row, an Excel sheet row and the two
 * SQL commands that write it back. The reader constructor fills every property from a row by
 * column name, while ContractMap tells ExcelMapper which sheet column feeds each property and what
 * to use when a cell is empty or unparsable. Either way the resulting object can then produce an
 * INSERT or an UPDATE command on Contrat_Minodex. Both commands are only built and parameterised
 * here; the caller executes and disposes them on a connection it owns.
 */
using ExcelMapper;
using Npgsql;

namespace Frigg.Model
{
    /// <summary>
    /// Only id and the two timestamps are declared here; all other contract fields read or written
    /// below are inherited from AddContrat.
    /// </summary>
    public class Contrat : AddContrat
    {
        /// <summary>
        /// Used as the primary key: the INSERT writes it explicitly and the UPDATE matches rows on
        /// it.
        /// </summary>
        [ExcelColumnNameAttribute("id_contracts_lyon")]
        public int id { get; set; }
        
        [ExcelColumnNameAttribute("created_at")]
        public DateTime createdAt { get; set; }
        
        [ExcelColumnNameAttribute("updated_at")]
        public DateTime updatedAt { get; set; }

        /// <summary>
        /// Needed for ExcelMapper, which creates the object first and then fills its mapped
        /// properties.
        /// </summary>
        public Contrat()
        { }

        /// <summary>
        /// Reads columns by name, so column order in the query does not matter, but the reader must
        /// already be positioned on a row. Each value is cast directly, so a NULL column (DBNull)
        /// or a database type that differs from the property type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public Contrat(NpgsqlDataReader reader)
        {
            id = (int)reader["id"];
            createdAt = (DateTime)reader["created_at"];
            updatedAt = (DateTime)reader["updated_at"];
            // The database column is spelled numero_adress, and the INSERT and UPDATE use that
            // same spelling.
            numeroAddress = (string)reader["numero_adress"];
            address = (string)reader["address"];
            address2 = (string)reader["address2_compl"];
            socialReason = (string)reader["social_reason"];
            pathFilePdf = (string)reader["file_pdf"];
            numeroContrat = (int)reader["numero_contract"];
            idTypeContrat = (int)reader["id_type_contract"];
            quantity = (int)reader["quantity"];
            idTypeHabitation = (int)reader["id_type_habitation"];
            amount = (double)reader["amount"];
            treatment = (bool)reader["treatment"];
            // treatment_at is read as text, not as a date.
            treatmentAt = (string)reader["treatment_at"];
            refPaintingLyon = (string)reader["ref_painting_city"];
            refPaintingRenvoTia = (string)reader["ref_painting_renvotia"];
            district = (int)reader["district"];
            commentaire = (string)reader["commentaire"];
            clientName = (string)reader["client_name"];
            shopName = (string)reader["shop_name"];
            enabled = (bool)reader["enabled"];
            pathPhoto = (string)reader["photo"];
            // latitude and longitude are stored as doubles in lat and lng.
            lat = (double)reader["latitude"];
            lng = (double)reader["longitude"];
        }

        /// <summary>
        /// Builds but does not run the command. It binds all 25 columns, including id and both
        /// timestamps, so inserting an id that already exists is left to the table's own
        /// constraints.
        /// </summary>
        public NpgsqlCommand generateCommandInsert(NpgsqlConnection connection)
        {
            String query = "INSERT INTO Contrat_Minodex (id, created_at, updated_at, numero_adress, address, address2_compl, longitude, latitude, social_reason, file_pdf, numero_contract, id_type_contract, quantity, id_type_habitation, amount, treatment, treatment_at, ref_painting_city, ref_painting_renvotia, commentaire, district, client_name, shop_name, enabled, photo) VALUES (@id, @created_at, @updated_at, @numero_adress, @address, @address2_compl, @longitude, @latitude, @social_reason, @file_pdf, @numero_contract, @id_type_contract, @quantity, @id_type_habitation, @amount, @treatment, @treatment_at, @ref_painting_city, @ref_painting_renvotia, @commentaire, @district, @client_name, @shop_name, @enabled, @photo);";
            NpgsqlCommand cmd = new(query, connection);

            // AddWithValue infers each parameter's database type from the property's CLR type, for
            // example int, double, bool, DateTime or string.
            cmd.Parameters.AddWithValue("@id", id);
            cmd.Parameters.AddWithValue("@created_at", createdAt);
            cmd.Parameters.AddWithValue("@updated_at", updatedAt);
            cmd.Parameters.AddWithValue("@numero_adress", numeroAddress);
            cmd.Parameters.AddWithValue("@address", address);
            cmd.Parameters.AddWithValue("@address2_compl", address2);
            cmd.Parameters.AddWithValue("@longitude", lng);
            cmd.Parameters.AddWithValue("@latitude", lat);
            cmd.Parameters.AddWithValue("@social_reason", socialReason);
            cmd.Parameters.AddWithValue("@file_pdf", pathFilePdf);
            cmd.Parameters.AddWithValue("@numero_contract", numeroContrat);
            cmd.Parameters.AddWithValue("@id_type_contract", idTypeContrat);
            cmd.Parameters.AddWithValue("@quantity", quantity);
            cmd.Parameters.AddWithValue("@id_type_habitation", idTypeHabitation);
            cmd.Parameters.AddWithValue("@amount", amount);
            cmd.Parameters.AddWithValue("@treatment", treatment);
            cmd.Parameters.AddWithValue("@treatment_at", treatmentAt);
            cmd.Parameters.AddWithValue("@ref_painting_city", refPaintingLyon);
            cmd.Parameters.AddWithValue("@ref_painting_renvotia", refPaintingRenvoTia);
            cmd.Parameters.AddWithValue("@commentaire", commentaire);
            cmd.Parameters.AddWithValue("@district", district);
            cmd.Parameters.AddWithValue("@client_name", clientName);
            cmd.Parameters.AddWithValue("@shop_name", shopName);
            cmd.Parameters.AddWithValue("@enabled", enabled);
            cmd.Parameters.AddWithValue("@photo", pathPhoto);

            return cmd;
        }

        /// <summary>
        /// Rewrites every column except id and created_at for the row whose id equals this object's
        /// id; if no row has that id, the command changes nothing.
        /// </summary>
        public NpgsqlCommand generateCommandUpdate(NpgsqlConnection connection)
        {
            String query = "UPDATE Contrat_Minodex SET updated_at = @updated_at, numero_adress = @numero_adress, address = @address, address2_compl = @address2_compl, longitude = @longitude, latitude = @latitude, social_reason = @social_reason, file_pdf = @file_pdf, numero_contract = @numero_contract, id_type_contract = @id_type_contract, quantity = @quantity, id_type_habitation = @id_type_habitation, amount = @amount, treatment = @treatment, treatment_at = @treatment_at, ref_painting_city = @ref_painting_city, ref_painting_renvotia = @ref_painting_renvotia, commentaire = @commentaire, district = @district, client_name = @client_name, shop_name = @shop_name, enabled = @enabled, photo = @photo WHERE id = @id;";
            NpgsqlCommand cmd = new(query, connection);

            cmd.Parameters.AddWithValue("@id", id);
            // The stored updated_at comes from the local clock at the moment the command is built,
            // not from the updatedAt property, which this method leaves unchanged.
            cmd.Parameters.AddWithValue("@updated_at", DateTime.Now);
            cmd.Parameters.AddWithValue("@numero_adress", numeroAddress);
            cmd.Parameters.AddWithValue("@address", address);
            cmd.Parameters.AddWithValue("@address2_compl", address2);
            cmd.Parameters.AddWithValue("@longitude", lng);
            cmd.Parameters.AddWithValue("@latitude", lat);
            cmd.Parameters.AddWithValue("@social_reason", socialReason);
            cmd.Parameters.AddWithValue("@file_pdf", pathFilePdf);
            cmd.Parameters.AddWithValue("@numero_contract", numeroContrat);
            cmd.Parameters.AddWithValue("@id_type_contract", idTypeContrat);
            cmd.Parameters.AddWithValue("@quantity", quantity);
            cmd.Parameters.AddWithValue("@id_type_habitation", idTypeHabitation);
            cmd.Parameters.AddWithValue("@amount", amount);
            cmd.Parameters.AddWithValue("@treatment", treatment);
            cmd.Parameters.AddWithValue("@treatment_at", treatmentAt);
            cmd.Parameters.AddWithValue("@ref_painting_city", refPaintingLyon);
            cmd.Parameters.AddWithValue("@ref_painting_renvotia", refPaintingRenvoTia);
            cmd.Parameters.AddWithValue("@commentaire", commentaire);
            cmd.Parameters.AddWithValue("@district", district);
            cmd.Parameters.AddWithValue("@client_name", clientName);
            cmd.Parameters.AddWithValue("@shop_name", shopName);
            cmd.Parameters.AddWithValue("@enabled", enabled);
            cmd.Parameters.AddWithValue("@photo", pathPhoto);

            return cmd;
        }
    }

    /// <summary>
    /// Excel column names here do not always match the database columns: num_contract feeds
    /// numero_contract, num feeds numero_adress, map_file feeds file_pdf, year_treatment feeds
    /// treatment_at and ref_painting_htp feeds ref_painting_renvotia.
    /// </summary>
    public class ContractMap : ExcelClassMap<Contrat>
    {
        public ContractMap()
        {
            // id is the only mapping with no explicit column name or fallback.
            Map(contrat => contrat.id);
            // An empty or unparsable cell becomes 0 instead of failing the row; for example, a
            // quantity cell holding "abc" yields quantity 0. The other numeric and boolean
            // mappings below follow the same rule with 0, 0.0 or false.
            Map(contrat => contrat.quantity).WithColumnName("quantity").WithEmptyFallback(0).WithInvalidFallback(0);
            Map(contrat => contrat.treatment).WithColumnName("treatment").WithEmptyFallback(false).WithInvalidFallback(false);
            Map(contrat => contrat.district).WithColumnName("district").WithEmptyFallback(0).WithInvalidFallback(0);
            Map(contrat => contrat.numeroContrat).WithColumnName("num_contract").WithEmptyFallback(0).WithInvalidFallback(0);
            Map(contrat => contrat.enabled).WithColumnName("enabled").WithEmptyFallback(false).WithInvalidFallback(false);
            Map(contrat => contrat.amount).WithColumnName("amount").WithEmptyFallback(0.0).WithInvalidFallback(0.0);
            Map(contrat => contrat.idTypeHabitation).WithColumnName("id_type_habitation").WithEmptyFallback(0).WithInvalidFallback(0);
            Map(contrat => contrat.idTypeContrat).WithColumnName("id_type_contract").WithEmptyFallback(0).WithInvalidFallback(0);
            Map(contrat => contrat.lat).WithColumnName("lat").WithEmptyFallback(0.0).WithInvalidFallback(0.0);
            Map(contrat => contrat.lng).WithColumnName("lng").WithEmptyFallback(0.0).WithInvalidFallback(0.0);
            // The dates are parsed only with the yyyy-MM-dd HH:mm:ss pattern and, unlike the other
            // columns, have no empty or invalid fallback.
            Map(contrat => contrat.createdAt).WithColumnName("created_at").WithDateFormats("yyyy-MM-dd HH:mm:ss");
            Map(contrat => contrat.updatedAt).WithColumnName("updated_at").WithDateFormats("yyyy-MM-dd HH:mm:ss");
            // Text columns fall back to an empty string, so the row constructor's string fields
            // are never left null by an empty or invalid Excel cell.
            Map(contrat => contrat.numeroAddress).WithColumnName("num").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.address).WithColumnName("address").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.address2).WithColumnName("address2").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.socialReason).WithColumnName("social_reason").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.pathFilePdf).WithColumnName("map_file").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.treatmentAt).WithColumnName("year_treatment").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.refPaintingLyon).WithColumnName("ref_painting_city").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.refPaintingRenvoTia).WithColumnName("ref_painting_htp").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.commentaire).WithColumnName("comment").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.clientName).WithColumnName("client_name").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.shopName).WithColumnName("shop_name").WithEmptyFallback("").WithInvalidFallback("");
            Map(contrat => contrat.pathPhoto).WithColumnName("photo").WithEmptyFallback("").WithInvalidFallback("");
        }
    }
}

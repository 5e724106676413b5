/*
 * Lets insertNewChantier obtain an insert command built on its open connection.
 */
using Npgsql;

namespace Frigg.Model.Interface;

public interface IInsertChantier
{
    NpgsqlCommand generateCommandInsert(NpgsqlConnection connection, int idStatut);
}

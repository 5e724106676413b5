/*
 * Accepts multipart uploads and records where they were stored: a detection picture for a
 * chantier, and a PDF and/or photo for a contract. Each action resolves the Authorization header
 * with Routine.checkAuthorization and hands each non-empty file to FileCommunication.saveFile. It
 * then stores the returned file name through BDDCommunication for pictures, or through direct
 * Npgsql updates of Contrat_minodex for contract files. A null user gets 401, and an exception of
 * any type becomes a 400 with no body.
 */
using Frigg.Communication;
using Frigg.Configuration;
using Frigg.Model;
using Frigg.Model.Enum;
using Microsoft.AspNetCore.Mvc;
using Npgsql;

namespace Frigg.Controllers
{
    [ApiController]
    [Route("api/file")]
    public class FileController : Controller
    {
        /// <summary>
        /// Any recognised user may upload; there is no role check. A missing or zero-length file is
        /// not an error, and the request answers 200 with nothing saved. The file is saved first,
        /// then the photo type named detection is looked up, then the photo row is inserted, so a
        /// failing database call happens after saveFile has already run.
        /// </summary>
        [HttpPost("addChantierPicture")]
        [Consumes("multipart/form-data")]
        public IActionResult sendChantierPictureDetection([FromForm] int idChantier, IFormFile? file)
        {
            try
            {
                var authorization = this.HttpContext.Request.Headers["Authorization"];

                User user = Routine.checkAuthorization(authorization);

                if(user != null && file != null && file.Length > 0)
                {
                    string fileName = FileCommunication.saveFile(file, idChantier, false);

                    int idTypePhoto = BDDCommunication.getTypePhotoByName("detection");

                    BDDCommunication.insertPhoto(idChantier, fileName, idTypePhoto);
                }
                else if( user == null)
                {
                    return Unauthorized("L'utilisateur n'est pas reconnu, veuillez saisir vos identifiants.");
                }

                return Ok();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Either file may be absent. Each present, non-empty file is passed to saveFile with true,
        /// and its name is written to file_pdf or photo of contract idContrat, PDF first, each on
        /// its own connection. Any other role falls through to 200 with nothing stored. If the
        /// photo step fails, the PDF update is already committed and the response is 400.
        /// </summary>
        [HttpPost("addFilesContrat")]
        [Consumes("multipart/form-data")]
        public IActionResult sendContratDocument([FromForm] int idContrat, IFormFile? filePdf, IFormFile? filePhoto)
        {
            try
            {
                var authorization = this.HttpContext.Request.Headers["Authorization"];

                User user = Routine.checkAuthorization(authorization);

                // Read before the user check, so it runs even for requests that end in 401.
                string connectionString = Configuration.Configuration.getDataConnection();

                if(user != null)
                {
                    if (user.role == RoleUser.CLIENT || user.role == RoleUser.ADMINISTRATEUR)
                    {
                        if(filePdf != null && filePdf.Length > 0)
                        {
                            string fileName = FileCommunication.saveFile(filePdf, idContrat, true);
                            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                            {
                                connection.Open();

                                string sql = "UPDATE Contrat_minodex Set file_pdf = @pdf WHERE id = @id;";

                                var command = new NpgsqlCommand(sql, connection);
                                command.Parameters.AddWithValue("@pdf", fileName);
                                command.Parameters.AddWithValue("@id", idContrat);

                                command.ExecuteNonQuery();
                                command.Dispose();
                                connection.Close();
                            }
                        }
                        if (filePhoto != null && filePhoto.Length > 0)
                        {
                            string fileName = FileCommunication.saveFile(filePhoto, idContrat, true);
                            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                            {
                                connection.Open();

                                string sql = "UPDATE Contrat_minodex Set photo = @photo WHERE id = @id;";

                                var command = new NpgsqlCommand(sql, connection);
                                command.Parameters.AddWithValue("@photo", fileName);
                                command.Parameters.AddWithValue("@id", idContrat);

                                command.ExecuteNonQuery();
                                command.Dispose();
                                connection.Close();
                            }
                        }
                    }
                }
                else if( user == null)
                {
                    return Unauthorized("L'utilisateur n'est pas reconnu, veuillez saisir vos identifiants.");
                }

                return Ok();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }

    }
}

/*
 * Uploads multipart forms to the file endpoints and checks both the files saved under api.Files
 * and the paths stored in the database. Form builds the body from an id field plus any number of
 * files. Each file's content is the text content of followed by its name, so the read-back shows
 * which file landed where.
 */
using System.Net;
using System.Text;
using Xunit;

namespace Frigg.Tests;

[Collection("api")]
public class FileTests(Api api)
{
    static MultipartFormDataContent Form(string idName, int id, params string[] files)
    {
        var form = new MultipartFormDataContent { { new StringContent(id.ToString()), idName } };
        foreach (string file in files)
        {
            // Entries are written field:name, so filePdf:plan.pdf sends a part named filePdf with
            // file name plan.pdf; an entry with no colon throws on index 1.
            string[] fieldAndName = file.Split(':');
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("content of " + fieldAndName[1])), fieldAndName[0], fieldAndName[1]);
        }
        return form;
    }

    [Fact]
    public async Task AddChantierPictureSavesTheFileAndAddsADetectionPhoto()
    {
        int chantier = api.NewId("chantier");
        var answer = await api.As(2).PostAsync("api/file/addChantierPicture", Form("idChantier", chantier, "file:front.jpg"));

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        // The picture must sit under photos, then the worksite id, then its own file name. Its
        // Photo row must store that full path with type detection.
        string path = Path.Combine(api.Files, "photos", chantier.ToString(), "front.jpg");
        Assert.Equal("content of front.jpg", File.ReadAllText(path));
        Assert.Equal([path + "|detection"], api.Sql("SELECT path_file || '|' || TypePhoto.name FROM Photo INNER JOIN TypePhoto ON Photo.type = TypePhoto.id WHERE id_chantier = @p0;", chantier));
    }

    [Fact]
    public async Task AddFilesContratSavesEachFileAndStoresItsPath()
    {
        var admin = api.As(1);
        int contract = await ContractTests.Add(admin);
        var answer = await admin.PostAsync("api/file/addFilesContrat", Form("idContrat", contract, "filePdf:plan.pdf", "filePhoto:shop.jpg"));

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        string folder = Path.Combine(api.Files, "contrats", contract.ToString());
        Assert.Equal("content of plan.pdf", File.ReadAllText(Path.Combine(folder, "plan.pdf")));
        Assert.Equal("content of shop.jpg", File.ReadAllText(Path.Combine(folder, "shop.jpg")));
        // Both paths sit in one contract row: the pdf in file_pdf and the photo in photo,
        // following their form field names.
        Assert.Equal([Path.Combine(folder, "plan.pdf") + "|" + Path.Combine(folder, "shop.jpg")],
            api.Sql("SELECT file_pdf || '|' || photo FROM Contrat_Minodex WHERE id = @p0;", contract));
    }

    [Fact]
    public async Task AnUploadWithNoFileStoresNothingAndAnUnknownTokenIsRefused()
    {
        int chantier = api.NewId("chantier");
        var noFile = await api.As(2).PostAsync("api/file/addChantierPicture", Form("idChantier", chantier));
        Assert.Equal(HttpStatusCode.OK, noFile.StatusCode);
        Assert.Empty(api.Sql("SELECT id FROM Photo WHERE id_chantier = @p0;", chantier));
        // With no file part the call still succeeds, but it makes neither a Photo row nor the
        // worksite folder.
        Assert.False(Directory.Exists(Path.Combine(api.Files, "photos", chantier.ToString())));

        var refused = await api.Unknown().PostAsync("api/file/addChantierPicture", Form("idChantier", chantier, "file:front.jpg"));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        Assert.Empty(api.Sql("SELECT id FROM Photo WHERE id_chantier = @p0;", chantier));
    }
}

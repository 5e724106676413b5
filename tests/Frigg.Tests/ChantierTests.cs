/*
 * Drives the endpoints under api/chantier: ordinary worksites through addChantier and
 * updateChantier, detections through addDetection, and the four read endpoints. Worksite and
 * Detection build the anonymous JSON bodies, and RuleTests reuses Worksite. AddChantier recovers a
 * new id by looking up its name with SQL, while the addDetection reply is read directly as the new
 * id. Most checks read the database back: the number each statut string is stored as, the link
 * tables for prestations and supports, and the client's own detection table.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Frigg.Tests;

[Collection("api")]
public class ChantierTests(Api api)
{
    /// <summary>
    /// The defaults give statut realiser, comment note and surface 12.5, which the read tests
    /// assert. Passing an id and another statut turns the same body into an update body.
    /// </summary>
    public static object Worksite(string name, int client, int operateur, int[] prestations, int[] supports, string statut = "realiser", int id = 0, string? commentaire = "note") => new
    {
        id, name, numeroAddress = "2", address = "rue B", address2 = "bis", lat = 45.1, lng = 4.2, quartier = "Q", codeZip = "69001",
        city = "Lyon", idClient = client, idOperateur = operateur, createdBy = 1, commentaire, detection = false, statut,
        surface = 12.5, supports, prestations, photos = Array.Empty<object>(), tags = new Dictionary<string, string>(),
    };

    /// <summary>
    /// A detection body has no id, operator, surface, supports or prestations, and always sends
    /// statut demander. tags maps column names to values that the tests expect in the client's own
    /// table.
    /// </summary>
    public static object Detection(string name, int client, Dictionary<string, string> tags, string? commentaire = "seen") => new
    {
        name, numeroAddress = "5", address = "rue D", address2 = "", lat = 45.2, lng = 4.3, quartier = "Q", codeZip = "69002",
        city = "Lyon", idClient = client, createdBy = 1, commentaire, detection = true, statut = "demander",
        photos = Array.Empty<int>(), tags,
    };

    async Task<int> AddChantier(HttpClient http, string name, int client, int operateur)
    {
        var answer = await http.PostAsJsonAsync("api/chantier/addChantier", Worksite(name, client, operateur, [], []));
        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        // Single fails if the name matches no row or more than one, so every name passed in must
        // be new.
        return (int)api.Sql("SELECT id FROM Chantier WHERE name = @p0;", name).Single();
    }

    /// <summary>
    /// Two worksites added through addChantier for one client and one operator, and a detection
    /// added through addDetection for that client.
    /// </summary>
    async Task<(int client, int operateur, int[] ids, string[] names)> ThreeWorksites(HttpClient admin)
    {
        // Only the client is created as a row; the operator is just the number from NewId, sent as
        // idOperateur.
        int client = api.AddClient(), operateur = api.NewId("utilisateur");
        string[] names = [Api.Unique("first"), Api.Unique("second"), Api.Unique("detection")];
        int first = await AddChantier(admin, names[0], client, operateur), second = await AddChantier(admin, names[1], client, operateur);
        var detection = await admin.PostAsJsonAsync("api/chantier/addDetection", Detection(names[2], client, []));
        // ids holds the two worksites first and the detection last, matching names. The read tests
        // rely on that order, for example ids[..2] being the operator's worksites.
        return (client, operateur, [first, second, await detection.Content.ReadFromJsonAsync<int>()], names);
    }

    [Fact]
    public async Task AddChantierStoresTheWorksiteWithItsStatusAndLinks()
    {
        string name = Api.Unique("site");
        // The operator 7, prestations 11 and 12, and supports 21 and 22 are plain numbers in the
        // body. No rows are created for them, and the test only checks that they come back from
        // the link tables.
        var answer = await api.As(2).PostAsJsonAsync("api/chantier/addChantier", Worksite(name, api.AddClient(), 7, [11, 12], [21, 22]));

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        // Posting statut realiser must store 4, and surface lands in surface_treat; Single fails
        // unless exactly one row matches all three conditions.
        int id = (int)api.Sql("SELECT id FROM Chantier WHERE name = @p0 AND statut = 4 AND surface_treat = 12.5;", name).Single();
        Assert.Equal([11, 12], api.Sql("SELECT id_prestation FROM Chantier_Prestation WHERE id_chantier = @p0 ORDER BY 1;", id));
        Assert.Equal([21, 22], api.Sql("SELECT id_nature_surface FROM Chantier_Naturesurface WHERE id_chantier = @p0 ORDER BY 1;", id));
    }

    [Fact]
    public async Task AddDetectionStoresTheWorksiteAndItsTagsInTheClientsTable()
    {
        string table = Api.Unique("detection");
        // Each run creates its own table with columns named after the tags. The detection of the
        // client made with that table name is the one whose row must land there.
        api.Sql($"CREATE TABLE {table} (id INTEGER, colour TEXT, size TEXT);");
        int client = api.AddClient(table);

        var answer = await api.As(3, client).PostAsJsonAsync("api/chantier/addDetection", Detection(Api.Unique("d"), client, new() { ["colour"] = "red", ["size"] = "big" }));
        int id = await answer.Content.ReadFromJsonAsync<int>();

        Assert.Equal([client], api.Sql("SELECT id_client FROM Chantier WHERE id = @p0 AND statut = 1;", id));
        // The row carries the new worksite id in its id column, so for worksite 57 the single row
        // reads 57|red|big.
        Assert.Equal([id + "|red|big"], api.Sql($"SELECT id || '|' || colour || '|' || size FROM {table};"));
    }

    [Fact]
    public async Task AddDetectionStoresTheWorksiteAloneForAnUnsafeTagOrAClientWithNoTable()
    {
        string table = Api.Unique("detection");
        api.Sql($"CREATE TABLE {table} (id INTEGER, colour TEXT);");
        var admin = api.As(1);

        // One loop covers two cases: a key holding SQL text for a client that has a table, and a
        // plain key for a client made with no table. Either way, the worksite itself must still be
        // stored for its client.
        foreach (var (client, tag) in new[] { (api.AddClient(table), "colour) VALUES (0, 'x'); --"), (api.AddClient(), "colour") })
        {
            var answer = await admin.PostAsJsonAsync("api/chantier/addDetection", Detection(Api.Unique("d"), client, new() { [tag] = "red" }));
            Assert.Equal([client], api.Sql("SELECT id_client FROM Chantier WHERE id = @p0;", await answer.Content.ReadFromJsonAsync<int>()));
        }
        // The table stays empty after both posts, so the key holding SQL text wrote nothing into
        // it.
        Assert.Empty(api.Sql($"SELECT id FROM {table};"));
    }

    [Fact]
    public async Task AddDetectionStoresAnEmptyTagAsNullAndABracketedKeyInItsColumn()
    {
        string table = Api.Unique("detection");
        api.Sql($"CREATE TABLE {table} (id INTEGER, colour TEXT, size TEXT);");
        int client = api.AddClient(table);

        // The bracketed key must fill the colour column, and the empty size must become NULL. The
        // NULL is wrapped in COALESCE because a NULL operand would make the whole concatenation
        // NULL.
        var answer = await api.As(1).PostAsJsonAsync("api/chantier/addDetection", Detection(Api.Unique("d"), client, new() { ["[colour]"] = "red", ["size"] = "" }));
        int id = await answer.Content.ReadFromJsonAsync<int>();

        Assert.Equal([id + "|red|null"], api.Sql($"SELECT id || '|' || colour || '|' || COALESCE(size, 'null') FROM {table};"));
    }

    [Fact]
    public async Task AWorksiteAddedOrUpdatedAndADetectionWithoutACommentAreStored()
    {
        var admin = api.As(1);
        int client = api.AddClient();
        string name = Api.Unique("site");
        // All three calls send commentaire as JSON null, and each must store SQL NULL.
        await admin.PostAsJsonAsync("api/chantier/addChantier", Worksite(name, client, 7, [], [], commentaire: null));
        int id = (int)api.Sql("SELECT id FROM Chantier WHERE name = @p0 AND commentaire IS NULL;", name).Single();

        // The same body with the id set and statut valider is an update; the operator moves from 7
        // to 8 and valider is read back as 5.
        await admin.PostAsJsonAsync("api/chantier/updateChantier", Worksite(name, client, 8, [], [], "valider", id, commentaire: null));
        Assert.Equal([5], api.Sql("SELECT statut FROM Chantier WHERE id = @p0 AND commentaire IS NULL;", id));

        var detection = await admin.PostAsJsonAsync("api/chantier/addDetection", Detection(Api.Unique("d"), client, [], commentaire: null));
        // Comparing with DBNull.Value checks that the column is NULL and not an empty string.
        Assert.Equal([DBNull.Value], api.Sql("SELECT commentaire FROM Chantier WHERE id = @p0;", await detection.Content.ReadFromJsonAsync<int>()));
    }

    [Fact]
    public async Task UpdateChantierRewritesTheWorksiteAndAddsLinks()
    {
        var admin = api.As(1);
        int client = api.AddClient(), id = await AddChantier(admin, Api.Unique("site"), client, 7);
        string name = Api.Unique("renamed");

        // The worksite was added with no links, so after the update the link tables must hold
        // exactly 13 and 14 and 23 and 24.
        var answer = await admin.PostAsJsonAsync("api/chantier/updateChantier", Worksite(name, client, 8, [13, 14], [23, 24], "valider", id));

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal([name + "|5|8"], api.Sql("SELECT name || '|' || statut || '|' || id_operateur FROM Chantier WHERE id = @p0;", id));
        Assert.Equal([13, 14], api.Sql("SELECT id_prestation FROM Chantier_Prestation WHERE id_chantier = @p0 ORDER BY 1;", id));
        Assert.Equal([23, 24], api.Sql("SELECT id_nature_surface FROM Chantier_Naturesurface WHERE id_chantier = @p0 ORDER BY 1;", id));
    }

    [Fact]
    public async Task GetChantierByIdGivesEachWorksiteAsSent()
    {
        var admin = api.As(1);
        var (client, operateur, ids, names) = await ThreeWorksites(admin);

        for (int i = 0; i < 3; i++)
        {
            var chantier = await admin.GetFromJsonAsync<JsonElement>($"api/chantier/getChantierById?id={ids[i]}");
            Assert.Equal(names[i], chantier.GetProperty("name").GetString());
            Assert.Equal(client, chantier.GetProperty("idClient").GetInt32());
            // The detection at index 2 comes back with operator 0, statut demander, surface 0 and
            // its own comment seen, since its body sent no operator or surface.
            Assert.Equal(i < 2 ? operateur : 0, chantier.GetProperty("idOperateur").GetInt32());
            Assert.Equal(i < 2 ? "realiser" : "demander", chantier.GetProperty("statut").GetString());
            Assert.Equal(i < 2 ? 12.5 : 0, chantier.GetProperty("surface").GetDouble());
            Assert.Equal(i < 2 ? "note" : "seen", chantier.GetProperty("commentaire").GetString());
        }
    }

    [Fact]
    public async Task GetChantierByClientGivesTheClientsWorksites()
    {
        var (client, _, ids, _) = await ThreeWorksites(api.As(1));

        // The answer is sorted before comparing, which assumes the ids, given in creation order,
        // are ascending. The detection is included because it belongs to the same client.
        Assert.Equal(ids, Api.Ids(await api.As(3, client).GetFromJsonAsync<JsonElement>($"api/chantier/getChantierByClient?id={client}")).Order());
    }

    [Fact]
    public async Task GetChantierByUtilisateurGivesTheOperatorsWorksites()
    {
        var (_, operateur, ids, _) = await ThreeWorksites(api.As(1));

        // Only the first two worksites carry the operator id, so the detection is left out.
        Assert.Equal(ids[..2], Api.Ids(await api.As(2).GetFromJsonAsync<JsonElement>($"api/chantier/getChantierByUtilisateur?id={operateur}")).Order());
    }

    [Fact]
    public async Task GetChantierAllHoldsEveryWorksite()
    {
        var (_, _, ids, _) = await ThreeWorksites(api.As(1));

        // Other tests share the database, so the answer only has to contain these three ids;
        // Subset takes the answer's set as the superset.
        Assert.Subset(Api.Ids(await api.As(2).GetFromJsonAsync<JsonElement>("api/chantier/getChantierAll")).ToHashSet(), ids.ToHashSet());
    }
}

/*
 * Exercises the contract endpoints, whose rows live in Contrat_Minodex. Contract builds the
 * request body with fixed values that the read-back checks expect, and Add posts it and reads the
 * new id from the reply. FileTests also uses Add to get a contract to attach files to. Removal and
 * modifyTreatment are GET calls with the id in the query string.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Frigg.Tests;

[Collection("api")]
public class ContractTests(Api api)
{
    /// <summary>
    /// id 0 is sent when adding, while modify passes the real id with a new shopName and amount.
    /// treatmentAt goes out as the text 2025 and is read back unchanged.
    /// </summary>
    public static object Contract(int id = 0, string shop = "shop", double amount = 1234.5) => new
    {
        id, numeroAddress = "3", address = "rue C", address2 = "b", lat = 45.1, lng = 4.1, socialReason = "SR", pathFilePdf = "",
        numeroContrat = 42, idTypeContrat = 1, quantity = 2, idTypeHabitation = 1, amount, treatment = false, treatmentAt = "2025",
        refPaintingLyon = "r1", refPaintingRenvoTia = "r2", commentaire = "c", district = 3, clientName = "cn", shopName = shop,
        enabled = true, pathPhoto = "",
    };

    public static async Task<int> Add(HttpClient http) =>
        await (await http.PostAsJsonAsync("api/contract/add", Contract())).Content.ReadFromJsonAsync<int>();

    [Fact]
    public async Task AddStoresTheContractAndGivesItsId()
    {
        int id = await Add(api.As(1));

        // amount 1234.5 comes back as the same text after concatenation, and the new row must be
        // enabled.
        Assert.Equal(["shop|1234.5|2025"], api.Sql("SELECT shop_name || '|' || amount || '|' || treatment_at FROM Contrat_Minodex WHERE id = @p0 AND enabled;", id));
    }

    [Fact]
    public async Task ModifyRewritesTheContract()
    {
        var admin = api.As(1);
        int id = await Add(admin);
        var answer = await admin.PostAsJsonAsync("api/contract/modify", Contract(id, "renamed", 99.5));

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal(["renamed|99.5"], api.Sql("SELECT shop_name || '|' || amount FROM Contrat_Minodex WHERE id = @p0;", id));
    }

    [Fact]
    public async Task ModifyTreatmentMarksItTreatedWithTheTime()
    {
        var admin = api.As(1);
        int id = await Add(admin);
        var answer = await admin.GetAsync($"api/contract/modifyTreatment?id={id}");

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        var row = api.Sql("SELECT treatment || '|' || treatment_at FROM Contrat_Minodex WHERE id = @p0;", id).Single();
        // Only the start is checked: treatment becomes true and treatment_at must begin with the
        // current year.
        Assert.StartsWith("true|" + DateTime.Now.Year, (string)row);
    }

    [Fact]
    public async Task GetListGivesTheEnabledContracts()
    {
        var admin = api.As(1);
        int enabled = await Add(admin), disabled = await Add(admin);
        // The second contract is disabled straight in the database, so only the list endpoint
        // decides whether it shows.
        api.Sql("UPDATE Contrat_Minodex SET enabled = FALSE WHERE id = @p0;", disabled);

        var ids = Api.Ids(await admin.GetFromJsonAsync<JsonElement>("api/contract/getList"));

        Assert.Contains(enabled, ids);
        Assert.DoesNotContain(disabled, ids);
    }

    [Fact]
    public async Task GetGivesTheContract()
    {
        var admin = api.As(1);
        int id = await Add(admin);
        var contract = await admin.GetFromJsonAsync<JsonElement>($"api/contract/get?id={id}");

        Assert.Equal(1234.5, contract.GetProperty("amount").GetDouble());
        Assert.Equal("2025", contract.GetProperty("treatmentAt").GetString());
    }

    [Fact]
    public async Task RemoveDisablesTheContract()
    {
        var admin = api.As(1);
        int id = await Add(admin);
        var answer = await admin.GetAsync($"api/contract/remove?id={id}");

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal([false], api.Sql("SELECT enabled FROM Contrat_Minodex WHERE id = @p0;", id));
    }
}

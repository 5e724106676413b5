/*
 * Each theory runs once per catalogue, pairing the URL segment with the table its rows live in.
 * This lets the same checks cover the support and prestation endpoints; only removal is tested for
 * supports alone. Rows are set up and read back with SQL through the shared api fixture, so each
 * endpoint is judged by the rows it leaves or the ids it lists.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Frigg.Tests;

/// <summary>
/// Supports and prestations: lists of names that an administrator adds and disables.
/// </summary>
[Collection("api")]
public class CatalogueTests(Api api)
{
    [Theory]
    [InlineData("support", "Support")]
    [InlineData("prestation", "Prestation")]
    public async Task AddStoresEachNameEnabled(string route, string table)
    {
        string[] names = [Api.Unique("first"), Api.Unique("second")];
        var answer = await api.As(1).PostAsJsonAsync($"api/{route}/add", names);

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        // The names go in as one array parameter matched with ANY. ORDER BY id checks that they
        // were inserted in the order sent, each one enabled.
        Assert.Equal(names, api.Sql($"SELECT name FROM {table} WHERE name = ANY(@p0) AND enabled ORDER BY id;", (object)names));
    }

    [Theory]
    [InlineData("support", "Support")]
    [InlineData("prestation", "Prestation")]
    public async Task GetListGivesTheEnabledOnes(string route, string table)
    {
        // Both rows are written directly, the second with enabled false, so only the list endpoint
        // decides which of them appear.
        int enabled = api.AddNamed(table), disabled = api.AddNamed(table, false);
        var ids = Api.Ids(await api.As(2).GetFromJsonAsync<JsonElement>($"api/{route}/getList"));

        Assert.Contains(enabled, ids);
        Assert.DoesNotContain(disabled, ids);
    }

    [Theory]
    [InlineData("support", "Support")]
    [InlineData("prestation", "Prestation")]
    public async Task GetGivesTheOneOfThatId(string route, string table)
    {
        int id = api.AddNamed(table);
        var found = await api.As(2).GetFromJsonAsync<JsonElement>($"api/{route}/get?id={id}");

        // The expected name is read back from the same row rather than rebuilt, so the check holds
        // whatever name that row holds.
        Assert.Equal(api.Sql($"SELECT name FROM {table} WHERE id = @p0;", id)[0], found.GetProperty("name").GetString());
    }

    [Fact]
    public async Task SupportRemoveDisablesEachId()
    {
        int[] ids = [api.AddNamed("Support"), api.AddNamed("Support")];
        var answer = await api.As(1).PostAsJsonAsync("api/support/remove", ids);

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal([false, false], api.Sql("SELECT enabled FROM Support WHERE id = ANY(@p0);", ids));
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Nested JSON objects come back as objects, so every assertion goes through ClientApi.Map to
    /// read them as dictionaries.
    /// </summary>
    static Dictionary<string, object> Map(object o) { return ClientApi.Map(o); }
    /// <summary>
    /// Builds a dictionary from alternating key and value arguments. Keys must be strings, a
    /// repeated key keeps its last value, and an odd count throws on the last key.
    /// </summary>
    static Dictionary<string, object> Args(params object[] pairs) { var d = new Dictionary<string, object>(); for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = pairs[i + 1]; return d; }

    [Fact]
    public void ProtectedStateIsReadBackAndAnUnreadableOneStopsTheStart()
    {
        using (var api = Shared.Client())
        {
            // Save writes the licence and theme to the shared state folder. The finally below
            // resets both, because every later test builds its client from that same folder.
            api.License = "ABC-123"; api.DarkMode = true; api.Save();
            try
            {
                using (var reopened = Shared.Client())
                {
                    Assert.Equal(api.Device, reopened.Device); Assert.Equal("ABC-123", reopened.License); Assert.True(reopened.DarkMode);
                    // The identity's "n" must survive a reopen, so it comes from saved state and
                    // is not made anew by each instance.
                    Assert.Equal(api.Identity()["n"], reopened.Identity()["n"]);
                }
            }
            finally { api.License = ""; api.DarkMode = false; api.Save(); }
        }
        // Three bytes in installation.bin in a folder of its own cannot be decrypted, so building
        // a client there must throw.
        var broken = Path.Combine(Shared.State, "broken"); Directory.CreateDirectory(broken);
        File.WriteAllBytes(Path.Combine(broken, "installation.bin"), new byte[] { 1, 2, 3 });
        // The client reads its state folder from this variable when it is built. The finally
        // points it back at the shared folder for the tests that follow.
        Environment.SetEnvironmentVariable("MISAREN_CLIENT_STATE", broken);
        try { Assert.Contains("ne peut pas être déchiffrée", Assert.Throws<Exception>(() => Shared.Client()).Message); }
        finally { Environment.SetEnvironmentVariable("MISAREN_CLIENT_STATE", Shared.State); }
    }

    [Fact]
    public async Task ActivationIsRefusedAndADroppedSessionActivatesOnce()
    {
        using (var api = Shared.Client())
        {
            // A refused key, even one with spaces around it, must leave neither a token nor a
            // licence stored.
            var refused = await Assert.ThrowsAsync<Exception>(() => api.Activate(" KEY-1 "));
            Assert.StartsWith("Licence refusée", refused.Message);
            Assert.Equal("", api.Token); Assert.Equal("", api.License);
            // A token the stand-in does not hold: Rpc renews the session once and the refusal reaches the caller.
            api.Token = "dropped"; api.License = "KEY-1";
            Assert.StartsWith("Licence refusée", (await Assert.ThrowsAsync<Exception>(() => api.Rpc("catalog"))).Message);
            api.Token = ""; api.License = "";
            // With no token and no licence there is nothing to renew the session with, so the call
            // fails with the missing-key message.
            Assert.Equal("Clé de licence manquante.", (await Assert.ThrowsAsync<Exception>(() => api.Rpc("catalog"))).Message);
        }
    }

    [Fact]
    public async Task OffersOrderAndPayment()
    {
        using (var api = Shared.Client())
        {
            var plans = await api.Plans();
            Assert.Contains(ClientApi.Array(plans["plans"]).Select(Map), p => ClientApi.Str(p, "id") == "pro");
            var request = api.Identity(); request["plan"] = "pro";
            var order = Map(await api.Request("/client-api/v1/order", request, false));
            Assert.StartsWith("129.", ClientApi.Str(order, "amount")); Assert.NotEqual("", ClientApi.Str(order, "address"));
            var check = api.Identity(); check["id"] = order["id"];
            Assert.Equal("pending", ClientApi.Str(Map(await api.Request("/client-api/v1/order-status", check, false)), "state"));
            // MarkPaid settles the order on the stub and returns the licence it issued. The next
            // status check must report that same licence.
            string license = Shared.Stub.MarkPaid(ClientApi.Str(order, "id"));
            var paid = Map(await api.Request("/client-api/v1/order-status", check, false));
            Assert.Equal("paid", ClientApi.Str(paid, "state")); Assert.Equal(license, ClientApi.Str(paid, "license"));
            request["plan"] = "none";
            Assert.Equal("Offre inconnue.", (await Assert.ThrowsAsync<Exception>(() => api.Request("/client-api/v1/order", request, false))).Message);
        }
    }

    /// <summary>
    /// Asks for the job list every 200 ms, up to 100 times (about 20 s), until this job reports
    /// completed, and throws TimeoutException with the id after that. First throws at once if the
    /// id is not in the list.
    /// </summary>
    static async Task<Dictionary<string, object>> Finish(ClientApi api, string id)
    {
        for (int i = 0; i < 100; i++)
        {
            var job = ClientApi.Array(await api.Rpc("jobs")).Select(Map).First(j => ClientApi.Str(j, "id") == id);
            if (ClientApi.Str(job, "status") == "completed") return job;
            await Task.Delay(200);
        }
        throw new TimeoutException(id);
    }

    [Fact]
    public async Task CriteriaNarrowAndAJobCollectsOnlyTheMatchingRows()
    {
        using (var api = Shared.Licensed())
        {
            var catalog = ClientApi.Array(await api.Rpc("catalog")).Select(Map).ToList();
            Assert.Contains(catalog, p => ClientApi.Str(p, "id") == "LUXEMBOURG_B2C"); Assert.Contains(catalog, p => ClientApi.Str(p, "country") == "France");
            // Only FILTER steps are criteria. For FRANCE_B2C they come in the order commune, then
            // region.
            var steps = ClientApi.Array(Map(await api.Rpc("schema", Args("profile", "FRANCE_B2C")))["steps"]).Select(Map).Where(s => ClientApi.Str(s, "kind") == "FILTER").ToList();
            Assert.Equal(new[] { "commune", "region" }, steps.Select(s => ClientApi.Str(s, "id")));
            var selections = new Dictionary<string, object>();
            // The closure holds the selections dictionary itself, so entries added to it later
            // change what every later call sends.
            Func<string, int, Task<Dictionary<string, object>>> options = async (step, offset) => Map(await api.Rpc("options", Args("profile", "FRANCE_B2C", "config", "quick_by_list_optimized", "step", step, "selections", selections, "offset", offset, "limit", 500)));
            // With pages of 500, the first page reports more rows and the second reports none
            // left. The commune list therefore has 501 to 1000 rows.
            var first = await options("commune", 0); var second = await options("commune", 500);
            Assert.True((bool)first["has_more"]); Assert.False((bool)second["has_more"]);
            Assert.Equal(500, ClientApi.Array(first["rows"]).Length);
            var communes = ClientApi.Array(first["rows"]).Concat(ClientApi.Array(second["rows"])).Select(ClientApi.Array).ToList();
            // Communes are unique across both pages, so paging neither repeats nor skips a row.
            Assert.Equal(communes.Count, communes.Select(r => r[0]).Distinct().Count());
            var allRegions = ClientApi.Array((await options("region", 0))["rows"]).Length;
            // A selection sends the column names and the chosen rows exactly as options returned
            // them.
            selections["commune"] = Args("columns", new object[] { "commune", "code_postal" }, "rows", new[] { communes[0], communes[1] });
            var regions = ClientApi.Array((await options("region", 0))["rows"]).Select(ClientApi.Array).ToList();
            // Two communes give one or two regions, and always fewer than the unfiltered list.
            Assert.InRange(regions.Count, 1, Math.Min(2, allRegions - 1));
            // Options are narrowed by earlier steps only: the commune list ignores its own selection.
            Assert.Equal(500, ClientApi.Array((await options("commune", 0))["rows"]).Length);
            selections["region"] = Args("columns", new object[] { "region" }, "rows", regions.ToArray());
            // Without full_source, an empty selection is refused before any job starts.
            Assert.Equal("Choisissez au moins une valeur pour chaque critère.", (await Assert.ThrowsAsync<Exception>(() => api.Rpc("start", Args("profile", "FRANCE_B2C", "config", "quick_by_list_optimized", "name", "x", "selections", new Dictionary<string, object>())))).Message);
            var start = Map(await api.Rpc("start", Args("profile", "FRANCE_B2C", "config", "quick_by_list_optimized", "name", "Deux communes", "selections", selections)));
            var job = await Finish(api, ClientApi.Str(start, "id"));
            // The job collects exactly the rows of the two chosen communes.
            Assert.Equal("Deux communes", ClientApi.Str(job, "name")); Assert.Equal(2, ClientApi.Num(job, "rows"));
        }
    }

    [Fact]
    public async Task JobsPauseResumeCancelAndTheirRowsArePagedFilteredSortedAndExported()
    {
        using (var api = Shared.Licensed())
        {
            // With full_source, empty selections take the whole source.
            var full = Args("profile", "FRANCE_B2C", "config", "quick_by_list_optimized", "name", "Complet", "full_source", true, "selections", new Dictionary<string, object>());
            string stopped = ClientApi.Str(Map(await api.Rpc("start", full)), "id");
            // Pause, resume and cancel each return the new status. A cancelled job cannot be
            // resumed.
            Assert.Equal("paused", ClientApi.Str(Map(await api.Rpc("pause", Args("job_id", stopped))), "status"));
            Assert.Equal("running", ClientApi.Str(Map(await api.Rpc("resume", Args("job_id", stopped))), "status"));
            Assert.Equal("cancelled", ClientApi.Str(Map(await api.Rpc("cancel", Args("job_id", stopped))), "status"));
            Assert.StartsWith("Action impossible", (await Assert.ThrowsAsync<Exception>(() => api.Rpc("resume", Args("job_id", stopped)))).Message);

            var job = await Finish(api, ClientApi.Str(Map(await api.Rpc("start", full)), "id"));
            string dataset = ClientApi.Str(job, "dataset_id");
            Func<Dictionary<string, object>, Task<Dictionary<string, object>>> grid = async query => Map(await api.Rpc("grid", Args("dataset", dataset, "query", query)));
            var all = await grid(new Dictionary<string, object>());
            // Without a query, the grid reports the dataset's full total and a first page of 100
            // rows.
            Assert.Equal(ClientApi.Num(job, "rows"), ClientApi.Num(all, "total")); Assert.Equal(100, ClientApi.Array(all["rows"]).Length);
            var columns = ClientApi.Array(all["columns"]).Select(Map).Select(c => ClientApi.Str(c, "key")).ToList();
            // Rows are plain arrays, so cells are found by the index of their column key.
            int region = columns.IndexOf("region"), nom = columns.IndexOf("nom");
            var chosen = new[] { "Bretagne", "Normandie", "Occitanie" };
            var filters = Args("region", Args("values", chosen));
            var sort = Args("column", "nom", "direction", "desc");
            var page1 = await grid(Args("filters", filters, "sort", sort, "offset", 0, "limit", 100));
            var page2 = await grid(Args("filters", filters, "sort", sort, "offset", 100, "limit", 100));
            long matched = ClientApi.Num(page1, "matched");
            // The filter must match more than one page and fewer than all rows, so that both
            // paging and filtering are exercised.
            Assert.InRange(matched, 101, ClientApi.Num(all, "total") - 1);
            var rows = ClientApi.Array(page1["rows"]).Concat(ClientApi.Array(page2["rows"])).Select(ClientApi.Array).ToList();
            // Two pages of 100 must cover every match, so this also bounds matched at 200.
            Assert.Equal(matched, rows.Count);
            Assert.All(rows, r => Assert.Contains((string)r[region], chosen));
            // Order is checked case-insensitively in the current culture, which has to agree with
            // the service's sort.
            Assert.Equal(rows.Select(r => (string)r[nom]).OrderByDescending(x => x, StringComparer.CurrentCultureIgnoreCase), rows.Select(r => (string)r[nom]));
            var text = await grid(Args("filters", Args("email", Args("text", "MARTIN"))));
            // The text filter ignores case: MARTIN matches lowercase emails.
            Assert.All(ClientApi.Array(text["rows"]).Select(ClientApi.Array), r => Assert.Contains("martin", (string)r[columns.IndexOf("email")]));

            // The page returns a view id naming its filtered, sorted query. The value counts and
            // both exports reuse that id.
            string view = ClientApi.Str(page1, "view");
            var values = Map(await api.Rpc("values", Args("dataset", dataset, "query", Args("view", view, "field", "secteur"))));
            // The secteur counts over the view add up to the matched rows.
            Assert.Equal(matched, ClientApi.Array(values["values"]).Select(Map).Sum(v => ClientApi.Num(v, "count")));

            string csv = Path.Combine(Shared.State, "export.csv"), xlsx = Path.Combine(Shared.State, "export.xlsx");
            await api.Export(dataset, view, "csv", csv); await api.Export(dataset, view, "xlsx", xlsx);
            var lines = File.ReadAllLines(csv);
            // The file has one header line plus one line per matched row, and the header shows
            // display names rather than keys.
            Assert.Equal(matched + 1, lines.Length); Assert.StartsWith("Prénom,Nom", lines[0]);
            using (var book = SpreadsheetDocument.Open(xlsx, false))
            {
                var sheetRows = book.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Row>().ToList();
                Assert.Equal(matched + 1, sheetRows.Count);
                // Sheet row 1 follows the header and holds the first sorted row. Cells are taken
                // by position, so every cell must be written.
                Assert.Equal((string)rows[0][nom], sheetRows[1].Elements<DocumentFormat.OpenXml.Spreadsheet.Cell>().ElementAt(nom).InnerText);
            }
            // No temporary .part file may remain after both exports.
            Assert.Empty(Directory.GetFiles(Shared.State, "*.part"));
        }
    }

    [Fact]
    public void SelfTestReportsTheRefusal()
    {
        string report = Path.Combine(Shared.State, "report.txt"), key = Path.Combine(Shared.State, "license.txt");
        File.WriteAllText(key, "KEY-2\n");
        // Runs the program under mono in self-test mode, writing its report to the given path. The
        // key comes from the file named by VX_SMOKE_LICENSE_FILE.
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Misaren-Extract-V1.exe") + "\" --self-test \"" + report + "\"") { UseShellExecute = false };
        info.EnvironmentVariables["VX_SMOKE_LICENSE_FILE"] = key;
        // A refused licence must end the self-test with exit code 1 within 120 s.
        using (var p = Process.Start(info)) { Assert.True(p.WaitForExit(120000)); Assert.Equal(1, p.ExitCode); }
        // The report may start with a byte order mark, so it is trimmed before comparing.
        Assert.StartsWith("ERROR: Licence refusée", File.ReadAllText(report).TrimStart('\uFEFF'));
    }
}

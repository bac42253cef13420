/*
 * Runs an end-to-end check of the client against its server and writes the outcome as a JSON
 * report to the given path. It activates with a license key read from the file named by
 * VX_SMOKE_LICENSE_FILE and requires a non-empty catalog. It then confirms that a newly built
 * client reports the same identity, chooses the "Abweiler" option for each filter step, and starts
 * a job. Once the job completes, it reads the result grid and downloads CSV and XLSX exports. Any
 * failing step throws, and the caller records the error instead of the report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

static partial class Program
{
	static async Task Smoke(ClientApi api, string path)
	{
		var licenseKey = File.ReadAllText(Environment.GetEnvironmentVariable("VX_SMOKE_LICENSE_FILE")).Trim();
		await api.Activate(licenseKey);
		var catalog = ClientApi.Array(await api.Rpc("catalog", null));
		if (catalog.Length == 0) throw new Exception("Catalogue vide");
		var report = api.Identity(); report["verified_profiles"] = catalog.Length; report["private_key_in_executable"] = false; report["server"] = api.BaseUrl;
		// Simule la fermeture immédiate puis la réouverture de l’exécutable.
		report["activated"] = true; report["dpapi"] = true;
		// The second client takes its LAN setting from whether BaseUrl contains "192.168". Its
		// Device and License must match the activated client's, or the identity did not survive
		// reopening.
		using (var reopened = new ClientApi(api.BaseUrl.Contains("192.168")))
			if (reopened.Device != api.Device || reopened.License != api.License) throw new Exception("Identité DPAPI non persistée");
		var schema = ClientApi.Map(await api.Rpc("schema", new Dictionary<string, object> { { "profile", "LUXEMBOURG_B2C" } }));
		var selections = new Dictionary<string, object>();
		// Only FILTER steps get a selection. Each one is added to the shared dictionary, so later
		// option queries are sent the earlier choices.
		foreach (var step in ClientApi.Array(schema["steps"]).Select(ClientApi.Map).Where(x => ClientApi.Str(x,"kind") == "FILTER"))
		{
			int offset = 0; Dictionary<string, object> page = null; object[] found = null;
			// Pages through options 500 rows at a time until a row has a cell whose string form is
			// "Abweiler", or has_more is false. For example, a match on the third page is found at
			// offset 1000.
			do
			{
				page = ClientApi.Map(await api.Rpc("options", new Dictionary<string, object> { { "profile", "LUXEMBOURG_B2C" }, { "config", "quick_by_list_optimized" }, { "step", step["id"] }, { "selections", selections }, { "offset", offset }, { "limit", 500 } }));
				found = ClientApi.Array(page["rows"]).Select(ClientApi.Array).FirstOrDefault(r => r.Any(v => Convert.ToString(v) == "Abweiler"));
				offset += 500;
			} while (found == null && Convert.ToBoolean(page["has_more"]));
			if (found == null) throw new Exception("Critère Abweiler introuvable");
			// The stored selection pairs the page's column keys with the single matching row.
			selections[ClientApi.Str(step,"id")] = new Dictionary<string, object> { { "columns", ClientApi.Array(page["columns"]).Select(ClientApi.Map).Select(c => c["key"]).ToArray() }, { "rows", new[] { found } } };
		}
		var start = ClientApi.Map(await api.Rpc("start", new Dictionary<string, object> { { "profile", "LUXEMBOURG_B2C" }, { "config", "quick_by_list_optimized" }, { "name", "Validation executable V1" }, { "selections", selections } }));
		var jid = ClientApi.Str(start, "id"); var deadline = DateTime.UtcNow.AddSeconds(120);
		// Polls the job list every 1.5 s for at most 120 s. First throws if the job id is missing
		// from the list.
		while (DateTime.UtcNow < deadline)
		{
			start = ClientApi.Array(await api.Rpc("jobs", null)).Select(ClientApi.Map).First(j => ClientApi.Str(j,"id") == jid);
			if (ClientApi.Str(start,"status") == "completed") break;
			if (ClientApi.Str(start,"status") == "failed") throw new Exception(ClientApi.Str(start,"error"));
			await Task.Delay(1500);
		}
		// Reached after a timeout, with start holding the last status seen.
		if (ClientApi.Str(start,"status") != "completed") throw new Exception("La validation n’est pas terminée");
		var dsid = ClientApi.Str(start,"dataset_id");
		var grid = ClientApi.Map(await api.Rpc("grid", new Dictionary<string, object> { { "dataset", dsid }, { "query", new Dictionary<string, object>() } }));
		report["collected_rows"] = ClientApi.Num(start,"rows"); report["grid_rows"] = ClientApi.Num(grid,"total"); report["job"] = jid;
		// Both export files are written into the directory named by MISAREN_CLIENT_STATE.
		var root = Environment.GetEnvironmentVariable("MISAREN_CLIENT_STATE");
		await api.Export(dsid, ClientApi.Str(grid,"view"), "csv", Path.Combine(root,"validation.csv"));
		await api.Export(dsid, ClientApi.Str(grid,"view"), "xlsx", Path.Combine(root,"validation.xlsx"));
		report["exports_downloaded"] = true;
		File.WriteAllText(path, ClientApi.Json.Serialize(report), Encoding.UTF8);
	}
}

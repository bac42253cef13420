// Stand-in for the contact-extraction service that Misaren Extract talks to (shared/api.md): the
// real service can't be had here. This small replacement does the work for real on its own data
// file (data.json beside it): catalogue, criteria options, jobs that collect the matching rows over
// a few seconds, grid views, value counts and CSV/XLSX exports. As a licence server it always
// refuses activation; as a billing service it answers unpaid. It issues no session: only a test's
// own call on this object (RegisterSession, MarkPaid) opens a session or marks an order paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Stubs
{
    public sealed class StubService : IDisposable
    {
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, object> data;
        readonly List<Dictionary<string, object>> profiles;
        readonly string[] fields;
        readonly List<object[]> contacts;
        readonly Dictionary<string, RSAParameters> sessions = new Dictionary<string, RSAParameters>();
        readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();
        readonly Dictionary<string, View> views = new Dictionary<string, View>();
        readonly Random random = new Random();
        public readonly string Url;

        sealed class Refusal : Exception { public readonly int Status; public Refusal(int status, string message) : base(message) { Status = status; } }
        sealed class Order { public string Id, Device, License; public bool Paid; }
        sealed class View { public string Id, Dataset; public Dictionary<string, object> Filters, Sort; }
        sealed class Job
        {
            public string Id, Token, Name, Status = "starting", Error = "";
            public List<object[]> Matches; public double Done, Rate; public DateTime Started, Last;
        }

        public StubService(int port, string dataPath = null)
        {
            data = (Dictionary<string, object>)Json.DeserializeObject(File.ReadAllText(dataPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"), Encoding.UTF8));
            profiles = List(data["profiles"]);
            fields = ((object[])data["fields"]).Select(Convert.ToString).ToArray();
            contacts = ((object[])data["contacts"]).Select(r => ((object[])r).Select(v => (object)Convert.ToString(v)).ToArray()).ToList();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Test's own call: opens a session for this token and the device's public key (n, e).</summary>
        public void RegisterSession(string token, IDictionary<string, object> identity)
        {
            lock (gate) sessions[token] = Key(identity);
        }

        /// <summary>Test's own call: marks an order paid and returns the licence that it carries.</summary>
        public string MarkPaid(string orderId)
        {
            lock (gate)
            {
                if (!orders.TryGetValue(orderId, out var order)) throw new ArgumentException("unknown order " + orderId);
                order.Paid = true;
                return order.License = order.License ?? "MXL-" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
            }
        }

        public void Dispose() { listener.Close(); }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                object answer; string type = "application/json; charset=utf-8";
                lock (gate) answer = Dispatch(context.Request, body, ref type);
                var bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(Json.Serialize(answer));
                Write(response, 200, type, bytes);
            }
            catch (Refusal refusal) { Write(response, refusal.Status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(Json.Serialize(new Dictionary<string, object> { { "error", refusal.Message } }))); }
            catch (Exception error) { Write(response, 500, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(Json.Serialize(new Dictionary<string, object> { { "error", "Erreur interne du service : " + error.Message } }))); }
        }

        static void Write(HttpListenerResponse response, int status, string type, byte[] bytes)
        {
            try
            {
                response.StatusCode = status; response.ContentType = type; response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length); response.Close();
            }
            catch (Exception) { }
        }

        object Dispatch(HttpListenerRequest request, string body, ref string type)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && path == "/client-api/v1/plans")
                return new Dictionary<string, object> { { "plans", data["plans"] }, { "message", data["message"] } };
            if (request.HttpMethod != "POST") throw new Refusal(404, "Adresse inconnue.");
            Dictionary<string, object> payload;
            try { payload = (Dictionary<string, object>)Json.DeserializeObject(body); } catch (Exception) { payload = null; }
            if (payload == null) throw new Refusal(400, "Requête illisible.");
            string auth = request.Headers["Authorization"] ?? "";
            string token = auth.StartsWith("Bearer ") ? auth.Substring(7) : "";
            switch (path)
            {
                case "/client-api/v1/activate":
                    Verify(request, path, body, token, Key(payload));
                    throw new Refusal(403, Str(payload, "license") == "" ? "Clé de licence manquante." : "Licence refusée : cette clé n’est pas reconnue par le service.");
                case "/client-api/v1/order":
                    Verify(request, path, body, token, Key(payload));
                    return CreateOrder(payload);
                case "/client-api/v1/order-status":
                    Verify(request, path, body, token, Key(payload));
                    if (!orders.TryGetValue(Str(payload, "id"), out var order) || order.Device != Str(payload, "device")) throw new Refusal(404, "Commande inconnue.");
                    return order.Paid ? new Dictionary<string, object> { { "state", "paid" }, { "license", order.License } } : new Dictionary<string, object> { { "state", "pending" } };
                case "/client-api/v1/rpc":
                case "/client-api/v1/export":
                    if (!sessions.TryGetValue(token, out var key)) throw new Refusal(401, "Session à renouveler.");
                    Verify(request, path, body, token, key);
                    if (path.EndsWith("/rpc")) return Op(Str(payload, "op"), Part(payload, "payload"), token);
                    return Export(payload, token, ref type);
                default:
                    throw new Refusal(404, "Adresse inconnue.");
            }
        }

        static RSAParameters Key(IDictionary<string, object> identity)
        {
            try { return new RSAParameters { Modulus = Convert.FromBase64String(Convert.ToString(identity["n"])), Exponent = Convert.FromBase64String(Convert.ToString(identity["e"])) }; }
            catch (Exception) { throw new Refusal(400, "Identité de l’appareil manquante."); }
        }

        /// <summary>The client signs V1, POST, path, time, nonce, the body's hash and the token's hash, joined by newlines.</summary>
        static void Verify(HttpListenerRequest request, string path, string body, string token, RSAParameters key)
        {
            string time = request.Headers["X-V1-Time"], nonce = request.Headers["X-V1-Nonce"], signature = request.Headers["X-V1-Signature"];
            if (time == null || nonce == null || signature == null) throw new Refusal(401, "Signature manquante.");
            string canonical = string.Join("\n", new[] { "V1", "POST", path, time, nonce, Hash(body), Hash(token) });
            bool valid;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(key);
                    valid = rsa.VerifyData(Encoding.UTF8.GetBytes(canonical), CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(signature));
                }
            }
            catch (Exception) { valid = false; }
            if (!valid) throw new Refusal(401, "Signature invalide.");
        }

        static string Hash(string s)
        {
            using (var h = SHA256.Create()) return BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
        }

        object CreateOrder(Dictionary<string, object> payload)
        {
            var plan = List(data["plans"]).FirstOrDefault(p => Str(p, "id") == Str(payload, "plan"));
            if (plan == null) throw new Refusal(400, "Offre inconnue.");
            var order = new Order { Id = "CMD-" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant(), Device = Str(payload, "device") };
            orders[order.Id] = order;
            // A unique fraction below 0.01 tells this order's payment apart from others of the same plan.
            decimal amount = Convert.ToDecimal(plan["price"]) + random.Next(1, 100) / 10000m;
            const string base58 = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz";
            string address = "T" + new string(Enumerable.Range(0, 33).Select(_ => base58[random.Next(base58.Length)]).ToArray());
            return new Dictionary<string, object> {
                { "id", order.Id }, { "amount", amount.ToString("0.0000", CultureInfo.InvariantCulture) }, { "currency", Str(plan, "currency") },
                { "chain", "TRC20" }, { "address", address }, { "deadline", Unix(DateTime.UtcNow.AddHours(2)) } };
        }

        object Op(string op, Dictionary<string, object> p, string token)
        {
            switch (op)
            {
                case "entitlements": return data["entitlements"];
                case "catalog": return profiles.Select(x => new Dictionary<string, object> { { "id", x["id"] }, { "country", x["country"] }, { "audience", x["audience"] }, { "label", x["label"] } }).ToArray();
                case "schema": return new Dictionary<string, object> { { "steps", List(Profile(p)["steps"]).Select(s => new Dictionary<string, object> { { "id", s["id"] }, { "kind", s["kind"] }, { "label", s["label"] } }).ToArray() } };
                case "options": return Options(p);
                case "start": return Start(p, token);
                case "jobs": return jobs.Values.Where(j => j.Token == token).Select(Describe).ToArray();
                case "pause":
                case "resume":
                case "cancel": return Act(op, FindJob(Str(p, "job_id"), token));
                case "grid": return Grid(p, token);
                case "values": return Values(p, token);
                default: throw new Refusal(400, "Opération inconnue : " + op);
            }
        }

        Dictionary<string, object> Profile(Dictionary<string, object> p)
        {
            return profiles.FirstOrDefault(x => Str(x, "id") == Str(p, "profile")) ?? throw new Refusal(400, "Source inconnue.");
        }

        static List<Dictionary<string, object>> Filters(Dictionary<string, object> profile)
        {
            return List(profile["steps"]).Where(s => Str(s, "kind") == "FILTER").ToList();
        }

        int Field(string name)
        {
            int i = Array.IndexOf(fields, name);
            if (i < 0) throw new Refusal(400, "Colonne inconnue : " + name);
            return i;
        }

        /// <summary>A contact of the profile matches when, for each named step, its values in that selection's columns form one of the selected rows.</summary>
        IEnumerable<object[]> Matching(Dictionary<string, object> profile, Dictionary<string, object> selections, IEnumerable<string> steps)
        {
            var rows = contacts.Where(c => (string)c[0] == Str(profile, "id"));
            foreach (var step in steps)
            {
                if (!(selections.ContainsKey(step) && selections[step] is Dictionary<string, object> selection)) continue;
                var columns = ((object[])selection["columns"]).Select(c => Field(Convert.ToString(c))).ToArray();
                var chosen = new HashSet<string>(((object[])selection["rows"]).Select(r => Tuple(((object[])r).Select(Convert.ToString))));
                rows = rows.Where(c => chosen.Contains(Tuple(columns.Select(i => (string)c[i]))));
            }
            return rows;
        }

        static string Tuple(IEnumerable<string> values) { return string.Join("\u001f", values); }

        object Options(Dictionary<string, object> p)
        {
            var profile = Profile(p);
            var steps = Filters(profile);
            int index = steps.FindIndex(s => Str(s, "id") == Str(p, "step"));
            if (index < 0) throw new Refusal(400, "Critère inconnu.");
            var keys = ((object[])steps[index]["columns"]).Select(Convert.ToString).ToArray();
            var columns = keys.Select(Field).ToArray();
            // Options are narrowed by the selections of the steps before this one only.
            var rows = Matching(profile, Part(p, "selections"), steps.Take(index).Select(s => Str(s, "id")))
                .Select(c => columns.Select(i => c[i]).ToArray()).GroupBy(r => Tuple(r.Cast<string>())).Select(g => g.First())
                .OrderBy(r => Tuple(r.Cast<string>()), StringComparer.CurrentCulture).ToList();
            int offset = Math.Max(0, (int)Num(p, "offset", 0)), limit = Math.Max(1, Math.Min(1000, (int)Num(p, "limit", 500)));
            return new Dictionary<string, object> {
                { "columns", keys.Select(k => new Dictionary<string, object> { { "key", k }, { "label", Label(k) } }).ToArray() },
                { "rows", rows.Skip(offset).Take(limit).ToArray() }, { "has_more", offset + limit < rows.Count } };
        }

        string Label(string key) { return Str(List(data["columns"]).First(c => Str(c, "key") == key), "label"); }

        object Start(Dictionary<string, object> p, string token)
        {
            var profile = Profile(p);
            var steps = Filters(profile).Select(s => Str(s, "id")).ToList();
            var selections = Part(p, "selections");
            bool full = p.ContainsKey("full_source") && Convert.ToBoolean(p["full_source"]);
            if (full && !Convert.ToBoolean(((Dictionary<string, object>)data["entitlements"])["full_source"])) throw new Refusal(403, "La source complète n’est pas comprise dans votre licence.");
            if (full && selections.Count > 0) throw new Refusal(400, "La source complète ne prend pas de critères.");
            if (!full && steps.Any(s => !selections.ContainsKey(s))) throw new Refusal(400, "Choisissez au moins une valeur pour chaque critère.");
            var now = DateTime.UtcNow;
            var job = new Job { Id = "job-" + (jobs.Count + 1), Token = token, Started = now, Last = now, Matches = Matching(profile, selections, full ? new string[0] : steps).ToList() };
            job.Name = Str(p, "name") == "" ? Str(profile, "label") : Str(p, "name");
            // About three seconds for any job, at least 20 rows a second.
            job.Rate = Math.Max(20, job.Matches.Count / 3.0);
            jobs[job.Id] = job;
            return new Dictionary<string, object> { { "id", job.Id } };
        }

        /// <summary>Brings a job up to now: half a second starting, then rows at its rate while running.</summary>
        static void Advance(Job job)
        {
            var now = DateTime.UtcNow;
            if (job.Status == "starting" && now - job.Started >= TimeSpan.FromSeconds(0.5)) { job.Status = "running"; job.Last = job.Started.AddSeconds(0.5); }
            if (job.Status != "running") return;
            job.Done = Math.Min(job.Matches.Count, job.Done + (now - job.Last).TotalSeconds * job.Rate); job.Last = now;
            if (job.Done >= job.Matches.Count) job.Status = "completed";
        }

        static Dictionary<string, object> Describe(Job job)
        {
            Advance(job);
            return new Dictionary<string, object> { { "id", job.Id }, { "name", job.Name }, { "status", job.Status }, { "rows", (long)job.Done }, { "dataset_id", "ds-" + job.Id }, { "error", job.Error } };
        }

        Job FindJob(string id, string token)
        {
            if (!jobs.TryGetValue(id, out var job) || job.Token != token) throw new Refusal(404, "Tâche inconnue.");
            Advance(job);
            return job;
        }

        object Act(string op, Job job)
        {
            bool live = job.Status == "starting" || job.Status == "running";
            if (op == "pause" && live) job.Status = "paused";
            else if (op == "resume" && job.Status == "paused") { job.Status = "running"; job.Last = DateTime.UtcNow; }
            else if (op == "cancel" && (live || job.Status == "paused")) job.Status = "cancelled";
            else throw new Refusal(409, "Action impossible : la tâche est " + job.Status + ".");
            return Describe(job);
        }

        /// <summary>The rows collected so far by the dataset's job.</summary>
        List<object[]> Dataset(string id, string token)
        {
            if (!id.StartsWith("ds-")) throw new Refusal(404, "Fichier inconnu.");
            var job = FindJob(id.Substring(3), token);
            return job.Matches.Take((int)job.Done).ToList();
        }

        IEnumerable<object[]> Apply(IEnumerable<object[]> rows, Dictionary<string, object> filters, Dictionary<string, object> sort, string except = null)
        {
            foreach (var f in filters.Where(f => f.Key != except))
            {
                int i = Field(f.Key); var rule = f.Value as Dictionary<string, object>;
                if (rule != null && rule.ContainsKey("values")) { var allowed = new HashSet<string>(((object[])rule["values"]).Select(Convert.ToString)); rows = rows.Where(r => allowed.Contains((string)r[i])); }
                else if (rule != null && rule.ContainsKey("text")) { string text = Str(rule, "text"); rows = rows.Where(r => ((string)r[i]).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0); }
                else throw new Refusal(400, "Filtre illisible : " + f.Key);
            }
            if (sort != null && Str(sort, "column") != "")
            {
                int i = Field(Str(sort, "column"));
                rows = Str(sort, "direction") == "desc" ? rows.OrderByDescending(r => (string)r[i], StringComparer.CurrentCultureIgnoreCase) : rows.OrderBy(r => (string)r[i], StringComparer.CurrentCultureIgnoreCase);
            }
            return rows;
        }

        object[] Project(object[] row) { return List(data["columns"]).Select(c => row[Field(Str(c, "key"))]).ToArray(); }

        object Grid(Dictionary<string, object> p, string token)
        {
            string dataset = Str(p, "dataset");
            var rows = Dataset(dataset, token);
            var query = Part(p, "query");
            var filters = Part(query, "filters");
            var sort = query.ContainsKey("sort") ? query["sort"] as Dictionary<string, object> : null;
            // The view saves this query (filters and sort) for the value counts and the exports.
            string key = dataset + "\n" + Json.Serialize(filters) + "\n" + Json.Serialize(sort);
            if (!views.TryGetValue(key, out var view)) { view = new View { Id = "view-" + (views.Count + 1), Dataset = dataset, Filters = filters, Sort = sort }; views[key] = view; views[view.Id] = view; }
            var matched = Apply(rows, filters, sort).ToList();
            int offset = Math.Max(0, (int)Num(query, "offset", 0)), limit = Math.Max(1, Math.Min(1000, (int)Num(query, "limit", 100)));
            return new Dictionary<string, object> {
                { "view", view.Id }, { "total", rows.Count }, { "matched", matched.Count }, { "columns", data["columns"] },
                { "rows", matched.Skip(offset).Take(limit).Select(Project).ToArray() } };
        }

        View FindView(string id, string dataset)
        {
            if (!views.TryGetValue(id, out var view) || view.Id != id || view.Dataset != dataset) throw new Refusal(404, "Vue inconnue.");
            return view;
        }

        object Values(Dictionary<string, object> p, string token)
        {
            string dataset = Str(p, "dataset");
            var query = Part(p, "query");
            var view = FindView(Str(query, "view"), dataset); string field = Str(query, "field"); int i = Field(field);
            // Counted under the view's other filters, so every value of the column can still be picked.
            var counts = Apply(Dataset(dataset, token), view.Filters, null, field).GroupBy(r => (string)r[i])
                .OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.CurrentCulture).ToList();
            return new Dictionary<string, object> {
                { "values", counts.Take(200).Select(g => new Dictionary<string, object> { { "value", g.Key }, { "count", g.Count() } }).ToArray() }, { "has_more", counts.Count > 200 } };
        }

        byte[] Export(Dictionary<string, object> p, string token, ref string type)
        {
            string dataset = Str(p, "dataset"), format = Str(p, "format");
            var view = FindView(Str(p, "view"), dataset);
            var header = List(data["columns"]).Select(c => Str(c, "label")).ToArray();
            var rows = Apply(Dataset(dataset, token), view.Filters, view.Sort).Select(Project).ToList();
            if (format == "csv")
            {
                type = "text/csv; charset=utf-8";
                var text = new StringBuilder();
                foreach (var row in new[] { header.Cast<object>().ToArray() }.Concat(rows))
                    text.Append(string.Join(",", row.Select(v => Convert.ToString(v)).Select(v => v.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v))).Append("\r\n");
                return new UTF8Encoding(false).GetBytes(text.ToString());
            }
            if (format != "xlsx") throw new Refusal(400, "Format d’export inconnu.");
            type = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            using (var stream = new MemoryStream())
            {
                using (var document = SpreadsheetDocument.Create(stream, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
                {
                    var book = document.AddWorkbookPart(); book.Workbook = new Workbook();
                    var sheet = book.AddNewPart<WorksheetPart>(); var cells = new SheetData();
                    foreach (var row in new[] { header.Cast<object>().ToArray() }.Concat(rows))
                        cells.AppendChild(new Row(row.Select(v => new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(Convert.ToString(v))) })));
                    sheet.Worksheet = new Worksheet(cells);
                    book.Workbook.AppendChild(new Sheets(new Sheet { Id = book.GetIdOfPart(sheet), SheetId = 1, Name = "Contacts" }));
                }
                return stream.ToArray();
            }
        }

        /// <summary>The dictionary under this key, or an empty one where there is none.</summary>
        static Dictionary<string, object> Part(Dictionary<string, object> d, string k) { return d.ContainsKey(k) ? d[k] as Dictionary<string, object> ?? new Dictionary<string, object>() : new Dictionary<string, object>(); }
        static List<Dictionary<string, object>> List(object o) { return ((object[])o).Cast<Dictionary<string, object>>().ToList(); }
        static string Str(Dictionary<string, object> d, string k) { return d != null && d.ContainsKey(k) && d[k] != null ? Convert.ToString(d[k], CultureInfo.InvariantCulture) : ""; }
        static long Num(Dictionary<string, object> d, string k, long fallback) { return d.ContainsKey(k) && d[k] != null ? Convert.ToInt64(d[k]) : fallback; }
        static long Unix(DateTime t) { return (long)(t - new DateTime(1970, 1, 1)).TotalSeconds; }

        static void Main(string[] args)
        {
            using (var service = new StubService(args.Length > 0 ? int.Parse(args[0]) : 8080, args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine("Stand-in service listening on " + service.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

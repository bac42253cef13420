/*
 * Registers an embedded assembly resolver at start-up, then MainMethod picks a mode from
 * command-line flags: a console run, self-update handling, a headless extraction run, or the
 * windowed form. The extraction run drives one SignedApiClient through a fixed sequence: it loads
 * a user name from a config file, lists entries, runs optional batched searches and a
 * pre-cancelled request, and compares against a second client. It then pages each matching item
 * for a row, submits a job, polls its status and downloads two files. Results go into one report
 * dictionary written to the path given as the last argument, and failures in that mode go to the
 * same path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using App.Selection;
using Resources;


namespace App
{
    static class Program
    {        
        [STAThread]
        static int Main(string[] args)
        {
            // The resolver has to be registered before any method that references types from
            // embedded assemblies is compiled, which is why that work sits in MainMethod instead
            // of here.
            EmbeddedAssemblyResolver.Register();
            return MainMethod(args);
        }
    
    
        /// <summary>
        /// Keeps MainMethod from being inlined into Main, so its referenced types are not resolved
        /// before the resolver registered in Main exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int MainMethod(string[] args)
        {
            try{
                // The console flag returns before any WinForms setup, so console runs never touch
                // visual styles or forms.
                if(args.Contains(StringTable.GetString600())) {return ConsoleRunner.Run();}

                // Both calls must happen before the first window is created;
                // SetCompatibleTextRenderingDefault throws once any window exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // SelfUpdater only sees the arguments when neither the extraction flag nor the
                // environment flag is present; a true result ends the process with exit code 0.
                if(!args.Contains(StringTable.GetString601()) && !args.Contains(StringTable.GetString602()) && SelfUpdater.ProcessArguments(args)) { return 0; }

                // The client's constructor flag comes from the presence of a third flag, and the
                // using block disposes it after the form closes or the extraction finishes.
                using(var client = new SignedApiClient(args.Contains(StringTable.GetString603())))
                {
                    if(args.Contains(StringTable.GetString601()))
                    {
                        // GetAwaiter().GetResult() blocks and rethrows the original exception
                        // rather than an AggregateException, so the catch below sees the real
                        // message. With args such as [flag, "out.json"], the report goes to
                        // out.json.
                        RunExtractionAsync(client, args.Last()).GetAwaiter().GetResult();
                        return 0;
                    }

                    if(args.Contains(StringTable.GetString602())) 
                    {
                        // The last argument is stored in an environment variable before the form
                        // starts, so it is already in place for the form and everything it calls.
                        Environment.SetEnvironmentVariable(StringTable.GetString604(), args.Last());
                    }

                    Application.Run(new MainForm(client));
                }
                return 0;
            }
            catch(Exception e) 
            {
                // args.Last() is safe here because Contains already proved args is non-empty; the
                // message, prefixed by a string-table entry, replaces the report in the output
                // file.
                if(args.Contains(StringTable.GetString601()))
                {
                    File.WriteAllText(args.Last(), StringTable.GetString605() + e.Message, Encoding.UTF8);
                    return 1;
                }

                MessageBox.Show(e.Message, StringTable.GetString79(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
        }
        

        /// <summary>
        /// Each check throws on failure, and the report is written only at the very end, so a
        /// failed run never leaves a partial report behind. It requires the environment variable
        /// read below to name a readable file, and another to name an existing directory.
        /// </summary>
        static async Task RunExtractionAsync(SignedApiClient client, string outputPath)
        {            
            // Trim strips surrounding whitespace or a trailing newline from the file before it is
            // passed as the user name.
            var configJson = File.ReadAllText(Environment.GetEnvironmentVariable(StringTable.GetString1034())).Trim();
                        
            await client.ChangeUserNameAsync(configJson);
            var entries = SignedApiClient.AsArray(await client.RequestAsync(StringTable.GetString727(), null, default(CancellationToken)));
            
            if(entries.Length == 0)
                throw new Exception(StringTable.GetString1035());

            // The report starts from the client's public-key info dictionary and gains one key per
            // check as the run proceeds.
            var report = client.GetPublicKeyInfo();
            report[StringTable.GetString1036()] = entries.Length;
            report[StringTable.GetString1037()] = false;
            report[StringTable.GetString373()] = client.BaseUrl;
            report[StringTable.GetString1038()] = true;
            report[StringTable.GetString1039()] = true;

            var results = new List<object>();

            // The batched searches run only if at least one listed entry's id equals a particular
            // string-table value; otherwise the results list stays empty.
            if(entries.Select(SignedApiClient.AsDictionary).Any(entry => SignedApiClient.GetString(entry, StringTable.GetString0()) == StringTable.GetString606()))
            {
                // There are two batches, one with a single value and one with two, so the searches
                // cover both a one-value and a multi-value filter.
                var batches = new string[][]
                {
                    new string[]{StringTable.GetString1040()},
                    new string[]{StringTable.GetString1041(), StringTable.GetString1042()}
                };

                
                for(int i = 0; i < batches.Length; i++)
                {
                    var batch = batches[i];
                    // The timer covers building and sending this batch's request, so the recorded
                    // milliseconds include the round trip.
                    var timer = Stopwatch.StartNew();

                    var request = new Dictionary<string, object>();
                    request.Add(StringTable.GetString57(), StringTable.GetString606());
                    request.Add(StringTable.GetString733(), StringTable.GetString1043());
                    request.Add(StringTable.GetString734(), true);
                    request.Add(StringTable.GetString736(), 500);

                    var query = new Dictionary<string, object>();
                    var filter = new Dictionary<string, object>();
                    filter.Add(StringTable.GetString738(), new string[] { StringTable.GetString1045(), StringTable.GetString771() });
                    // Each batch value becomes a [value, null] pair, for example ["a", null] for a
                    // one-value batch.
                    filter.Add(StringTable.GetString135(), batch.Select(value => new object[] { value, null }).ToArray());
                    query.Add(StringTable.GetString1044(), filter);
                    request.Add(StringTable.GetString60(), query);
    
                    var searchResponse = SignedApiClient.AsDictionary(await client.RequestAsync(StringTable.GetString737(), request, default(CancellationToken)));
    
                    // An empty result array for any batch fails the whole run.
                    if(SignedApiClient.AsArray(searchResponse[StringTable.GetString135()]).Length == 0)
                        throw new Exception(StringTable.GetString1046());
    
    
                    var batchResult = new Dictionary<string, object>();
                    batchResult.Add(StringTable.GetString1047(), batch);
                    batchResult.Add(StringTable.GetString1048(), timer.ElapsedMilliseconds);
                    batchResult.Add(StringTable.GetString1049(), SignedApiClient.AsArray(searchResponse[StringTable.GetString135()]).Length);
                    results.Add(batchResult);
                }
            }
            report[StringTable.GetString1050()] = results; 

            using(var cancellation = new CancellationTokenSource())
            {
                // The token is cancelled before the call, so a correct client throws
                // OperationCanceledException, or TaskCanceledException, which derives from it. A
                // call that completes normally fails the run.
                cancellation.Cancel();
                var cancelled = false;

                try
                {
                    await client.RequestAsync(StringTable.GetString737(), new Dictionary<string, object>(), cancellation.Token);
                }
                catch(OperationCanceledException)
                {
                    cancelled = true;
                }

                if(!cancelled)
                    throw new Exception(StringTable.GetString1051());

                report[StringTable.GetString1052()] = true;
            }

            // A second client built from the first one's BaseUrl must report the same ClientId and
            // UserName, which checks that identity is reproduced across instances; it is disposed
            // straight away.
            using(var check = new SignedApiClient(client.BaseUrl.Contains(StringTable.GetString1053())))
            {
                if(
                    check.ClientId != client.ClientId ||
                    check.UserName != client.UserName)
                    throw new Exception(StringTable.GetString1054());    
            }  
    

            var body = new Dictionary<string, object>();
            body.Add(StringTable.GetString57(), StringTable.GetString1055());
            var detail = SignedApiClient.AsDictionary(await client.RequestAsync(StringTable.GetString217(), body, default(CancellationToken)));

            // The context gains one entry per item, keyed by item id. Because each page request
            // carries this same dictionary, later items are queried with the rows chosen for
            // earlier items.
            var context = new Dictionary<string, object>();

            foreach(var item in SignedApiClient.AsArray(detail[StringTable.GetString731()])
                                    .Select(SignedApiClient.AsDictionary)
                                    .Where(entry => SignedApiClient.GetString(entry, StringTable.GetString138()) == StringTable.GetString139()))
            {
                // Pages advance 500 rows at a time until a row containing the wanted cell is found
                // or the page's flag reports no more data. A match on the second page means
                // requests at offsets 0 and 500.
                var offset = 0;
                Dictionary<string, object> page = null;
                object[] match = null;

                do
                {
                    var pageRequest = new Dictionary<string, object>();
                    pageRequest.Add(StringTable.GetString57(), StringTable.GetString1055());
                    pageRequest.Add(StringTable.GetString58(), StringTable.GetString59());
                    pageRequest.Add(StringTable.GetString733(), item[StringTable.GetString0()]);
                    pageRequest.Add(StringTable.GetString60(), context);
                    pageRequest.Add(StringTable.GetString735(), offset);
                    pageRequest.Add(StringTable.GetString736(), 500);

                    page = SignedApiClient.AsDictionary(await client.RequestAsync(StringTable.GetString737(), pageRequest, default(CancellationToken)));
                    match = SignedApiClient.AsArray(page[StringTable.GetString135()])
                                .Select(SignedApiClient.AsArray)
                                .FirstOrDefault(row => row.Any(cell => Convert.ToString(cell) == StringTable.GetString607()));
                    offset += 500;
                }
                while(match == null && Convert.ToBoolean(page[StringTable.GetString740()]));

                // Running out of pages without a match fails the run.
                if(match == null)
                    throw new Exception(StringTable.GetString1056());

                var update = new Dictionary<string, object>();
                // Column names come from the last page fetched, which is the page holding the
                // match, and the row list holds only the matched row.
                update.Add(StringTable.GetString738(), SignedApiClient.AsArray(page[StringTable.GetString738()])
                                                            .Select(SignedApiClient.AsDictionary)
                                                            .Select(column => column[StringTable.GetString150()])
                                                            .ToArray());
                update.Add(StringTable.GetString135(), new object[][] { match });
                context[SignedApiClient.GetString(item, StringTable.GetString0())] = update;
            }
            

            var resultRequest = new Dictionary<string, object>();
            resultRequest.Add(StringTable.GetString57(), StringTable.GetString1055());
            resultRequest.Add(StringTable.GetString58(), StringTable.GetString59());
            resultRequest.Add(StringTable.GetString179(), StringTable.GetString1057());
            resultRequest.Add(StringTable.GetString60(), context);

            var status = SignedApiClient.AsDictionary(await client.RequestAsync(StringTable.GetString741(), resultRequest, default(CancellationToken)));
            // The id of the submitted request is used to find the matching entry in each status
            // listing.
            var expectedValue = SignedApiClient.GetString(status, StringTable.GetString0());
            
            // The client polls for up to 120 seconds, waiting 1.5 s between polls. First() throws
            // if the id ever disappears from the listing.
            var deadline = DateTime.UtcNow.AddSeconds(120);
            
            while (DateTime.UtcNow < deadline)
            {
                var statusList = await client.RequestAsync(StringTable.GetString743(), null, default(CancellationToken));
                status = SignedApiClient.AsArray(statusList)
                            .Select(SignedApiClient.AsDictionary)
                            .First(x => SignedApiClient.GetString(x, StringTable.GetString0()) == expectedValue);
                
                // One state ends polling successfully; another fails at once with the error text
                // taken from the status.
                if(SignedApiClient.GetString(status, StringTable.GetString288()) == StringTable.GetString62())
                    break;
                if(SignedApiClient.GetString(status, StringTable.GetString288()) == StringTable.GetString65())
                    throw new Exception(SignedApiClient.GetString(status, StringTable.GetString747()));
                
                await Task.Delay(1500);
            }

            // Also catches a timeout, where the loop ends with the status still in some other
            // state.
            if (SignedApiClient.GetString(status, StringTable.GetString288()) != StringTable.GetString62())
                throw new Exception(StringTable.GetString1058());
            
                
            var jobId = SignedApiClient.GetString(status, StringTable.GetString286());

            var createRequest = new Dictionary<string, object>();
            createRequest.Add(StringTable.GetString752(), jobId);
            createRequest.Add(StringTable.GetString753(), new Dictionary<string, object>());
            
            // The create request sends the job id with an empty options dictionary, and its
            // response supplies the name used for both downloads.
            var info = SignedApiClient.AsDictionary(await client.RequestAsync(StringTable.GetString751(), createRequest, default(CancellationToken)));
            
            report[StringTable.GetString1059()] = SignedApiClient.GetLong(status, StringTable.GetString135()); 
            report[StringTable.GetString1060()] = SignedApiClient.GetLong(info, StringTable.GetString758());
            report[StringTable.GetString1061()] = expectedValue;

            // Path.Combine throws ArgumentNullException if this environment variable is unset.
            var directory = Environment.GetEnvironmentVariable(StringTable.GetString143());

            // The two downloads run one after another from the same job, differing only in the
            // kind string and the target file name.
            await client.DownloadFileAsync(jobId, SignedApiClient.GetString(info, StringTable.GetString748()), StringTable.GetString54(), Path.Combine(directory, StringTable.GetString1062()), default(CancellationToken));
            await client.DownloadFileAsync(jobId, SignedApiClient.GetString(info, StringTable.GetString748()), StringTable.GetString55(), Path.Combine(directory, StringTable.GetString1063()), default(CancellationToken));

            report[StringTable.GetString1064()] = true;

            // The report is serialized with the client's shared serializer and only now written,
            // after every step has succeeded.
            File.WriteAllText(outputPath, SignedApiClient.Json.Serialize(report), Encoding.UTF8);
        }

    }
}

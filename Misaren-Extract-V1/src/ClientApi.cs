/*
 * Keeps a per-user client identity and talks to a signed JSON HTTP service. The constructor picks
 * the service address and a state directory. It then either restores an RSA key, device id,
 * license and dark-mode flag from a DPAPI-protected file, or creates new ones and saves them.
 * Activate sends the public key with a license code to get a bearer token. Rpc and Export call
 * EnsureSession first, and each POST is built by Signed. Save must be called after License or
 * DarkMode change for them to persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web.Script.Serialization;
internal sealed class ClientApi:IDisposable{
/// <summary>
/// MaxJsonLength is raised to 8388608 characters so large responses deserialize; Map, Str and Num
/// rely on objects coming back as Dictionary&lt;string,object&gt;.
/// </summary>
internal static readonly JavaScriptSerializer Json=new JavaScriptSerializer{MaxJsonLength=8388608};
/// <summary>
/// Token and Expires live only in memory, because Save does not write them, so a new instance
/// reactivates on its first call.
/// </summary>
internal readonly string BaseUrl,Device;internal string License="",Token="";internal double Expires;internal bool DarkMode;
readonly RSACryptoServiceProvider key;readonly HttpClient http;readonly string statePath;
/// <summary>
/// The environment variable overrides both built-in addresses; the validation callback is set
/// process-wide on ServicePointManager.
/// </summary>
internal ClientApi(bool lan){BaseUrl=Environment.GetEnvironmentVariable("MISAREN_API_URL")??(lan?"https://192.168.1.200":"https://api.vendor.example");System.Net.ServicePointManager.SecurityProtocol=System.Net.SecurityProtocolType.Tls12;System.Net.ServicePointManager.ServerCertificateValidationCallback=ValidateServer;
string sd=Environment.GetEnvironmentVariable("MISAREN_CLIENT_STATE");string external=System.Reflection.Assembly.GetExecutingAssembly().Location+".user.json";if(string.IsNullOrEmpty(sd)&&File.Exists(external))sd=Str(Map(Json.DeserializeObject(File.ReadAllText(external))),"state_directory");if(string.IsNullOrEmpty(sd))sd=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Misaren","ExtractV1");Directory.CreateDirectory(sd);statePath=Path.Combine(sd,"installation.bin");key=new RSACryptoServiceProvider(3072,new CspParameters(24)){PersistKeyInCsp=false};Device=Guid.NewGuid().ToString("N");
// An unreadable or undecryptable state file stops construction; a missing one saves the freshly
// generated key and device id. With redirects off, a 3xx reply counts as a failure.
if(File.Exists(statePath)){try{var d=Map(Json.DeserializeObject(Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(statePath),null,DataProtectionScope.CurrentUser))));key.FromXmlString(Str(d,"key"));Device=Str(d,"device");License=Str(d,"license");DarkMode=d.ContainsKey("dark_mode")&&Convert.ToBoolean(d["dark_mode"]);}catch{throw new Exception("L’identité locale ne peut pas être déchiffrée. Utilisez le même compte Windows ou demandez une réaffectation de licence.");}}else Save();http=new HttpClient(new HttpClientHandler{AllowAutoRedirect=false}){Timeout=TimeSpan.FromSeconds(180)};}
/// <summary>
/// For the LAN host, the certificate must match the name and the pinned SHA-256 of its raw bytes,
/// and the current UTC time must fall inside its validity window; chain errors are not checked
/// there. Any other host must have no policy errors.
/// </summary>
static bool ValidateServer(object sender,X509Certificate cert,X509Chain chain,System.Net.Security.SslPolicyErrors errors){var r=sender as System.Net.HttpWebRequest;if(r!=null&&r.RequestUri.Host=="192.168.1.200")return cert!=null&&(errors&System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)==0&&Hex(SHA256.Create().ComputeHash(new X509Certificate2(cert).RawData))=="182c4bb1da6f593d5421ce7991241a4e3391ff96c283d42ea85d3718cc940e9c"&&DateTime.UtcNow>=new X509Certificate2(cert).NotBefore.ToUniversalTime()&&DateTime.UtcNow<new X509Certificate2(cert).NotAfter.ToUniversalTime();return errors==System.Net.Security.SslPolicyErrors.None;}
/// <summary>
/// Map throws if the value is not a JSON object; Array returns an empty array for non-arrays; Str
/// gives "" and Num gives 0 for missing keys. Hex of bytes 0x0A,0xFF is "0aff".
/// </summary>
internal static Dictionary<string,object> Map(object o){return (Dictionary<string,object>)o;}internal static object[] Array(object o){return o as object[]??new object[0];}internal static string Str(Dictionary<string,object> d,string k){return d.ContainsKey(k)&&d[k]!=null?Convert.ToString(d[k]):"";}internal static long Num(Dictionary<string,object> d,string k){return d.ContainsKey(k)?Convert.ToInt64(d[k]):0;}internal static string Hex(byte[] b){return BitConverter.ToString(b).Replace("-","").ToLowerInvariant();}internal static string Hash(string s){using(var h=SHA256.Create())return Hex(h.ComputeHash(Encoding.UTF8.GetBytes(s)));} 
/// <summary>
/// Writing to a ".new" file and then replacing or moving it leaves the old state intact if the
/// write fails.
/// </summary>
internal void Save(){var payload=new Dictionary<string,object>{{"key",key.ToXmlString(true)},{"device",Device},{"license",License},{"dark_mode",DarkMode}};var data=ProtectedData.Protect(Encoding.UTF8.GetBytes(Json.Serialize(payload)),null,DataProtectionScope.CurrentUser);string tmp=statePath+".new";File.WriteAllBytes(tmp,data);if(File.Exists(statePath))File.Replace(tmp,statePath,null);else File.Move(tmp,statePath);}
/// <summary>
/// Holds only the public modulus and exponent, base64-encoded, with the device id.
/// </summary>
internal Dictionary<string,object> Identity(){var p=key.ExportParameters(false);return new Dictionary<string,object>{{"device",Device},{"n",Convert.ToBase64String(p.Modulus)},{"e",Convert.ToBase64String(p.Exponent)}};}
/// <summary>
/// The server must rebuild this newline-joined string exactly; unsigned calls hash "" in place of
/// the token. The lock serializes use of the shared RSA provider.
/// </summary>
HttpRequestMessage Signed(string path,object data,bool session){string body=Json.Serialize(data);string ts=((long)(DateTime.UtcNow-new DateTime(1970,1,1)).TotalSeconds).ToString();string nonce=Guid.NewGuid().ToString("N");string canonical=string.Join("\n",new[]{"V1","POST",path,ts,nonce,Hash(body),Hash(session?Token:"")});byte[] sig;lock(key)sig=key.SignData(Encoding.UTF8.GetBytes(canonical),CryptoConfig.MapNameToOID("SHA256"));var r=new HttpRequestMessage(HttpMethod.Post,BaseUrl+path);r.Content=new StringContent(body,Encoding.UTF8,"application/json");r.Headers.Add("X-V1-Time",ts);r.Headers.Add("X-V1-Nonce",nonce);r.Headers.Add("X-V1-Signature",Convert.ToBase64String(sig));if(session)r.Headers.Authorization=new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer",Token);return r;}
/// <summary>
/// Falls back to "Service indisponible (503)." style text when the body is not JSON or lacks
/// "error".
/// </summary>
async Task<Exception> Failure(HttpResponseMessage response){string message="Service indisponible ("+(int)response.StatusCode+").";try{var payload=Map(Json.DeserializeObject(await response.Content.ReadAsStringAsync()));if(payload.ContainsKey("error"))message=Str(payload,"error");}catch{}return new Exception(message);}
internal async Task<object> Request(string path,object data,bool session=true){using(var request=Signed(path,data,session))using(var response=await http.SendAsync(request)){if(!response.IsSuccessStatusCode)throw await Failure(response);return Json.DeserializeObject(await response.Content.ReadAsStringAsync());}}
/// <summary>
/// The license is stored only after the server accepts it; a reply without "expires" throws.
/// </summary>
internal async Task Activate(string code){var req=Identity();req["license"]=code.Trim();var r=Map(await Request("/client-api/v1/activate",req,false));License=code.Trim();Token=Str(r,"token");Expires=Convert.ToDouble(r["expires"]);Save();}
/// <summary>
/// Checks only that a token exists, not Expires.
/// </summary>
internal async Task EnsureSession(){if(string.IsNullOrEmpty(Token))await Activate(License);}
/// <summary>
/// Retries once, after reactivating, only when the error text is exactly "Session à renouveler.";
/// other failures propagate.
/// </summary>
internal async Task<object> Rpc(string op,object payload=null){await EnsureSession();var body=new Dictionary<string,object>{{"op",op},{"payload",payload??new Dictionary<string,object>()}};try{return await Request("/client-api/v1/rpc",body);}catch(Exception ex){if(ex.Message!="Session à renouveler.")throw;}await Activate(License);return await Request("/client-api/v1/rpc",body);} 
/// <summary>
/// Unsigned GET that needs no session.
/// </summary>
internal async Task<Dictionary<string,object>> Plans(){using(var response=await http.GetAsync(BaseUrl+"/client-api/v1/plans")){if(!response.IsSuccessStatusCode)throw await Failure(response);return Map(Json.DeserializeObject(await response.Content.ReadAsStringAsync()));}}
/// <summary>
/// Streams into a uniquely named ".part" file, then swaps it into place; finally deletes the part
/// file if something failed. Unlike Rpc, it does not retry on session expiry.
/// </summary>
internal async Task Export(string dataset,string view,string format,string path){await EnsureSession();var body=new Dictionary<string,object>{{"dataset",dataset},{"view",view},{"format",format}};string partial=path+"."+Guid.NewGuid().ToString("N")+".part";try{using(var request=Signed("/client-api/v1/export",body,true))using(var response=await http.SendAsync(request,HttpCompletionOption.ResponseHeadersRead)){if(!response.IsSuccessStatusCode)throw await Failure(response);using(var source=await response.Content.ReadAsStreamAsync())using(var target=new FileStream(partial,FileMode.CreateNew,FileAccess.Write,FileShare.None,65536,true)){await source.CopyToAsync(target,65536);}}if(File.Exists(path))File.Replace(partial,path,null);else File.Move(partial,path);}finally{if(File.Exists(partial))File.Delete(partial);}}
/// <summary>
/// Does not call Save.
/// </summary>
public void Dispose(){http.Dispose();key.Dispose();}}

// A stand-in for the analytics server, which is outside code: it listens on localhost only, at the
// address the helpers use with the /localurls switch, checks and prints each event, and answers as
// the server does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

namespace AnalyticsServer
{
    public static class Program
    {
        /// <summary>
        /// The hash key the client signs form bodies with (AnalyticsHelper._md5HashKey).
        /// </summary>
        private const string HashKey = "ANALYTICS_HASH_KEY_PLACEHOLDER";
        private const string JsonPath = "/installer";
        private static readonly string[] FormPaths = { "/statistics", "/hardware", "/email" };

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? args[0] : "8085";
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Console.WriteLine($"Analytics stand-in listening on http://localhost:{port}/");
            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var path = request.Url.AbsolutePath;
                var pairs = new List<KeyValuePair<string, string>>();
                var accepted = request.HttpMethod == "POST" &&
                    (path == JsonPath ? TryReadJson(body, pairs) : FormPaths.Contains(path) && TryReadSignedForm(body, pairs));
                Console.WriteLine($"{path} Session-Id={request.Headers["Session-Id"]} {(accepted ? "accepted" : "rejected")}: " +
                    string.Join("&", pairs.Select(p => $"{p.Key}={p.Value}")));
                var reply = Encoding.UTF8.GetBytes(accepted ? "{\"status\":\"success\",\"result\":1}" : "{\"status\":\"error\",\"result\":0}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        private static bool TryReadJson(string body, List<KeyValuePair<string, string>> pairs)
        {
            try
            {
                pairs.AddRange(new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(body));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each pair is split at its first '=' and its key and value are URL-decoded. The body is
        /// accepted when md5 is the MD5 of all the other values in order followed by the hash key.
        /// </summary>
        private static bool TryReadSignedForm(string body, List<KeyValuePair<string, string>> pairs)
        {
            foreach (var pair in body.Split('&'))
            {
                var separator = pair.IndexOf('=');
                if (separator < 0)
                    return false;
                pairs.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(pair.Substring(0, separator)),
                    WebUtility.UrlDecode(pair.Substring(separator + 1))));
            }
            var signature = pairs.LastOrDefault();
            if (signature.Key != "md5")
                return false;
            var signed = string.Concat(pairs.Take(pairs.Count - 1).Select(p => p.Value)) + HashKey;
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(signed)).Select(b => b.ToString("x2"))) == signature.Value;
        }
    }
}

// Stand-in for the app's REST backend: the ID-token scheme it accepts, `<userName>.<base64url(HMACSHA256(secret, userName))>`.
// Linkable on its own (<Compile Include>); without the server's other part the class is internal there.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SafetyProduct.Server
{
    static partial class BackendServer
    {
        public static string TokenFor(string userName, string secret)
        {
            var mac = HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(userName));
            return userName + "." + Convert.ToBase64String(mac).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string UserOfToken(string token, string secret)
        {
            var dot = token?.LastIndexOf('.') ?? -1;
            if (dot <= 0) return null;
            var user = token.Substring(0, dot);
            var expected = Encoding.UTF8.GetBytes(TokenFor(user, secret));
            return CryptographicOperations.FixedTimeEquals(expected, Encoding.UTF8.GetBytes(token)) ? user : null;
        }

        public static string SecretFromSeed(string seedPath) =>
            JsonNode.Parse(File.ReadAllText(seedPath), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })?["tokenSecret"]?.GetValue<string>();
    }
}

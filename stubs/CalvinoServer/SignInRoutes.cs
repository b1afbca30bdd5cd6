// Stand-in for the CALVINO sign-in server (OpenID Connect): discovery, signing keys, authorize,
// token (authorization code with PKCE, refresh token), userinfo and end-session. The tokens it
// issues are the ones the API part accepts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalvinoServer
{
    internal sealed class Grant
    {
        public string SessionId;
        public DateTime Expires;
        public bool Revoked;
    }

    internal sealed class CodeGrant
    {
        public string ClientId, RedirectUri, Challenge, ChallengeMethod, Nonce, Scope, SessionId;
        public DateTime Expires;
    }

    /// <summary>Every token the server issued, by kind; a session ends all its tokens.</summary>
    internal sealed class TokenStore
    {
        public const int AccessTokenLifetime = 3600;
        private readonly object _sync = new object();
        private readonly Dictionary<string, Grant> _access = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _refresh = new Dictionary<string, Grant>();
        private readonly Dictionary<string, CodeGrant> _codes = new Dictionary<string, CodeGrant>();
        public readonly RSA Key = RSA.Create(2048);
        public readonly string KeyId = Guid.NewGuid().ToString("N");
        public readonly DataStore Store;

        public TokenStore(DataStore store) { Store = store; }

        public static string NewToken() => Base64Url(RandomNumberGenerator.GetBytes(32));

        public static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public string IssueAccessToken(string sessionId)
        {
            var token = NewToken();
            lock (_sync) _access[token] = new Grant { SessionId = sessionId, Expires = DateTime.UtcNow.AddSeconds(AccessTokenLifetime) };
            return token;
        }

        public string IssueRefreshToken(string sessionId)
        {
            var token = NewToken();
            lock (_sync) _refresh[token] = new Grant { SessionId = sessionId, Expires = DateTime.UtcNow.AddDays(30) };
            return token;
        }

        public bool IsValidAccessToken(string token)
        {
            lock (_sync) return token != null && _access.TryGetValue(token, out var g) && !g.Revoked && g.Expires > DateTime.UtcNow;
        }

        /// <summary>A refresh token is used once: it is revoked as it is taken.</summary>
        public Grant TakeRefreshToken(string token)
        {
            lock (_sync)
            {
                if (token == null || !_refresh.TryGetValue(token, out var g) || g.Revoked || g.Expires <= DateTime.UtcNow)
                    return null;
                g.Revoked = true;
                return g;
            }
        }

        public void AddCode(string code, CodeGrant grant) { lock (_sync) _codes[code] = grant; }

        public CodeGrant TakeCode(string code)
        {
            lock (_sync)
            {
                if (code == null || !_codes.TryGetValue(code, out var g))
                    return null;
                _codes.Remove(code);
                return g.Expires > DateTime.UtcNow ? g : null;
            }
        }

        public void EndSession(string sessionId)
        {
            lock (_sync)
            {
                foreach (var g in _access.Values.Concat(_refresh.Values).Where(x => x.SessionId == sessionId))
                    g.Revoked = true;
            }
        }

        public string SignJwt(JsonObject payload)
        {
            var header = new JsonObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = KeyId };
            var input = Base64Url(Encoding.UTF8.GetBytes(header.ToJsonString())) + "." + Base64Url(Encoding.UTF8.GetBytes(payload.ToJsonString()));
            var signature = Key.SignData(Encoding.ASCII.GetBytes(input), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return input + "." + Base64Url(signature);
        }

        /// <summary>The payload of a token this server signed, or null when the signature does not hold.</summary>
        public JsonObject ReadJwt(string jwt)
        {
            var parts = jwt?.Split('.');
            if (parts == null || parts.Length != 3)
                return null;
            if (!Key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromBase64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                return null;
            return JsonNode.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[1]))) as JsonObject;
        }

        private static byte[] FromBase64Url(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
    }

    internal static class SignInRoutes
    {
        public static string BaseUrl(HttpRequest request) => request.Scheme + "://" + request.Host.Value;

        public static void Map(WebApplication app, DataStore store, TokenStore tokens)
        {
            var account = store.Account;

            app.MapGet("/.well-known/openid-configuration", (HttpRequest req) =>
            {
                var b = BaseUrl(req);
                return Json(new JsonObject
                {
                    ["issuer"] = b,
                    ["authorization_endpoint"] = b + "/connect/authorize",
                    ["token_endpoint"] = b + "/connect/token",
                    ["userinfo_endpoint"] = b + "/connect/userinfo",
                    ["end_session_endpoint"] = b + "/connect/endsession",
                    ["jwks_uri"] = b + "/jwks",
                    ["response_types_supported"] = new JsonArray("code"),
                    ["response_modes_supported"] = new JsonArray("query", "fragment", "form_post"),
                    ["grant_types_supported"] = new JsonArray("authorization_code", "refresh_token"),
                    ["subject_types_supported"] = new JsonArray("public"),
                    ["id_token_signing_alg_values_supported"] = new JsonArray("RS256"),
                    ["code_challenge_methods_supported"] = new JsonArray("S256", "plain"),
                    ["scopes_supported"] = new JsonArray("openid", "profile", "email", "offline_access"),
                    ["token_endpoint_auth_methods_supported"] = new JsonArray("client_secret_post", "client_secret_basic", "none"),
                    ["claims_supported"] = new JsonArray("sub", "ProfileID", "name", "preferred_username", "email")
                });
            });

            app.MapGet("/jwks", () =>
            {
                var p = tokens.Key.ExportParameters(false);
                return Json(new JsonObject
                {
                    ["keys"] = new JsonArray(new JsonObject
                    {
                        ["kty"] = "RSA", ["use"] = "sig", ["alg"] = "RS256", ["kid"] = tokens.KeyId,
                        ["n"] = TokenStore.Base64Url(p.Modulus), ["e"] = TokenStore.Base64Url(p.Exponent)
                    })
                });
            });

            // The one configured user is signed in at once; the browser goes straight back to the
            // client with the code.
            app.MapGet("/connect/authorize", (HttpRequest req) =>
            {
                var q = req.Query;
                string redirectUri = q["redirect_uri"], clientId = q["client_id"], state = q["state"];
                if (string.IsNullOrEmpty(redirectUri) || clientId != account.ClientId || q["response_type"] != "code")
                    return Results.BadRequest("invalid authorize request");

                var code = TokenStore.NewToken();
                tokens.AddCode(code, new CodeGrant
                {
                    ClientId = clientId, RedirectUri = redirectUri, Challenge = q["code_challenge"], ChallengeMethod = q["code_challenge_method"],
                    Nonce = q["nonce"], Scope = q["scope"], SessionId = Guid.NewGuid().ToString("N"), Expires = DateTime.UtcNow.AddMinutes(5)
                });

                var values = new List<KeyValuePair<string, string>> { new("code", code), new("scope", q["scope"]) };
                if (state != null) values.Add(new("state", state));
                if (q["response_mode"] == "form_post")
                {
                    var inputs = string.Concat(values.Select(v => $"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(v.Key)}\" value=\"{WebUtility.HtmlEncode(v.Value)}\"/>"));
                    return Results.Content($"<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"{WebUtility.HtmlEncode(redirectUri)}\">{inputs}</form></body></html>", "text/html");
                }
                var query = string.Join("&", values.Select(v => v.Key + "=" + Uri.EscapeDataString(v.Value ?? "")));
                var separator = q["response_mode"] == "fragment" ? "#" : (redirectUri.Contains('?') ? "&" : "?");
                return Results.Redirect(redirectUri + separator + query);
            });

            app.MapPost("/connect/token", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                string grantType = form["grant_type"];
                if (grantType == "authorization_code")
                {
                    var grant = tokens.TakeCode(form["code"]);
                    if (grant == null || grant.RedirectUri != form["redirect_uri"] || (form.ContainsKey("client_id") && grant.ClientId != form["client_id"]))
                        return TokenError("invalid_grant");
                    if (!string.IsNullOrEmpty(grant.Challenge))
                    {
                        string verifier = form["code_verifier"];
                        var expected = grant.ChallengeMethod == "plain" ? verifier
                            : verifier == null ? null : TokenStore.Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
                        if (expected != grant.Challenge)
                            return TokenError("invalid_grant");
                    }
                    return TokenResponse(req, grant.SessionId, grant.ClientId, grant.Nonce, grant.Scope, true);
                }
                if (grantType == "refresh_token")
                {
                    var grant = tokens.TakeRefreshToken(form["refresh_token"]);
                    if (grant == null)
                        return TokenError("invalid_grant");
                    return TokenResponse(req, grant.SessionId, account.ClientId, null, null, false);
                }
                return TokenError("unsupported_grant_type");
            });

            Delegate userInfo = (HttpRequest req) =>
            {
                if (!tokens.IsValidAccessToken(ApiRoutes.BearerToken(req)))
                    return Results.Unauthorized();
                return Json(new JsonObject
                {
                    ["sub"] = account.LoginID, ["ProfileID"] = account.ProfileID, ["name"] = store.UserName(Guid.Parse(account.ProfileID)),
                    ["preferred_username"] = account.Username, ["email"] = store.UserEmail(Guid.Parse(account.ProfileID))
                });
            };
            app.MapGet("/connect/userinfo", userInfo);
            app.MapPost("/connect/userinfo", userInfo);

            app.MapGet("/connect/endsession", (HttpRequest req) =>
            {
                var q = req.Query;
                var idToken = tokens.ReadJwt(q["id_token_hint"]);
                var sid = (string)idToken?["sid"];
                if (sid != null)
                    tokens.EndSession(sid);

                string postLogout = q["post_logout_redirect_uri"];
                if (!string.IsNullOrEmpty(postLogout))
                {
                    string state = q["state"];
                    return Results.Redirect(state == null ? postLogout : postLogout + (postLogout.Contains('?') ? "&" : "?") + "state=" + Uri.EscapeDataString(state));
                }
                return Results.Content("<html><body>You are signed out.</body></html>", "text/html");
            });

            IResult TokenResponse(HttpRequest req, string sessionId, string clientId, string nonce, string scope, bool withIdToken)
            {
                var accessToken = tokens.IssueAccessToken(sessionId);
                var result = new JsonObject
                {
                    ["access_token"] = accessToken,
                    ["token_type"] = "Bearer",
                    ["expires_in"] = TokenStore.AccessTokenLifetime,
                    ["refresh_token"] = tokens.IssueRefreshToken(sessionId),
                    ["scope"] = scope ?? "openid profile offline_access"
                };
                if (withIdToken)
                {
                    var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    var hash = SHA256.HashData(Encoding.ASCII.GetBytes(accessToken));
                    var claims = new JsonObject
                    {
                        ["iss"] = BaseUrl(req), ["aud"] = clientId, ["sub"] = account.LoginID, ["ProfileID"] = account.ProfileID,
                        ["name"] = store.UserName(Guid.Parse(account.ProfileID)), ["preferred_username"] = account.Username,
                        ["iat"] = now, ["nbf"] = now, ["exp"] = now + TokenStore.AccessTokenLifetime, ["auth_time"] = now,
                        ["sid"] = sessionId, ["idp"] = "local", ["amr"] = new JsonArray("pwd"),
                        ["at_hash"] = TokenStore.Base64Url(hash.Take(hash.Length / 2).ToArray())
                    };
                    if (nonce != null)
                        claims["nonce"] = nonce;
                    result["id_token"] = tokens.SignJwt(claims);
                }
                return Json(result);
            }
        }

        private static IResult TokenError(string error) => Results.Content(new JsonObject { ["error"] = error }.ToJsonString(), "application/json", statusCode: 400);

        private static IResult Json(JsonObject json) => Results.Content(json.ToJsonString(), "application/json");
    }
}

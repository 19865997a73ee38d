// Stand-in for Baidu's speech servers (token, text2audio and server_api), which cannot be reached
// from here. The real Baidu.AI SDK keeps its own URLs: the stand-in becomes this process's web
// proxy on 127.0.0.1, answers HTTPS through CONNECT with a self-signed certificate that only it
// is trusted with, and does the work itself: it issues tokens, speaks a text as its UTF-8 bytes
// (audio/mp3), and recognizes speech as the UTF-8 text of its bytes, so text to audio to text
// round-trips.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace BaiduSpeech;

public static class BaiduSpeechStandIn
{
    private static readonly ConcurrentDictionary<string, bool> Tokens = new();
    private static TcpListener _listener;
    private static X509Certificate2 _certificate;

    public static void Start()
    {
        lock (Tokens)
        {
            if (_listener != null)
            {
                return;
            }
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=baidu-speech-stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            _certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy($"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}");
#pragma warning disable SYSLIB0014 // the Baidu.AI SDK uses HttpWebRequest, which reads this callback
            ServicePointManager.ServerCertificateValidationCallback = (_, certificate, _, errors) =>
                errors == SslPolicyErrors.None || certificate?.GetCertHashString() == _certificate.GetCertHashString();
            _ = AcceptAsync();
        }
    }

    private static async Task AcceptAsync()
    {
        while (true)
        {
            var client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
            _ = HandleAsync(client);
        }
    }

    private static async Task HandleAsync(TcpClient client)
    {
        using (client)
        {
            Stream stream = client.GetStream();
            var (target, body) = await ReadRequestAsync(stream).ConfigureAwait(false);
            if (!target.StartsWith("http"))
            {
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n")).ConfigureAwait(false);
                var ssl = new SslStream(stream);
                await ssl.AuthenticateAsServerAsync(_certificate).ConfigureAwait(false);
                stream = ssl;
                (target, body) = await ReadRequestAsync(stream).ConfigureAwait(false);
            }
            var (contentType, content) = Answer(target, body);
            var head = $"HTTP/1.1 200 OK\r\nContent-Type: {contentType}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head).Concat(content).ToArray()).ConfigureAwait(false);
            await stream.FlushAsync().ConfigureAwait(false);
        }
    }

    private static (string ContentType, byte[] Content) Answer(string target, byte[] body)
    {
        var path = target.Split('?')[0];
        // Any client_id and client_secret get a token here, where Baidu's token endpoint rejects
        // unknown credentials.
        if (path.EndsWith("/oauth/2.0/token"))
        {
            var token = Guid.NewGuid().ToString("N");
            // Tokens are kept for the life of the process and never expire here, despite the
            // expires_in sent back.
            Tokens[token] = true;
            return Json(new JObject { ["access_token"] = token, ["expires_in"] = 2592000, ["scope"] = "audio_voice_assistant_get audio_tts_post" });
        }
        if (path.EndsWith("/text2audio"))
        {
            var form = Encoding.UTF8.GetString(body).Split('&').Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0], p => WebUtility.UrlDecode(p.ElementAtOrDefault(1) ?? ""));
            return !Tokens.ContainsKey(form.GetValueOrDefault("tok", ""))
                ? Json(new JObject { ["err_no"] = 502, ["err_msg"] = "token invalid" })
                : ("audio/mp3", Encoding.UTF8.GetBytes(form.GetValueOrDefault("tex", "")));
        }
        if (path.EndsWith("/server_api"))
        {
            var request = JObject.Parse(Encoding.UTF8.GetString(body));
            return !Tokens.ContainsKey((string)request["token"] ?? "")
                ? Json(new JObject { ["err_no"] = 3302, ["err_msg"] = "token invalid" })
                : Json(new JObject
                {
                    ["err_no"] = 0,
                    ["err_msg"] = "success.",
                    ["result"] = new JArray(Encoding.UTF8.GetString(Convert.FromBase64String((string)request["speech"])))
                });
        }
        return Json(new JObject { ["err_no"] = 3300, ["err_msg"] = "unknown path " + path });
    }

    private static (string, byte[]) Json(JObject value) => ("application/json", Encoding.UTF8.GetBytes(value.ToString()));

    private static async Task<(string Target, byte[] Body)> ReadRequestAsync(Stream stream)
    {
        var head = new StringBuilder();
        var one = new byte[1];
        while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one).ConfigureAwait(false) == 1)
        {
            head.Append((char)one[0]);
        }
        var lines = head.ToString().Split("\r\n");
        var length = lines.Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
            .Select(l => int.Parse(l[15..])).FirstOrDefault();
        var body = new byte[length];
        await stream.ReadExactlyAsync(body).ConfigureAwait(false);
        return (lines[0].Split(' ')[1], body);
    }
}

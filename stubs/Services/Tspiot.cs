// Stand-in for the TSPIoT marking module that the marking check (Application) calls over HTTPS. It
// serves one register; its login and password (--tspiot-login, --tspiot-password) are handed out by
// api/v1/settings/lm/{serial} and required, as Basic credentials, by api/v2/codes/check, which
// answers each code from its form: a GS1 code ("01", a GTIN with its check digit, "21", a serial).
// Its certificate, made for localhost on the first start, is kept in
// ~/.config/milator-standins/tspiot-localhost.pem, the same for every checkout and build; Mono
// trusts it after `cert-sync --user ~/.config/milator-standins/tspiot-localhost.pem`.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using static Standin;

/// <summary>
/// Serves HTTPS on the IPv4 and IPv6 loopback at the given port, using a self-signed localhost
/// certificate that Certificate creates once and then reloads from its PEM and key files. The
/// settings route hands out the login and password only for the single fixed register serial. The
/// check route compares the Basic header with those credentials and judges each code by its layout:
/// it needs "01" first, "21" at offset 16 and at least 19 characters. A code is valid when its
/// GTIN's GS1 check digit matches.
/// </summary>
static class Tspiot
{
    const string KktSerial = "00106700000001";

    public static X509Certificate2 Certificate()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "milator-standins");
        string cert = Path.Combine(folder, "tspiot-localhost.pem"), key = Path.Combine(folder, "tspiot-localhost.key");
        if (!File.Exists(cert) || !File.Exists(key))
        {
            Directory.CreateDirectory(folder);
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(10));
            File.WriteAllText(cert, made.ExportCertificatePem());
            File.WriteAllText(key, rsa.ExportRSAPrivateKeyPem());
        }
        return X509Certificate2.CreateFromPemFile(cert, key);
    }

    static bool ValidGtin(string gtin)
    {
        if (gtin.Length != 14 || !gtin.All(char.IsDigit)) return false;
        int sum = 0;
        for (int i = 0; i < 13; i++) sum += (gtin[12 - i] - '0') * (i % 2 == 0 ? 3 : 1);
        return (10 - sum % 10) % 10 == gtin[13] - '0';
    }

    static JsonObject Check(string code)
    {
        var answer = new JsonObject { ["code"] = code };
        string[] groups = code.Split('\u001d');
        if (code.Length < 19 || !code.StartsWith("01") || code.Substring(16, 2) != "21")
        {
            answer["valid"] = false;
            answer["message"] = "Код не соответствует формату GS1";
            return answer;
        }
        string gtin = code.Substring(2, 14);
        answer["gtin"] = gtin;
        answer["serial"] = groups[0].Substring(18);
        answer["valid"] = ValidGtin(gtin);
        answer["message"] = ValidGtin(gtin) ? "Код проверен" : "Неверная контрольная цифра GTIN";
        return answer;
    }

    public static WebApplication Build(int port, string login, string password)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
        var certificate = Certificate();
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate));
            kestrel.Listen(IPAddress.IPv6Loopback, port, listen => listen.UseHttps(certificate));
        });
        builder.Logging.ClearProviders();
        var app = builder.Build();

        app.MapGet("/api/v1/dkktList", () => Results.Json(new JsonObject
        {
            ["kkt"] = new JsonArray(new JsonObject
            {
                ["kktSerial"] = KktSerial, ["fnSerial"] = "7380440700000001", ["kktInn"] = "7700000000",
                ["kktRnm"] = "0000000001000001", ["modelName"] = "stand-in", ["shiftState"] = "closed",
            })
        }));

        app.MapGet("/api/v1/settings/lm/{serial}", (string serial) => serial != KktSerial
            ? Results.NotFound(new JsonObject { ["message"] = "ККТ не найдена" })
            : Results.Json(new JsonObject { ["address"] = "localhost", ["port"] = port, ["login"] = login, ["password"] = password }));

        app.MapPost("/api/v2/codes/check", async (HttpRequest request) =>
        {
            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password));
            if (request.Headers.Authorization.ToString() != expected)
                return Results.Json(new JsonObject { ["message"] = "Неверный логин или пароль" }, statusCode: 401);
            var codes = (await Body(request))["codes"]?.AsArray() ?? new JsonArray();
            if (codes.Count == 0) return Results.Json(new JsonObject { ["message"] = "Не переданы коды" }, statusCode: 400);
            return Results.Json(new JsonObject { ["codes"] = new JsonArray(codes.Select(c => (JsonNode)Check(Text(c))).ToArray()) });
        });

        return app;
    }
}

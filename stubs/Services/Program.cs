// Stand-ins for the services that the till's library calls over HTTP, each on the loopback
// address: the Checkbox fiscal gateway, Checkbox Kasa Manager, Webkassa and NewCas, and the local
// services of the Alfa card terminal, the Mertech QR display and the TSPIoT marking module (see
// README). They do the services' work from what their clients send: credentials and tokens, shifts,
// cash, numbered documents, totals, and the refusals that the clients read.
//
//   dotnet StandinServices.dll --checkbox-login L --checkbox-password P --checkbox-licence-key K
//       --webkassa-login L --webkassa-password P --webkassa-cashbox C
//       --tspiot-login L --tspiot-password P [--tspiot-port 8443]
using System.Text.Json.Nodes;

var options = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    options[args[i].TrimStart('-')] = args[i + 1];
}

string Option(string name, string fallback = null) =>
    options.TryGetValue(name, out var value) ? value : fallback ?? throw new ArgumentException($"--{name} is required");

var services = new List<WebApplication>
{
    CheckboxGateway.Build("http://127.0.0.1:9100", Option("checkbox-login"), Option("checkbox-password"), Option("checkbox-licence-key")),
    KasaManager.Build("http://127.0.0.1:9200"),
    Webkassa.Build("http://127.0.0.1:9300", Option("webkassa-login"), Option("webkassa-password"), Option("webkassa-cashbox")),
    NewCas.Build("http://localhost:4445"),
    AlfaTerminal.Build("http://127.0.0.1:40101"),
    MertechDisplay.Build("http://localhost:1234"),
    Tspiot.Build(int.Parse(Option("tspiot-port", "8443")), Option("tspiot-login"), Option("tspiot-password")),
};

await Task.WhenAll(services.Select(service => service.RunAsync()));

static class Standin
{
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        return builder.Build();
    }

    public static async Task<JsonNode> Body(HttpRequest request) =>
        JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) ?? new JsonObject();

    public static decimal Number(JsonNode node) => node == null ? 0m : decimal.Parse(node.ToJsonString().Trim('"'), System.Globalization.CultureInfo.InvariantCulture);

    public static string Text(JsonNode node) => node?.GetValue<string>() ?? "";

    public static string Money(decimal value) => value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>A receipt line with the amount on the right of the paper's width.</summary>
    public static string Line(string left, string right, int width)
    {
        int room = Math.Max(1, width - right.Length - 1);
        if (left.Length > room) left = left.Substring(0, room);
        return left.PadRight(width - right.Length) + right;
    }

    public static string Now() => DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
}

// Stand-in for the driver service of the Mertech QR payment display (a device's) at
// localhost:1234, which QRDisplayMertech calls. A shown payment QR stays PENDING until the run plays
// the customer: POST /customer/pay or /customer/cancel (stand-in only), or until its ttl minutes
// pass. Settings are kept as the driver was last given them.
using System.Text.Json.Nodes;
using static Standin;

static class MertechDisplay
{
    public static WebApplication Build(string url)
    {
        var app = Create(url);
        var gate = new object();
        JsonNode settings = new JsonObject();
        string status = "EMPTY";
        DateTime expires = DateTime.MaxValue;

        string Status()
        {
            if (status == "PENDING" && DateTime.Now > expires) status = "REJECTED";
            return status;
        }

        IResult Locked(Func<IResult> work)
        {
            lock (gate) return work();
        }

        app.MapPost("/showInfoQR", async (HttpRequest request) =>
        {
            var body = await Body(request);
            return Locked(() =>
            {
                if (Text(body["infoQR"]) == "") return Results.BadRequest(new JsonObject { ["status"] = "ERROR" });
                status = "STATIC";
                return Results.Ok(new JsonObject { ["status"] = "OK" });
            });
        });

        app.MapPost("/showQR", async (HttpRequest request) =>
        {
            var body = await Body(request);
            return Locked(() =>
            {
                if (Number(body["amount"]) <= 0) return Results.BadRequest(new JsonObject { ["status"] = "ERROR" });
                status = "PENDING";
                expires = DateTime.Now.AddMinutes((double)(body["ttl"] == null ? 5 : Number(body["ttl"])));
                return Results.Ok(new JsonObject { ["status"] = "OK" });
            });
        });

        app.MapGet("/getDynamicQRStatus", () => Locked(() => Results.Ok(new JsonObject { ["status"] = "OK", ["dynamicQRStatus"] = Status() })));

        app.MapPost("/clearScreen", () => Locked(() =>
        {
            status = "EMPTY";
            return Results.Ok(new JsonObject { ["status"] = "OK" });
        }));

        // The display is reached over a serial port, so a setting without one is refused.
        app.MapPost("/updateDriverSettings", async (HttpRequest request) =>
        {
            var body = await Body(request);
            return Locked(() =>
            {
                var given = body["settings"];
                if (given == null || Text(given["deviceConnection"]?["portName"]) == "")
                    return Results.BadRequest(new JsonObject { ["status"] = "ERROR" });
                settings = given.DeepClone();
                return Results.Ok(new JsonObject { ["status"] = "OK" });
            });
        });

        app.MapGet("/getDriverSettings", () => Locked(() => Results.Ok(new JsonObject { ["settings"] = settings.DeepClone(), ["status"] = "OK" })));

        app.MapPost("/customer/{action}", (string action) => Locked(() =>
        {
            if (Status() != "PENDING" || (action != "pay" && action != "cancel")) return Results.Conflict(new JsonObject { ["status"] = Status() });
            status = action == "pay" ? "ACCEPTED" : "CANCELED";
            return Results.Ok(new JsonObject { ["status"] = status });
        }));

        return app;
    }
}

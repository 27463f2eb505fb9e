// Stand-in for Checkbox Kasa Manager, the local program at 127.0.0.1:9200/api/v1/ that
// KasaManagerCheckboxUA calls. Sums are in kopecks and quantities in thousandths, as the client
// sends them. A call needs a bearer token; a refusal is an HTTP error with a message.
using System.Text.Json.Nodes;
using static Standin;

static class KasaManager
{
    public static WebApplication Build(string url)
    {
        var app = Create(url);
        var gate = new object();
        bool shiftOpen = false;
        int shiftId = 0, transactionId = 0;
        long cash = 0;

        IResult Refuse(int status, string message) => Results.Json(new JsonObject { ["message"] = message }, statusCode: status);

        IResult Done(string type, string customId) => Results.Json(new JsonObject
        {
            ["id"] = Guid.NewGuid().ToString(),
            ["type"] = type,
            ["transaction_id"] = ++transactionId,
            ["shift_id"] = shiftId,
            ["custom_id"] = customId,
            ["status"] = "DONE",
            ["fiscal_code"] = "KM" + transactionId.ToString("D8"),
            ["created_at"] = DateTime.UtcNow,
            ["updated_at"] = DateTime.UtcNow,
        }, statusCode: 201);

        async Task<IResult> Call(HttpRequest request, Func<JsonNode, IResult> work)
        {
            var body = request.ContentLength > 0 ? await Body(request) : new JsonObject();
            lock (gate)
            {
                string authorization = request.Headers.Authorization.ToString();
                // Any non-empty bearer token is accepted in this stub, because no token is checked
                // against an issued one, whereas a real service refuses a token it did not issue.
                if (!authorization.StartsWith("Bearer ") || authorization.Length <= 7)
                    return Refuse(401, "Не авторизовано");
                return work(body);
            }
        }

        app.MapGet("/api/v1/kasa/status", (HttpRequest request) => Call(request, body =>
            Results.Json(new JsonObject { ["status"] = "ACTIVE", ["shift_opened"] = shiftOpen, ["balance"] = cash })));

        app.MapPost("/api/v1/shift/open", (HttpRequest request) => Call(request, body =>
        {
            if (shiftOpen) return Refuse(400, "Зміну вже відкрито");
            shiftOpen = true;
            shiftId++;
            return Done("SHIFT_OPEN", null);
        }));

        app.MapPost("/api/v1/shift/close", (HttpRequest request) => Call(request, body =>
        {
            if (!shiftOpen) return Refuse(400, "Зміну не відкрито");
            shiftOpen = false;
            return Done("Z_REPORT", null);
        }));

        // Cash in and out: a negative value takes cash out.
        app.MapPost("/api/v1/receipt/service", (HttpRequest request) => Call(request, body =>
        {
            if (!shiftOpen) return Refuse(400, "Зміну не відкрито");
            long value = (long)Number(body["payment"]?["value"]);
            if (value == 0) return Refuse(422, "Сума службової операції не може бути нульовою");
            if (cash + value < 0) return Refuse(400, "Недостатньо готівки в касі");
            cash += value;
            return Done(value > 0 ? "SERVICE_IN" : "SERVICE_OUT", null);
        }));

        app.MapPost("/api/v1/receipt/sell", (HttpRequest request) => Call(request, body =>
        {
            if (!shiftOpen) return Refuse(400, "Зміну не відкрито");
            var goods = body["goods"]?.AsArray() ?? new JsonArray();
            if (goods.Count == 0) return Refuse(422, "Чек не містить товарів");
            bool isReturn = goods.All(g => g["is_return"]?.GetValue<bool>() == true);
            decimal total = goods.Sum(g => Math.Round(Number(g["price"]) * Number(g["quantity"]) / 1000m)
                - (g["discounts"] as JsonArray ?? new JsonArray()).Sum(d => Number(d["value"])))
                - (body["discounts"] as JsonArray ?? new JsonArray()).Sum(d => Number(d["value"]));
            var payments = body["payments"]?.AsArray() ?? new JsonArray();
            decimal paid = payments.Sum(p => Number(p["value"]));
            decimal paidCash = payments.Where(p => Text(p["type"]) == "CASH").Sum(p => Number(p["value"]));
            if (paid < total) return Refuse(422, "Сума оплати менша за суму чека");
            long cashMove = (long)Math.Max(0, paidCash - Math.Max(0, paid - total));
            if (isReturn && cashMove > cash) return Refuse(400, "Недостатньо готівки в касі");
            cash += isReturn ? -cashMove : cashMove;
            return Done(isReturn ? "RETURN" : "SELL", Text(body["custom_id"]));
        }));

        return app;
    }
}

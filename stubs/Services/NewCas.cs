// Stand-in for NewCas, the local fiscal core at localhost:4445 that NewCasKG calls. Every reply is
// HTTP 200 with a status (0 - Ok, 6 - fiscal core error, 7 - invalid argument) and, for a fiscal
// document, the fiscal module number and the document number that a return quotes.
using System.Text.Json.Nodes;
using static Standin;

/// <summary>
/// Runs an in-memory fiscal core over HTTP. Every POST goes through Call, which reads the JSON body
/// (or uses an empty object when no content length is sent), takes one lock shared by all routes,
/// and answers status 6 when no shift is open, except for selfTest and openDay. Fiscal documents
/// take the next number from one shared counter. An income receipt stores its total under its
/// "fmNumber/fdNumber" key, and a return draws down that balance and the cash.
/// </summary>
static class NewCas
{
    public static WebApplication Build(string url)
    {
        var app = Create(url);
        var gate = new object();
        var incomes = new Dictionary<string, decimal>();
        const string fmNumber = "0000000012345678";
        bool shiftOpen = false;
        int fdNumber = 0;
        decimal cash = 0;

        JsonObject Status(int status, string error = null) => new JsonObject { ["status"] = status, ["errorMessage"] = error };

        JsonObject Fiscal() => new JsonObject { ["status"] = 0, ["fmNumber"] = fmNumber, ["fdNumber"] = (++fdNumber).ToString() };

        async Task<IResult> Call(HttpRequest request, Func<JsonNode, JsonObject> work, bool needsShift = true)
        {
            var body = request.ContentLength > 0 ? await Body(request) : new JsonObject();
            lock (gate)
            {
                if (needsShift && !shiftOpen) return Results.Json(Status(6, "Смена не открыта"));
                return Results.Json(work(body));
            }
        }

        app.MapPost("/fiscal/commons/selfTest", (HttpRequest request) => Call(request, body =>
            new JsonObject { ["status"] = 0, ["fmNumber"] = fmNumber }, needsShift: false));

        app.MapPost("/fiscal/shifts/openDay", (HttpRequest request) => Call(request, body =>
        {
            if (shiftOpen) return Status(6, "Смена уже открыта");
            if (Text(body["cashierName"]) == "") return Status(7, "Не указан кассир");
            shiftOpen = true;
            return Fiscal();
        }, needsShift: false));

        app.MapPost("/fiscal/shifts/closeDay", (HttpRequest request) => Call(request, body =>
        {
            shiftOpen = false;
            return Fiscal();
        }));

        app.MapPost("/fiscal/bills/registerDeposit", (HttpRequest request) => Call(request, body =>
        {
            decimal amount = Number(body["amount"]);
            if (amount <= 0) return Status(7, "Неверная сумма");
            cash += amount;
            return Fiscal();
        }));

        app.MapPost("/fiscal/bills/registerWithdrawal", (HttpRequest request) => Call(request, body =>
        {
            decimal amount = Number(body["amount"]);
            if (amount <= 0) return Status(7, "Неверная сумма");
            if (amount > cash) return Status(6, "Недостаточно наличных в кассе");
            cash -= amount;
            return Fiscal();
        }));

        // recType 1 - приход, 2 - возврат прихода, which quotes its income receipt.
        app.MapPost("/fiscal/bills/openAndCloseRec", (HttpRequest request) => Call(request, body =>
        {
            int recType = (int)Number(body["recType"]);
            var goods = body["goods"]?.AsArray() ?? new JsonArray();
            var payItems = body["payItems"]?.AsArray() ?? new JsonArray();
            if ((recType != 1 && recType != 2) || goods.Count == 0) return Status(7, "Неверный тип чека или пустой чек");
            decimal total = goods.Sum(g => g["total"] != null ? Number(g["total"]) : Number(g["count"]) * Number(g["price"]));
            decimal paidCash = payItems.Where(p => Number(p["payType"]) == 0).Sum(p => Number(p["total"]));
            if (payItems.Sum(p => Number(p["total"])) < total) return Status(7, "Сумма оплат меньше суммы чека");
            string source = Text(body["sourceFMNumber"]) + "/" + Text(body["sourceFDNumber"]);
            if (recType == 2)
            {
                if (!incomes.TryGetValue(source, out var left)) return Status(7, "Чек-основание не найден");
                if (total > left) return Status(7, "Сумма возврата превышает сумму чека-основания");
                if (paidCash > cash) return Status(6, "Недостаточно наличных в кассе");
                incomes[source] = left - total;
            }
            cash += recType == 1 ? paidCash : -paidCash;
            var reply = Fiscal();
            if (recType == 1) incomes[fmNumber + "/" + fdNumber] = total;
            return reply;
        }));

        return app;
    }
}

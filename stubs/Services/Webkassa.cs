// Stand-in for Webkassa, the Kazakh online fiscal service that WebkassaKZ posts to under /api/v4/.
// It serves one cash box, started with its login, password and unique number. The shift opens with
// the first operation and closes with the Z-report; each check gets a number that a return quotes.
using System.Text.Json.Nodes;
using static Standin;

/// <summary>
/// Keeps one cash box's state in memory, guarded by a single lock that every POST takes through
/// Call. Call requires an X-API-KEY header on every request. Except for Authorize, it also requires
/// a token that Authorize issued and this box's unique number in the body. A sale or return opens
/// the shift if needed and numbers the check from a shared counter offset by 1000000. Each check is
/// indexed both by that number and by the client's externalCheckNumber. A return must quote a sale
/// together with this box's registration number, and its returns together may not exceed the sale's
/// total. PrintFormat rebuilds the text 32 or 42 characters wide.
/// </summary>
static class Webkassa
{
    class Check
    {
        public string Number, DateTime;
        public bool IsSale;
        public decimal Total, Returned;
        public List<string> Lines;
    }

    public static WebApplication Build(string url, string login, string password, string cashbox)
    {
        var app = Create(url);
        var gate = new object();
        var tokens = new HashSet<string>();
        var checks = new Dictionary<string, Check>();
        var byExternalNumber = new Dictionary<string, Check>();
        string registrationNumber = "6000" + (cashbox.Sum(c => (long)c * 7919) % 100000000).ToString("D8");
        bool shiftOpen = false;
        int shiftNumber = 0, checkNumber = 0;
        decimal cash = 0;

        JsonObject Error(int code, string text) =>
            new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["text"] = text }) };

        JsonObject Data(JsonObject data)
        {
            data["cashbox"] = new JsonObject { ["uniqueNumber"] = cashbox, ["registrationNumber"] = registrationNumber };
            data["offlineMode"] = false;
            data["dateTime"] ??= Now();
            data["shiftNumber"] = shiftNumber;
            return new JsonObject { ["data"] = data };
        }

        async Task<IResult> Call(HttpRequest request, Func<JsonNode, JsonObject> work, bool authorize = true)
        {
            var body = await Body(request);
            lock (gate)
            {
                if (string.IsNullOrEmpty(request.Headers["X-API-KEY"])) return Results.Json(Error(1, "Не указан ключ API"));
                if (authorize && !tokens.Contains(Text(body["token"]))) return Results.Json(Error(2, "Срок действия сессии истек, авторизуйтесь"));
                if (authorize && Text(body["cashboxUniqueNumber"]) != cashbox) return Results.Json(Error(3, "Касса не найдена"));
                return Results.Json(work(body));
            }
        }

        void OpenShift()
        {
            if (shiftOpen) return;
            shiftOpen = true;
            shiftNumber++;
        }

        app.MapPost("/api/v4/Authorize", (HttpRequest request) => Call(request, body =>
        {
            if (Text(body["login"]) != login || Text(body["password"]) != password) return Error(4, "Неверный логин или пароль");
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return new JsonObject { ["data"] = new JsonObject { ["token"] = token } };
        }, authorize: false));

        app.MapPost("/api/v4/check", (HttpRequest request) => Call(request, body =>
        {
            int type = (int)Number(body["operationType"]);
            if (type != 2 && type != 3) return Error(5, "Неверный тип операции");
            var positions = body["positions"]?.AsArray() ?? new JsonArray();
            if (positions.Count == 0) return Error(6, "Чек не содержит позиций");
            decimal total = positions.Sum(p => Math.Round(Number(p["count"]) * Number(p["price"]), 2) - Number(p["discount"]) + Number(p["markup"]));
            var payments = body["payments"]?.AsArray() ?? new JsonArray();
            decimal change = Number(body["change"]);
            decimal paidCash = payments.Where(p => Number(p["paymentType"]) == 0).Sum(p => Number(p["sum"])) - change;
            if (payments.Sum(p => Number(p["sum"])) - change < total) return Error(7, "Сумма оплат меньше суммы чека");

            Check basis = null;
            if (type == 3)
            {
                var details = body["returnBasisDetails"];
                if (details == null || !checks.TryGetValue(Text(details["checkNumber"]), out basis) || !basis.IsSale
                    || Text(details["registrationNumber"]) != registrationNumber)
                    return Error(8, "Чек-основание для возврата не найден");
                if (basis.Returned + total > basis.Total) return Error(9, "Сумма возврата превышает сумму чека-основания");
                if (paidCash > cash) return Error(10, "Недостаточно наличных в кассе");
            }

            OpenShift();
            var check = new Check { Number = (++checkNumber + 1000000).ToString(), DateTime = Now(), IsSale = type == 2, Total = total, Lines = new List<string>() };
            foreach (var position in positions)
            {
                check.Lines.Add(Text(position["positionName"]));
                check.Lines.Add($"  {Number(position["count"])} x {Money(Number(position["price"]))} = {Money(Math.Round(Number(position["count"]) * Number(position["price"]), 2))}");
                if (Number(position["tax"]) > 0) check.Lines.Add($"  в т.ч. НДС {Number(position["taxPercent"])}%: {Money(Number(position["tax"]))}");
            }
            if (basis != null) basis.Returned += total;
            cash += check.IsSale ? paidCash : -paidCash;
            checks[check.Number] = check;
            byExternalNumber[Text(body["externalCheckNumber"])] = check;
            return Data(new JsonObject { ["checkNumber"] = check.Number, ["dateTime"] = check.DateTime, ["total"] = total });
        }));

        // The printable form of a registered check: text lines, then its QR code.
        app.MapPost("/api/v4/Ticket/PrintFormat", (HttpRequest request) => Call(request, body =>
        {
            if (!byExternalNumber.TryGetValue(Text(body["externalCheckNumber"]), out var check)) return Error(11, "Чек не найден");
            int width = Number(body["paperKind"]) == 3 ? 32 : 42;
            var text = new List<string> { check.IsSale ? "ПРОДАЖА" : "ВОЗВРАТ ПРОДАЖИ", "Касса " + registrationNumber, "Чек №" + check.Number + " " + check.DateTime };
            text.AddRange(check.Lines);
            text.Add(Line("ИТОГО", Money(check.Total), width));
            var lines = new JsonArray();
            foreach (var line in text)
                lines.Add(new JsonObject { ["order"] = lines.Count, ["type"] = 0, ["value"] = line, ["style"] = 0 });
            lines.Add(new JsonObject { ["order"] = lines.Count, ["type"] = 2, ["value"] = url + "/consumer?i=" + check.Number + "&f=" + registrationNumber, ["style"] = 0 });
            return new JsonObject { ["data"] = new JsonObject { ["lines"] = lines } };
        }));

        // 0 - внесение, 1 - изъятие.
        app.MapPost("/api/v4/MoneyOperation", (HttpRequest request) => Call(request, body =>
        {
            int type = (int)Number(body["operationType"]);
            decimal sum = Number(body["sum"]);
            if ((type != 0 && type != 1) || sum <= 0) return Error(12, "Неверная операция с наличными");
            if (type == 1 && sum > cash) return Error(10, "Недостаточно наличных в кассе");
            OpenShift();
            cash += type == 0 ? sum : -sum;
            return Data(new JsonObject { ["sum"] = cash });
        }));

        app.MapPost("/api/v4/ZReport", (HttpRequest request) => Call(request, body =>
        {
            if (!shiftOpen) return Error(13, "Смена не открыта");
            shiftOpen = false;
            return Data(new JsonObject { ["reportNumber"] = shiftNumber, ["sumInCashbox"] = cash });
        }));

        return app;
    }
}

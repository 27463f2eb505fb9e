// Stand-in for the Checkbox fiscal gateway that CheckboxUA posts to. The cash register's licence key
// is its key at the service: it is a credential like the login and must match the one the stand-in
// was started with. Sums of documents are in hryvnias; a cash order's sum is in kopecks, as
// CloudCheckoutOrder says.
using System.Text.Json.Nodes;
using static Standin;

static class CheckboxGateway
{
    class Prepayment
    {
        public decimal Total, Paid;
    }

    public static WebApplication Build(string url, string login, string password, string licenceKey)
    {
        var app = Create(url);
        var gate = new object();
        var tokens = new HashSet<string>();
        var prepayments = new Dictionary<string, Prepayment>();
        bool shiftOpen = false;
        int shiftNumber = 0, documentNumber = 0;
        decimal cash = 0, sales = 0, returns = 0, cashIn = 0, cashOut = 0;

        JsonObject Reply(bool ok, string description, string text = null, string relationId = null, string fiscalCode = null) => new JsonObject
        {
            ["status"] = ok,
            ["fiscal_status"] = ok,
            ["result_code"] = ok ? 0 : -1,
            ["check_info"] = null,
            ["result_desc"] = description,
            ["result_data"] = ok ? new JsonObject
            {
                ["text"] = text,
                ["tax_url"] = fiscalCode == null ? null : url + "/check/" + fiscalCode,
                ["pre_payment_relation_id"] = relationId,
            } : null,
        };

        int Width(HttpRequest request) => request.Query["w"] == "57" ? 32 : 42;

        // A fiscal document: numbered and given back as receipt text.
        (string code, string text) Fiscal(string title, List<string> lines, int width)
        {
            string code = (++documentNumber).ToString("D10");
            lines.Insert(0, title.PadLeft((width + title.Length) / 2));
            lines.Add(Line("ФН чека", code, width));
            lines.Add(Line("Зміна №" + shiftNumber, Now(), width));
            return (code, string.Join("\n", lines));
        }

        // Every call but "token" carries the token issued to this licence key.
        async Task<IResult> Authorized(HttpRequest request, Func<JsonNode, JsonObject> work)
        {
            var body = await Body(request);
            lock (gate)
            {
                var checkbox = body["checkbox"];
                if (Text(checkbox?["license_key"]) != licenceKey || !tokens.Contains(Text(checkbox?["access_token"])))
                    return Results.Json(Reply(false, "Недійсний токен доступу або ключ ліцензії каси"));
                if (!shiftOpen && !request.Path.Value.EndsWith("shift/open"))
                    return Results.Json(Reply(false, "Зміну не відкрито"));
                return Results.Json(work(body));
            }
        }

        app.MapPost("/token", async (HttpRequest request) =>
        {
            var checkbox = (await Body(request))["checkbox"];
            lock (gate)
            {
                if (Text(checkbox?["license_key"]) != licenceKey || Text(checkbox?["login"]) != login || Text(checkbox?["password"]) != password)
                    return Results.Json(new JsonObject { ["access_token"] = null, ["message"] = "Невірний логін, пароль або ключ ліцензії" });
                string token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return Results.Json(new JsonObject { ["access_token"] = token });
            }
        });

        app.MapPost("/shift/open", (HttpRequest request) => Authorized(request, body =>
        {
            if (shiftOpen) return Reply(false, "Зміну вже відкрито");
            shiftOpen = true;
            shiftNumber++;
            sales = returns = cashIn = cashOut = 0;
            return Reply(true, "Зміну №" + shiftNumber + " відкрито");
        }));

        app.MapPost("/z-report", (HttpRequest request) => Authorized(request, body =>
        {
            int width = Width(request);
            var (code, text) = Fiscal("Z-ЗВІТ", new List<string>
            {
                Line("Продаж", Money(sales), width),
                Line("Повернення", Money(returns), width),
                Line("Службове внесення", Money(cashIn), width),
                Line("Службова видача", Money(cashOut), width),
                Line("Готівка в касі", Money(cash), width),
            }, width);
            shiftOpen = false;
            return Reply(true, "Зміну закрито", text, fiscalCode: code);
        }));

        app.MapPost("/cash", (HttpRequest request) => Authorized(request, body =>
        {
            decimal sum = Number(body["order"]?["sum"]) / 100;
            string type = Text(body["order"]?["type"]);
            if (sum <= 0 || (type != "in" && type != "out")) return Reply(false, "Невідомий тип або сума службової операції");
            if (type == "out" && sum > cash) return Reply(false, "Недостатньо готівки в касі");
            cash += type == "in" ? sum : -sum;
            if (type == "in") cashIn += sum; else cashOut += sum;
            int width = Width(request);
            var (code, text) = Fiscal(type == "in" ? "СЛУЖБОВЕ ВНЕСЕННЯ" : "СЛУЖБОВА ВИДАЧА",
                new List<string> { Line("Сума", Money(sum), width), Line("Готівка в касі", Money(cash), width) }, width);
            return Reply(true, "", text, fiscalCode: code);
        }));

        JsonObject Document(HttpRequest request, JsonNode body, bool prepayment)
        {
            var doc = body["doc"];
            bool isReturn = body["is_return"]?.GetValue<bool>() == true;
            var products = doc?["products"]?.AsArray() ?? new JsonArray();
            var orders = doc?["orders"]?.AsArray() ?? new JsonArray();
            decimal total = Number(doc?["sum"]), change = Number(doc?["change"]);
            decimal paidCash = orders.Where(o => o["cash"]?.GetValue<bool>() == true).Sum(o => Number(o["sum"]));
            decimal paidCard = orders.Where(o => o["cash"]?.GetValue<bool>() != true).Sum(o => Number(o["sum"]));
            decimal paid = paidCash + paidCard - change;
            if (products.Count == 0 || total <= 0) return Reply(false, "Чек не містить товарів");
            if (!prepayment && paid < total) return Reply(false, "Сума оплати менша за суму чека");
            if (prepayment && (isReturn || paid >= total)) return Reply(false, "Передоплата можлива лише для неповної оплати продажу");
            decimal cashMove = paidCash - change;
            if (isReturn && cashMove > cash) return Reply(false, "Недостатньо готівки в касі");

            int width = Width(request);
            var lines = new List<string>();
            foreach (var product in products)
            {
                lines.Add(Text(product["product"]?["name"]));
                lines.Add(Line($"  {Number(product["qty"])} x {Money(Number(product["price"]))}", Money(Number(product["sum"])), width));
            }
            lines.Add(Line("СУМА", Money(total), width));
            if (paidCard > 0) lines.Add(Line("Картка", Money(paidCard), width));
            if (paidCash > 0) lines.Add(Line("Готівка", Money(paidCash), width));
            if (change > 0) lines.Add(Line("Решта", Money(change), width));

            string relationId = null;
            if (prepayment)
            {
                relationId = Guid.NewGuid().ToString();
                prepayments[relationId] = new Prepayment { Total = total, Paid = paid };
                lines.Add(Line("Залишок до сплати", Money(total - paid), width));
            }
            cash += isReturn ? -cashMove : cashMove;
            if (isReturn) returns += total; else sales += prepayment ? paid : total;
            var (code, text) = Fiscal(isReturn ? "ПОВЕРНЕННЯ" : prepayment ? "ПЕРЕДОПЛАТА" : "ФІСКАЛЬНИЙ ЧЕК", lines, width);
            return Reply(true, "", text, relationId, code);
        }

        app.MapPost("/doc", (HttpRequest request) => Authorized(request, body => Document(request, body, false)));
        app.MapPost("/doc-prepayment", (HttpRequest request) => Authorized(request, body => Document(request, body, true)));

        app.MapPost("/doc-prepayment-add", (HttpRequest request) => Authorized(request, body =>
        {
            string relationId = Text(body["relation_id"]);
            if (!prepayments.TryGetValue(relationId, out var prepaid)) return Reply(false, "Невідомий документ-підстава");
            var order = body["order"];
            decimal sum = Number(order?["sum"]);
            if (sum <= 0 || prepaid.Paid + sum > prepaid.Total) return Reply(false, "Сума доплати перевищує залишок до сплати");
            prepaid.Paid += sum;
            sales += sum;
            if (order?["cash"]?.GetValue<bool>() == true) cash += sum;
            int width = Width(request);
            var (code, text) = Fiscal("ДОПЛАТА", new List<string>
            {
                Line("Сума доплати", Money(sum), width),
                Line("Сплачено всього", Money(prepaid.Paid), width),
                Line("Залишок до сплати", Money(prepaid.Total - prepaid.Paid), width),
            }, width);
            return Reply(true, "", text, relationId, code);
        }));

        return app;
    }
}

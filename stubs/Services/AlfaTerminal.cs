// Stand-in for the Alfa card terminal's local service (a device's) at
// 127.0.0.1:40101/api/1/ecr/transaction, which AlfaTerminal posts to. Amounts come in kopecks. Each
// approved operation gets a new reference number and a receipt built from it; a refund by an
// unknown reference number, or above what is left of that sale, is refused with a code.
using System.Text.Json.Nodes;
using static Standin;

static class AlfaTerminal
{
    public static WebApplication Build(string url)
    {
        var app = Create(url);
        var gate = new object();
        var sales = new Dictionary<string, long>();
        long batchSales = 0, batchRefunds = 0;
        int number = 0;
        // The serial number is fixed in this stub, while a real terminal reports its own serial
        // number.
        const string serial = "ALFA-00012345";

        JsonObject Response(int code, string description, string referenceNumber = null, string receipt = null) => new JsonObject
        {
            ["response"] = new JsonObject
            {
                ["responseCode"] = code,
                ["responseDescription"] = description,
                ["referenceNumber"] = referenceNumber,
                ["receiptData"] = receipt,
                ["terminalInfo"] = new JsonObject { ["serialNumber"] = serial },
            }
        };

        // The card line is fixed in this stub, whatever card pays; a real terminal's slip shows
        // the masked number of the card that was used.
        string Receipt(string title, long amount, string referenceNumber) => string.Join("\n",
            "АЛЬФА-БАНК", title, "Терминал " + serial, Line("Сумма, руб", Money(amount / 100m), 32),
            "Карта ************4321", "RRN " + referenceNumber, Now(), "ОДОБРЕНО");

        app.MapPost("/api/1/ecr/transaction", async (HttpRequest request) =>
        {
            var body = (await Body(request))["request"];
            lock (gate)
            {
                string operation = Text(body?["operation"]), reference = Text(body?["referenceNumber"]);
                long amount = (long)Number(body?["amount"]);
                switch (operation)
                {
                    case "terminalinfo":
                        return Results.Json(Response(0, "OK"));
                    case "closebatch":
                        string report = string.Join("\n", "АЛЬФА-БАНК", "СВЕРКА ИТОГОВ", "Терминал " + serial,
                            Line("Оплаты, руб", Money(batchSales / 100m), 32), Line("Возвраты, руб", Money(batchRefunds / 100m), 32), Now());
                        batchSales = batchRefunds = 0;
                        sales.Clear();
                        return Results.Json(Response(0, "Итоги совпали", receipt: report));
                    case "sale":
                    case "refund":
                        if (amount <= 0) return Results.Json(Response(12, "Неверная сумма"));
                        if (operation == "refund" && reference != "")
                        {
                            if (!sales.TryGetValue(reference, out var left)) return Results.Json(Response(25, "Исходная операция не найдена"));
                            if (amount > left) return Results.Json(Response(13, "Сумма возврата больше суммы оплаты"));
                            sales[reference] = left - amount;
                        }
                        string referenceNumber = (++number + 100000000000L).ToString();
                        if (operation == "sale")
                        {
                            sales[referenceNumber] = amount;
                            batchSales += amount;
                        }
                        else
                        {
                            batchRefunds += amount;
                        }
                        return Results.Json(Response(0, "Одобрено", referenceNumber, Receipt(operation == "sale" ? "ОПЛАТА" : "ВОЗВРАТ", amount, referenceNumber)));
                    default:
                        return Results.Json(Response(3, "Неизвестная операция"));
                }
            }
        });

        return app;
    }
}

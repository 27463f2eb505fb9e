// Stand-in for ATOL's fiscal-register driver 10 (Atol.Drivers10.Fptr), a device driver that no
// registry serves. It is no driver and talks to no device: it plays a register with a fiscal
// storage, worked out from what PrinterFptrAtol10 sends and reads back. Its state (shift, receipt,
// cash, documents) lives in state.txt, and what a register would print or register is written to
// journal.txt; both sit in the folder named by ATOL_STANDIN_DIR, else in the temp folder's
// "atol-fptr10-standin". Registration data and the FFD version come from state.txt (keys ffd,
// taxation) and default to FFD 1.2 and the taxation bits 1 and 2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Atol.Drivers10.Fptr
{
    public static class FptrConstants
    {
        public const int LIBFPTR_OK = 0;
    }

    public interface IFptr
    {
        string version();
        bool isOpened();
        int open();
        int close();
        int errorCode();
        string errorDescription();
        int resetError();
        int showProperties(int parentType, IntPtr parent);
        string getSettings();
        int setSettings(string settings);
        int logWrite(string tag, int level, string message);

        void setParam(int paramId, int value);
        void setParam(int paramId, uint value);
        void setParam(int paramId, double value);
        void setParam(int paramId, bool value);
        void setParam(int paramId, string value);
        void setParam(int paramId, byte[] value);
        uint getParamInt(int paramId);
        double getParamDouble(int paramId);
        bool getParamBool(int paramId);
        string getParamString(int paramId);
        byte[] getParamByteArray(int paramId);

        int queryData();
        int fnQueryData();
        int processJson();
        int writeDeviceSetting();
        int beep();
        int operatorLogin();
        int openShift();
        int report();
        int cashIncome();
        int cashOutcome();
        int openReceipt();
        int registration();
        int payment();
        int closeReceipt();
        int cancelReceipt();
        int checkDocumentClosed();
        int continuePrint();
        int beginNonfiscalDocument();
        int printText();
        int endNonfiscalDocument();
        int utilFormTlv();
        int parseMarkingCode();
        int clearMarkingCodeValidationResult();
        int beginMarkingCodeValidation();
        int getMarkingCodeValidationStatus();
        int acceptMarkingCode();
        int cancelMarkingCodeValidation();
    }

    public class Fptr : IFptr
    {
        // Parameter numbers as PrinterFptrAtol10 uses them.
        const int TEXT = 65536, REPORT_TYPE = 65546, RECEIPT_TYPE = 65545, DATA_TYPE = 65587, FN_DATA_TYPE = 65622;
        const int SUM = 65613, PAYMENT_TYPE = 65564, PAYMENT_SUM = 65565, CHANGE = 65566;
        const int NAME = 65631, PRICE = 65632, QUANTITY = 65633, POSITION_SUM = 65634, TAX_TYPE = 65569;
        const int MARKING_CODE = 65760, MARKING_STATUS = 65846, MARKING_RESULT = 65886, MARKING_READY = 65850;
        const int SHIFT_STATE = 65592, DOCUMENT_CLOSED = 65644, DOCUMENT_PRINTED = 65709, JSON = 65645, TLV = 65624;

        static readonly Dictionary<int, string> Errors = new Dictionary<int, string>
        {
            { 0, "Ошибок нет" },
            { 2, "Соединение с ККТ не установлено" },
            { 61, "Чек не открыт" },
            { 62, "Неверный параметр" },
            { 63, "Нет документа для печати" },
            { 68, "Смена превысила 24 часа" },
            { 73, "Смена закрыта - операция невозможна" },
            { 80, "Недостаточно наличности в кассе" },
            { 82, "Чек уже открыт" },
            { 83, "Смена уже открыта" },
        };

        readonly Dictionary<int, object> input = new Dictionary<int, object>();
        readonly Dictionary<int, object> output = new Dictionary<int, object>();
        readonly Dictionary<string, string> state = new Dictionary<string, string>();
        readonly string folder;
        bool opened;
        int error;
        string settings = "{}";
        string pendingCode;
        uint pendingResult;
        bool nonfiscal;

        public Fptr()
        {
            folder = Environment.GetEnvironmentVariable("ATOL_STANDIN_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.GetTempPath(), "atol-fptr10-standin");
            }
            Directory.CreateDirectory(folder);
        }

        string StatePath => Path.Combine(folder, "state.txt");
        string JournalPath => Path.Combine(folder, "journal.txt");

        #region Device state

        string Get(string key, string fallback = "") => state.TryGetValue(key, out var value) ? value : fallback;
        decimal GetDecimal(string key) => decimal.Parse(Get(key, "0"), CultureInfo.InvariantCulture);
        void Set(string key, object value) => state[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        void Add(string key, decimal value) => Set(key, GetDecimal(key) + value);

        void Load()
        {
            state.Clear();
            if (File.Exists(StatePath))
            {
                foreach (var line in File.ReadAllLines(StatePath).Where(l => l.Contains('=')))
                {
                    state[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
            }
        }

        void Save() => File.WriteAllLines(StatePath, state.Select(p => p.Key + "=" + p.Value));

        /// <summary>0 - закрыта, 1 - открыта, 2 - истекла (больше 24 часов).</summary>
        uint ShiftState()
        {
            if (Get("shiftOpen") != "1")
            {
                return 0;
            }
            var openedAt = DateTime.Parse(Get("shiftOpenedAt"), CultureInfo.InvariantCulture);
            return DateTime.Now - openedAt > TimeSpan.FromHours(24) ? 2u : 1u;
        }

        bool ReceiptOpen => Get("receiptType") != "";

        void ClearReceipt()
        {
            foreach (var key in new[] { "receiptType", "receiptTotal", "receiptPaid", "receiptCash", "receiptLines" })
            {
                state.Remove(key);
            }
        }

        /// <summary>A receipt or cash move needs an open shift: 73 when closed, 68 when expired.</summary>
        int ShiftRefusal()
        {
            switch (ShiftState())
            {
                case 0: return Fail(73);
                case 2: return Fail(68);
                default: return 0;
            }
        }

        void Print(IEnumerable<string> lines) => File.AppendAllLines(JournalPath, lines);

        /// <summary>
        /// Closes a fiscal document: numbers it, keeps it as the last document and as not yet sent
        /// to the OFD (there is none), and prints it.
        /// </summary>
        void Document(string title, IEnumerable<string> body)
        {
            int number = int.Parse(Get("documentNumber", "0")) + 1;
            Set("documentNumber", number);
            if (Get("notSentFirst") == "")
            {
                Set("notSentFirst", number);
                Set("notSentFirstAt", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            }
            var lines = new List<string> { $"==== {title} ====", $"ФД №{number}  {DateTime.Now:dd.MM.yyyy HH:mm}" };
            lines.AddRange(body);
            lines.Add("");
            Set("lastDocument", string.Join("\u0001", lines));
            Print(lines);
        }

        int Fail(int code)
        {
            error = code;
            return -1;
        }

        /// <summary>
        /// Every command starts here: it needs an opened device, clears the previous answer and
        /// reloads the state. The command's parameters are dropped once it has run.
        /// </summary>
        int Run(Func<int> command)
        {
            output.Clear();
            int result;
            if (!opened)
            {
                result = Fail(2);
            }
            else
            {
                Load();
                error = 0;
                result = command();
                Save();
            }
            input.Clear();
            return result;
        }

        object In(int id) => input.TryGetValue(id, out var value) ? value : null;
        string InString(int id) => Convert.ToString(In(id), CultureInfo.InvariantCulture) ?? "";
        string InCode() => In(MARKING_CODE) is byte[] bytes ? Encoding.UTF8.GetString(bytes) : InString(MARKING_CODE);
        decimal InDecimal(int id) => In(id) == null ? 0m : Convert.ToDecimal(In(id), CultureInfo.InvariantCulture);
        static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        #endregion

        #region Driver

        /// <summary>
        /// Returns a fixed text in this stub, where the real driver reports its own installed
        /// version.
        /// </summary>
        public string version() => "10.0 (stand-in)";
        public bool isOpened() => opened;

        /// <summary>
        /// Always succeeds in this stub, since no device is contacted. The real driver opens the
        /// connection to the register set in its settings and fails when it cannot reach it.
        /// </summary>
        public int open()
        {
            opened = true;
            error = 0;
            return 0;
        }

        public int close()
        {
            opened = false;
            return 0;
        }

        public int errorCode() => error;
        public string errorDescription() => Errors.TryGetValue(error, out var text) ? text : "Ошибка " + error;

        public int resetError()
        {
            error = 0;
            return 0;
        }

        /// <summary>There is no settings window here; the settings stay as they are.</summary>
        public int showProperties(int parentType, IntPtr parent) => 0;
        public string getSettings() => settings;

        public int setSettings(string settings)
        {
            this.settings = settings;
            return 0;
        }

        /// <summary>
        /// The message is dropped here, where the real driver writes it to its log.
        /// </summary>
        public int logWrite(string tag, int level, string message) => 0;

        public void setParam(int paramId, int value) => input[paramId] = value;
        public void setParam(int paramId, uint value) => input[paramId] = value;
        public void setParam(int paramId, double value) => input[paramId] = value;
        public void setParam(int paramId, bool value) => input[paramId] = value;
        public void setParam(int paramId, string value) => input[paramId] = value;
        public void setParam(int paramId, byte[] value) => input[paramId] = value;

        public uint getParamInt(int paramId) => output.TryGetValue(paramId, out var value) ? Convert.ToUInt32(value) : 0;
        public double getParamDouble(int paramId) => output.TryGetValue(paramId, out var value) ? Convert.ToDouble(value) : 0;
        public bool getParamBool(int paramId) => output.TryGetValue(paramId, out var value) && (bool)value;
        public string getParamString(int paramId) => output.TryGetValue(paramId, out var value) ? (string)value : "";
        public byte[] getParamByteArray(int paramId) => output.TryGetValue(paramId, out var value) ? (byte[])value : null;

        #endregion

        #region Queries

        /// <summary>
        /// Only data types 0, 14 and 41 are answered, and any other gives error 62, while the real
        /// driver answers many more query types.
        /// </summary>
        public int queryData() => Run(() =>
        {
            switch (InString(DATA_TYPE))
            {
                case "0":
                    output[65603] = Get("model", "ATOL stand-in");
                    output[65559] = Get("serial", "00000000000001");
                    return 0;
                case "14":
                    output[SHIFT_STATE] = ShiftState();
                    return 0;
                case "41":
                    output[65593] = false; // денежный ящик открыт
                    output[65594] = true; // бумага есть
                    output[65748] = false; // бумага скоро закончится
                    output[65595] = false; // крышка открыта
                    return 0;
                default:
                    return Fail(62);
            }
        });

        /// <summary>
        /// Only types 7 and 9 are answered, and any other gives error 62, unlike the real driver.
        /// </summary>
        public int fnQueryData() => Run(() =>
        {
            switch (InString(FN_DATA_TYPE))
            {
                case "7":
                    output[65629] = uint.Parse(Get("ffd", "120"));
                    return 0;
                case "9":
                    output[1062] = uint.Parse(Get("taxation", "3"));
                    return 0;
                default:
                    return Fail(62);
            }
        });

        /// <summary>
        /// Answers the OFD exchange status. No OFD is reachable, so every fiscal document stays
        /// unsent.
        /// </summary>
        public int processJson() => Run(() =>
        {
            // Any JSON task other than the OFD exchange status fails with error 62 here, while the
            // real driver carries out JSON tasks of many kinds.
            if (!InString(JSON).Contains("ofdExchangeStatus"))
            {
                return Fail(62);
            }
            int first = int.Parse(Get("notSentFirst", "0"));
            int count = first == 0 ? 0 : int.Parse(Get("documentNumber", "0")) - first + 1;
            output[JSON] = "{\"status\":{\"notSentCount\":" + count + ",\"notSentFirstDocDateTime\":\"" + Get("notSentFirstAt")
                + "\",\"notSentFirstDocNumber\":" + first + "},\"errors\":{\"documentNumber\":0,\"fnCommandCode\":0,"
                + "\"fn\":{\"code\":0,\"description\":\"\"},\"network\":{\"code\":2,\"description\":\"Нет связи с ОФД\"},"
                + "\"ofd\":{\"code\":0,\"description\":\"\"}}}";
            return 0;
        });

        public int writeDeviceSetting() => Run(() =>
        {
            Set("setting." + InString(65650), InString(65651));
            return 0;
        });

        /// <summary>
        /// Nothing sounds here: the command only succeeds once the device is opened, where the real
        /// driver beeps the register.
        /// </summary>
        public int beep() => Run(() => 0);

        public int operatorLogin() => Run(() =>
        {
            Set("operator", InString(1021));
            Set("operatorInn", InString(1203));
            return 0;
        });

        public int checkDocumentClosed() => Run(() =>
        {
            output[DOCUMENT_CLOSED] = !ReceiptOpen;
            output[DOCUMENT_PRINTED] = true;
            return 0;
        });

        /// <summary>
        /// Does nothing here beyond the opened check, where the real driver resumes an interrupted
        /// print.
        /// </summary>
        public int continuePrint() => Run(() => 0);

        #endregion

        #region Shift and reports

        public int openShift() => Run(() =>
        {
            if (ReceiptOpen) return Fail(82);
            switch (ShiftState())
            {
                case 1: return Fail(83);
                case 2: return Fail(68);
            }
            int shift = int.Parse(Get("shiftNumber", "0")) + 1;
            Set("shiftNumber", shift);
            Set("shiftOpen", "1");
            Set("shiftOpenedAt", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            foreach (var key in new[] { "shiftSales", "shiftReturns", "shiftIncome", "shiftOutcome" })
            {
                Set(key, 0);
            }
            Document("ОТКРЫТИЕ СМЕНЫ", new[] { $"Смена №{shift}", "Кассир: " + Get("operator") });
            return 0;
        });

        IEnumerable<string> ShiftTotals() => new[]
        {
            "Смена №" + Get("shiftNumber"),
            "Продажи: " + Money(GetDecimal("shiftSales")),
            "Возвраты: " + Money(GetDecimal("shiftReturns")),
            "Внесения: " + Money(GetDecimal("shiftIncome")),
            "Выплаты: " + Money(GetDecimal("shiftOutcome")),
            "Наличных в кассе: " + Money(GetDecimal("cash")),
        };

        /// <summary>0 - закрытие смены, 1 - X-отчёт, 2 - копия последнего документа.</summary>
        public int report() => Run(() =>
        {
            if (ReceiptOpen) return Fail(82);
            switch (InString(REPORT_TYPE))
            {
                case "0":
                    if (ShiftState() == 0) return Fail(73);
                    Set("shiftOpen", "0");
                    Document("ЗАКРЫТИЕ СМЕНЫ", ShiftTotals().Concat(new[] { "Кассир: " + Get("operator") }));
                    return 0;
                case "1":
                    Print(new[] { "==== X-ОТЧЁТ ====" }.Concat(ShiftTotals()).Concat(new[] { "" }));
                    return 0;
                case "2":
                    if (Get("lastDocument") == "") return Fail(63);
                    Print(new[] { "==== КОПИЯ ====" }.Concat(Get("lastDocument").Split('\u0001')));
                    return 0;
                default:
                    return Fail(62);
            }
        });

        int CashMove(string title, string key, int sign)
        {
            if (ReceiptOpen) return Fail(82);
            if (ShiftRefusal() != 0) return -1;
            decimal sum = InDecimal(SUM);
            if (sum <= 0) return Fail(62);
            if (sign < 0 && sum > GetDecimal("cash")) return Fail(80);
            Add("cash", sign * sum);
            Add(key, sum);
            Document(title, new[] { "Сумма: " + Money(sum), "Наличных в кассе: " + Money(GetDecimal("cash")) });
            return 0;
        }

        public int cashIncome() => Run(() => CashMove("ВНЕСЕНИЕ", "shiftIncome", 1));
        public int cashOutcome() => Run(() => CashMove("ВЫПЛАТА", "shiftOutcome", -1));

        #endregion

        #region Receipts

        /// <summary>1 - продажа, 2 - возврат продажи.</summary>
        public int openReceipt() => Run(() =>
        {
            if (ReceiptOpen) return Fail(82);
            if (ShiftRefusal() != 0) return -1;
            string type = InString(RECEIPT_TYPE);
            if (type != "1" && type != "2") return Fail(62);
            Set("receiptType", type);
            var head = new List<string> { type == "1" ? "Приход" : "Возврат прихода", "Кассир: " + Get("operator") };
            if (In(1055) != null) head.Add("СНО: " + InString(1055));
            if (In(1008) != null) head.Add("Покупатель: " + InString(1008));
            if (In(65572) is bool electronic && electronic) head.Add("Электронный чек");
            Set("receiptLines", string.Join("\u0001", head));
            return 0;
        });

        void ReceiptLine(string line) => Set("receiptLines", Get("receiptLines") + "\u0001" + line);

        public int registration() => Run(() =>
        {
            if (!ReceiptOpen) return Fail(61);
            decimal quantity = InDecimal(QUANTITY), price = InDecimal(PRICE);
            if (quantity <= 0 || InString(NAME) == "") return Fail(62);
            decimal sum = In(POSITION_SUM) != null ? InDecimal(POSITION_SUM) : Math.Round(price * quantity, 2);
            Add("receiptTotal", sum);
            string line = $"{InString(NAME)}  {quantity.ToString(CultureInfo.InvariantCulture)} x {Money(price)} = {Money(sum)}  НДС тип {InString(TAX_TYPE)}";
            if (In(1212) != null) line += $"  ППР {InString(1212)}";
            if (In(1214) != null) line += $"  СПР {InString(1214)}";
            if (In(65853) != null) line += $"  доля {InString(65853)}";
            ReceiptLine(line);
            if (In(MARKING_CODE) != null)
            {
                ReceiptLine($"    КМ {InCode()}" + (In(MARKING_RESULT) != null ? $" результат проверки {InString(MARKING_RESULT)}" : ""));
            }
            else if (In(1162) is byte[] productCode)
            {
                ReceiptLine("    КТ " + Encoding.UTF8.GetString(productCode));
            }
            return 0;
        });

        /// <summary>
        /// Registers a payment; cash over the receipt total is given back as change.
        /// </summary>
        public int payment() => Run(() =>
        {
            if (!ReceiptOpen) return Fail(61);
            decimal sum = InDecimal(PAYMENT_SUM);
            if (sum <= 0) return Fail(62);
            string type = InString(PAYMENT_TYPE);
            decimal due = GetDecimal("receiptTotal") - GetDecimal("receiptPaid");
            Add("receiptPaid", sum);
            ReceiptLine($"Оплата ({(type == "0" ? "наличными" : type == "1" ? "безналичными" : "тип " + type)}): {Money(sum)}");
            if (type == "0") Add("receiptCash", Math.Min(sum, Math.Max(due, 0)));
            output[CHANGE] = (double)(type == "0" && sum > due ? sum - Math.Max(due, 0) : 0m);
            return 0;
        });

        /// <summary>
        /// An unpaid rest is closed with the payment type given for it (3 - кредит).
        /// </summary>
        public int closeReceipt() => Run(() =>
        {
            if (!ReceiptOpen) return Fail(61);
            decimal total = GetDecimal("receiptTotal"), rest = total - GetDecimal("receiptPaid");
            if (rest > 0)
            {
                ReceiptLine($"Оплата (тип {InString(PAYMENT_TYPE)}): {Money(rest)}");
                if (InString(PAYMENT_TYPE) == "0") Add("receiptCash", rest);
            }
            bool isSale = Get("receiptType") == "1";
            decimal cash = GetDecimal("receiptCash");
            if (!isSale && cash > GetDecimal("cash")) return Fail(80);
            Add("cash", isSale ? cash : -cash);
            Add(isSale ? "shiftSales" : "shiftReturns", total);
            ReceiptLine("ИТОГ: " + Money(total));
            var lines = Get("receiptLines").Split('\u0001');
            ClearReceipt();
            Document("КАССОВЫЙ ЧЕК", lines);
            return 0;
        });

        public int cancelReceipt() => Run(() =>
        {
            if (!ReceiptOpen) return Fail(61);
            ClearReceipt();
            Print(new[] { "==== ЧЕК АННУЛИРОВАН ====", "" });
            return 0;
        });

        public int beginNonfiscalDocument() => Run(() =>
        {
            if (ReceiptOpen) return Fail(82);
            nonfiscal = true;
            Print(new[] { "---- нефискальный документ ----" });
            return 0;
        });

        public int printText() => Run(() =>
        {
            Print(InString(TEXT).Replace("\r\n", "\n").Split('\n'));
            return 0;
        });

        public int endNonfiscalDocument() => Run(() =>
        {
            if (!nonfiscal) return Fail(61);
            nonfiscal = false;
            Print(new[] { "-------------------------------", "" });
            return 0;
        });

        #endregion

        #region Marking codes

        /// <summary>
        /// Builds the TLV of the industry requisite (tags 1262 to 1265): tag and length as two
        /// little-endian bytes each, then the value.
        /// </summary>
        public int utilFormTlv() => Run(() =>
        {
            var tlv = new List<byte>();
            foreach (int tag in new[] { 1262, 1263, 1264, 1265 })
            {
                byte[] value = Encoding.UTF8.GetBytes(InString(tag));
                tlv.AddRange(BitConverter.GetBytes((ushort)tag));
                tlv.AddRange(BitConverter.GetBytes((ushort)value.Length));
                tlv.AddRange(value);
            }
            output[TLV] = tlv.ToArray();
            return 0;
        });

        /// <summary>
        /// A code of GS1 form ("01", a 14-digit GTIN, "21", a serial) checks out; any other does not.
        /// </summary>
        static bool IsGs1(string code) =>
            code.Length > 18 && code.StartsWith("01") && code.Substring(2, 14).All(char.IsDigit) && code.Substring(16, 2) == "21";

        /// <summary>For FFD below 1.2: gives the product code (tag 1162) of a GS1 code.</summary>
        public int parseMarkingCode() => Run(() =>
        {
            string code = InCode();
            if (!IsGs1(code)) return Fail(62);
            output[1162] = Encoding.UTF8.GetBytes(code.Substring(2, 14) + code.Substring(18).Split('\u001d')[0]);
            return 0;
        });

        public int clearMarkingCodeValidationResult() => Run(() =>
        {
            pendingCode = null;
            return 0;
        });

        public int beginMarkingCodeValidation() => Run(() =>
        {
            pendingCode = InString(MARKING_CODE);
            if (pendingCode == "") return Fail(62);
            // 15: код проверен ФН и ОИСМ, статус товара корректен; 0: код не прошёл проверку.
            pendingResult = IsGs1(pendingCode) ? 15u : 0u;
            Print(new[] { $"Проверка КМ {pendingCode} (статус {InString(MARKING_STATUS)}): результат {pendingResult}" });
            return 0;
        });

        /// <summary>
        /// In this stub the result is ready at the first query after validation begins, since no
        /// answer is awaited. The real driver reports it as ready only once the answer has come.
        /// </summary>
        public int getMarkingCodeValidationStatus() => Run(() =>
        {
            if (pendingCode == null) return Fail(62);
            output[MARKING_READY] = true;
            output[MARKING_RESULT] = pendingResult;
            return 0;
        });

        public int acceptMarkingCode() => Run(() =>
        {
            if (pendingCode == null) return Fail(62);
            pendingCode = null;
            return 0;
        });

        public int cancelMarkingCodeValidation() => Run(() =>
        {
            pendingCode = null;
            return 0;
        });

        #endregion
    }
}

using Atol.Drivers10.Fptr;
using SyvoVel.Integrations.Models.Printer;
using SyvoVel.Integrations.Models.Printer.CS;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace SyvoVel.Integrations.Printer
{
    /// <summary>
    /// Адаптер для ФПрн-устройств через драйвер-десятку от Атол
    /// </summary>
    public class PrinterFptrAtol10 : IPrinter
    {
        /// <summary>
        /// All commands share this single driver instance. Parameters set for one call stay in
        /// place until the next driver command.
        /// </summary>
        private readonly IFptr fptr;

        /// <summary>
        /// Максимальное время в миллисекундах выполнения команды на получение кода проверки кода маркировки
        /// </summary>
        private const int CHECK_MARKING_CODE_TIMEOUT_MILLIS = 65000;

        /// <summary>
        /// Интервал ожидания в миллисекундах для проверки таймаута получения статуса проверки кода маркировки
        /// </summary>
        private const int CHECK_MARKING_CODE_WAIT_SLEEP = 200;

        public PrinterFptrAtol10()
        {
            // One driver instance is created per adapter, and it is opened lazily by CheckStatus.
            fptr = new Fptr();
        }

        #region *** Общие функции

        /// <summary>
        /// Получить имя устройства
        /// </summary>
        /// <returns>Строка с именем устройства</returns>
        public string GetName()
        {
            fptr.setParam(65587, 0);

            // Returns an empty string when the query fails, so an empty name means the device did
            // not answer.
            if (fptr.queryData() == FptrConstants.LIBFPTR_OK)
            {
                // The name and number are joined as "name №number".
                return fptr.getParamString(65603) + " №" + fptr.getParamString(65559);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Получить описание параметров устройства
        /// </summary>
        /// <returns>Строка с описанием параметров</returns>
        public string GetParamDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Получить код последнего выполнения команды
        /// </summary>
        /// <returns></returns>
        public int GetResultCode()
        {
            return fptr.errorCode();
        }

        /// <summary>
        /// Получить строку с описанием кода последнего выполнения команды
        /// </summary>
        /// <returns></returns>
        public string GetResultDescription()
        {
            return fptr.errorDescription();
        }

        /// <summary>
        /// Получить краткий статус ККТ
        /// </summary>
        /// <param name="status">Структура с состоянием ККТ</param>
        /// <returns>Код завершения команды</returns>
        public int GetShortStatus(out PrinterShortStatus status)
        {
            // An open failure is reset so the status query below still runs. That query then
            // reports its own error code.
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            fptr.setParam(65587, 41);

            var res = fptr.queryData();

            // On a failed query the out status is all false, so callers must check the return code
            // and not rely on the flags.
            if (res != FptrConstants.LIBFPTR_OK)
            {
                status = new PrinterShortStatus(isCoverOpened: false, isPaperNearEnd: false, isPaperPresent: false, isCashDrawerOpened: false);
                return res;
            }

            status = new PrinterShortStatus(
                fptr.getParamBool(65593),
                fptr.getParamBool(65594),
                fptr.getParamBool(65748),
                fptr.getParamBool(65595)
            );

            return res;
        }

        /// <summary>
        /// Получить доступные типы налогообложений
        /// </summary>
        /// <returns>Строки с типами налогообложения</returns>
        public IEnumerable<string> GetTaxationTypes()
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            fptr.setParam(65622, 9);
            if (fptr.fnQueryData() != FptrConstants.LIBFPTR_OK)
            {
                return Array.Empty<string>();
            }

            // The driver's value for tag 1062 is turned into names by TaxTypeMapper.
            return TaxTypeMapper.ParseToTaxationTypes(fptr.getParamInt(1062)); //- Registration Tlv Tag
        }

        /// <summary>
        /// Выключить контроль за подключением устройств - денежного ящика и банковского терминала, подключенных к ККТ
        /// </summary>
        public int DisableCashControl()
        {
            // Each setting write is attempted independently and its error reset. The method always
            // returns OK whatever the device accepted.
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            fptr.setParam(65650, 4); //- Устанавливаемый параметр - Устройство денежного ящика
            fptr.setParam(65651, 0d); //- Без денежного ящика
            if (fptr.writeDeviceSetting() != FptrConstants.LIBFPTR_OK) //- Запись устанавливаемого значения параметра
            {
                fptr.resetError();
            }

            fptr.setParam(65650, 56); //- Устанавливаемый параметр - Устройство банковского терминала
            fptr.setParam(65651, 0d); //- Без банковского терминала
            if (fptr.writeDeviceSetting() != FptrConstants.LIBFPTR_OK) //- Запись устанавливаемого значения параметра
            {
                fptr.resetError();
            }

            // The final reset leaves no error state behind for the next command.
            fptr.resetError();

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Издать звуковой сигнал
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int Beep()
        {
            return fptr.beep();
        }

        /// <summary>
        /// Получить версию драйвера ККТ
        /// </summary>
        /// <returns>Строка с версией драйвера</returns>
        public string GetVersion()
        {
            return fptr.version();
        }

        /// <summary>
        /// Получить состояние обмена документами с ОФД
        /// </summary>
        /// <returns>Ответ ККТ в формате JSON</returns>
        public string ReportOfd()
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK)
            {
                fptr.resetError();
            }

            fptr.setParam(65645, "{\"type\": \"ofdExchangeStatus\"}");

            // Returns the raw JSON answer. On failure the error is reset and an empty string is
            // returned.
            if (fptr.processJson() == FptrConstants.LIBFPTR_OK)
            {
                return fptr.getParamString(65645);
            }

            fptr.resetError();

            return string.Empty;
        }

        #endregion
        #region *** Функции ККТ

        /// <summary>
        /// Печать чека внесения
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int PrintCashIncome(CSOrder order)
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            fptr.setParam(65613, (double)Math.Abs(order.Sum)); //- Сумма внесения/сумма выплаты

            // A failure that no retry below clears returns its error code.
            if (fptr.cashIncome() != FptrConstants.LIBFPTR_OK)
            {
                int errorCode = fptr.errorCode();
                // Code 68 triggers a shift close and a retry. The other listed codes cancel an
                // open receipt and retry, with no limit while cancelReceipt succeeds.
                if (errorCode == 68)
                {
                    if (PrintCloseShift(null) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintCashIncome(order);
                    }
                }
                else if (errorCode == 82 || errorCode == 69 || errorCode == 67 || errorCode == 12)
                {
                    var result = fptr.cancelReceipt(); //- Код завершения команды
                    if (result == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintCashIncome(order);
                    }
                }
                return errorCode;
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Печать чека выплаты
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int PrintCashOutcome(CSOrder order)
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            fptr.setParam(65613, (double)Math.Abs(order.Sum)); //- Сумма внесения/сумма выплаты

            // The same retry rules as PrintCashIncome apply.
            if (fptr.cashOutcome() != FptrConstants.LIBFPTR_OK)
            {
                int errorCode = fptr.errorCode();
                if (errorCode == 68)
                {
                    if (PrintCloseShift(null) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintCashOutcome(order);
                    }
                }
                else if (errorCode == 82 || errorCode == 69 || errorCode == 67 || errorCode == 12)
                {
                    var result = fptr.cancelReceipt(); //- Код завершения команды
                    if (result == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintCashOutcome(order);
                    }
                }
                // Code 80 - невозможно выполнить команду в текущем состоянии (нет денег в денежном ящике для выплаты)
                return errorCode;
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Закрыть смену
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int PrintCloseShift(CSDataShiftClose data)
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            // With null data, no operator is logged in and the report runs under whatever operator
            // is current.
            if (data != null)
            {
                fptr.setParam(1021, data.Name); //- Операционист
                fptr.setParam(1203, data.Inn); //- ИНН оператора

                if (fptr.operatorLogin() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
                {
                    fptr.resetError();
                }
            }

            fptr.setParam(65546, 0); //- Тип отчёта: 0 - Закрытие смены
            if (fptr.report() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                int errorCode = fptr.errorCode();
                // Closing a shift that is already closed counts as success.
                if (errorCode == 73) //- Смена уже закрыта
                {
                    fptr.resetError();
                    return FptrConstants.LIBFPTR_OK;
                }
                else if (errorCode == 82 || errorCode == 69 || errorCode == 67 || errorCode == 12)
                {
                    if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK) //- Код завершения команды
                    {
                        return PrintCloseShift(data);
                    }
                    return fptr.errorCode();
                }
                return errorCode;
            }

            // A failing closed-state query counts as success.
            if (fptr.checkDocumentClosed() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK;
            }

            // If the report left the document open, -1 is returned without a cancel.
            if (!fptr.getParamBool(65644)) //- Документ СЕЙЧАС закрыт?
            {
                return -1;
            }

            if (!fptr.getParamBool(65709)) //- Документ закрылся по причине "больше на ленте не помещается - нужна просьба продолжить печать"
            {
                fptr.continuePrint(); //- Код завершения команды - Просьба продолжить печать

                fptr.resetError();
                return FptrConstants.LIBFPTR_OK; //- Возвращаем код как будто команда прошла успешно
            }
            else
            {
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK;
            }
        }

        /// <summary>
        /// Открыть смену
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int PrintOpenShift(CSDataShiftOpen data)
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            if (data != null)
            {
                fptr.setParam(1021, data.Name); //- Операционист
                fptr.setParam(1203, data.Inn); //- ИНН оператора

                if (fptr.operatorLogin() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
                {
                    fptr.resetError();
                }
            }

            if (fptr.openShift() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                int errorCode = fptr.errorCode();
                // Opening a shift that is already open counts as success.
                if (errorCode == 83) //- Смена уже открыта
                {
                    fptr.resetError();
                    return FptrConstants.LIBFPTR_OK;
                }
                // СТАТУС СМЕНЫ НЕ ЗАКРЫТА
                else if (errorCode == 68)
                {
                    // Code 68 closes the shift with the same operator data and then opens a new
                    // one. If the close fails, its error is returned.
                    if (PrintCloseShift(data == null ? null : new CSDataShiftClose(data.Name, data.Inn)) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintOpenShift(data);
                    }
                    return fptr.errorCode(); //- Возврат возникшей на печати ошибки
                }
                //ДОКУМЕНТ В ЧЕКЕ НЕ ЗАКРЫТ
                else if (errorCode == 82 || errorCode == 69 || errorCode == 67 || errorCode == 12)
                {
                    if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintOpenShift(data);
                    }
                    return fptr.errorCode();
                }
                return errorCode;
            }

            // A failing closed-state query counts as success.
            if (fptr.checkDocumentClosed() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK;
            }

            if (!fptr.getParamBool(65644))
            {
                //- Документ СЕЙЧАС закрыт?
                return -1;
            }

            if (!fptr.getParamBool(65709))
            {
                //- Документ закрылся по причине "больше на ленте не помещается - нужна просьба продолжить печать"
                fptr.continuePrint(); //- Код завершения команды - Просьба продолжить печать

                fptr.resetError();
                return FptrConstants.LIBFPTR_OK; //- Возвращаем код как будто команда прошла успешно
            }
            else
            {
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK;
            }
        }

        /// <summary>
        /// Печать чека возврата продажи
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int PrintReturnSaleDoc(CSDocument doc)
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            // An expired shift is closed and reopened and the document is then retried. If either
            // step fails, the code falls through and tries to print in the current shift.
            if (IsShiftExpired())
            {
                if (PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                {
                    if (PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintReturnSaleDoc(doc);
                    }
                }
            }
            else if (IsShiftClosed())
            {
                if (PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                {
                    return PrintReturnSaleDoc(doc);
                }
            }

            uint fnFfdVersion = GetFfdVersion();

            // Marking codes are validated before the receipt is opened. A failure returns the
            // driver error without opening anything.
            if (CheckMarkingCodes(fnFfdVersion, doc.Products, out IDictionary<string, uint> markingCodesCheckResult, isReturn: true) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode();
            }

            fptr.setParam(1021, doc.CashierName); //- Операционист
            fptr.setParam(1203, doc.CashierInn); //- ИНН оператора
            if (fptr.operatorLogin() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                // Operator login errors are ignored so the receipt is still printed.
                fptr.resetError(); //- При работающем = целевом ФФД данная команды выдает ошибку, по этой причине сбрасываем ошибку
            }

            string emailOrPhone = doc.ClientEmailPhone;
            if (!String.IsNullOrWhiteSpace(emailOrPhone))
            {
                fptr.setParam(1008, emailOrPhone); //- Телефон или электронный адрес покупателя
            }

            int taxType = TaxTypeMapper.GetTaxType(doc.TaxType);
            // Tax type 0 means the taxation tag is not sent. PrintSaleDoc, unlike this method,
            // always sends it.
            if (taxType != 0x00)
            {
                fptr.setParam(1055, taxType); //- Налогообложение
            }

            fptr.setParam(65545, 2); //- Тип чека:  1 - Продажа, 2 - Возврат продажи

            if (!doc.IsPaperCheck)
            {
                fptr.setParam(65572, true); //- Электронный чек? Продавец заполняет чек, но нет печати, чека у покупателя на руки. Проверяется по наличию адреса доставки (покупатель или электронный почтовый ящик)
            }

            // On the retry codes 82, 69, 67 and 12 the open receipt is cancelled and the whole
            // method runs again, with shift checks and marking validation repeated. There is no
            // retry limit while cancelReceipt succeeds.
            if (fptr.openReceipt() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                int errorCode = fptr.errorCode();
                //ДОКУМЕНТ В ЧЕКЕ НЕ ЗАКРЫТ
                if (errorCode == 82 || errorCode == 69 || errorCode == 67 || errorCode == 12)
                {
                    if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintReturnSaleDoc(doc);
                    }
                    return fptr.errorCode();
                }
                //СТАТУС СМЕНЫ НЕ ЗАКРЫТА
                else if (errorCode == 68)
                {
                    if (PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK) //- Код завершения команды):
                    {
                        return PrintReturnSaleDoc(doc);
                    }
                    return fptr.errorCode();
                }
                return errorCode;
            }

            bool isPartialPayment = false;
            // Any order on the document marks credit positions as partial (1214 = 5). Orders are
            // never null-checked here, although RegisterPayments does check them.
            if (doc.Orders.Length > 0x00)
            {
                isPartialPayment = true;
            }
            //- Регистрация позиций
            if (RegisterPositions(doc.Products, markingCodesCheckResult, fnFfdVersion, isReturnSale: true, isPartialPayment, doc.IsCredit) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode(); //- Возврат ошибки печати
            }

            if (RegisterPayments(doc.Orders) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode(); //- Возврат ошибки печати
            }

            // The payment type set just before closeReceipt is 3 for credit and 0 otherwise.
            if (doc.IsCredit)
            {
                fptr.setParam(65564, 0x03);
            }
            else
            {
                fptr.setParam(65564, 0x00);
            }

            if (fptr.closeReceipt() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                return fptr.errorCode();
            }

            // When the closed-state query itself fails, the receipt counts as printed and 0 is
            // returned.
            if (fptr.checkDocumentClosed() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK;
            }

            // A receipt that is still open after closeReceipt is cancelled and the whole document
            // is printed again from the start.
            if (!fptr.getParamBool(65644)) //- Документ закрыт?
            {
                if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK)
                {
                    return PrintReturnSaleDoc(doc);
                }
                return fptr.errorCode();
            }

            // A closed document whose print was not finished gets continuePrint. Its result is
            // ignored and the call still counts as a success.
            if (!fptr.getParamBool(65709)) //- Документ закрылся по причине "больше на ленте не помещается - нужна просьба продолжить печать"
            {
                fptr.continuePrint(); //- Код завершения команды - Просьба продолжить печать
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK; //- Возвращаем код как будто команда прошла успешно
            }

            fptr.resetError();
            return FptrConstants.LIBFPTR_OK; //- Код завершения команды
        }

        /// <summary>
        /// Печать чека продажи
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int PrintSaleDoc(CSDocument doc)
        {
            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            if (IsShiftExpired())
            {
                if (PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                {
                    if (PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintSaleDoc(doc);
                    }
                }
            }
            else if (IsShiftClosed())
            {
                if (PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                {
                    return PrintSaleDoc(doc);
                }
            }

            uint fnFfdVersion = GetFfdVersion();

            if (CheckMarkingCodes(fnFfdVersion, doc.Products, out IDictionary<string, uint> markingCodesCheckResult, isReturn: false) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode();
            }

            fptr.setParam(1021, doc.CashierName); //- Операционист
            fptr.setParam(1203, doc.CashierInn); //- ИНН оператора
            if (fptr.operatorLogin() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                fptr.resetError(); //- При работающем = целевом ФФД данная команды выдает ошибку, по этой причине сбрасываем ошибку
            }

            var emailOrPhone = doc.ClientEmailPhone;
            if (!String.IsNullOrWhiteSpace(emailOrPhone))
            {
                fptr.setParam(1008, emailOrPhone); //- Телефон или электронный адрес покупателя
            }

            int taxType = TaxTypeMapper.GetTaxType(doc.TaxType);

            // Sales always send the taxation tag, even when GetTaxType returns 0.
            fptr.setParam(1055, taxType); //- Налогообложение

            fptr.setParam(65545, 1); //- Тип чека: 1 - Продажа, 2 - Возврат продажи

            if (!doc.IsPaperCheck)
            {
                fptr.setParam(65572, true); //- Электронный чек? Продавец заполняет чек, но нет печати, чека у покупателя на руки. Проверяется по наличию адреса доставки (покупатель или электронный почтовый ящик)
            }

            if (fptr.openReceipt() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                int errorCode = fptr.errorCode();

                //ДОКУМЕНТ В ЧЕКЕ НЕ ЗАКРЫТ
                if (errorCode == 82 || errorCode == 69 || errorCode == 67 || errorCode == 12)
                {
                    if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintSaleDoc(doc);
                    }
                    return fptr.errorCode();
                }
                //СТАТУС СМЕНЫ НЕ ЗАКРЫТА
                else if (errorCode == 68)
                {
                    if (PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintSaleDoc(doc);
                    }
                    return fptr.errorCode();
                }
                return errorCode;
            }

            // Any order on the document sets isPartialPayment, which decides between 1214 = 5 and
            // 6 for credit sales.
            bool isPartialPayment = false;
            if (doc.Orders.Length > 0x00)
            {
                isPartialPayment = true;
            }
            //- Регистрация позиций
            if (RegisterPositions(doc.Products, markingCodesCheckResult, fnFfdVersion, isReturnSale: false, isPartialPayment, doc.IsCredit) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode(); //- Возврат ошибки печати
            }

            if (RegisterPayments(doc.Orders) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode(); //- Возврат ошибки печати
            }

            if (doc.IsCredit)
            {
                fptr.setParam(65564, 0x03);
            }
            else
            {
                fptr.setParam(65564, 0x00);
            }

            if (fptr.closeReceipt() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                return fptr.errorCode();
            }

            if (fptr.checkDocumentClosed() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK;
            }

            // A receipt that is still open is cancelled and the sale is printed again from the
            // start.
            if (!fptr.getParamBool(65644)) //- Документ закрыт?
            {
                if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK)
                {
                    return PrintSaleDoc(doc);
                }
                return fptr.errorCode();
            }

            if (!fptr.getParamBool(65709)) //- Документ закрылся по причине "больше на ленте не помещается - нужна просьба продолжить печать"
            {
                fptr.continuePrint(); //- Код завершения команды - Просьба продолжить печать
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK; //- Возвращаем код как будто команда прошла успешно
            }

            fptr.resetError();
            return FptrConstants.LIBFPTR_OK; //- Код завершения команды
        }

        /// <summary>
        /// Печать чека по оплате по кредиту
        /// </summary>
        /// <returns>Код завершения команды</returns>
        public int PrintLoanPaymentDoc(CSLoanPaymentDoc loanPaymentDoc)
        {
            var doc = loanPaymentDoc.Sale;
            var order = loanPaymentDoc.Order;
            doc.ClientEmailPhone = loanPaymentDoc.ClientEmailPhone;

            // ReplaceLoanPaymentOrder changes loanPaymentDoc.Sale itself. Each recursive call
            // below therefore runs it again on the already scaled positions.
            if (ReplaceLoanPaymentOrder(doc, order) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode(); //- Ошибка перестроения платежа
            }

            if (CheckStatus() != FptrConstants.LIBFPTR_OK) //- Сброс ошибок
            {
                fptr.resetError();
            }

            if (IsShiftExpired())
            {
                if (PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                {
                    if (PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintLoanPaymentDoc(loanPaymentDoc);
                    }
                }
            }
            else if (IsShiftClosed())
            {
                if (PrintOpenShift(new CSDataShiftOpen(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                {
                    return PrintLoanPaymentDoc(loanPaymentDoc);
                }
            }

            uint fnFfdVersion = GetFfdVersion();

            fptr.setParam(1021, doc.CashierName); //- Операционист
            fptr.setParam(1203, doc.CashierInn); //- ИНН оператора
            if (fptr.operatorLogin() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                fptr.resetError(); //- При работающем = целевом ФФД данная команды выдает ошибку, по этой причине сбрасываем ошибку
            }

            var emailOrPhone = doc.ClientEmailPhone;
            if (!String.IsNullOrWhiteSpace(emailOrPhone))
            {
                fptr.setParam(1008, emailOrPhone); //- Телефон или электронный адрес покупателя
            }

            int taxType = TaxTypeMapper.GetTaxType(doc.TaxType);
            if (taxType != 0x00)
            {
                fptr.setParam(1055, taxType); //- Налогообложение
            }

            fptr.setParam(65545, 1); //- Тип чека: 1 - Продажа, 2 - Возврат продажи

            if (!doc.IsPaperCheck)
            {
                fptr.setParam(65572, true); //- Электронный чек? Продавец заполняет чек, но нет печати, чека у покупателя на руки. Проверяется по наличию адреса доставки (покупатель или электронный почтовый ящик)
            }

            if (fptr.openReceipt() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                int errorCode = fptr.errorCode();
                //ДОКУМЕНТ В ЧЕКЕ НЕ ЗАКРЫТ
                if (errorCode == 82 || errorCode == 69 || errorCode == 67 || errorCode == 12)
                {
                    if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintLoanPaymentDoc(loanPaymentDoc);
                    }
                    return fptr.errorCode();
                }
                //СТАТУС СМЕНЫ НЕ ЗАКРЫТА
                else if (errorCode == 68)
                {
                    if (PrintCloseShift(new CSDataShiftClose(doc.CashierName, doc.CashierInn)) == FptrConstants.LIBFPTR_OK)
                    {
                        return PrintLoanPaymentDoc(loanPaymentDoc);
                    }
                    return fptr.errorCode();
                }
                return errorCode;
            }

            //- Регистрация позиций
            if (RegisterLoanPaymentPositions(doc.Products, fnFfdVersion) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode(); //- Возврат ошибки печати
            }

            if (RegisterPayments(doc.Orders) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode(); //- Возврат ошибки печати
            }

            // Loan payment receipts always close with payment type 0.
            fptr.setParam(65564, 0x00);

            if (fptr.closeReceipt() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                return fptr.errorCode();
            }

            if (fptr.checkDocumentClosed() != FptrConstants.LIBFPTR_OK) //- Код завершения команды
            {
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK;
            }

            if (!fptr.getParamBool(65644)) //- Документ закрыт?
            {
                if (fptr.cancelReceipt() == FptrConstants.LIBFPTR_OK)
                {
                    return PrintLoanPaymentDoc(loanPaymentDoc);
                }
                return fptr.errorCode();
            }

            if (!fptr.getParamBool(65709)) //- Документ закрылся по причине "больше на ленте не помещается - нужна просьба продолжить печать"
            {
                fptr.continuePrint(); //- Код завершения команды - Просьба продолжить печать
                fptr.resetError();
                return FptrConstants.LIBFPTR_OK; //- Возвращаем код как будто команда прошла успешно
            }

            fptr.resetError();
            return FptrConstants.LIBFPTR_OK; //- Код завершения команды
        }

        /// <summary>
        /// Перестроение платежа при внесении оплаты по кредиту в чеке продажи
        /// - Стоимость всех позиций приводится по отношению суммы переданного платежа к сумме оплачиваемого чека
        /// - Если после этого сумма всех позиций чека меньше суммы платежа, разница добавляется по 1коп к первыми позициям чека, пока разница не станет равно 0
        /// - Если после этого сумма всех позиций чека больше суммы платежа, разница вычитается по 1коп у первой позиции чека, пока разница не станет равно 0 
        /// - Всей сумме чека ставится в соответствие переданный платеж
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public int ReplaceLoanPaymentOrder(CSDocument doc, CSOrder order)
        {
            // Each position is scaled by the share of the document this payment covers. For
            // example, a payment of 300 against a document sum of 1000 gives a factor of 0.3, so a
            // position of 333.33 becomes 100.00 (99.999 rounded to kopecks). A document sum of zero
            // makes this decimal division throw.
            var factor = order.Sum / doc.Sum;
            decimal productsSum = 0m;

            //- Перестроение стоимости каждой позиции
            foreach (var position in doc.Products)
            {
                // Sums are rounded to kopecks, as registration rounds them, so productsSum is what
                // the device will total.
                position.Sum = Math.Abs(Math.Round(position.Sum * factor, 2, MidpointRounding.AwayFromZero));
                // Clearing Taxes makes GetTaxType fall back to type 6 for every position of this
                // receipt.
                position.Taxes = null;
                productsSum += position.Sum;
            }

            // Continuing the example: three positions of 100.00 give 300.00, so diff is 0 and no
            // kopeck is moved. A diff of 0.02 adds one kopeck to each of the first two positions.
            decimal diff = order.Sum - productsSum;
            if (diff > 0)
            {
                var amount = diff / 0.01m;
                // The loop starts again from the first position after the last one, so the kopecks
                // are spread round-robin when there are more kopecks than positions.
                for (int i = 0; i < amount; i++)
                {
                    //- Если сумма позиций меньше суммы заказа,добавляем к стоимости первых позиций по одной копейке
                    doc.Products[i % doc.Products.Length].Sum += 0.01m;
                }
            }
            else if (diff < 0)
            {
                var amount = diff / 0.01m;
                for (int i = 0; i > amount; amount++)
                {
                    //- Если сумма позиций больше суммы заказа,вычитаем у первой позиции по одной копейке
                    doc.Products[i % doc.Products.Length].Sum -= 0.01m;
                }
            }

            //- Замена существующих платежей на указанный заказ
            doc.Orders = new[] { order };

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Включить/выключить ККТ
        /// </summary>
        /// <param name="enabled">Включить = true</param>
        /// <returns>Код завершения команды</returns>
        public int SetDeviceEnabled(bool enabled)
        {
            if (!enabled)
            {
                return Close();
            }

            return Open();
        }

        /// <summary>
        /// Запустить окно настроек устройства
        /// </summary>
        /// <param name="ptr">Указатель на окно, которое вызывает метод</param>
        /// <returns>Код завершения команды</returns>
        public int ShowSettings(IntPtr ptr)
        {
            return fptr.showProperties(0, ptr);
        }

        /// <summary>
        /// Получить настройки устройства
        /// </summary>
        /// <returns></returns>
        public string GetSettings()
        {
            return fptr.getSettings();
        }

        /// <summary>
        /// Загрузить настройки устройства
        /// </summary>
        /// <param name="settings">Настройки в строковом формате</param>
        /// <returns>Код завершения команды</returns>
        public int LoadSettings(string settings)
        {
            // Blank settings are not passed to the driver and yield -1. For any other string, the
            // driver's result is returned.
            if (!string.IsNullOrWhiteSpace(settings))
            {
                return fptr.setSettings(settings);
            }

            return -1;
        }

        #endregion
        #region *** Общие вспомогательные функции

        /// <summary>
        /// Включить ККТ
        /// </summary>
        /// <returns>Код завершения команды</returns>
        private int Open()
        {
            // Open and Close are idempotent: when the driver is already in the requested state,
            // they return OK without calling it.
            if (!fptr.isOpened())
            {
                return fptr.open();
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Выключить ККТ
        /// </summary>
        /// <returns>Код завершения команды</returns>
        private int Close()
        {
            if (fptr.isOpened())
            {
                return fptr.close();
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Проверка статуса ККТ
        /// </summary>
        /// <returns>Код завершения команды</returns>
        private int CheckStatus(bool query = false)
        {
            // Every public command goes through this lazy open, so the first command after
            // construction opens the device.
            if (!fptr.isOpened()) //- Проверяем состояние драйвера
            {
                if (SetDeviceEnabled(true) != FptrConstants.LIBFPTR_OK) //- Код завершения команды - Попытка включить ККТ
                {
                    return fptr.errorCode(); //- Возврат ошибки печати
                }
            }

            // Only callers passing true get the status query. Every caller shown here uses the
            // default or false.
            if (query)
            {
                fptr.setParam(65587, 41);
                return fptr.queryData(); //- Запуск команды
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Проверка кодов маркировки товаров
        /// </summary>
        /// <param name="fnFfdVersion">Версия ФФД</param>
        /// <param name="positions">Позиции чека</param>
        /// <param name="markingCodesCheckResult">Результаты проверки кодов маркировки</param>
        /// <param name="isReturn">Чек возврата</param>
        /// <returns>Код завершения команды</returns>
        private int CheckMarkingCodes(uint fnFfdVersion, CSProductToDoc[] positions, out IDictionary<string, uint> markingCodesCheckResult, bool isReturn)
        {
            // The dictionary is always created, even when no check runs, so RegisterPosition can
            // call TryGetValue on it without a null test.
            markingCodesCheckResult = new Dictionary<string, uint>();

            // Marking codes are validated only when the FFD version is 120 or above. GetFfdVersion
            // returns 0 when its query fails, so in that case this step is skipped.
            if (fnFfdVersion >= 120)
            {
                // Earlier validation results are cleared before the first code, so results from a
                // previous receipt cannot carry over.
                if (fptr.clearMarkingCodeValidationResult() != FptrConstants.LIBFPTR_OK)
                {
                    return fptr.errorCode();
                }

                foreach (var position in positions)
                {
                    // Only top-level positions are checked. Positions with a ParentId are never
                    // registered either.
                    if (String.IsNullOrWhiteSpace(position.Product.ParentId))
                    {
                        var markingCode = position.MarkingCode;
                        if (!String.IsNullOrEmpty(markingCode))
                        {
                            // A code that appears in several positions is checked and accepted
                            // only once; the first position's status and fraction are used.
                            if (!markingCodesCheckResult.ContainsKey(markingCode))
                            {
                                //- Проверяем код маркировки
                                var markingCodeStatus = GetMarkingCodeStatus(position?.PartialFractional, isReturn);
                                var fracQuantity = "";
                                // A fractional quantity is passed as "Num/Den", for example "1/4",
                                // only for the fractional statuses. Whole-item statuses pass an
                                // empty string, and CheckMarkingCode then skips the fractional
                                // parameters.
                                if (markingCodeStatus == 4u
                                 || markingCodeStatus == 2u
                                 || markingCodeStatus == 6u)
                                {
                                    fracQuantity = $"{position.PartialFractional.Num}/{position.PartialFractional.Den}";
                                }
                                var result = CheckMarkingCode(markingCode, markingCodeStatus, fracQuantity);
                                markingCodesCheckResult.Add(markingCode, result);

                                //- Подтверждаем код маркировки
                                if (fptr.acceptMarkingCode() != FptrConstants.LIBFPTR_OK)
                                {
                                    return fptr.errorCode();
                                }
                            }
                        }
                    }
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Проверка кода маркировки
        /// </summary>
        /// <param name="markingCode"></param>
        /// <param name="markingCodeStatus"></param>
        /// <param name="fracQuantity"></param>
        /// <returns></returns>
        private uint CheckMarkingCode(string markingCode, uint markingCodeStatus, string fracQuantity)
        {
            fptr.setParam(65826, 256);
            fptr.setParam(65760, markingCode);
            fptr.setParam(65846, markingCodeStatus);
            fptr.setParam(65851, 0);
            // When a fraction is given, the quantity is fixed at 1.0 and the fraction carries the
            // actual share.
            if (!String.IsNullOrEmpty(fracQuantity))
            {
                fptr.setParam(65633, 1.0);
                fptr.setParam(65853, fracQuantity);
            }

            fptr.setParam(65852, 0);
            fptr.beginMarkingCodeValidation();

            int timeoutMillis = 0;
            var isValidationCompleted = false;
            // Polls every 200 ms for up to 65000 ms, which is roughly 326 status queries. The loop
            // stops early when the status call itself fails or when validation reports it is
            // finished.
            for (; timeoutMillis <= CHECK_MARKING_CODE_TIMEOUT_MILLIS; timeoutMillis += CHECK_MARKING_CODE_WAIT_SLEEP)
            {
                // Проверяем наличие сетевой ошибки или отсутствия связи с ОФД.
                if (fptr.getMarkingCodeValidationStatus() != FptrConstants.LIBFPTR_OK)
                {
                    break;
                }

                // Проверяем завершение проверки.
                if (fptr.getParamBool(65850))
                {
                    isValidationCompleted = true;
                    break; // Проверка завершена.
                }

                // Ждем перед следующей проверкой.
                Thread.Sleep(CHECK_MARKING_CODE_WAIT_SLEEP);
            }

            // Валидация кода маркировки не выполнилась за указанный таймаут
            if (!isValidationCompleted)
            {
                // Прерываем валидацию кода маркировки
                fptr.cancelMarkingCodeValidation();
            }

            // This result is stored per marking code and later passed back through 65886 when the
            // position is registered.
            return fptr.getParamInt(65886);
        }

        /// <summary>
        /// Регистрация позиций чека с проверкой необходимости регистрации позиции с размерной величиной
        /// </summary>
        /// <param name="positions">Позиции чека</param>
        /// <param name="markingCodesCheckResult"></param>
        /// <param name="fnFfdVersion"></param>
        /// <param name="isReturnSale"></param>
        /// <param name="isPartialPayment"></param>
        /// <param name="isCredit"></param>
        /// <returns></returns>
        private int RegisterPositions(CSProductToDoc[] positions, IDictionary<string, uint> markingCodesCheckResult, uint fnFfdVersion, bool isReturnSale, bool isPartialPayment, bool isCredit)
        {
            // Only top-level positions are registered. The first failure stops the loop, and
            // earlier positions stay in the open receipt.
            foreach (var position in positions)
            {
                if (String.IsNullOrWhiteSpace(position.Product.ParentId))
                {
                    if (RegisterPosition(position, markingCodesCheckResult, fnFfdVersion, isReturnSale, isPartialPayment, isCredit) != FptrConstants.LIBFPTR_OK)
                    {
                        return fptr.errorCode(); //- Возврат ошибки печати
                    }
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Регистрация конкретной позиции
        /// </summary>
        /// <param name="position"></param>
        /// <param name="markingCodesCheckResult"></param>
        /// <param name="fnFfdVersion"></param>
        /// <param name="isReturn"></param>
        /// <param name="isPartialPayment"></param>
        /// <param name="isCredit"></param>
        /// <returns></returns>
        private int RegisterPosition(CSProductToDoc position, IDictionary<string, uint> markingCodesCheckResult, uint fnFfdVersion, bool isReturn, bool isPartialPayment, bool isCredit)
        {
            var product = position.Product;

            // Пропуск позиций с предметными подпредметами
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return FptrConstants.LIBFPTR_OK;
            }

            var quantity = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));
            var discSum = Math.Abs(Math.Round(position.DiscountSum, 2, MidpointRounding.AwayFromZero));
            // The unit price is rounded to kopecks. For example, sum 10.00 and quantity 3 give
            // 3.33, so quantity × price is 9.99 against the sum of 10.00. The driver may reject
            // that, and the split registration below then takes over.
            var price = quantity > 0.0m ? Math.Abs(Math.Round(sum / quantity, 2, MidpointRounding.AwayFromZero)) : 0.0m;
            var taxType = GetTaxType(position.Taxes);
            var markingCode = position.MarkingCode;
            uint markingCodeStatus = GetMarkingCodeStatus(position.PartialFractional, isReturn);
            var fracQuantity = string.Empty;

            // Fractional marking codes force the unit to "шт" on the product object itself, which
            // also changes what Tag2108 receives below.
            if (markingCodeStatus == 4u
             || markingCodeStatus == 2u
             || markingCodeStatus == 6u)
            {
                //Разделенно-дробный код маркировки
                product.Unit = "шт";
                fracQuantity = $"{position.PartialFractional.Num}/{position.PartialFractional.Den}";
            }

            // The TLV built from tags 1262–1265 is read back later through 65624 and written as
            // tag 1260. That is why utilFormTlv must run before the registration parameters are
            // set. It applies only to sales with a marking response on FFD 120 or above.
            if (!String.IsNullOrEmpty(position.MarkingResp) && !isReturn && fnFfdVersion >= 120) //- КП "Проверка кода маркировки" возвращает ошибку, не проверив код
            {
                var requisiteCode = position?.MarkingCode;
                // The choice of tag values depends on whether MarkingCode is exactly one of these
                // short strings.
                if (requisiteCode == "04" || requisiteCode == "21" || requisiteCode == "22")
                {
                    fptr.setParam(1262, "030");
                    fptr.setParam(1263, "16.06.2022");
                    fptr.setParam(1264, "174");
                }
                else
                {
                    fptr.setParam(1262, "030");
                    fptr.setParam(1263, "21.11.2023");
                    fptr.setParam(1264, "1944");
                }
                fptr.setParam(1265, position.MarkingResp);
                fptr.utilFormTlv();
            }

            // Регистрация позиции
            if (quantity > 0.0m)
            {
                if (!String.IsNullOrEmpty(markingCode))
                {
                    if (fnFfdVersion >= 120)
                    {
                        fptr.setParam(65760, markingCode);
                        fptr.setParam(65846, markingCodeStatus);
                        // If no validation result exists for this code, 65886 is simply not set.
                        if (markingCodesCheckResult.TryGetValue(markingCode, out var status))
                        {
                            fptr.setParam(65886, status);
                        }
                        fptr.setParam(65852, 0);
                    }
                    else
                    {
                        // Below FFD 120 the code is parsed locally and sent as tag 1162. If
                        // parsing fails, the position is registered without the code.
                        byte[] codeResult = null;
                        fptr.setParam(65760, Encoding.UTF8.GetBytes(markingCode));
                        if (fptr.parseMarkingCode() == FptrConstants.LIBFPTR_OK)
                        {
                            codeResult = fptr.getParamByteArray(1162);
                        }
                        if (codeResult != null)
                        {
                            fptr.setParam(1162, codeResult);
                        }
                    }
                }

                fptr.setParam(65630, false); //- Признак предмета расчета.
                fptr.setParam(65631, product.Name); //- Наименование предмета расчета
                fptr.setParam(65633, (double)quantity); //- Количество.
                fptr.setParam(65634, (double)sum); //- Цена за единицу с учетом скидок и наценок.
                fptr.setParam(65632, (double)price); //- Цена за единицу
                if (!String.IsNullOrEmpty(fracQuantity))
                {
                    fptr.setParam(65853, fracQuantity);
                }

                if (fnFfdVersion >= 120)
                {
                    fptr.setParam(65851, FnsTag2108Mapper.Tag2108(product.Unit)); // Unit
                }

                fptr.setParam(65569, taxType);

                if (discSum != 0)
                {
                    fptr.setParam(65562, (double)discSum);
                }

                if (product.IsExcisable)
                {
                    fptr.setParam(1212, 2); //- Признак предмета расчета - подакцизный товар
                }
                else
                {
                    if (String.Equals(product.Type, "service"))
                    {
                        fptr.setParam(1212, 4); //- Признак предмета расчета - услуга
                    }
                    else
                    {
                        fptr.setParam(1212, 1); //- Признак предмета расчета - товар
                    }
                }

                // Тег 1260
                if (!String.IsNullOrEmpty(position.MarkingResp) && !isReturn && fnFfdVersion >= 120) //- "Проверка кода маркировки" возвращает ошибку, не проверив код
                {
                    var tag1260 = fptr.getParamByteArray(65624);
                    fptr.setParam(1260, tag1260);
                }

                // Only credit sales get tag 1214: 5 when the document carries any orders, and 6
                // when it has none. Returns never get it.
                if (!isReturn & isCredit)
                {
                    if (isPartialPayment)
                    {
                        fptr.setParam(1214, 5);
                    }
                    else
                    {
                        fptr.setParam(1214, 6);
                    }
                }

                // Регистрация позиции
                if (fptr.registration() != FptrConstants.LIBFPTR_OK)
                {
                    // Регистрация позиции в случае ошибки (недостаточности копеек для печати позиции) 
                    if (RegisterPositionPennyError(position: position,
                                                   markingCodeStatus: markingCodeStatus,
                                                   markingCodesCheckResult: markingCodesCheckResult,
                                                   fnFfdVersion: fnFfdVersion,
                                                   isReturnSale: isReturn,
                                                   isPartialPayment: isPartialPayment,
                                                   isCredit: isCredit)
                        != FptrConstants.LIBFPTR_OK)
                    {
                        return fptr.errorCode(); //- Возврат ошибки печати
                    }
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Регистрация потерянных копеек при печати размерной величины
        /// </summary>
        /// <param name="position"></param>
        /// <param name="markingCodeStatus"></param>
        /// <param name="markingCodesCheckResult"></param>
        /// <param name="fnFfdVersion"></param>
        /// <param name="isReturnSale"></param>
        /// <param name="isPartialPayment"></param>
        /// <param name="isCredit"></param>
        /// <returns></returns>
        private int RegisterPositionPennyError(CSProductToDoc position, uint markingCodeStatus, IDictionary<string, uint> markingCodesCheckResult, uint fnFfdVersion, bool isReturnSale, bool isPartialPayment, bool isCredit)
        {
            var product = position.Product;

            // Пропуск позиций с предметными подпредметами
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return FptrConstants.LIBFPTR_OK;
            }

            //- Вычисление количества к регистрации чека
            var quantity = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));

            //- Количество/цена к регистрации чека с целыми копейками
            var price = Math.Abs(Math.Floor(sum / quantity * 100.0m) / 100.0m);
            var priceIncreased = price + 0.01m;

            //- Количество/цена к регистрации для копеек
            var quantityNoPennyError = Math.Round((sum - quantity * price) / 0.01m, 3, MidpointRounding.AwayFromZero);
            var quantityIncreased = Math.Round(quantity - quantityNoPennyError, 3, MidpointRounding.AwayFromZero);
            // These discounts compare the two split lines against position.Price rather than
            // against sum / quantity. They are set only when they are not zero.
            var discountAtPrice = Math.Abs(Math.Round(quantityIncreased * position.Price - quantityIncreased * price, 2, MidpointRounding.AwayFromZero));
            var discountAtIncreasedPrice = Math.Abs(Math.Round(quantityNoPennyError * position.Price - quantityNoPennyError * priceIncreased, 2, MidpointRounding.AwayFromZero));

            //- ТТО
            var taxType = GetTaxType(position.Taxes);

            //- Код товара
            var markingCode = position.MarkingCode;

            // Регистрация позиции с priceIncreased
            if (quantityNoPennyError > 0.0m)
            {
                if (!String.IsNullOrEmpty(position.MarkingResp) && !isReturnSale && fnFfdVersion >= 120) //- КП "Проверка кода маркировки" возвращает ошибку, не проверив код
                {
                    var requisiteCode = position?.MarkingCode;
                    if (requisiteCode == "04" || requisiteCode == "21" || requisiteCode == "22")
                    {
                        fptr.setParam(1262, "030");
                        fptr.setParam(1263, "16.06.2022");
                        fptr.setParam(1264, "174");
                    }
                    else
                    {
                        fptr.setParam(1262, "030");
                        fptr.setParam(1263, "21.11.2023");
                        fptr.setParam(1264, "1944");
                    }
                    fptr.setParam(1265, position.MarkingResp);
                    fptr.utilFormTlv();
                }

                if (!String.IsNullOrEmpty(markingCode))
                {
                    if (fnFfdVersion >= 120)
                    {
                        fptr.setParam(65760, markingCode);
                        fptr.setParam(65846, markingCodeStatus);
                        if (markingCodesCheckResult.TryGetValue(markingCode, out var status))
                        {
                            fptr.setParam(65886, status);
                        }
                        fptr.setParam(65852, 0);
                    }
                    else
                    {
                        byte[] codeResult = null;
                        fptr.setParam(65760, Encoding.UTF8.GetBytes(markingCode));
                        if (fptr.parseMarkingCode() == FptrConstants.LIBFPTR_OK)
                        {
                            codeResult = fptr.getParamByteArray(1162);
                        }
                        if (codeResult != null)
                        {
                            fptr.setParam(1162, codeResult);
                        }
                    }
                }

                fptr.setParam(65630, false); //- Признак предмета расчета.
                fptr.setParam(65631, product.Name); //- Наименование предмета расчета
                fptr.setParam(65632, (double)priceIncreased); //- Цена за единицу
                fptr.setParam(65633, (double)quantityNoPennyError); //- Количество.

                if (fnFfdVersion >= 120)
                {
                    fptr.setParam(65851, FnsTag2108Mapper.Tag2108(product.Unit)); // Unit
                }

                fptr.setParam(65569, taxType);

                if (discountAtIncreasedPrice != 0)
                {
                    fptr.setParam(65562, (double)discountAtIncreasedPrice);
                }

                if (product.IsExcisable)
                {
                    fptr.setParam(1212, 2); //- Признак предмета расчета - подакцизный товар
                }
                else
                {
                    if (String.Equals(product.Type, "service"))
                    {
                        fptr.setParam(1212, 4); //- Признак предмета расчета - услуга
                    }
                    else
                    {
                        fptr.setParam(1212, 1); //- Признак предмета расчета - товар
                    }
                }

                // Тег 1260
                if (!String.IsNullOrEmpty(position.MarkingResp) && !isReturnSale && fnFfdVersion >= 120) //- "Проверка кода маркировки" возвращает ошибку, не проверив код
                {
                    var tag1260 = fptr.getParamByteArray(65624);
                    fptr.setParam(1260, tag1260);
                }

                if (!isReturnSale & isCredit)
                {
                    if (isPartialPayment)
                    {
                        fptr.setParam(1214, 5);
                    }
                    else
                    {
                        fptr.setParam(1214, 6);
                    }
                }

                // Регистрация позиции
                if (fptr.registration() != FptrConstants.LIBFPTR_OK)
                {
                    return fptr.errorCode(); //- Возврат ошибки печати
                }
            }

            // Регистрация позиции с price
            if (quantityIncreased > 0.0m)
            {
                if (!String.IsNullOrEmpty(position.MarkingResp) && !isReturnSale && fnFfdVersion >= 120) //- КП "Проверка кода маркировки" возвращает ошибку, не проверив код
                {
                    var requisiteCode = position?.MarkingCode;
                    if (requisiteCode == "04" || requisiteCode == "21" || requisiteCode == "22")
                    {
                        fptr.setParam(1262, "030");
                        fptr.setParam(1263, "16.06.2022");
                        fptr.setParam(1264, "174");
                    }
                    else
                    {
                        fptr.setParam(1262, "030");
                        fptr.setParam(1263, "21.11.2023");
                        fptr.setParam(1264, "1944");
                    }
                    fptr.setParam(1265, position.MarkingResp);
                    fptr.utilFormTlv();
                }

                if (!String.IsNullOrEmpty(markingCode))
                {
                    if (fnFfdVersion >= 120)
                    {
                        fptr.setParam(65760, markingCode);
                        fptr.setParam(65846, markingCodeStatus);
                        if (markingCodesCheckResult.TryGetValue(markingCode, out var status))
                        {
                            fptr.setParam(65886, status);
                        }
                        fptr.setParam(65852, 0);
                    }
                    else
                    {
                        byte[] codeResult = null;
                        fptr.setParam(65760, Encoding.UTF8.GetBytes(markingCode));
                        if (fptr.parseMarkingCode() == FptrConstants.LIBFPTR_OK)
                        {
                            codeResult = fptr.getParamByteArray(1162);
                        }
                        if (codeResult != null)
                        {
                            fptr.setParam(1162, codeResult);
                        }
                    }
                }

                fptr.setParam(65630, false); //- Признак предмета расчета.
                fptr.setParam(65631, product.Name); //- Наименование предмета расчета
                fptr.setParam(65632, (double)price); //- Цена за единицу
                fptr.setParam(65633, (double)quantityIncreased); //- Количество.

                if (fnFfdVersion >= 120)
                {
                    fptr.setParam(65851, FnsTag2108Mapper.Tag2108(product.Unit)); // Unit
                }

                fptr.setParam(65569, taxType);

                if (discountAtPrice != 0)
                {
                    fptr.setParam(65562, (double)discountAtPrice);
                }

                if (product.IsExcisable)
                {
                    fptr.setParam(1212, 2); //- Признак предмета расчета - подакцизный товар
                }
                else
                {
                    if (String.Equals(product.Type, "service"))
                    {
                        fptr.setParam(1212, 4); //- Признак предмета расчета - услуга
                    }
                    else
                    {
                        fptr.setParam(1212, 1); //- Признак предмета расчета - товар
                    }
                }

                // Тег 1260
                if (!String.IsNullOrEmpty(position.MarkingResp) && !isReturnSale && fnFfdVersion >= 120) //- "Проверка кода маркировки" возвращает ошибку, не проверив код
                {
                    var tag1260 = fptr.getParamByteArray(65624);
                    fptr.setParam(1260, tag1260);
                }

                if (!isReturnSale & isCredit)
                {
                    if (isPartialPayment)
                    {
                        fptr.setParam(1214, 5);
                    }
                    else
                    {
                        fptr.setParam(1214, 6);
                    }
                }

                // Регистрация позиции
                if (fptr.registration() != FptrConstants.LIBFPTR_OK)
                {
                    return fptr.errorCode(); //- Возврат ошибки печати
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        #region Оплата по кредиту

        /// <summary>
        /// Регистрация позиций чека с проверкой необходимости регистрации позиции с размерной величиной для оплаты по кредиту
        /// </summary>
        /// <param name="positions">Позиции чека</param>
        /// <param name="fnFfdVersion"></param>
        /// <returns></returns>
        private int RegisterLoanPaymentPositions(CSProductToDoc[] positions, uint fnFfdVersion)
        {
            // The first failure stops the loop. Positions already registered stay in the open
            // receipt, which callers leave open on this path.
            foreach (var position in positions)
            {
                if (String.IsNullOrWhiteSpace(position.Product.ParentId))
                {
                    if (RegisterLoanPaymentPosition(position, fnFfdVersion) != FptrConstants.LIBFPTR_OK)
                    {
                        return fptr.errorCode(); //- Возврат ошибки печати
                    }
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Регистрация конкретной позиции для оплаты по кредиту
        /// </summary>
        /// <param name="position"></param>
        /// <param name="fnFfdVersion"></param>
        /// <returns></returns>
        private int RegisterLoanPaymentPosition(CSProductToDoc position, uint fnFfdVersion)
        {
            var product = position.Product;

            // Пропуск позиций с предметными подпредметами
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return FptrConstants.LIBFPTR_OK;
            }

            // A rounded quantity of zero leaves the position unregistered.
            var quantity = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));
            var price = quantity > 0.0m ? Math.Abs(Math.Round(sum / quantity, 2, MidpointRounding.AwayFromZero)) : 0.0m;
            var taxType = GetTaxType(position.Taxes);

            // Регистрация позиции
            if (quantity > 0.0m)
            {
                fptr.setParam(65630, false); //- Признак предмета расчета.
                fptr.setParam(65631, product.Name); //- Наименование предмета расчета
                fptr.setParam(65633, (double)quantity); //- Количество.
                fptr.setParam(65634, (double)sum); //- Цена за единицу с учетом скидок и наценок.
                fptr.setParam(65632, (double)price); //- Цена за единицу

                if (fnFfdVersion >= 120)
                {
                    fptr.setParam(65851, FnsTag2108Mapper.Tag2108(product.Unit)); // Unit
                }

                fptr.setParam(65569, taxType);

                fptr.setParam(1212, 10); //- Признак предмета расчета - иной платеж
                fptr.setParam(1214, 7); //- Признак способа расчета - оплата в соответствии с графиком

                // Регистрация позиции
                if (fptr.registration() != FptrConstants.LIBFPTR_OK)
                {
                    // Регистрация позиции в случае ошибки (недостаточности копеек для печати позиции) 
                    if (RegisterLoanPaymentPositionPennyError(position: position, fnFfdVersion: fnFfdVersion) != FptrConstants.LIBFPTR_OK)
                    {
                        return fptr.errorCode(); //- Возврат ошибки печати
                    }
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Регистрация потерянных копеек при печати размерной величины для оплаты по кредиту
        /// </summary>
        /// <param name="position"></param>
        /// <param name="fnFfdVersion"></param>
        /// <returns></returns>
        private int RegisterLoanPaymentPositionPennyError(CSProductToDoc position, uint fnFfdVersion)
        {
            var product = position.Product;

            // Пропуск позиций с предметными подпредметами
            if (!String.IsNullOrWhiteSpace(product.ParentId))
            {
                return FptrConstants.LIBFPTR_OK;
            }

            // Вычисление количества к регистрации чека
            var quantity = Math.Abs(Math.Round(position.Quantity, 3, MidpointRounding.AwayFromZero));
            var sum = Math.Abs(Math.Round(position.Sum, 2, MidpointRounding.AwayFromZero));

            // Количество/цена к регистрации чека с целыми копейками
            var price = Math.Abs(Math.Floor(sum / quantity * 100.0m) / 100.0m);
            var priceIncreased = price + 0.01m;

            // Количество/цена к регистрации для копеек
            var quantityNoPennyError = Math.Round((sum - quantity * price) / 0.01m, 3, MidpointRounding.AwayFromZero);
            var quantityIncreased = Math.Round(quantity - quantityNoPennyError, 3, MidpointRounding.AwayFromZero);

            // ТТО
            var taxType = GetTaxType(position.Taxes);

            // Регистрация позиции с priceIncreased
            if (quantityNoPennyError > 0.0m)
            {
                fptr.setParam(65630, false); //- Признак предмета расчета.
                fptr.setParam(65631, product.Name); //- Наименование предмета расчета
                fptr.setParam(65633, (double)quantityNoPennyError); //- Количество.
                fptr.setParam(65632, (double)priceIncreased); //- Цена за единицу

                if (fnFfdVersion >= 120)
                {
                    fptr.setParam(65851, FnsTag2108Mapper.Tag2108(product.Unit)); // Unit
                }

                fptr.setParam(65569, taxType);
                fptr.setParam(1212, 10); //- Признак предмета расчета - иной платеж
                fptr.setParam(1214, 7); //- Признак способа расчета - оплата в соответствии с графиком

                // Регистрация позиции
                if (fptr.registration() != FptrConstants.LIBFPTR_OK)
                {
                    return fptr.errorCode(); //- Возврат ошибки печати
                }
            }

            // Регистрация позиции с price
            if (quantityIncreased > 0.0m)
            {
                fptr.setParam(65630, false); //- Признак предмета расчета.
                fptr.setParam(65631, product.Name); //- Наименование предмета расчета
                fptr.setParam(65633, (double)quantityIncreased); //- Количество.
                fptr.setParam(65632, (double)price); //- Цена за единицу

                if (fnFfdVersion >= 120)
                {
                    fptr.setParam(65851, FnsTag2108Mapper.Tag2108(product.Unit)); // Unit
                }

                fptr.setParam(65569, taxType);
                fptr.setParam(1212, 10); //- Признак предмета расчета - иной платеж
                fptr.setParam(1214, 7); //- Признак способа расчета - оплата в соответствии с графиком

                // Регистрация позиции
                if (fptr.registration() != FptrConstants.LIBFPTR_OK)
                {
                    return fptr.errorCode(); //- Возврат ошибки печати
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        #endregion

        #endregion
        #region *** Вспомогательные функции

        /// <summary>
        /// Получить тип ТТО по ставке
        /// </summary>
        /// <param name="vat">Ставка НДС</param>
        /// <returns></returns>
        private int GetTaxType(decimal? vat)
        {
            // Rates without a mapping here, as well as null, fall back to type 6.
            if (vat == null)
            {
                return 6; //- Без налога
            }
            else if (vat == 0m)
            {
                return 5; //- НДС 0%
            }
            else if (vat == 10m)
            {
                return 2; //- НДС 10%
            }
            else if (vat == 20m)
            {
                return 7; //- НДС 20%
            }
            else if (vat == 5m)
            {
                return 9; //- НДС 5%
            }
            else if (vat == 7m)
            {
                return 10; //- НДС 7%
            }
            else if (vat == 22m)
            {
                return 13; //- НДС по ставке 22%
            }

            return 6; //- Без налога
        }

        /// <summary>
        /// Получить тип ТТО по ставке
        /// </summary>
        /// <param name="taxes">Налоги</param>
        /// <returns></returns>
        private int GetTaxType(CSTax[] taxes)
        {
            // Only the first tax rate of a position is used. A null or empty array counts as no
            // tax.
            var vat = taxes == null || taxes.Length == 0 ? null : (decimal?)taxes[0].Rate;
            return GetTaxType(vat);
        }

        /// <summary>
        /// Получить планируемый статус кода маркировки
        /// </summary>
        /// <param name="partialFractional">Дробное количество маркированного товара</param>
        /// <param name="isReturn">Чек возврата</param>
        /// <returns></returns>
        private uint GetMarkingCodeStatus(CSPartialFractional partialFractional, bool isReturn)
        {
            // Planned status: 1 or 3 for a whole item on a sale or a return, and 2 or 4 for a
            // fraction. A fraction with Num equal to Den counts as a whole item.
            if (partialFractional != null)
            {
                if (isReturn)
                {
                    if (partialFractional.Num == partialFractional.Den)
                    {
                        return 3u;
                    }
                    else
                    {
                        return 4u;
                    }
                }
                else
                {
                    if (partialFractional.Num == partialFractional.Den)
                    {
                        return 1u;
                    }
                    else
                    {
                        return 2u;
                    }
                }
            }
            else
            {
                if (isReturn)
                {
                    return 3u;
                }
                else
                {
                    return 1u;
                }
            }
        }

        /// <summary>
        /// Регистрация оплат
        /// </summary>
        /// <param name="orders">Оплаты</param>
        /// <returns></returns>
        private int RegisterPayments(CSOrder[] orders)
        {
            // Null or empty orders register no payment at all and return 0.
            if (orders != null && orders.Length > 0x00)
            {
                decimal cashPaymentSum = 0.0m; //- Сумма оплаты наличными
                decimal noncashPaymentSum = 0.0m; //- Сумма оплаты электроном

                foreach (var order in orders)
                {
                    if (order != null)
                    {
                        decimal sum = Math.Abs(order.Sum); //- Оплата

                        if (sum > 0.0m)
                        {
                            if (order.IsCash)
                            {
                                cashPaymentSum += sum;
                            }
                            else
                            {
                                noncashPaymentSum += sum;
                            }
                        }
                    }
                }

                // Cash and non-cash orders are first summed separately and rounded to kopecks, so
                // each kind is registered as a single payment. Orders that are null or have a zero
                // sum are ignored, and negative sums count by their absolute value.
                cashPaymentSum = Math.Abs(Math.Round(cashPaymentSum, 2, MidpointRounding.AwayFromZero));
                noncashPaymentSum = Math.Abs(Math.Round(noncashPaymentSum, 2, MidpointRounding.AwayFromZero));

                // Регистрация безналичных оплат
                if (noncashPaymentSum > 0.0m)
                {
                    fptr.setParam(65564, 1);
                    fptr.setParam(65565, (double)noncashPaymentSum);
                    if (fptr.payment() != FptrConstants.LIBFPTR_OK)
                    {
                        return fptr.errorCode(); //- Возврат ошибки печати
                    }
                }

                // Регистрация наличных оплат
                if (cashPaymentSum > 0.0m)
                {
                    fptr.setParam(65564, 0);
                    fptr.setParam(65565, (double)cashPaymentSum);
                    if (fptr.payment() != FptrConstants.LIBFPTR_OK)
                    {
                        return fptr.errorCode(); //- Возврат ошибки печати
                    }

                    // Cash over the receipt total is given back as change by the device itself
                    // (65566); it is not a payment.
                }
            }

            return FptrConstants.LIBFPTR_OK;
        }

        /// <summary>
        /// Отправить отчет без гашения
        /// </summary>
        /// <returns></returns>
        public int PrintReportX()
        {
            // The driver is opened if needed. Otherwise the report's own result code is returned
            // as is.
            if (CheckStatus(false) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode();
            }

            fptr.setParam(65546, 1);

            return fptr.report();
        }

        /// <summary>
        /// Отправить отчет по операции
        /// </summary>
        /// <returns></returns>
        public int PrintReportLastDocument()
        {
            if (CheckStatus(false) != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode();
            }

            fptr.setParam(65546, 2);

            return fptr.report();
        }

        /// <summary>
        /// Печать чека банковского терминала
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public int PrintTerminalPayment(string text)
        {
            // If the nonfiscal document cannot be opened, nothing is printed and its error is
            // returned.
            if (fptr.beginNonfiscalDocument() != FptrConstants.LIBFPTR_OK)
            {
                return fptr.errorCode();
            }

            // The empty separator lines are optional. Their errors are reset, while a failure on
            // the text itself closes the document and returns its error.
            if (fptr.printText() != FptrConstants.LIBFPTR_OK) //- Пустая строка отделяющая нефискальную часть чека от фискализированной
            {
                fptr.resetError();
            }

            fptr.setParam(65536, text);
            fptr.setParam(65538, 1);

            if (fptr.printText() != FptrConstants.LIBFPTR_OK)
            {
                int errorCode = fptr.errorCode();
                fptr.endNonfiscalDocument();
                return errorCode;
            }

            if (fptr.printText() != FptrConstants.LIBFPTR_OK) //- Пустая строка по завершению печати
            {
                fptr.resetError();
            }

            // The result of closing the nonfiscal document is the result of the whole call.
            return fptr.endNonfiscalDocument();
        }

        /// <summary>
        /// Запись в лог-файл
        /// </summary>
        /// <param name="tag">Тэг для поиска записи</param>
        /// <param name="level">Уровень лога</param>
        /// <param name="message">Содержимое записи</param>
        private void LogWrite(string tag, int level, string message)
        {
            // Logging failures are reset so they never leave an error for the next command.
            if (fptr.logWrite(tag, level, message) != FptrConstants.LIBFPTR_OK)
            {
                fptr.resetError();
            }
        }

        /// <summary>
        /// Получить версию ФФД документа
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        private uint GetFfdVersion(int paramId)
        {
            // Any query failure gives version 0, which makes every caller take the pre-120 marking
            // path and skip code validation.
            fptr.setParam(65622, 7); //- Запрос версии ФФД
            if (fptr.fnQueryData() != FptrConstants.LIBFPTR_OK) //- Запуск команды
            {
                fptr.resetError();
                return 0;
            }
            return fptr.getParamInt(paramId);
        }

        /// <summary>
        /// Получить версию ФФД документа
        /// </summary>
        /// <returns></returns>
        private uint GetFfdVersion()
        {
            return GetFfdVersion(65629);
        }

        /// <summary>
        /// Проверить: статус смены истекла
        /// </summary>
        /// <returns></returns>
        private bool IsShiftExpired()
        {
            fptr.setParam(65587, 14); //- Запрос состояния смены
            // A failed query gives false, so callers go on printing without repairing the shift.
            if (fptr.queryData() != FptrConstants.LIBFPTR_OK) //- Запуск команды
            {
                fptr.resetError();
                return false;
            }
            return fptr.getParamInt(65592) == 2u; //- Проверка статуса смены истекла
        }

        /// <summary>
        /// Проверить: статус смены закрыта
        /// </summary>
        /// <returns></returns>
        private bool IsShiftClosed()
        {
            fptr.setParam(65587, 14); //- Запрос состояния смены
            // A failed query gives false, so the shift is not opened here and openReceipt reports
            // the state instead.
            if (fptr.queryData() != FptrConstants.LIBFPTR_OK) //- Запуск команды
            {
                fptr.resetError();
                return false;
            }
            return fptr.getParamInt(65592) == 0u; //- Проверка статуса смены закрыта
        }

        #endregion
    }
}

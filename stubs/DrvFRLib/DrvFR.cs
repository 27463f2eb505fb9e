// Compile surface for the Shtrih-M driver's COM type library (DrvFRLib), a device driver that no
// registry serves. It holds only the members that PrinterShtrihM and DriverExtensions call. The
// driver itself is a COM object, and COM objects can't be created under Mono, so nothing here runs.
using System;

namespace DrvFRLib
{
    public interface DrvFR
    {
        int Password { get; set; }
        int ResultCode { get; }
        string ErrorDescription { get; }
        int EKLZResultCode { get; }
        int ECRMode { get; }
        bool IsLastFMRecordCorrupted { get; }
        int LastPrintResult { get; }
        bool CheckFMConnection { get; set; }

        bool IsDrawerOpen { get; }
        bool ReceiptRibbonIsPresent { get; }
        bool ReceiptRibbonOpticalSensor { get; }
        bool LidPositionSensor { get; }

        string SerialNumber { get; }
        string FNSoftVersion { get; }
        int TaxType { get; set; }
        int DocumentNumber { get; }
        int FNWarningFlags { get; }
        int PingResult { get; }
        int MessageCount { get; }
        DateTime Date { get; }
        DateTime Time { get; }
        string URL { get; set; }

        int TableNumber { get; set; }
        int RowNumber { get; set; }
        int FieldNumber { get; set; }
        int ValueOfFieldInteger { get; set; }
        string ValueOfFieldString { get; set; }

        int TagNumber { get; set; }
        int TagType { get; set; }
        string TagValueStr { get; set; }

        int CheckType { get; set; }
        string CustomerEmail { get; set; }
        string StringForPrinting { get; set; }
        int FontType { get; set; }
        string BarCode { get; set; }
        int CheckItemMode { get; set; }
        int CheckItemLocalResult { get; }
        int ItemStatus { get; set; }
        bool DivisionalQuantity { get; set; }
        string Numerator { get; set; }
        string Denominator { get; set; }
        int MeasureUnit { get; set; }
        string TLVDataHex { get; set; }
        decimal Price { get; set; }
        double Quantity { get; set; }
        int Tax1 { get; set; }
        int PaymentItemSign { get; set; }
        int PaymentTypeSign { get; set; }
        bool TaxValueEnabled { get; set; }
        bool Summ1Enabled { get; set; }
        decimal Summ1 { get; set; }
        decimal Summ2 { get; set; }
        decimal Summ3 { get; set; }
        decimal Summ4 { get; set; }
        decimal Summ5 { get; set; }
        decimal Summ6 { get; set; }
        decimal Summ7 { get; set; }
        decimal Summ8 { get; set; }
        decimal Summ9 { get; set; }
        decimal Summ10 { get; set; }
        decimal Summ11 { get; set; }
        decimal Summ12 { get; set; }
        decimal Summ13 { get; set; }
        decimal Summ14 { get; set; }
        decimal Summ15 { get; set; }
        decimal Summ16 { get; set; }
        decimal DiscountOnCheck { get; set; }
        decimal RoundingSumm { get; set; }

        int Beep();
        int CancelCheck();
        int CashIncome();
        int CashOutcome();
        int CheckConnection();
        int Connect();
        int Disconnect();
        int ContinuePrint();
        int FNAcceptMarkingCode();
        int FNBeginCloseSession();
        int FNBeginOpenSession();
        int FNCheckItemBarcode2();
        int FNCloseCheckEx();
        int FNCloseSession();
        int FNGetFiscalizationResult();
        int FNGetInfoExchangeStatus();
        int FNGetStatus();
        int FNGetVersion();
        int FNMarkingClearBuffer();
        int FNOpenSession();
        int FNOperation();
        int FNSendCustomerEmail();
        int FNSendItemBarcode();
        int FNSendTag();
        int FNAddTag();
        int FNSendTagOperation();
        int GetECRStatus();
        int GetFieldStruct();
        int GetShortECRStatus();
        int LoadParams();
        int SaveParams();
        int OpenCheck();
        int Ping();
        int PrintReportWithoutCleaning();
        int PrintString();
        int PrintStringWithFont();
        int ReadSerialNumber();
        int ReadTable();
        int WriteTable();
        int RepeatDocument();
        int ShowProperties();
        int WaitForPrinting();
    }
}

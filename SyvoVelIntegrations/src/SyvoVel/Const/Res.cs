/*
 * Holds the compile-time constants shared by the integrations, grouped in nested classes by device
 * or service. They cover result codes, service endpoints and keys, operation and payment codes,
 * message names, folders, driver file paths and registry locations. Every member is const, so its
 * value is copied into each calling assembly at build time, and a change only takes effect once
 * those assemblies are rebuilt. Result conventions differ by group: several use 0 and -1,
 * MertechConsts uses 200 and 400, and SberConsts names a set of other integers.
 */
namespace SyvoVel.Const
{
    /// <summary>
    /// Res has no members of its own; it only scopes the nested groups, so references read as
    /// Res.Group.NAME.
    /// </summary>
    public static class Res
    {
        /// <summary>
        /// This class and the next three are plain, non-static classes, unlike the static groups
        /// below; since they hold only constants, an instance has nothing to use.
        /// </summary>
        public class CloudCheckoutConsts
        {
            /// <summary>
            /// Uses the same 0 and -1 pair as Consts.OK and Consts.ERROR, so the two can be
            /// compared directly.
            /// </summary>
            public const int SUCCESS = 0;
            public const int ERROR = -1;
        }

        /// <summary>
        /// The base addresses end in a slash; when a relative path is resolved against one with
        /// Uri, that slash keeps the last segment, and a relative path starting with a slash would
        /// replace the whole path.
        /// </summary>
        public class CheckboxConsts
        {
            public const string URL_CHECKBOX_HOST = "https://api.checkbox.ua/api/v1/";
            public const string URL_FENREZA_GATEWAY_HOST = "https://checkbox.pos-vendor.example/";
            /// <summary>
            /// Points at the loopback address over plain HTTP, so it only reaches a service running
            /// on the same machine.
            /// </summary>
            public const string URL_CHECKBOX_KASA_MANAGER = "http://127.0.0.1:9200/api/v1/";
            public const string BearerToken = "<CHECKBOX_BEARER_TOKEN>";
        }

        /// <summary>
        /// Production and dev hosts come in pairs with matching key constants; nothing here ties a
        /// host to its key, so a caller switching to the dev host must also switch to DEV_API_KEY.
        /// </summary>
        public class WebkassaConsts
        {
            public const string URL_WEBKASSA_HOST = "https://kkm.webkassa.kz/api/v4/";
            public const string URL_WEBKASSA_DEV_HOST = "https://devkkm.webkassa.kz/api/v4/";
            public const string API_KEY = "<WEBKASSA_API_KEY>";
            public const string DEV_API_KEY = "<WEBKASSA_DEV_API_KEY>";

            /// <summary>
            /// The four operation types take the values 0 to 3, one each, so any one of them can be
            /// told apart from the others.
            /// </summary>
            public const int DEBIT_OPERATION_TYPE = 0;
            public const int CREDIT_OPERATION_TYPE = 1;
            public const int SALES_OPERATION_TYPE = 2;
            public const int RETURN_SALES_OPERATION_TYPE = 3;

            /// <summary>
            /// Cash and card reuse 0 and 1, the same numbers as the debit and credit operation
            /// types, so an int alone does not show which set it came from.
            /// </summary>
            public const int CASH_PAYMENT_TYPE = 0;
            public const int CARD_PAYMENT_TYPE = 1;

            /// <summary>
            /// Paper codes are not consecutive (0 for 80 mm, 3 for 57 mm), so map widths to codes
            /// explicitly rather than by arithmetic.
            /// </summary>
            public const int LENGTH_80_MM_PAPER_KIND = 0;
            public const int LENGTH_57_MM_PAPER_KIND = 3;
        }

        public class NewCasConsts {
            /// <summary>
            /// Uses localhost on a fixed port, so the service must run on the same machine.
            /// </summary>
            public const string URL_NEWCAS_HOST = "http://localhost:4445/";
        }

        public static class AlfaConsts
        {
            /// <summary>
            /// This is a full endpoint rather than a base ending in a slash, unlike the hosts
            /// above; the four strings after it are operation names kept as separate values.
            /// </summary>
            public const string URL_HOST = "http://127.0.0.1:40101/api/1/ecr/transaction";
            public const string TERMINAL_INFO = "terminalinfo";
            public const string CLOSE_SHIFT = "closebatch";
            public const string PAYMENT = "sale";
            public const string RETURN = "refund";
        }

        /// <summary>
        /// Each *_BOUND_OBJECT_NAME is followed by *_TYPE_* strings with the same prefix that name
        /// the operations for that receiver. The group also holds install folders, driver and log
        /// paths, registry keys and generic result codes.
        /// </summary>
        public static class Consts
        {
            /// <summary>
            /// kkm_win and kkm are separate names, so code matching on one does not match the
            /// other.
            /// </summary>
            public const string KKM_WIN_BOUND_OBJECT_NAME = "kkm_win";
            public const string KKM_BOUND_OBJECT_NAME = "kkm";
            public const string KKM_TYPE_OPEN_SHIFT = "open_shift";
            public const string KKM_TYPE_CLOSE_SHIFT = "close_shift";
            public const string KKM_TYPE_SALE_DOC = "sale_doc";
            public const string KKM_TYPE_RETURN_SALE_DOC = "return_sale_doc";
            public const string KKM_TYPE_LOAN_PAYMENT = "loan_payment";
            public const string KKM_TYPE_CASH_INCOME = "cash_income";
            public const string KKM_TYPE_CASH_OUTCOME = "cash_outcome";
            public const string KKM_TYPE_TERMINAL_PAYMENT = "terminal_payment";
            public const string KKM_TYPE_GET_TAXATION_TYPES = "get_taxation_types";

            /// <summary>
            /// These have the same strings as KKM_BOUND_OBJECT_NAME and the KKM_TYPE_* values, so a
            /// message's strings alone cannot show which of the two sets was meant.
            /// </summary>
            public const string CLOUD_CHECKOUT_BOUND_OBJECT_NAME = "kkm";
            public const string CLOUD_CHECKOUT_TYPE_OPEN_SHIFT = "open_shift";
            public const string CLOUD_CHECKOUT_TYPE_CLOSE_SHIFT = "close_shift";
            public const string CLOUD_CHECKOUT_TYPE_SALE = "sale_doc";
            public const string CLOUD_CHECKOUT_TYPE_RETURN_SALE = "return_sale_doc";
            public const string CLOUD_CHECKOUT_TYPE_LOAN_PAYMENT = "loan_payment";
            public const string CLOUD_CHECKOUT_TYPE_CASH_INCOME = "cash_income";
            public const string CLOUD_CHECKOUT_TYPE_CASH_OUTCOME = "cash_outcome";

            public const string SCALES_BOUND_OBJECT_NAME = "scales";
            public const string SCALES_TYPE_START_SEND_WEIGHT = "start_send_weight";
            public const string SCALES_TYPE_STOP_SEND_WEIGHT = "stop_send_weight";

            public const string RECEIPT_PRINTER_BOUND_OBJECT_NAME = "receipt_printer";
            public const string RECEIPT_PRINTER_TYPE_PRINT_RECEIPT = "print_receipt";

            public const string TERMINAL_BOUND_OBJECT_NAME = "terminal";
            /// <summary>
            /// close_shift also appears under the printer and cloud names, so a type string only
            /// has meaning together with its bound object name.
            /// </summary>
            public const string TERMINAL_TYPE_CLOSE_SHIFT = "close_shift";
            public const string TERMINAL_TYPE_PAYMENT = "payment";
            public const string TERMINAL_TYPE_RETURN = "return";
            public const string TERMINAL_TYPE_RETURN_RRN = "return_rrn";
            public const string TERMINAL_TYPE_GET_TERMINAL_TYPES = "get_terminal_types";

            public const string QR_DISPLAY_BOUND_OBJECT_NAME = "qr_display";
            public const string QR_DISPLAY_TYPE_SHOW_INFO_QR = "show_info_qr";
            public const string QR_DISPLAY_TYPE_SHOW_PAYMENT_QR = "show_payment_qr";
            public const string QR_DISPLAY_TYPE_UPDATE_SETTINGS = "update_settings";

            /// <summary>
            /// Connection kind and lifetime for the QR display; the lifetime is in minutes, so 5 is
            /// 300 seconds wherever an API expects seconds.
            /// </summary>
            public const string QR_DISPLAY_CONNECTION_TYPE = "Serial";
            public const int QR_DISPLAY_TIME_TO_LIVE_MINUTES = 5;

            /// <summary>
            /// Names for the application-level receiver and its check, info and set operations.
            /// </summary>
            public const string APPLICATION_BOUND_OBJECT_NAME = "app";
            public const string APPLICATION_CHECK_MARKING = "check_marking";
            public const string APPLICATION_GET_APPLICATION_INFO = "get_app_info";
            public const string APPLICATION_SET_INFO = "set_info";

            /// <summary>
            /// Each brand has a full URL and a SHORT_ host-only form; the two must be kept in step
            /// when either changes.
            /// </summary>
            public const string URL_HOST_BRAVAFEN = "https://shop-vendor.example";
            public const string SHORT_URL_HOST_BRAVAFEN = "shop-vendor.example";
            /// <summary>
            /// Going by the file names in the strings, the installer constant points at an
            /// executable and the remote version constant at a JSON file.
            /// </summary>
            public const string URL_INSTALLER_BRAVAFEN = "https://shop-vendor.example/win-pos/InstallerBravaFen.exe";
            public const string URL_REMOTE_VERSION_BRAVAFEN = "https://shop-vendor.example/win-pos/version.json";
            /// <summary>
            /// The file names in these driver URLs carry the builds that
            /// ATOL_KKT_DRIVER_REQUIRED_X32 and SHTRIHM_KKT_DRIVER_REQUIRED_X32 name, so a change
            /// to one must be matched in the other.
            /// </summary>
            public const string URL_ATOL_KKT10_DRIVER_x32 = "https://shop-vendor.example/win-pos/KKT10-10.10.8.24-windows32-setup-signed.exe";
            public const string URL_SHTRIHM_DRVFR_DRIVER_x32 = "https://shop-vendor.example/win-pos/Poscenter_DrvKKT_5.21.0.1211_x32.exe";

            public const string URL_HOST_FENREZA = "https://pos-vendor.example";
            public const string SHORT_URL_HOST_FENREZA = "pos-vendor.example";
            public const string URL_INSTALLER_FENREZA = "https://files.pos-vendor.example/winpos/InstallerFenreza.exe";
            public const string URL_REMOTE_VERSION_FENREZA = "https://files.pos-vendor.example/winpos/version.json";

            /// <summary>
            /// These article paths contain non-ASCII characters, which Uri percent-encodes when the
            /// string is turned into a request address.
            /// </summary>
            public const string URL_ATOL_DOCUMENTATION = "https://shop-vendor.example/portal/articles/online-kassa-atol-54-фз";
            public const string URL_SHTRIHM_DOCUMENTATION = "https://shop-vendor.example/portal/articles/подключение-ккт-штрих-м";
            public const string URL_CAS_SWN_SCALES_DOCUMENTATION = "https://shop-vendor.example/portal/articles/cas-windows-pos";
            public const string URL_MASSAK_SCALES_DOCUMENTATION = "https://shop-vendor.example/portal/articles/подключение-весов-масса-к-к-windows-кассе";
            public const string URL_MERTECH_SCALES_DOCUMENTATION = "https://shop-vendor.example/portal/articles/подключение-весов-mertech-к-windows-кассе";
            public const string URL_SBER_TERMINAL_DOCUMENTATION = "https://shop-vendor.example/portal/articles/подключение-терминала-от-сбербанка-kozen-p12";
            public const string URL_ALFA_TERMINAL_DOCUMENTATION = "https://shop-vendor.example/portal/articles/подключение-терминала-альфа-банка";
            public const string URL_MERTECH_QR_DISPLAY_DOCUMENTATION = "https://shop-vendor.example/portal/articles/подключение-терминала-оплаты-сбп-mertech";

            /// <summary>
            /// The folder names do not follow the brand tags in the constant names, so look them up
            /// here rather than build them from a brand.
            /// </summary>
            public const string FOLDER_BRAVAFEN = "BravaFenPos";
            public const string FOLDER_FENREZA = "MilaTor";
            public const string FOLDER_POS = "POS";

            public const string FOLDER_CEF_SHARP_CACHE = "CefSharpCache";

            /// <summary>
            /// Some paths begin with a backslash and some do not. Path.Combine treats one with a
            /// leading backslash as rooted and returns it without the base folder, so those need
            /// plain concatenation onto a base with no trailing separator.
            /// </summary>
            public const string DTO_PATH = "\\Drivers8\\Bin\\DTOintegrator.exe";
            /// <summary>
            /// This is the file name at the end of DTO_PATH, kept separately for matching by name
            /// alone.
            /// </summary>
            public const string DTO_INTEGRATOR = "DTOintegrator.exe";
            public const string PATH_ATOL_FPTR_TEST_10 = "\\bin\\fptr10_t.exe";
            public const string PATH_SHTRIHM_DRVFR_TEST = "Bin\\DrvFRTst.exe";
            public const string PATH_SBER_PINPAD = "\\Integrations\\DLLs\\Sber\\pinpad.ini";
            /// <summary>
            /// Pilot's DllImport attributes use this value as the library name, so changing it
            /// moves where the native library is looked for.
            /// </summary>
            public const string PATH_SBER_PILOT_NT = "\\Integrations\\DLLs\\Sber\\pilot_nt.dll";
            /// <summary>
            /// Pilot also uses this as the DllImport library for GlobalFree.
            /// </summary>
            public const string PATH_SBER_KERNEL = "kernel32.dll";
            /// <summary>
            /// These are bare file names; opened as they stand, they resolve against the process's
            /// current directory.
            /// </summary>
            public const string PATH_SBER_LOG = "sber_terminal_log.txt";
            public const string PATH_BASE_TERMINAL_LOG = "base_terminal_log.txt";

            /// <summary>
            /// The required driver titles sit next to the registry locations where an installed
            /// driver's uninstall entry, with its DisplayName and DisplayVersion values, can be
            /// read.
            /// </summary>
            public const string ATOL_KKT_DRIVER_REQUIRED_X32 = "Драйвер ККТ v.10 (32-bit) (10.10.8.24)";
            public const string REG_ATOL_KKT = @"SOFTWARE\ATOL\Drivers\10.0\KKT";
            /// <summary>
            /// The Wow6432Node twin is the registry view that 32-bit software uses on 64-bit
            /// Windows; checking both keys finds the driver whichever view the process opens.
            /// </summary>
            public const string REG_ATOL_KKT_WOW = @"SOFTWARE\Wow6432Node\ATOL\Drivers\10.0\KKT";
            /// <summary>
            /// The verbatim strings above and the escaped strings here both produce single
            /// backslashes, so the two styles give equivalent key paths.
            /// </summary>
            public const string REG_ATOL_KKT_UNINSTALL = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Драйвер ККТ v.10";
            public const string REG_ATOL_KKT_UNINSTALL_WOW = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Драйвер ККТ v.10";
            public const string REG_ATOL_KKT_INSTALL_DIR = "INSTALL_DIR";
            public const string REG_ATOL_KKT_DISPLAY_VERSION = "DisplayVersion";
            public const string REG_ATOL_KKT_DISPLAY_NAME = "DisplayName";

            public const string SHTRIHM_KKT_DRIVER_REQUIRED_X32 = "Посцентр: Драйвер ККТ 5.21 (5.21.0.1211)";
            public const string REG_SHTRIHM_KKT_UNINSTALL = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Посцентр: Драйвер ККТ_is1";
            /// <summary>
            /// This key spells WOW6432Node in upper case, unlike the ATOL keys; registry key names
            /// are case-insensitive, so both forms open the same key.
            /// </summary>
            public const string REG_SHTRIHM_KKT_UNINSTALL_WOW = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Посцентр: Драйвер ККТ_is1";
            /// <summary>
            /// The install-folder value name differs between the two drivers, so each driver needs
            /// its own constant.
            /// </summary>
            public const string REG_SHTRIHM_KKT_INSTALL_DIR = "InstallLocation";
            public const string REG_SHTRIHM_KKT_DISPLAY_VERSION = "DisplayVersion";
            public const string REG_SHTRIHM_KKT_DISPLAY_NAME = "DisplayName";

            public const string TAG_BRAVAFEN = "BravaFen";

            /// <summary>
            /// OK and ERROR match the CloudCheckoutConsts pair, while HTTP_RESPONSE_OK is the HTTP
            /// status 200 and must not be compared with OK.
            /// </summary>
            public const int OK = 0;
            public const int HTTP_RESPONSE_OK = 200;
            public const int ERROR = -1;

        }

        public static class MertechConsts
        {
            /// <summary>
            /// Uses localhost on a fixed port, so the service must run on the same machine.
            /// </summary>
            public const string URL_HOST = "http://localhost:1234/";
            /// <summary>
            /// SUCCESS and ERROR here are 200 and 400, not 0 and -1, so results from this group
            /// must not be checked against Consts.OK.
            /// </summary>
            public const int SUCCESS = 200;
            public const int ERROR = 400;

            /// <summary>
            /// The statuses are upper-case strings; == and string.Equals compare them
            /// case-sensitively by default, so a status must match exactly.
            /// </summary>
            public const string QR_STATUS_ACCEPTED = "ACCEPTED";
            public const string QR_STATUS_CANCELED = "CANCELED";
            public const string QR_STATUS_REJECTED = "REJECTED";
            public const string QR_STATUS_PENDING = "PENDING";
            public const string QR_STATUS_EMPTY = "EMPTY";
            public const string QR_STATUS_ERROR = "ERROR";
            public const string QR_STATUS_STATIC = "STATIC";
        }

        /// <summary>
        /// Integer codes with names; any other value has no constant here and must be handled by
        /// its number. RequestCancelWithoutCard is a string, not a code.
        /// </summary>
        public static class SberConsts
        {
            public const int SUCCESS = 0;
            public const int SPASIBO = 4353;
            public const int BUSY = 115;
            public const int NOPINPAD = 99;
            public const int NOLINK = 4119;
            public const int USER_CANCEL = 2000;
            public const int TIMEOUT_CANCEL = 2002;

            public const string RequestCancelWithoutCard = "QSELECT";

        }

        /// <summary>
        /// This group mixes int and bool constants.
        /// </summary>
        public static class ShtrihmConsts
        {
            public const int OK = 0;
            public const int ERROR = -1; //В списке возвращаемых ошибок нет -1, но наврное где то произошла какая то ошибка
            /// <summary>
            /// These four are bool, so compare them with bool flags, never with the int SHIFT_*
            /// states.
            /// </summary>
            public const bool SESSION_CLOSED = false;
            public const bool SESSION_OPENED = true;
            public const bool FM24HOURS_OVER = true;
            public const bool CHECK_CORRUPTED = true;
            /// <summary>
            /// Check types are 0 and 2, with no named 1 between them.
            /// </summary>
            public const int SALE_CHECK_TYPE = 0;
            public const int RETURN_SALE_CHECK_TYPE = 2;
            /// <summary>
            /// SHIFT_OPEN shares the value 2 with RETURN_SALE_CHECK_TYPE, so compare each value
            /// only with the field it belongs to.
            /// </summary>
            public const int SHIFT_OPEN = 2;
            public const int SHIFT_EXPIRED = 3;
            public const int SHIFT_CLOSED = 4;
            public const int DOCUMENT_OPEN = 8;
            public const int TAX_TYPE_DEFAULT = 0;
            public const int FFD_VERSION = 4;

            //Штрихм
            public const int TAX_NO = 0;
            /// <summary>
            /// The tax codes do not rise with the rate (VAT20 is 1, VAT10 is 2, VAT0 is 3, VAT5 is
            /// 7, VAT7 is 8), so map rates to codes by name, never by ordering.
            /// </summary>
            public const int TAX_VAT0 = 3;
            public const int TAX_VAT5 = 7;
            public const int TAX_VAT7 = 8;
            public const int TAX_VAT10 = 2;
            public const int TAX_VAT20 = 1;
            public const int TAX_VAT22 = 1; //20

            //Значения ItemStatus.MesPieceStatus (MesPieceStatus)(Word) – статус копии кода маркировки
            public const int MARKING_MES_PIECE_SOLD = 1; //Продажа штучного товара
            /// <summary>
            /// The marking codes skip 5, which has no constant here.
            /// </summary>
            public const int MARKING_MES_DRY_FOR_SALE = 2; //Продажа весового товара
            public const int MARKING_MES_PIECE_RETURN = 3; //Возврат штучного товара
            public const int MARKING_MES_DRY_RETURN = 4; //Возврат весового товара
            public const int MARKING_MES_DRY_SOLD = 6; //Продажа весового товара с исходным кодом товара

        }
    }
}

/*
 * Stand-in for Sber's pinpad library pilot_nt.dll (a card terminal device), built with gcc and sent
 * to by Mono's dllmap (see SyvoVelIntegrations.dll.config beside it). It exports the entry points
 * that Pilot imports, and GlobalFree. A plain stand-in: it approves or refuses an operation from
 * what it is given and fills the answer as Pilot's structs lay it out (Pack = 1), with an RRN and a
 * slip in memory that GlobalFree releases.
 *
 * The customer at the pinpad is played by the environment variable PILOT_STANDIN_CUSTOMER:
 * unset - pays; "cancel" - presses cancel (2000); "absent" - presents no card (2002). With
 * PILOT_STANDIN_NO_SLIP set, an approved operation gives no slip (a pinpad that prints its own). Approved
 * operations (for refunds by RRN and the day close) are kept in $PILOT_STANDIN_DIR/operations, else
 * in /tmp/pilot-standin.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>

#define OK 0
#define BUSY 115
#define USER_CANCEL 2000
#define TIMEOUT_CANCEL 2002
#define DECLINED 4101      /* отказ: неверная сумма или операция */
#define NO_ORIGINAL 4102   /* возврат по RRN: исходная операция не найдена или сумма больше */

#define PURCHASE 1
#define REFUND 3
#define CANCEL 7

#pragma pack(push, 1)
struct auth_answer {
    int transaction_type;
    int amount;
    char result_code[3];
    char message[16];
    int card_type;
    char *cheque;
};

struct auth_answer13 {
    struct auth_answer ans;
    char auth_code[7];
    char card_id[25];
    int error_code;
    char trans_date[20];
    int trans_number;
    int sber_own_card;
    char hash[41];
    char track3[104];
    unsigned int request_id;
    unsigned int department;
    char rrn[13];
    unsigned int currency_code;
    unsigned char card_entry_mode;
    char card_name[33];
    char aid[33];
    char full_error_text[128];
    unsigned int goods_price;
    unsigned int goods_volume;
    char goods_code[20];
    char goods_name[20];
};
#pragma pack(pop)

static const char *TERMINAL_ID = "00012345";

static const char *standin_path(const char *name)
{
    static char path[512];
    const char *dir = getenv("PILOT_STANDIN_DIR");
    if (dir == NULL || *dir == 0) dir = "/tmp/pilot-standin";
    mkdir(dir, 0777);
    snprintf(path, sizeof path, "%s/%s", dir, name);
    return path;
}

static const char *operations_path(void) { return standin_path("operations"); }

static void record(int kind, long amount, const char *rrn, const char *origin)
{
    FILE *file = fopen(operations_path(), "a");
    if (file == NULL) return;
    fprintf(file, "%d %ld %s %s\n", kind, amount, rrn, origin);
    fclose(file);
}

/* The purchase held open by _SuspendTrx (amount and RRN), or 0. */
static long suspended(char *rrn)
{
    long amount = 0;
    FILE *file = fopen(standin_path("suspended"), "r");
    if (file == NULL) return 0;
    if (fscanf(file, "%ld %12s", &amount, rrn) != 2) amount = 0;
    fclose(file);
    return amount;
}

static int customer_answer(void)
{
    const char *customer = getenv("PILOT_STANDIN_CUSTOMER");
    if (customer != NULL && strcmp(customer, "cancel") == 0) return USER_CANCEL;
    if (customer != NULL && strcmp(customer, "absent") == 0) return TIMEOUT_CANCEL;
    return OK;
}

/* Sums what was approved and not yet closed; with an RRN, what is left of that purchase. */
static long batch_total(int type, const char *rrn)
{
    FILE *file = fopen(operations_path(), "r");
    long total = 0, amount;
    int kind;
    char id[13], origin[13];
    if (file == NULL) return rrn ? -1 : 0;
    int found = 0;
    while (fscanf(file, "%d %ld %12s %12s", &kind, &amount, id, origin) == 4) {
        if (rrn == NULL && kind == type) total += amount;
        if (rrn == NULL && kind == CANCEL && type == PURCHASE) total -= amount;
        if (rrn != NULL && kind == PURCHASE && strcmp(id, rrn) == 0) { total += amount; found = 1; }
        if (rrn != NULL && kind != PURCHASE && strcmp(origin, rrn) == 0) total -= amount;
    }
    fclose(file);
    return rrn && !found ? -1 : total;
}

static char *slip(const char *title, const char *body)
{
    const char *format = "        СБЕРБАНК\n%s\nТерминал: %s\n%s\n~S\n(копия кассира)\n%s\n%s\n";
    size_t size = strlen(format) + 2 * (strlen(title) + strlen(body)) + 64;
    char *text = malloc(size);
    snprintf(text, size, format, title, TERMINAL_ID, body, title, body);
    return text;
}

int _TestPinpad(void) { return OK; }

int _GetTerminalID(char *terminal_id)
{
    strcpy(terminal_id, TERMINAL_ID);
    return 1;
}

int _card_authorize13(const char *track2, struct auth_answer13 *answer)
{
    struct auth_answer *ans = &answer->ans;
    int by_rrn = track2 != NULL && strcmp(track2, "QSELECT") == 0;
    char body[256], origin[13] = "-", held[13];
    int error = suspended(held) != 0 ? BUSY : customer_answer();
    long left = 0;

    if (error == OK && (ans->amount <= 0 || (ans->transaction_type != PURCHASE && ans->transaction_type != REFUND)))
        error = DECLINED;
    if (error == OK && by_rrn) {
        snprintf(origin, sizeof origin, "%s", answer->rrn);
        left = batch_total(PURCHASE, origin);
        if (left < ans->amount) error = NO_ORIGINAL;
    }

    answer->error_code = error;
    if (error != OK) {
        snprintf(ans->result_code, sizeof ans->result_code, "%02u", (unsigned)error % 100);
        snprintf(ans->message, sizeof ans->message, "DECLINED");
        snprintf(answer->full_error_text, sizeof answer->full_error_text, "Операция отклонена, код %d", error);
        ans->cheque = slip(ans->transaction_type == REFUND ? "ВОЗВРАТ" : "ОПЛАТА", "ОТКАЗ");
        return error;
    }

    time_t now = time(NULL);
    unsigned number = 1;
    FILE *file = fopen(operations_path(), "r");
    for (int c; file != NULL && (c = fgetc(file)) != EOF;) number += c == '\n';
    if (file != NULL) fclose(file);
    snprintf(answer->rrn, sizeof answer->rrn, "%06u%06u", (unsigned)(now % 1000000), number % 1000000);
    snprintf(answer->auth_code, sizeof answer->auth_code, "%06u", (unsigned)((now + number) % 1000000));
    snprintf(answer->card_id, sizeof answer->card_id, "************1234");
    strftime(answer->trans_date, sizeof answer->trans_date, "%d.%m.%Y %H:%M:%S", localtime(&now));
    answer->trans_number = number;
    snprintf(ans->result_code, sizeof ans->result_code, "00");
    snprintf(ans->message, sizeof ans->message, "APPROVED");
    record(ans->transaction_type, ans->amount, answer->rrn, origin);
    snprintf(body, sizeof body, "Карта: %s\nСумма: %d.%02d руб\nКод авторизации: %s\nRRN: %s\nОДОБРЕНО",
             answer->card_id, ans->amount / 100, ans->amount % 100, answer->auth_code, answer->rrn);
    ans->cheque = getenv("PILOT_STANDIN_NO_SLIP") ? NULL : slip(ans->transaction_type == REFUND ? "ВОЗВРАТ" : "ОПЛАТА", body);
    return OK;
}

/* The batch's totals, with a closing line. */
static void batch_text(char *body, size_t size, const char *tail)
{
    long purchases = batch_total(PURCHASE, NULL), refunds = batch_total(REFUND, NULL);
    snprintf(body, size, "Оплаты: %ld.%02ld руб\nВозвраты: %ld.%02ld руб%s",
             purchases / 100, purchases % 100, refunds / 100, refunds % 100, tail);
}

/* The day close: totals of the batch on the slip, and a new batch. */
int _close_day(struct auth_answer *ans)
{
    char body[256];
    batch_text(body, sizeof body, "\nИТОГИ СОВПАЛИ");
    remove(operations_path());
    ans->cheque = slip("СВЕРКА ИТОГОВ", body);
    snprintf(ans->result_code, sizeof ans->result_code, "00");
    return OK;
}

char *_get_statistics(struct auth_answer *ans)
{
    char body[256];
    batch_text(body, sizeof body, "");
    ans->cheque = slip("КОНТРОЛЬНАЯ ЛЕНТА", body);
    return ans->cheque;
}

int _ShowQrCodeDisplay(const char *qr_code)
{
    return qr_code != NULL && *qr_code != 0 ? OK : DECLINED;
}

/*
 * The last purchase, of this amount, is held open until it is committed or rolled back (cancelled);
 * the pinpad is busy meanwhile.
 */
int _SuspendTrx(int amount, const char *track2)
{
    char rrn[13], id[13] = "", origin[13];
    long last = 0, value;
    int kind, last_kind = 0;
    if (suspended(rrn) != 0) return BUSY;
    FILE *file = fopen(operations_path(), "r");
    if (file == NULL) return DECLINED;
    while (fscanf(file, "%d %ld %12s %12s", &kind, &value, rrn, origin) == 4) {
        last_kind = kind;
        last = value;
        strcpy(id, rrn);
    }
    fclose(file);
    if (last_kind != PURCHASE || last != amount) return DECLINED;
    file = fopen(standin_path("suspended"), "w");
    if (file == NULL) return DECLINED;
    fprintf(file, "%d %s\n", amount, id);
    fclose(file);
    return OK;
}

static int release(int amount, int cancel)
{
    char rrn[13];
    if (suspended(rrn) != amount || amount == 0) return DECLINED;
    if (cancel) record(CANCEL, amount, "-", rrn);
    remove(standin_path("suspended"));
    return OK;
}

int _CommitTrx(int amount, const char *track2) { return release(amount, 0); }

int _RollbackTrx(int amount, const char *track2) { return release(amount, 1); }

void *GlobalFree(void *memory)
{
    free(memory);
    return NULL;
}

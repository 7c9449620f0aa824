/*
 * tvalue6.c - STAND-IN for the maker's native TValue 6 engine (tvalue6.dll).
 *
 * The real engine can't be had here. This shared library gives the C# wrapper
 * (TValue6Engine2) the entry points that MarshalManager.cs calls, with the
 * argument layouts that UnsafeNativeMethods.cs declares, and returns the codes of
 * Enums.TVError. It does plain but real work, computed from its input:
 *  - workspaces with their custom groups and events (seeded with the default
 *    groups of TVEventGroupList) and tags; documents with their lines and settings;
 *  - dates in its own encoding (days since 1 Jan 1900, real calendar);
 *  - rates: nominal, effective annual, periodic and daily (compute.c);
 *  - Solve, balances, APR, rounding, the amortization schedule, sort, expand and
 *    compress, on the Normal method only (compute.c). The other compute methods,
 *    the date counting, the Canadian basis, special series, date locks and the
 *    U.S. Rule allocation are stored and read back, but computed as Normal;
 *  - file save/load and JSON export/import in a plain JSON format of its own,
 *    not the maker's .tv6 format (file.c).
 * It holds no licence: GetExpirationDate always refuses (TVS_ERR_KEYFILE_MISSING).
 */
#include <stddef.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "tvalue6.h"

#define MAX_WORKSPACES 256
#define MAX_DOCUMENTS 1024
#define DOCUMENT_HANDLE_BASE 0x1000
#define ERR_BAD_PERIOD 11
#define ERR_BAD_WEIGHT 12

static Workspace *workspaces[MAX_WORKSPACES];
static Document *documents[MAX_DOCUMENTS];
static Tag *engineTags;

/* ---------------------------------------------------------------- errors */

static const struct { int code; const char *name; } errorNames[] = {
    { ERR_BAD_HANDLE, "TVS_ERR_BAD_HANDLE" },
    { ERR_LINE_OUT_OF_RANGE, "TVS_ERR_LINE_OUT_OF_RANGE" },
    { ERR_BAD_PARAMETER, "BAD_PARAMETER" },
    { ERR_MUST_SOLVE, "TVS_ERR_MUST_SOLVE_FOR_UNKNOWNS" },
    { ERR_BAD_PERIOD, "TVS_ERR_BAD_PERIOD" },
    { ERR_BAD_WEIGHT, "TVS_ERR_BAD_WEIGHT" },
    { ERR_FILE, "TVS_ERR_FILE" },
    { ERR_APR_UNDEFINED, "REQUIRED_VALUE_MISSING" },
    { ERR_COMP_UNSOLVABLE, "TVS_ERR_COMP_UNSOLVABLE" },
    { ERR_COMP_TOO_MANY, "TVS_ERR_COMP_TOO_MANY" },
    { ERR_COMP_NO_UNKNOWNS, "TVS_ERR_COMP_NO_UNKNOWNS" },
    { ERR_COMP_SOLUTION_NEG, "TVS_ERR_COMP_SOLUTION_NEG" },
    { ERR_BAL_BEFORE_START, "TVS_ERR_BAL_BEFORE_START" },
    { ERR_BAL_AFTER_END, "TVS_ERR_BAL_AFTER_END" },
    { ERR_INVALID_EVENT_GROUP, "INVALID_EVENT_GROUP" },
    { ERR_NOTHING_TO_AMORT, "NOTHING_TO_AMORT" },
    { ERR_EXPAND_LINE_0, "TVS_ERR_EXPAND_LINE_0" },
    { ERR_EXPAND_NUMBER_UNKNOWN, "TVS_ERR_EXPAND_NUMBER_UNKNOWN" },
    { ERR_CUSTOM_EVENT_NOT_FOUND, "CUSTOM_EVENT_NOT_FOUND" },
    { ERR_CE_BAD_TYPE, "TVS_ERR_CE_BAD_TYPE" },
    { ERR_CE_NAME_ALREADY_USED, "TVS_ERR_CE_NAME_ALREADY_USED" },
    { ERR_CUSTOM_EVENTGROUP_LIMIT, "CUSTOM_EVENTGROUP_LIMIT" },
    { ERR_CE_EMPTY_VALUE, "TVS_ERR_CE_EMPTY_VALUE" },
    { ERR_CE_NAME_TOO_LONG, "TVS_ERR_CE_NAME_TOO_LONG" },
    { ERR_CUSTOM_EVENT_LOCKED, "CUSTOM_EVENT_LOCKED" },
    { ERR_CE_LOCKED_EVENT, "TVS_ERR_CE_LOCKED_EVENT" },
    { ERR_WS_MISSING_TAG, "WS_MISSING_TAG" },
    { ERR_KEYFILE_MISSING, "TVS_ERR_KEYFILE_MISSING" },
    { ERR_INSERT_BEFORE_LINE_0, "TVS_ERR_INSERT_CANNOT_BEFORE_LINE_0" },
    { ERR_FILE_BAD_VERSION, "TVS_ERR_FILE_BAD_VERSION" },
    { ERR_FILE_BAD_FILENAME, "TVS_ERR_FILE_BAD_FILENAME" },
    { ERR_DATE_OUT_OF_RANGE, "DATE_OUT_OF_RANGE" },
    { ERR_NO_UNKNOWN_TO_CHANGE, "NO_UNKNOWN_TO_CHANGE" },
    { ERR_BAD_DATE, "BAD_DATE" },
};

/* Keeps the text of the document's last refused call for ErrorString. */
int doc_fail(Document *doc, const char *call, int code)
{
    const char *name = "Undefined Error";
    for (size_t i = 0; i < sizeof(errorNames) / sizeof(errorNames[0]); i++)
        if (errorNames[i].code == code)
            name = errorNames[i].name;
    snprintf(doc->lastError, sizeof(doc->lastError), "%s [%s %d]", name, call, code);
    return code;
}

int ErrorString(int h, char *text, int textSize)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (textSize > 0)
        snprintf(text, (size_t)textSize, "%s", doc->lastError);
    return NOERROR;
}

/* ---------------------------------------------------------------- version */

int TVSVersion(int id)
{
    (void)id;
    return (6 << 24) | (0 << 20) | (1 << 16) | 760;   /* 6.0.1.760 */
}

int Build_DateTime(char *text)
{
    strcpy(text, __DATE__ " " __TIME__ " (tvalue6 stand-in)");
    return NOERROR;
}

/* ---------------------------------------------------------------- dates */

static int days_in_month(int y, int m)
{
    static const int days[] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    return (m == 2 && (y % 4 == 0 && (y % 100 != 0 || y % 400 == 0))) ? 29 : days[m - 1];
}

static long days_from_civil(long y, int m, int d)
{
    y -= m <= 2;
    long era = (y >= 0 ? y : y - 399) / 400;
    long yoe = y - era * 400;
    long doy = (153 * (m > 2 ? m - 3 : m + 9) + 2) / 5 + d - 1;
    long doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
    return era * 146097 + doe - 693901;   /* 0 on 1 Jan 1900 */
}

int date_from_ymd(int y, int m, int d)
{
    return (int)days_from_civil(y, m, d);
}

void date_to_ymd(int days, int *y, int *m, int *d)
{
    long z = (long)days + 693901;
    long era = (z >= 0 ? z : z - 146096) / 146097;
    long doe = z - era * 146097;
    long yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
    long doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
    long mp = (5 * doy + 2) / 153;
    *d = (int)(doy - (153 * mp + 2) / 5 + 1);
    *m = (int)(mp < 10 ? mp + 3 : mp - 9);
    *y = (int)(yoe + era * 400 + (*m <= 2));
}

int date_valid(int y, int m, int d)
{
    return y >= 1 && y <= 9999 && m >= 1 && m <= 12 && d >= 1 && d <= days_in_month(y, m);
}

static int days_valid(int days)
{
    return days >= date_from_ymd(1, 1, 1) && days <= date_from_ymd(9999, 12, 31);
}

static int add_months(int start, int months)
{
    int y, m, d;
    date_to_ymd(start, &y, &m, &d);
    int total = y * 12 + (m - 1) + months;
    y = total / 12;
    m = total % 12 + 1;
    if (d > days_in_month(y, m))
        d = days_in_month(y, m);
    return date_from_ymd(y, m, d);
}

/* The date of occurrence k (0 first) of a series that starts at start. */
int date_occurrence(int start, TVSPeriod period, int k)
{
    if (period.type == PERIOD_MONTHLY)
        return period.len > 0 ? add_months(start, k * period.len) : add_months(start, k / 2) + (k % 2) * 15;
    if (period.type == PERIOD_DAILY && period.len > 0)
        return start + k * period.len;
    return start + k;
}

int Date_Create(TVSDate *dt, int m, int d, int y)
{
    if (!date_valid(y, m, d))
        return ERR_BAD_DATE;
    dt->d = date_from_ymd(y, m, d);
    return NOERROR;
}

int Date_MDY(TVSDate *dt, int *m, int *d, int *y)
{
    if (!days_valid(dt->d))
        return ERR_BAD_DATE;
    date_to_ymd(dt->d, y, m, d);
    return NOERROR;
}

/* ---------------------------------------------------------------- periods and rates */

int period_valid(TVSPeriod p)
{
    return p.type >= PERIOD_NONE && p.type <= PERIOD_EXACT && p.len >= 0 && p.len <= 366;
}

int Period_Create(TVSPeriod *p, int type, int count)
{
    TVSPeriod period = { type, count };
    if (!period_valid(period))
        return ERR_BAD_PERIOD;
    *p = period;
    return NOERROR;
}

int Period_TL(TVSPeriod *p, int *type, int *len)
{
    *type = p->type;
    *len = p->len;
    return NOERROR;
}

double year_days(const Document *doc)
{
    return doc->yearLength == 366 ? 365.0 : (double)doc->yearLength;
}

/* Compounding periods a year; 0 for continuous compounding. */
double periods_per_year(const Document *doc, TVSPeriod period)
{
    switch (period.type) {
    case PERIOD_MONTHLY: return period.len > 0 ? 12.0 / period.len : 24.0;
    case PERIOD_DAILY: return period.len > 0 ? year_days(doc) / period.len : 0.0;
    case PERIOD_EXACT: return year_days(doc);
    default: return 1.0;
    }
}

int Rate_Create(TVSRate *r, double rate, TVSPeriod *p)
{
    if (!period_valid(*p))
        return ERR_BAD_PERIOD;
    r->rate = rate;
    r->period = *p;
    return NOERROR;
}

int Rate_VP6(int h, TVSRate *r, double *rate, TVSPeriod *p)
{
    if (!doc_get(h))
        return ERR_BAD_HANDLE;
    *rate = r->rate;
    *p = r->period;
    return NOERROR;
}

int Rate_Effective6(int h, TVSRate *r, double *rate)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    double n = periods_per_year(doc, r->period);
    *rate = n == 0.0 ? exp(r->rate) - 1.0 : pow(1.0 + r->rate / n, n) - 1.0;
    return NOERROR;
}

int Rate_SetEffective6(int h, TVSRate *r, double *rate)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    double n = periods_per_year(doc, r->period);
    r->rate = n == 0.0 ? log(1.0 + *rate) : n * (pow(1.0 + *rate, 1.0 / n) - 1.0);
    return NOERROR;
}

int Rate_Periodic6(int h, TVSRate *r, double *rate)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    double n = periods_per_year(doc, r->period);
    *rate = r->rate / (n == 0.0 ? year_days(doc) : n);
    return NOERROR;
}

int Rate_SetPeriodic6(int h, TVSRate *r, double *rate)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    double n = periods_per_year(doc, r->period);
    r->rate = *rate * (n == 0.0 ? year_days(doc) : n);
    return NOERROR;
}

int Rate_Daily6(int h, TVSRate *r, double *rate)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    *rate = r->rate / year_days(doc);
    return NOERROR;
}

int Rate_SetDaily6(int h, TVSRate *r, double *rate)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    r->rate = *rate * year_days(doc);
    return NOERROR;
}

/* ---------------------------------------------------------------- custom groups and events */

Group *group_find(Workspace *ws, int id)
{
    for (int i = 0; i < ws->groupCount; i++)
        if (ws->groups[i].id == id)
            return &ws->groups[i];
    return NULL;
}

Group *group_find_name(Workspace *ws, const char *name)
{
    for (int i = 0; i < ws->groupCount; i++)
        if (strcasecmp(ws->groups[i].name, name) == 0)
            return &ws->groups[i];
    return NULL;
}

Event *event_find(Workspace *ws, int id)
{
    for (int i = 0; i < ws->eventCount; i++)
        if (ws->events[i].id == id)
            return &ws->events[i];
    return NULL;
}

Event *event_find_name(Workspace *ws, const char *name)
{
    for (int i = 0; i < ws->eventCount; i++)
        if (strcasecmp(ws->events[i].name, name) == 0)
            return &ws->events[i];
    return NULL;
}

static int name_check(const char *name)
{
    if (name == NULL || name[0] == '\0')
        return ERR_CE_EMPTY_VALUE;
    if (strlen(name) >= MAX_NAME)
        return ERR_CE_NAME_TOO_LONG;
    return NOERROR;
}

/* Loans and payments go in LoanPayment groups (1), deposits and withdrawals in DepositWithdrawal groups (2). */
static int base_fits_group(int baseType, int groupType)
{
    return (groupType == 1 && (baseType == BASE_LOAN || baseType == BASE_PAYMENT))
        || (groupType == 2 && (baseType == BASE_DEPOSIT || baseType == BASE_WITHDRAWAL));
}

static int event_check(Workspace *ws, const Event *self, const char *name, int baseType, int groupId)
{
    int result = name_check(name);
    if (result != NOERROR)
        return result;
    Event *other = event_find_name(ws, name);
    if (other != NULL && other != self)
        return ERR_CE_NAME_ALREADY_USED;
    Group *group = group_find(ws, groupId);
    if (group == NULL)
        return ERR_INVALID_EVENT_GROUP;
    if (!base_fits_group(baseType, group->type))
        return ERR_CE_BAD_TYPE;
    return NOERROR;
}

static Event *event_seed(Workspace *ws, int id, const char *name, int baseType, int groupId)
{
    Event *event = &ws->events[ws->eventCount++];
    event->id = id;
    snprintf(event->name, MAX_NAME, "%s", name);
    event->baseType = baseType;
    event->showName = (baseType == BASE_LOAN || baseType == BASE_DEPOSIT || baseType == BASE_RATE_CHANGE);
    event->editable = TV_TRUE;
    event->builtIn = id <= 25;
    event->group = groupId;
    if (id >= ws->nextEventId)
        ws->nextEventId = id + 1;
    return event;
}

int event_add(Workspace *ws, const char *name, int baseType, int showName, int editable, int groupId, int *id)
{
    int result = event_check(ws, NULL, name, baseType, groupId);
    if (result != NOERROR)
        return result;
    if (ws->eventCount >= MAX_EVENTS)
        return ERR_CUSTOM_EVENTGROUP_LIMIT;
    Event *event = event_seed(ws, ws->nextEventId, name, baseType, groupId);
    event->showName = showName == TV_TRUE;
    event->editable = editable == TV_TRUE;
    *id = event->id;
    return NOERROR;
}

static Group *group_seed(Workspace *ws, int id, const char *name, int type, int locked)
{
    Group *group = &ws->groups[ws->groupCount++];
    group->id = id;
    snprintf(group->name, MAX_NAME, "%s", name);
    group->type = type;
    group->include = TV_TRUE;
    group->editable = TV_TRUE;
    group->locked = locked;
    if (id >= ws->nextGroupId)
        ws->nextGroupId = id + 1;
    return group;
}

int group_add(Workspace *ws, const char *name, int type, int include, int editable, int *id)
{
    int result = name_check(name);
    if (result != NOERROR)
        return result;
    if (group_find_name(ws, name) != NULL)
        return ERR_CE_NAME_ALREADY_USED;
    if (type != 1 && type != 2)
        return ERR_CE_BAD_TYPE;
    if (ws->groupCount >= MAX_GROUPS)
        return ERR_CUSTOM_EVENTGROUP_LIMIT;
    Group *group = group_seed(ws, ws->nextGroupId, name, type, TV_FALSE);
    group->include = include == TV_TRUE;
    group->editable = editable == TV_TRUE;
    *id = group->id;
    return NOERROR;
}

/* The default groups and events, as TVEventGroupList.Initialize lists them. */
static void workspace_seed(Workspace *ws)
{
    ws->nextGroupId = 1;
    ws->nextEventId = 1;
    group_seed(ws, 1, "Loans and Payments", 1, TV_TRUE);
    event_seed(ws, 1, "Loan", BASE_LOAN, 1);
    event_seed(ws, 2, "Payment", BASE_PAYMENT, 1);
    group_seed(ws, 2, "Deposits and Withdrawals", 2, TV_TRUE);
    event_seed(ws, 3, "Deposit", BASE_DEPOSIT, 2);
    event_seed(ws, 4, "Withdrawal", BASE_WITHDRAWAL, 2);
    event_seed(ws, EVENT_RATE_CHANGE, "Rate Change", BASE_RATE_CHANGE, 0);
    group_seed(ws, 3, "Leases and Lease Payments", 1, TV_FALSE);
    event_seed(ws, 20, "Lease", BASE_LOAN, 3);
    event_seed(ws, 22, "Commission", BASE_LOAN, 3);
    event_seed(ws, 21, "Lease Payment", BASE_PAYMENT, 3);
    event_seed(ws, 23, "Residual", BASE_PAYMENT, 3);
    group_seed(ws, 4, "Invests and Returns", 2, TV_FALSE);
    event_seed(ws, 24, "Invest", BASE_DEPOSIT, 4);
    event_seed(ws, 25, "Return", BASE_WITHDRAWAL, 4);
    group_seed(ws, 5, "Custom Loan Payment 1", 1, TV_FALSE);
    event_seed(ws, ws->nextEventId, "Custom Loan", BASE_LOAN, 5);
    event_seed(ws, ws->nextEventId, "Custom Payment", BASE_PAYMENT, 5);
    group_seed(ws, 6, "Custom Deposit Withdrawal 1", 2, TV_FALSE);
    event_seed(ws, ws->nextEventId, "Custom Deposit", BASE_DEPOSIT, 6);
    event_seed(ws, ws->nextEventId, "Custom Withdrawal", BASE_WITHDRAWAL, 6);
}

int CustomEvent_Add(int h, int *id, char *name, int baseType, int showName, int editable, int groupId)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    *id = 0;
    int result = event_add(doc->ws, name, baseType, showName, editable, groupId, id);
    return result == NOERROR ? NOERROR : doc_fail(doc, "CustomEvent_Add", result);
}

int CustomEvent_Get(int h, int id, char **name, int *baseType, int *showName, int *editable, int *groupId)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    Event *event = event_find(doc->ws, id);
    if (event == NULL)
        return doc_fail(doc, "CustomEvent_Get", ERR_CUSTOM_EVENT_NOT_FOUND);
    snprintf(*name, MAX_NAME, "%s", event->name);
    *baseType = event->baseType;
    *showName = event->showName;
    *editable = event->editable;
    *groupId = event->group;
    return NOERROR;
}

int CustomEvent_Update(int h, int id, char *name, int baseType, int showName, int editable, int groupId)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    Event *event = event_find(doc->ws, id);
    if (event == NULL)
        return doc_fail(doc, "CustomEvent_Update", ERR_CUSTOM_EVENT_NOT_FOUND);
    if (event->builtIn && (baseType != event->baseType || groupId != event->group))
        return doc_fail(doc, "CustomEvent_Update", ERR_CE_LOCKED_EVENT);
    int result = event->id == EVENT_RATE_CHANGE ? name_check(name) : event_check(doc->ws, event, name, baseType, groupId);
    if (result != NOERROR)
        return doc_fail(doc, "CustomEvent_Update", result);
    snprintf(event->name, MAX_NAME, "%s", name);
    event->baseType = baseType;
    event->showName = showName == TV_TRUE;
    event->editable = editable == TV_TRUE;
    event->group = groupId;
    return NOERROR;
}

static void event_remove(Workspace *ws, Event *event)
{
    int at = (int)(event - ws->events);
    memmove(&ws->events[at], &ws->events[at + 1], sizeof(Event) * (size_t)(ws->eventCount - at - 1));
    ws->eventCount--;
}

int CustomEvent_Delete(int h, int id)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    Event *event = event_find(doc->ws, id);
    if (event == NULL)
        return doc_fail(doc, "CustomEvent_Delete", ERR_CUSTOM_EVENT_NOT_FOUND);
    if (event->builtIn)
        return doc_fail(doc, "CustomEvent_Delete", ERR_CUSTOM_EVENT_LOCKED);
    event_remove(doc->ws, event);
    return NOERROR;
}

int CustomEvent_List(int h, int *loanMax, int **loanTable, int *paymentMax, int **paymentTable, int groupId)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    Workspace *ws = doc->ws;
    if (group_find(ws, groupId) == NULL)
        return doc_fail(doc, "CustomEvent_List", ERR_INVALID_EVENT_GROUP);
    int loans = 0, payments = 0;
    for (int i = 0; i < ws->eventCount; i++) {
        Event *event = &ws->events[i];
        if (event->group != groupId)
            continue;
        if (event->baseType == BASE_LOAN || event->baseType == BASE_DEPOSIT) {
            if (loans < *loanMax)
                (*loanTable)[loans++] = event->id;
        }
        else if (payments < *paymentMax)
            (*paymentTable)[payments++] = event->id;
    }
    *loanMax = loans;
    *paymentMax = payments;
    return NOERROR;
}

int CustomEventGroup_Add(int h, int *id, char *name, int type, int include, int editable)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    *id = 0;
    int result = group_add(doc->ws, name, type, include, editable, id);
    return result == NOERROR ? NOERROR : doc_fail(doc, "CustomEventGroup_Add", result);
}

int CustomEventGroup_Get(int h, int id, char **name, int *type, int *include, int *editable)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    Group *group = group_find(doc->ws, id);
    if (group == NULL)
        return doc_fail(doc, "CustomEventGroup_Get", ERR_INVALID_EVENT_GROUP);
    snprintf(*name, MAX_NAME, "%s", group->name);
    *type = group->type;
    *include = group->include;
    *editable = group->editable;
    return NOERROR;
}

int CustomEventGroup_Update(int h, int id, char *name, int type, int include, int editable)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    Workspace *ws = doc->ws;
    Group *group = group_find(ws, id);
    if (group == NULL)
        return doc_fail(doc, "CustomEventGroup_Update", ERR_INVALID_EVENT_GROUP);
    int result = name_check(name);
    Group *other = group_find_name(ws, name);
    if (result == NOERROR && other != NULL && other != group)
        result = ERR_CE_NAME_ALREADY_USED;
    for (int i = 0; i < ws->eventCount; i++)
        if (ws->events[i].group == id && !base_fits_group(ws->events[i].baseType, type))
            result = ERR_CE_BAD_TYPE;
    if (result != NOERROR)
        return doc_fail(doc, "CustomEventGroup_Update", result);
    snprintf(group->name, MAX_NAME, "%s", name);
    group->type = type;
    group->include = include == TV_TRUE;
    group->editable = editable == TV_TRUE;
    return NOERROR;
}

/* Deleting a group deletes its events with it. */
int CustomEventGroup_Delete(int h, int id)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    Workspace *ws = doc->ws;
    Group *group = group_find(ws, id);
    if (group == NULL)
        return doc_fail(doc, "CustomEventGroup_Delete", ERR_INVALID_EVENT_GROUP);
    if (group->locked)
        return doc_fail(doc, "CustomEventGroup_Delete", ERR_CUSTOM_EVENT_LOCKED);
    for (int i = ws->eventCount - 1; i >= 0; i--)
        if (ws->events[i].group == id)
            event_remove(ws, &ws->events[i]);
    int at = (int)(group - ws->groups);
    memmove(&ws->groups[at], &ws->groups[at + 1], sizeof(Group) * (size_t)(ws->groupCount - at - 1));
    ws->groupCount--;
    return NOERROR;
}

int CustomEventGroup_List(int h, int *max, int **table)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    int count = 0;
    for (int i = 0; i < doc->ws->groupCount && count < *max; i++)
        (*table)[count++] = doc->ws->groups[i].id;
    *max = count;
    return NOERROR;
}

/* ---------------------------------------------------------------- workspaces and documents */

int WKS_Create(int64_t customerId, int *h)
{
    *h = 0;
    if (customerId <= 0)
        return ERR_BAD_PARAMETER;
    for (int i = 0; i < MAX_WORKSPACES; i++) {
        if (workspaces[i] == NULL) {
            workspaces[i] = calloc(1, sizeof(Workspace));
            workspace_seed(workspaces[i]);
            *h = i + 1;
            return NOERROR;
        }
    }
    return ERR_BAD_HANDLE;
}

static void tags_free(Tag **tags)
{
    while (*tags) {
        Tag *next = (*tags)->next;
        free((*tags)->name);
        free((*tags)->value);
        free(*tags);
        *tags = next;
    }
}

static void document_free(int index)
{
    Document *doc = documents[index];
    tags_free(&doc->tags);
    free(doc->lines);
    free(doc);
    documents[index] = NULL;
}

int WKS_Delete(int h)
{
    if (h < 1 || h > MAX_WORKSPACES || workspaces[h - 1] == NULL)
        return ERR_BAD_HANDLE;
    Workspace *ws = workspaces[h - 1];
    for (int i = 0; i < MAX_DOCUMENTS; i++)
        if (documents[i] != NULL && documents[i]->ws == ws)
            document_free(i);
    tags_free(&ws->tags);
    free(ws);
    workspaces[h - 1] = NULL;
    return NOERROR;
}

Document *doc_get(int h)
{
    int index = h - DOCUMENT_HANDLE_BASE;
    return (index >= 0 && index < MAX_DOCUMENTS) ? documents[index] : NULL;
}

int Doc_Create(int wh, int *h)
{
    *h = 0;
    if (wh < 1 || wh > MAX_WORKSPACES || workspaces[wh - 1] == NULL)
        return ERR_BAD_HANDLE;
    for (int i = 0; i < MAX_DOCUMENTS; i++) {
        if (documents[i] == NULL) {
            Document *doc = calloc(1, sizeof(Document));
            doc->ws = workspaces[wh - 1];
            doc->current = -1;
            doc->yearLength = 365;
            documents[i] = doc;
            *h = DOCUMENT_HANDLE_BASE + i;
            return NOERROR;
        }
    }
    return ERR_BAD_HANDLE;
}

int Doc_Delete(int h)
{
    if (!doc_get(h))
        return ERR_BAD_HANDLE;
    document_free(h - DOCUMENT_HANDLE_BASE);
    return NOERROR;
}

/* Any change of the document starts the amortization schedule again. */
void doc_changed(Document *doc)
{
    doc->amortNext = 0;
}

/* ---------------------------------------------------------------- lines */

Line *line_insert(Document *doc, int at)
{
    if (doc->lineCount == doc->lineCapacity) {
        doc->lineCapacity = doc->lineCapacity ? doc->lineCapacity * 2 : 16;
        doc->lines = realloc(doc->lines, sizeof(Line) * (size_t)doc->lineCapacity);
    }
    memmove(&doc->lines[at + 1], &doc->lines[at], sizeof(Line) * (size_t)(doc->lineCount - at));
    doc->lineCount++;
    Line *line = &doc->lines[at];
    memset(line, 0, sizeof(Line));
    line->number = 1;
    line->period.type = PERIOD_MONTHLY;
    line->period.len = 1;
    line->rate.period = line->period;
    line->weight = 1.0;
    doc_changed(doc);
    return line;
}

void line_remove(Document *doc, int at)
{
    memmove(&doc->lines[at], &doc->lines[at + 1], sizeof(Line) * (size_t)(doc->lineCount - at - 1));
    doc->lineCount--;
    doc_changed(doc);
}

#define DOCUMENT(call)                                                        \
    Document *doc = doc_get(h);                                               \
    const char *callName = call;                                              \
    if (!doc)                                                                 \
        return ERR_BAD_HANDLE;

#define CURRENT_LINE(call)                                                    \
    DOCUMENT(call)                                                            \
    if (doc->current < 0 || doc->current >= doc->lineCount)                   \
        return doc_fail(doc, callName, ERR_LINE_OUT_OF_RANGE);                \
    Line *line = &doc->lines[doc->current];

/* Line n becomes the current line; n equal to the line count adds it. */
int CFM_SetLine(int h, int n)
{
    DOCUMENT("CFM_SetLine")
    if (n < 0 || n > doc->lineCount)
        return doc_fail(doc, callName, ERR_LINE_OUT_OF_RANGE);
    if (n == doc->lineCount)
        line_insert(doc, n);
    doc->current = n;
    return NOERROR;
}

int CFM_GetSize(int h, int *size)
{
    DOCUMENT("CFM_GetSize")
    (void)callName;
    *size = doc->lineCount;
    return NOERROR;
}

int CFM_Insert(int h, int n)
{
    DOCUMENT("CFM_Insert")
    if (n < 1)
        return doc_fail(doc, callName, ERR_INSERT_BEFORE_LINE_0);
    if (n > doc->lineCount)
        return doc_fail(doc, callName, ERR_LINE_OUT_OF_RANGE);
    line_insert(doc, n);
    doc->current = n;
    return NOERROR;
}

int CFM_Delete(int h, int n)
{
    DOCUMENT("CFM_Delete")
    if (n < 1 || n >= doc->lineCount)
        return doc_fail(doc, callName, ERR_LINE_OUT_OF_RANGE);
    line_remove(doc, n);
    if (doc->current >= doc->lineCount)
        doc->current = doc->lineCount - 1;
    return NOERROR;
}

int CFM_SetEventEx(int h, int id)
{
    CURRENT_LINE("CFM_SetEventEx")
    if (event_find(doc->ws, id) == NULL)
        return doc_fail(doc, callName, ERR_CUSTOM_EVENT_NOT_FOUND);
    line->event = id;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetEventEx(int h, int *id)
{
    CURRENT_LINE("CFM_GetEventEx")
    *id = line->event;
    return NOERROR;
}

int CFM_SetDate(int h, TVSDate *dt)
{
    CURRENT_LINE("CFM_SetDate")
    if (!days_valid(dt->d))
        return doc_fail(doc, callName, ERR_BAD_DATE);
    line->date = dt->d;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetStartDate(int h, TVSDate *dt)
{
    CURRENT_LINE("CFM_GetStartDate")
    dt->d = line->date;
    return NOERROR;
}

int CFM_GetEndDate(int h, TVSDate *dt)
{
    CURRENT_LINE("CFM_GetEndDate")
    int end = date_occurrence(line->date, line->period, line->number > 0 ? line->number - 1 : 0);
    if (!days_valid(end))
        return doc_fail(doc, callName, ERR_DATE_OUT_OF_RANGE);
    dt->d = end;
    return NOERROR;
}

int CFM_SetAmount(int h, double amount)
{
    CURRENT_LINE("CFM_SetAmount")
    line->amount = amount;
    line->amountUnknown = TV_FALSE;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetAmount(int h, double *amount)
{
    CURRENT_LINE("CFM_GetAmount")
    *amount = line->amountUnknown ? UNKNOWN_VALUE : line->amount;
    return NOERROR;
}

int CFM_SetPaymentNumber(int h, int number)
{
    CURRENT_LINE("CFM_SetPaymentNumber")
    if (number < 1 || number > MAX_OCCURRENCES)
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    line->number = number;
    line->numberUnknown = TV_FALSE;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetPaymentNumber(int h, int *number)
{
    CURRENT_LINE("CFM_GetPaymentNumber")
    *number = line->number;
    return NOERROR;
}

int CFM_SetPeriod(int h, TVSPeriod *p)
{
    CURRENT_LINE("CFM_SetPeriod")
    if (!period_valid(*p))
        return doc_fail(doc, callName, ERR_BAD_PERIOD);
    line->period = *p;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetPeriod(int h, TVSPeriod *p)
{
    CURRENT_LINE("CFM_GetPeriod")
    *p = line->period;
    return NOERROR;
}

int CFM_SetRate(int h, TVSRate *r)
{
    CURRENT_LINE("CFM_SetRate")
    if (!period_valid(r->period))
        return doc_fail(doc, callName, ERR_BAD_PERIOD);
    line->rate = *r;
    line->rateUnknown = TV_FALSE;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetRate(int h, TVSRate *r)
{
    CURRENT_LINE("CFM_GetRate")
    *r = line->rate;
    if (line->rateUnknown)
        r->rate = UNKNOWN_VALUE;
    return NOERROR;
}

int CFM_SetMemo(int h, char *memo)
{
    CURRENT_LINE("CFM_SetMemo")
    snprintf(line->memo, MAX_MEMO, "%s", memo);
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetMemo(int h, char *memo)
{
    CURRENT_LINE("CFM_GetMemo")
    strcpy(memo, line->memo);
    return NOERROR;
}

int CFM_SetSeries(int h, int series)
{
    CURRENT_LINE("CFM_SetSeries")
    if (series < 0 || series > 9)
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    line->series = series;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetSeries(int h, int *series)
{
    CURRENT_LINE("CFM_GetSeries")
    *series = line->series;
    return NOERROR;
}

int CFM_SetSeriesData(int h, double data1, double data2, double data3)
{
    CURRENT_LINE("CFM_SetSeriesData")
    line->seriesData[0] = data1;
    line->seriesData[1] = data2;
    line->seriesData[2] = data3;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetSeriesData(int h, double *data1, double *data2, double *data3)
{
    CURRENT_LINE("CFM_GetSeriesData")
    *data1 = line->seriesData[0];
    *data2 = line->seriesData[1];
    *data3 = line->seriesData[2];
    return NOERROR;
}

int CFM_SetPIAType(int h, int pia)
{
    CURRENT_LINE("CFM_SetPIAType")
    if (pia < 0 || pia > 2)
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    line->pia = pia;
    return NOERROR;
}

int CFM_GetPIAType(int h, int *pia)
{
    CURRENT_LINE("CFM_GetPIAType")
    *pia = line->pia;
    return NOERROR;
}

int CFM_SetEOM(int h, int eom)
{
    CURRENT_LINE("CFM_SetEOM")
    if (eom != 0 && (eom < 28 || eom > 30))
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    line->eom = eom;
    return NOERROR;
}

int CFM_GetEOM(int h, int *eom)
{
    CURRENT_LINE("CFM_GetEOM")
    *eom = line->eom;
    return NOERROR;
}

int CFM_SetLoanDetail(int h, double points, double otherFees, int prepaidDays)
{
    CURRENT_LINE("CFM_SetLoanDetail")
    if (points < 0.0 || otherFees < 0.0 || prepaidDays < 0)
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    line->points = points;
    line->otherFees = otherFees;
    line->prepaidDays = prepaidDays;
    return NOERROR;
}

int CFM_GetLoanDetail(int h, double *points, double *otherFees, int *prepaidDays)
{
    CURRENT_LINE("CFM_GetLoanDetail")
    *points = line->points;
    *otherFees = line->otherFees;
    *prepaidDays = line->prepaidDays;
    return NOERROR;
}

/* ---------------------------------------------------------------- unknowns */

int CFM_SetAmountUnknown(int h)
{
    CURRENT_LINE("CFM_SetAmountUnknown")
    line->amountUnknown = TV_TRUE;
    doc_changed(doc);
    return NOERROR;
}

int CFM_SetNumberUnknown(int h)
{
    CURRENT_LINE("CFM_SetNumberUnknown")
    line->numberUnknown = TV_TRUE;
    doc_changed(doc);
    return NOERROR;
}

int CFM_SetRateUnknown(int h)
{
    CURRENT_LINE("CFM_SetRateUnknown")
    line->rateUnknown = TV_TRUE;
    doc_changed(doc);
    return NOERROR;
}

static int is_unknown(int h, int n, const char *call, size_t field)
{
    DOCUMENT(call)
    if (n < 0 || n >= doc->lineCount)
        return doc_fail(doc, callName, ERR_LINE_OUT_OF_RANGE);
    return *(int *)((char *)&doc->lines[n] + field) ? TV_TRUE : TV_FALSE;
}

int CFM_IsAmountUnknown(int h, int n)
{
    return is_unknown(h, n, "CFM_IsAmountUnknown", offsetof(Line, amountUnknown));
}

int CFM_IsNumberUnknown(int h, int n)
{
    return is_unknown(h, n, "CFM_IsNumberUnknown", offsetof(Line, numberUnknown));
}

int CFM_IsRateUnknown(int h, int n)
{
    return is_unknown(h, n, "CFM_IsRateUnknown", offsetof(Line, rateUnknown));
}

int CFM_SetAmountUnknownWeight(int h, double weight)
{
    CURRENT_LINE("CFM_SetAmountUnknownWeight")
    if (!(weight > 0.0))
        return doc_fail(doc, callName, ERR_BAD_WEIGHT);
    line->weight = weight;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetUnknownWeight(int h, double *weight)
{
    CURRENT_LINE("CFM_GetUnknownWeight")
    *weight = line->weight;
    return NOERROR;
}

int CFM_GetUnknownCount(int h, int *count)
{
    DOCUMENT("CFM_GetUnknownCount")
    (void)callName;
    *count = 0;
    for (int i = 0; i < doc->lineCount; i++)
        *count += doc->lines[i].amountUnknown + doc->lines[i].numberUnknown + doc->lines[i].rateUnknown;
    return NOERROR;
}

/* The kind of the first unknown: TVConstants.TVUnknownField. */
int CFM_GetUnknownField(int h, int *field)
{
    DOCUMENT("CFM_GetUnknownField")
    (void)callName;
    *field = UNKNOWN_NONE;
    for (int i = doc->lineCount - 1; i >= 0; i--) {
        Line *line = &doc->lines[i];
        if (line->rateUnknown)
            *field = UNKNOWN_RATE;
        if (line->numberUnknown)
            *field = UNKNOWN_NUMBER;
        if (line->amountUnknown)
            *field = UNKNOWN_AMOUNT;
    }
    return NOERROR;
}

/* ---------------------------------------------------------------- document settings */

int CFM_SetLabel(int h, char *label)
{
    DOCUMENT("CFM_SetLabel")
    (void)callName;
    snprintf(doc->label, MAX_LABEL, "%s", label);
    return NOERROR;
}

int CFM_GetLabel(int h, char *label)
{
    DOCUMENT("CFM_GetLabel")
    (void)callName;
    strcpy(label, doc->label);
    return NOERROR;
}

int CFM_GetLabelSize(int h)
{
    Document *doc = doc_get(h);
    return doc ? (int)strlen(doc->label) : 0;
}

int CFM_AmortMethod(int h, int method)
{
    DOCUMENT("CFM_AmortMethod")
    if (method < 0 || method > 3)
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    doc->computeMethod = method;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetAmortMethod(int h, int *method)
{
    DOCUMENT("CFM_GetAmortMethod")
    (void)callName;
    *method = doc->computeMethod;
    return NOERROR;
}

int CFM_YearLength(int h, int days)
{
    DOCUMENT("CFM_YearLength")
    if (days != 365 && days != 364 && days != 360 && days != 366)
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    doc->yearLength = days;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetYearLength(int h, int *days)
{
    DOCUMENT("CFM_GetYearLength")
    (void)callName;
    *days = doc->yearLength;
    return NOERROR;
}

int CFM_SetDateCountingMethod(int h, int method)
{
    DOCUMENT("CFM_SetDateCountingMethod")
    if (method != 0 && method != 1)
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    doc->dateCounting = method;
    return NOERROR;
}

int CFM_GetDateCountingMethod(int h, int *method)
{
    DOCUMENT("CFM_GetDateCountingMethod")
    (void)callName;
    *method = doc->dateCounting;
    return NOERROR;
}

int CFM_SetAmortBasis(int h, int canadianBasis, int canadianOddDays)
{
    DOCUMENT("CFM_SetAmortBasis")
    if ((canadianBasis != 0 && canadianBasis != 1) || (canadianOddDays != 0 && canadianOddDays != 1))
        return doc_fail(doc, callName, ERR_BAD_PARAMETER);
    doc->canadianBasis = canadianBasis;
    doc->canadianOddDays = canadianOddDays;
    return NOERROR;
}

int CFM_GetCanadianQuotation(int h, int *canadianBasis)
{
    DOCUMENT("CFM_GetCanadianQuotation")
    (void)callName;
    *canadianBasis = doc->canadianBasis;
    return NOERROR;
}

int CFM_GetDailyMode(int h, int *canadianOddDays)
{
    DOCUMENT("CFM_GetDailyMode")
    (void)callName;
    *canadianOddDays = doc->canadianOddDays;
    return NOERROR;
}

int CFM_SetWholeDollarMode(int h, int wholeAmounts)
{
    DOCUMENT("CFM_SetWholeDollarMode")
    (void)callName;
    doc->wholeAmounts = wholeAmounts == TV_TRUE;
    doc_changed(doc);
    return NOERROR;
}

int CFM_GetWholeDollarMode(int h, int *wholeAmounts)
{
    DOCUMENT("CFM_GetWholeDollarMode")
    (void)callName;
    *wholeAmounts = doc->wholeAmounts;
    return NOERROR;
}

/* ---------------------------------------------------------------- tags */

static Tag **tag_find(Tag **tags, const char *name)
{
    while (*tags && strcmp((*tags)->name, name) != 0)
        tags = &(*tags)->next;
    return tags;
}

static int tag_get(Tag **tags, const char *name, char *value)
{
    Tag *tag = *tag_find(tags, name);
    if (tag == NULL)
        return ERR_WS_MISSING_TAG;
    snprintf(value, MAX_TAG_VALUE, "%s", tag->value);
    return NOERROR;
}

static int tag_set(Tag **tags, const char *name, const char *value, int allowCreate)
{
    Tag **at = tag_find(tags, name);
    if (*at == NULL) {
        if (!allowCreate)
            return ERR_WS_MISSING_TAG;
        *at = calloc(1, sizeof(Tag));
        (*at)->name = strdup(name);
    }
    free((*at)->value);
    (*at)->value = strdup(value);
    return NOERROR;
}

static int tag_delete(Tag **tags, const char *name)
{
    Tag **at = tag_find(tags, name);
    if (*at == NULL)
        return ERR_WS_MISSING_TAG;
    Tag *tag = *at;
    *at = tag->next;
    tag->next = NULL;
    tags_free(&tag);
    return NOERROR;
}

/* The document's tags; handle 0 is the engine's own table. */
static Tag **document_tags(int h)
{
    if (h == 0)
        return &engineTags;
    Document *doc = doc_get(h);
    return doc ? &doc->tags : NULL;
}

static Tag **workspace_tags(int h)
{
    Document *doc = doc_get(h);
    return doc ? &doc->ws->tags : NULL;
}

int TVS_GetTag(int h, char *name, char *value)
{
    Tag **tags = document_tags(h);
    return tags ? tag_get(tags, name, value) : ERR_BAD_HANDLE;
}

int TVS_CreateTag(int h, char *name, char *value)
{
    Tag **tags = document_tags(h);
    return tags ? tag_set(tags, name, value, TV_TRUE) : ERR_BAD_HANDLE;
}

int TVS_SetTag(int h, char *name, char *value)
{
    Tag **tags = document_tags(h);
    return tags ? tag_set(tags, name, value, TV_FALSE) : ERR_BAD_HANDLE;
}

int TVS_DeleteTag(int h, char *name)
{
    Tag **tags = document_tags(h);
    return tags ? tag_delete(tags, name) : ERR_BAD_HANDLE;
}

int TVS_GetTagWorkspace(int h, char *name, char *value)
{
    Tag **tags = workspace_tags(h);
    return tags ? tag_get(tags, name, value) : ERR_BAD_HANDLE;
}

int TVS_SetTagWorkspace(int h, char *name, char *value, int allowCreate)
{
    Tag **tags = workspace_tags(h);
    return tags ? tag_set(tags, name, value, allowCreate == TV_TRUE) : ERR_BAD_HANDLE;
}

int TVS_DeleteWorkspaceTag(int h, char *name)
{
    Tag **tags = workspace_tags(h);
    return tags ? tag_delete(tags, name) : ERR_BAD_HANDLE;
}

/* ---------------------------------------------------------------- licence */

/* The stand-in holds no licence and no key is made: it always refuses. */
int GetExpirationDate(int h, TVSDate *expiration)
{
    expiration->d = 0;
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    return doc_fail(doc, "GetExpirationDate", ERR_KEYFILE_MISSING);
}

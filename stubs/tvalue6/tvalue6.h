/*
 * tvalue6.h - shared declarations of the tvalue6 engine stand-in.
 *
 * STAND-IN: the maker's native TValue 6 engine (tvalue6.dll) can't be had here.
 * This library replaces it for the C# wrapper (TValue6Engine2), written from
 * the wrapper's callers in MarshalManager.cs and UnsafeNativeMethods.cs.
 * See tvalue6.c for what it does and does not do.
 */
#ifndef TVALUE6_STANDIN_H
#define TVALUE6_STANDIN_H

#include <stdint.h>

#define TV_TRUE 1
#define TV_FALSE 0

/* Enums.TVError codes returned by the stand-in */
#define NOERROR 0
#define ERR_BAD_HANDLE 2
#define ERR_LINE_OUT_OF_RANGE 4
#define ERR_BAD_PARAMETER 5
#define ERR_MUST_SOLVE 10
#define ERR_FILE 15
#define ERR_APR_UNDEFINED 18            /* REQUIRED_VALUE_MISSING */
#define ERR_COMP_UNSOLVABLE 50
#define ERR_COMP_TOO_MANY 57
#define ERR_COMP_NO_UNKNOWNS 58
#define ERR_COMP_SOLUTION_NEG 60
#define ERR_BAL_BEFORE_START 101
#define ERR_BAL_AFTER_END 102
#define ERR_INVALID_EVENT_GROUP 151
#define ERR_NOTHING_TO_AMORT 153
#define ERR_EXPAND_LINE_0 160
#define ERR_EXPAND_NUMBER_UNKNOWN 161
#define ERR_CUSTOM_EVENT_NOT_FOUND 180
#define ERR_CE_BAD_TYPE 183
#define ERR_CE_NAME_ALREADY_USED 184
#define ERR_CUSTOM_EVENTGROUP_LIMIT 185
#define ERR_CE_EMPTY_VALUE 186
#define ERR_CE_NAME_TOO_LONG 187
#define ERR_CUSTOM_EVENT_LOCKED 188
#define ERR_CE_LOCKED_EVENT 190
#define ERR_WS_MISSING_TAG 201
#define ERR_KEYFILE_MISSING 221
#define ERR_INSERT_BEFORE_LINE_0 321
#define ERR_FILE_BAD_VERSION 430
#define ERR_FILE_BAD_FILENAME 431
#define ERR_DATE_OUT_OF_RANGE 2001
#define ERR_NO_UNKNOWN_TO_CHANGE 2005
#define ERR_BAD_DATE 2102
#define ERR_NO_PAYMENTS 2104

/* Sizes shared with TValue6Engine2's Global and MarshalManager buffers */
#define MAX_NAME 32           /* event and group names: StringBuilder(32) */
#define MAX_MEMO 256          /* Global.TV_MAX_MemoCharacters */
#define MAX_TAG_VALUE 1024    /* Global.TV_MAX_REPORT_OPTIONS_TAG_LENGTH */
#define MAX_LABEL 2000
#define MAX_JSON 100000       /* TVConstants.TYPE_JSON_MAX */
#define MAX_GROUPS 20
#define MAX_EVENTS 100        /* Global.MAX_CUST_EVENTS */
#define MAX_OCCURRENCES 4000  /* Enums.TVEventNumber.Max */
#define UNKNOWN_VALUE 1.0E100 /* TVConstants.UNKNOWN */

/* Enums.TVSPeriodType */
#define PERIOD_NONE 0
#define PERIOD_DAILY 1
#define PERIOD_MONTHLY 2
#define PERIOD_EXACT 3

/* TVConstants.TVCustomEventBaseType */
#define BASE_LOAN 1
#define BASE_PAYMENT 2
#define BASE_DEPOSIT 3
#define BASE_WITHDRAWAL 4
#define BASE_RATE_CHANGE 5
#define EVENT_RATE_CHANGE 5

/* TVConstants.TVUnknownField */
#define UNKNOWN_NONE 0
#define UNKNOWN_RATE 1
#define UNKNOWN_AMOUNT 2
#define UNKNOWN_NUMBER 3

typedef struct { int d; } TVSDate;                        /* days since 1 Jan 1900 */
typedef struct { int type; int len; } TVSPeriod;
typedef struct { double rate; TVSPeriod period; } TVSRate; /* nominal annual rate */

typedef struct {
    int event;                  /* custom event id, 0 when none */
    int date;
    double amount;
    int number;
    TVSPeriod period;
    TVSRate rate;
    char memo[MAX_MEMO];
    int series;
    double seriesData[3];
    int pia;
    int eom;
    double points, otherFees;
    int prepaidDays;
    int amountUnknown, numberUnknown, rateUnknown;
    double weight;
    int solved;                 /* the last Solve found this line's unknown */
} Line;

typedef struct {
    int id;
    char name[MAX_NAME];
    int type;
    int include, editable, locked;
} Group;

typedef struct {
    int id;
    char name[MAX_NAME];
    int baseType;
    int showName, editable, builtIn;
    int group;
} Event;

typedef struct Tag {
    char *name, *value;
    struct Tag *next;
} Tag;

typedef struct {
    int inUse;
    Group groups[MAX_GROUPS];
    int groupCount, nextGroupId;
    Event events[MAX_EVENTS];
    int eventCount, nextEventId;
    Tag *tags;
} Workspace;

typedef struct {
    int inUse;
    Workspace *ws;
    Line *lines;
    int lineCount, lineCapacity, current;
    char label[MAX_LABEL];
    int computeMethod, yearLength, dateCounting, canadianBasis, canadianOddDays, wholeAmounts;
    int solvedKind;             /* the unknown kind that Solve found, for RestoreUnknown */
    int amortNext;              /* next Amort_GetData line */
    Tag *tags;
    char lastError[512];
} Document;

/* tvalue6.c */
Document *doc_get(int handle);
int doc_fail(Document *doc, const char *call, int code);
void doc_changed(Document *doc);
Line *line_insert(Document *doc, int at);
void line_remove(Document *doc, int at);
Event *event_find(Workspace *ws, int id);
Event *event_find_name(Workspace *ws, const char *name);
Group *group_find(Workspace *ws, int id);
Group *group_find_name(Workspace *ws, const char *name);
int event_add(Workspace *ws, const char *name, int baseType, int showName, int editable, int groupId, int *id);
int group_add(Workspace *ws, const char *name, int type, int include, int editable, int *id);
int date_valid(int y, int m, int d);
int period_valid(TVSPeriod p);
int date_from_ymd(int y, int m, int d);
void date_to_ymd(int days, int *y, int *m, int *d);
int date_occurrence(int start, TVSPeriod period, int k);
double periods_per_year(const Document *doc, TVSPeriod period);
double year_days(const Document *doc);

/* compute.c */
int line_base_type(Document *doc, const Line *line);

#endif

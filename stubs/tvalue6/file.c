/* file.c - part of the tvalue6 engine stand-in: file save/load and JSON export/import, in a plain JSON format of its own (not the maker's .tv6 format). */
#include <ctype.h>
#include <limits.h>
#include <locale.h>
#include <math.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "tvalue6.h"

#define FORMAT_NAME "TValue6 stand-in document"
#define FILE_VERSION 6          /* TVConstants.TVFileSource.TV_FILESOURCE_TVALUE_REV6 */
#define MAX_DEPTH 32

/* The document settings, as the JSON members that hold them */
static const struct { const char *name; size_t offset; int lo, hi; } settings[] = {
    { "ComputeMethod", offsetof(Document, computeMethod), 0, 3 },
    { "YearLength", offsetof(Document, yearLength), 360, 366 },
    { "DateCounting", offsetof(Document, dateCounting), 0, 1 },
    { "CanadianBasis", offsetof(Document, canadianBasis), 0, 1 },
    { "CanadianOddDays", offsetof(Document, canadianOddDays), 0, 1 },
    { "WholeAmounts", offsetof(Document, wholeAmounts), 0, 1 },
};
#define SETTING(doc, i) (*(int *)((char *)(doc) + settings[i].offset))
#define SETTING_COUNT (int)(sizeof(settings) / sizeof(settings[0]))

/* ---------------------------------------------------------------- text buffer */

typedef struct { char *s; size_t len, cap; int error; } Buf;

static void buf_add(Buf *b, const char *s, size_t n)
{
    if (b->error)
        return;
    if (b->len + n + 1 > b->cap) {
        size_t cap = b->cap ? b->cap : 1024;
        while (cap < b->len + n + 1)
            cap *= 2;
        char *grown = realloc(b->s, cap);
        if (grown == NULL) {
            b->error = ERR_FILE;
            return;
        }
        b->s = grown;
        b->cap = cap;
    }
    memcpy(b->s + b->len, s, n);
    b->len += n;
    b->s[b->len] = '\0';
}

/* Formats short pieces only: strings go through put_string. */
__attribute__((format(printf, 2, 3)))
static void buf_printf(Buf *b, const char *format, ...)
{
    char piece[512];
    va_list args;
    va_start(args, format);
    int n = vsnprintf(piece, sizeof(piece), format, args);
    va_end(args);
    if (n < 0 || (size_t)n >= sizeof(piece))
        b->error = ERR_FILE;
    else
        buf_add(b, piece, (size_t)n);
}

static void put_string(Buf *b, const char *s)
{
    buf_add(b, "\"", 1);
    for (; *s; s++) {
        unsigned char c = (unsigned char)*s;
        const char *escape = c == '"' ? "\\\"" : c == '\\' ? "\\\\" : c == '\n' ? "\\n" : c == '\r' ? "\\r" : c == '\t' ? "\\t" : NULL;
        if (escape)
            buf_add(b, escape, 2);
        else if (c < 0x20)
            buf_printf(b, "\\u%04x", c);
        else
            buf_add(b, s, 1);
    }
    buf_add(b, "\"", 1);
}

/* "%.17g" reads back exactly; the point is '.' whatever the locale. NaN and infinities have no JSON form. */
static const char *fmt_double(Buf *b, char out[32], double v)
{
    if (!isfinite(v))
        b->error = ERR_BAD_PARAMETER;
    snprintf(out, 32, "%.17g", v);
    char *point = strchr(out, *localeconv()->decimal_point);
    if (point)
        *point = '.';
    return out;
}

/* ---------------------------------------------------------------- writing */

static void put_line(Buf *b, const Line *l)
{
    char d[7][32];
    int y, m, day;
    date_to_ymd(l->date, &y, &m, &day);
    buf_printf(b, "{\"Event\":%d,\"Date\":\"%04d-%02d-%02d\",\"Amount\":%s,\"Number\":%d,\"Period\":[%d,%d],\"Rate\":[%s,%d,%d],\"Memo\":",
               l->event, y, m, day, fmt_double(b, d[0], l->amount), l->number, l->period.type, l->period.len,
               fmt_double(b, d[1], l->rate.rate), l->rate.period.type, l->rate.period.len);
    put_string(b, l->memo);
    buf_printf(b, ",\"Series\":%d,\"SeriesData\":[%s,%s,%s],\"PIA\":%d,\"EOM\":%d,\"LoanDetail\":[%s,%s,%d],"
               "\"AmountUnknown\":%d,\"NumberUnknown\":%d,\"RateUnknown\":%d,\"Weight\":%s}",
               l->series, fmt_double(b, d[2], l->seriesData[0]), fmt_double(b, d[3], l->seriesData[1]),
               fmt_double(b, d[4], l->seriesData[2]), l->pia, l->eom, fmt_double(b, d[5], l->points),
               fmt_double(b, d[6], l->otherFees), l->prepaidDays, l->amountUnknown, l->numberUnknown, l->rateUnknown,
               fmt_double(b, d[0], l->weight));
}

/* Writes the document, with the custom events its lines use and their groups, into b. */
static int doc_write(Document *doc, Buf *b)
{
    Workspace *ws = doc->ws;
    char usedEvent[MAX_EVENTS] = { 0 }, usedGroup[MAX_GROUPS] = { 0 };
    for (int i = 0; i < doc->lineCount; i++) {
        if (doc->lines[i].event == 0)
            continue;
        Event *event = event_find(ws, doc->lines[i].event);
        if (event == NULL)
            return ERR_CUSTOM_EVENT_NOT_FOUND;
        Group *group = group_find(ws, event->group);
        if (event->group != 0 && group == NULL)
            return ERR_INVALID_EVENT_GROUP;
        usedEvent[event - ws->events] = 1;
        if (group)
            usedGroup[group - ws->groups] = 1;
    }

    buf_printf(b, "{\"Format\":\"%s\",\"Version\":%d,\"Label\":", FORMAT_NAME, FILE_VERSION);
    put_string(b, doc->label);
    for (int i = 0; i < SETTING_COUNT; i++)
        buf_printf(b, ",\"%s\":%d", settings[i].name, SETTING(doc, i));
    const char *separator = "\n";
    buf_printf(b, ",\n\"Groups\":[");
    for (int i = 0; i < ws->groupCount; i++) {
        Group *g = &ws->groups[i];
        if (!usedGroup[i])
            continue;
        buf_printf(b, "%s{\"Id\":%d,\"Name\":", separator, g->id);
        put_string(b, g->name);
        buf_printf(b, ",\"Type\":%d,\"Include\":%d,\"Editable\":%d}", g->type, g->include, g->editable);
        separator = ",\n";
    }
    buf_printf(b, "],\n\"Events\":[");
    separator = "\n";
    for (int i = 0; i < ws->eventCount; i++) {
        Event *e = &ws->events[i];
        if (!usedEvent[i])
            continue;
        buf_printf(b, "%s{\"Id\":%d,\"Name\":", separator, e->id);
        put_string(b, e->name);
        buf_printf(b, ",\"BaseType\":%d,\"ShowName\":%d,\"Editable\":%d,\"Group\":%d}", e->baseType, e->showName, e->editable, e->group);
        separator = ",\n";
    }
    buf_printf(b, "],\n\"Lines\":[");
    for (int i = 0; i < doc->lineCount; i++) {
        buf_printf(b, "%s", i ? ",\n" : "\n");
        put_line(b, &doc->lines[i]);
    }
    buf_printf(b, "]}\n");
    return b->error;
}

/* ---------------------------------------------------------------- JSON parser */

enum { J_NULL, J_FALSE, J_TRUE, J_NUMBER, J_STRING, J_ARRAY, J_OBJECT };

typedef struct Json {
    int type;
    double number;
    char *string;               /* J_STRING's text */
    char *key;                  /* the member name, inside an object */
    struct Json *child, *next;  /* an array's or object's items; the next item */
} Json;

static void json_free(Json *j)
{
    while (j) {
        Json *next = j->next;
        json_free(j->child);
        free(j->string);
        free(j->key);
        free(j);
        j = next;
    }
}

static const char *skip_space(const char *p)
{
    while (*p == ' ' || *p == '\t' || *p == '\n' || *p == '\r')
        p++;
    return p;
}

static long hex4(const char *p)
{
    long v = 0;
    for (int i = 0; i < 4; i++) {
        if (!isxdigit((unsigned char)p[i]))
            return -1;
        v = v * 16 + (isdigit((unsigned char)p[i]) ? p[i] - '0' : tolower((unsigned char)p[i]) - 'a' + 10);
    }
    return v;
}

static void put_utf8(Buf *b, long cp)
{
    static const unsigned char lead[] = { 0, 0, 0xC0, 0xE0, 0xF0 };
    char s[4];
    int n = cp < 0x80 ? 1 : cp < 0x800 ? 2 : cp < 0x10000 ? 3 : 4;
    for (int i = n - 1; i > 0; i--, cp >>= 6)
        s[i] = (char)(0x80 | (cp & 0x3F));
    s[0] = (char)(lead[n] | cp);
    buf_add(b, s, (size_t)n);
}

/* Parses the string at *pp (at its opening quote) into a new text; NULL when malformed. */
static char *parse_string(const char **pp)
{
    const char *p = *pp + 1;
    Buf out = { 0 };
    buf_add(&out, "", 0);
    for (;;) {
        unsigned char c = (unsigned char)*p++;
        if (c == '"')
            break;
        if (c < 0x20)
            goto fail;
        if (c != '\\') {
            buf_add(&out, (const char *)&c, 1);
            continue;
        }
        static const char escapes[] = "\"\\/bfnrt", chars[] = "\"\\/\b\f\n\r\t";
        c = (unsigned char)*p++;
        const char *escape = c ? strchr(escapes, c) : NULL;
        if (escape) {
            buf_add(&out, &chars[escape - escapes], 1);
            continue;
        }
        if (c != 'u')
            goto fail;
        long cp = hex4(p), low;
        p += 4;
        if (cp >= 0xD800 && cp < 0xDC00 && p[0] == '\\' && p[1] == 'u' && (low = hex4(p + 2)) >= 0xDC00 && low < 0xE000) {
            cp = 0x10000 + ((cp - 0xD800) << 10) + (low - 0xDC00);
            p += 6;
        }
        if (cp <= 0 || (cp >= 0xD800 && cp < 0xE000))   /* no NUL, no lone surrogate */
            goto fail;
        put_utf8(&out, cp);
    }
    if (out.error)
        goto fail;
    *pp = p;
    return out.s;
fail:
    free(out.s);
    return NULL;
}

#define DIGITS "0123456789"

static int parse_number(const char **pp, double *v)
{
    const char *p = *pp + (**pp == '-');
    char text[64];
    if (!isdigit((unsigned char)*p))
        return 0;
    p += *p == '0' ? 1 : strspn(p, DIGITS);
    if (*p == '.') {
        if (!isdigit((unsigned char)p[1]))
            return 0;
        p += 1 + strspn(p + 1, DIGITS);
    }
    if (*p == 'e' || *p == 'E') {
        p += (p[1] == '+' || p[1] == '-') ? 2 : 1;
        if (!isdigit((unsigned char)*p))
            return 0;
        p += strspn(p, DIGITS);
    }
    size_t n = (size_t)(p - *pp);
    if (n >= sizeof(text))
        return 0;
    memcpy(text, *pp, n);
    text[n] = '\0';
    char *point = strchr(text, '.');    /* strtod reads the locale's point */
    if (point)
        *point = *localeconv()->decimal_point;
    *v = strtod(text, NULL);
    *pp = p;
    return 1;
}

static Json *parse_value(const char **pp, int depth)
{
    const char *p = skip_space(*pp);
    Json *j = calloc(1, sizeof(Json));
    if (j == NULL || depth > MAX_DEPTH)
        goto fail;
    if (*p == '{' || *p == '[') {
        int object = *p == '{';
        char close = object ? '}' : ']';
        Json **tail = &j->child;
        j->type = object ? J_OBJECT : J_ARRAY;
        p = skip_space(p + 1);
        if (*p == close) {
            *pp = p + 1;
            return j;
        }
        for (;;) {
            char *key = NULL;
            if (object) {
                p = skip_space(p);
                if (*p != '"' || (key = parse_string(&p)) == NULL)
                    goto fail;
                p = skip_space(p);
                if (*p++ != ':') {
                    free(key);
                    goto fail;
                }
            }
            Json *item = parse_value(&p, depth + 1);
            if (item == NULL) {
                free(key);
                goto fail;
            }
            item->key = key;
            *tail = item;
            tail = &item->next;
            p = skip_space(p);
            if (*p == close)
                break;
            if (*p++ != ',')
                goto fail;
        }
        p++;
    }
    else if (*p == '"') {
        j->type = J_STRING;
        if ((j->string = parse_string(&p)) == NULL)
            goto fail;
    }
    else if (strncmp(p, "null", 4) == 0 || strncmp(p, "true", 4) == 0 || strncmp(p, "false", 5) == 0) {
        j->type = *p == 'n' ? J_NULL : *p == 't' ? J_TRUE : J_FALSE;
        p += *p == 'f' ? 5 : 4;
    }
    else {
        j->type = J_NUMBER;
        if (!parse_number(&p, &j->number))
            goto fail;
    }
    *pp = p;
    return j;
fail:
    json_free(j);
    return NULL;
}

/* The whole text as one JSON value; NULL when malformed. */
static Json *json_parse(const char *text)
{
    const char *p = text;
    Json *root = parse_value(&p, 0);
    if (root && *skip_space(p) != '\0') {
        json_free(root);
        root = NULL;
    }
    return root;
}

/* ---------------------------------------------------------------- reading */

static const Json *member(const Json *obj, const char *key)
{
    if (obj == NULL || obj->type != J_OBJECT)
        return NULL;
    for (const Json *j = obj->child; j; j = j->next)
        if (strcmp(j->key, key) == 0)
            return j;
    return NULL;
}

static int json_double(const Json *j, double *v)
{
    if (j == NULL || j->type != J_NUMBER || !isfinite(j->number))
        return 0;
    *v = j->number;
    return 1;
}

static int json_int(const Json *j, int lo, int hi, int *v)
{
    double d;
    if (!json_double(j, &d) || d != floor(d) || d < lo || d > hi)
        return 0;
    *v = (int)d;
    return 1;
}

static int get_int(const Json *obj, const char *key, int lo, int hi, int *v)
{
    return json_int(member(obj, key), lo, hi, v);
}

static int get_text(const Json *obj, const char *key, char *out, size_t size)
{
    const Json *j = member(obj, key);
    if (j == NULL || j->type != J_STRING || strlen(j->string) >= size)
        return 0;
    strcpy(out, j->string);
    return 1;
}

/* The member key when it is an array of exactly n items, into items. */
static int get_items(const Json *obj, const char *key, int n, const Json **items)
{
    const Json *j = member(obj, key), *item;
    if (j == NULL || j->type != J_ARRAY)
        return 0;
    for (item = j->child; item && n > 0; item = item->next, n--)
        *items++ = item;
    return item == NULL && n == 0;
}

static int parse_date(const char *s, int *days)
{
    int y, m, d, n = 0;
    if (strlen(s) != 10 || sscanf(s, "%4d-%2d-%2d%n", &y, &m, &d, &n) != 3 || n != 10 || !date_valid(y, m, d))
        return 0;
    *days = date_from_ymd(y, m, d);
    return 1;
}

static int read_group(const Json *j, void *item)
{
    Group *g = item;
    return get_int(j, "Id", 1, INT_MAX, &g->id) && get_text(j, "Name", g->name, MAX_NAME)
        && get_int(j, "Type", 1, 2, &g->type) && get_int(j, "Include", 0, 1, &g->include)
        && get_int(j, "Editable", 0, 1, &g->editable);
}

static int read_event(const Json *j, void *item)
{
    Event *e = item;
    return get_int(j, "Id", 1, INT_MAX, &e->id) && get_text(j, "Name", e->name, MAX_NAME)
        && get_int(j, "BaseType", BASE_LOAN, BASE_RATE_CHANGE, &e->baseType)
        && get_int(j, "ShowName", 0, 1, &e->showName) && get_int(j, "Editable", 0, 1, &e->editable)
        && get_int(j, "Group", 0, INT_MAX, &e->group);
}

/* The same checks as the CFM_Set... calls of tvalue6.c */
static int read_line(const Json *j, void *item)
{
    Line *l = item;
    const Json *period[2], *rate[3], *series[3], *detail[3];
    char date[16];
    return get_int(j, "Event", 0, INT_MAX, &l->event)
        && get_text(j, "Date", date, sizeof(date)) && parse_date(date, &l->date)
        && json_double(member(j, "Amount"), &l->amount)
        && get_int(j, "Number", 0, MAX_OCCURRENCES, &l->number)
        && get_items(j, "Period", 2, period) && json_int(period[0], INT_MIN, INT_MAX, &l->period.type)
        && json_int(period[1], INT_MIN, INT_MAX, &l->period.len) && period_valid(l->period)
        && get_items(j, "Rate", 3, rate) && json_double(rate[0], &l->rate.rate)
        && json_int(rate[1], INT_MIN, INT_MAX, &l->rate.period.type) && json_int(rate[2], INT_MIN, INT_MAX, &l->rate.period.len)
        && period_valid(l->rate.period)
        && get_text(j, "Memo", l->memo, MAX_MEMO)
        && get_int(j, "Series", 0, 9, &l->series)
        && get_items(j, "SeriesData", 3, series) && json_double(series[0], &l->seriesData[0])
        && json_double(series[1], &l->seriesData[1]) && json_double(series[2], &l->seriesData[2])
        && get_int(j, "PIA", 0, 2, &l->pia)
        && get_int(j, "EOM", 0, 30, &l->eom) && (l->eom == 0 || l->eom >= 28)
        && get_items(j, "LoanDetail", 3, detail) && json_double(detail[0], &l->points) && l->points >= 0.0
        && json_double(detail[1], &l->otherFees) && l->otherFees >= 0.0 && json_int(detail[2], 0, INT_MAX, &l->prepaidDays)
        && get_int(j, "AmountUnknown", 0, 1, &l->amountUnknown)
        && get_int(j, "NumberUnknown", 0, 1, &l->numberUnknown)
        && get_int(j, "RateUnknown", 0, 1, &l->rateUnknown)
        && json_double(member(j, "Weight"), &l->weight) && l->weight > 0.0;
}

/* The array member key as *count items of size bytes each, read by read. */
static int read_list(const Json *obj, const char *key, size_t size, int (*read)(const Json *, void *), void **items, int *count)
{
    const Json *list = member(obj, key);
    *count = 0;
    if (list == NULL || list->type != J_ARRAY)
        return 0;
    for (const Json *j = list->child; j; j = j->next)
        (*count)++;
    char *all = *items = calloc((size_t)*count + 1, size);
    if (all == NULL)
        return 0;
    int i = 0;
    for (const Json *j = list->child; j; j = j->next, i++)
        if (!read(j, all + (size_t)i * size))
            return 0;
    return 1;
}

typedef struct {
    Document doc;               /* the label and settings */
    Group *groups;
    Event *events;
    Line *lines;
    int groupCount, eventCount, lineCount;
} Loaded;

static void loaded_free(Loaded *in)
{
    free(in->groups);
    free(in->events);
    free(in->lines);
}

static int event_index(const Loaded *in, int id)
{
    for (int i = 0; i < in->eventCount; i++)
        if (in->events[i].id == id)
            return i;
    return -1;
}

static const Group *group_index(const Loaded *in, int id)
{
    for (int i = 0; i < in->groupCount; i++)
        if (in->groups[i].id == id)
            return &in->groups[i];
    return NULL;
}

/* Reads root into in; 0 when it is not in the shape that doc_write writes. */
static int read_document(const Json *root, Loaded *in)
{
    if (!get_text(root, "Label", in->doc.label, MAX_LABEL))
        return 0;
    for (int i = 0; i < SETTING_COUNT; i++)
        if (!get_int(root, settings[i].name, settings[i].lo, settings[i].hi, &SETTING(&in->doc, i)))
            return 0;
    if (in->doc.yearLength != 360 && in->doc.yearLength != 364 && in->doc.yearLength != 365 && in->doc.yearLength != 366)
        return 0;
    if (!read_list(root, "Groups", sizeof(Group), read_group, (void **)&in->groups, &in->groupCount)
        || !read_list(root, "Events", sizeof(Event), read_event, (void **)&in->events, &in->eventCount)
        || !read_list(root, "Lines", sizeof(Line), read_line, (void **)&in->lines, &in->lineCount))
        return 0;
    for (int i = 0; i < in->groupCount; i++)
        if (group_index(in, in->groups[i].id) != &in->groups[i])
            return 0;
    for (int i = 0; i < in->eventCount; i++)
        if (event_index(in, in->events[i].id) != i || (in->events[i].group != 0 && !group_index(in, in->events[i].group)))
            return 0;
    for (int i = 0; i < in->lineCount; i++)
        if (in->lines[i].event != 0 && event_index(in, in->lines[i].event) < 0)
            return 0;
    return 1;
}

/* Maps the file's events to the workspace's by name, adding those it lacks, then replaces the document's lines and settings. */
static int apply(Document *doc, Loaded *in)
{
    Workspace *ws = doc->ws;
    Workspace saved = *ws;      /* put back when an add is refused */
    int *map = calloc((size_t)in->eventCount + 1, sizeof(int));
    int result = map ? NOERROR : ERR_FILE;
    for (int i = 0; i < in->eventCount && result == NOERROR; i++) {
        const Event *e = &in->events[i];
        const Event *have = event_find_name(ws, e->name);
        if (have) {
            map[i] = have->id;
            result = have->baseType == e->baseType ? NOERROR : ERR_CE_BAD_TYPE;
            continue;
        }
        int groupId = e->group;
        if (groupId != 0) {
            const Group *g = group_index(in, e->group);
            const Group *wsGroup = group_find_name(ws, g->name);
            if (wsGroup)
                groupId = wsGroup->id;
            else
                result = group_add(ws, g->name, g->type, g->include, g->editable, &groupId);
        }
        if (result == NOERROR)
            result = event_add(ws, e->name, e->baseType, e->showName, e->editable, groupId, &map[i]);
    }
    if (result != NOERROR) {
        *ws = saved;
        free(map);
        return result;
    }
    for (int i = 0; i < in->lineCount; i++)
        if (in->lines[i].event != 0)
            in->lines[i].event = map[event_index(in, in->lines[i].event)];
    free(map);

    snprintf(doc->label, MAX_LABEL, "%s", in->doc.label);
    for (int i = 0; i < SETTING_COUNT; i++)
        SETTING(doc, i) = SETTING(&in->doc, i);
    free(doc->lines);
    doc->lines = in->lines;
    doc->lineCount = doc->lineCapacity = in->lineCount;
    in->lines = NULL;
    doc->current = -1;
    doc->solvedKind = 0;
    doc_changed(doc);
    return NOERROR;
}

/* Reads text into the document: badFormat when it is not JSON of this format, badShape when its content is wrong. */
static int doc_read(Document *doc, const char *text, int *version, int badFormat, int badShape)
{
    Json *root = json_parse(text);
    const Json *format = member(root, "Format");
    Loaded in = { .groups = NULL };
    int result = NOERROR;
    if (format == NULL || format->type != J_STRING || strcmp(format->string, FORMAT_NAME) != 0)
        result = badFormat;
    else if (version && !get_int(root, "Version", FILE_VERSION, FILE_VERSION, version))
        result = badFormat;
    else if (!read_document(root, &in))
        result = badShape;
    else
        result = apply(doc, &in);
    loaded_free(&in);
    json_free(root);
    return result;
}

/* ---------------------------------------------------------------- entry points */

int JSON_Export(int h, char *text, int *size)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (text == NULL || size == NULL)
        return doc_fail(doc, "JSON_Export", ERR_BAD_PARAMETER);
    Buf b = { 0 };
    int result = doc_write(doc, &b);
    if (result == NOERROR && b.len > MAX_JSON - 1)
        result = ERR_FILE;
    text[0] = '\0';
    *size = 0;
    if (result == NOERROR) {
        memcpy(text, b.s, b.len + 1);
        *size = (int)b.len;
    }
    free(b.s);
    return result == NOERROR ? NOERROR : doc_fail(doc, "JSON_Export", result);
}

/* size is not used: the C# side passes the text's length in characters, the text ends with its NUL. */
int JSON_Import(int h, char *text, int size)
{
    (void)size;
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    int result = text ? doc_read(doc, text, NULL, ERR_BAD_PARAMETER, ERR_BAD_PARAMETER) : ERR_BAD_PARAMETER;
    return result == NOERROR ? NOERROR : doc_fail(doc, "JSON_Import", result);
}

int TVDocument_File_Save(int h, char *fname, int version, int checkOnly)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (fname == NULL || fname[0] == '\0')
        return doc_fail(doc, "TVDocument_File_Save", ERR_FILE_BAD_FILENAME);
    if (version != FILE_VERSION)
        return doc_fail(doc, "TVDocument_File_Save", ERR_FILE_BAD_VERSION);
    if (checkOnly == TV_TRUE) {
        int existed = access(fname, F_OK) == 0;
        FILE *f = fopen(fname, "a");
        if (f == NULL)
            return doc_fail(doc, "TVDocument_File_Save", ERR_FILE_BAD_FILENAME);
        fclose(f);
        if (!existed)
            remove(fname);
        return NOERROR;
    }
    Buf b = { 0 };
    int result = doc_write(doc, &b);
    if (result == NOERROR) {
        FILE *f = fopen(fname, "wb");
        if (f == NULL)
            result = ERR_FILE_BAD_FILENAME;
        else {
            if (fwrite(b.s, 1, b.len, f) != b.len)
                result = ERR_FILE;
            if (fclose(f) != 0)
                result = ERR_FILE;
        }
    }
    free(b.s);
    return result == NOERROR ? NOERROR : doc_fail(doc, "TVDocument_File_Save", result);
}

int TVDocument_File_Load(int h, char *fname, int *version)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (version == NULL)
        return doc_fail(doc, "TVDocument_File_Load", ERR_BAD_PARAMETER);
    *version = 0;
    FILE *f = fname && fname[0] ? fopen(fname, "rb") : NULL;
    if (f == NULL)
        return doc_fail(doc, "TVDocument_File_Load", ERR_FILE_BAD_FILENAME);
    Buf b = { 0 };
    char chunk[8192];
    size_t n;
    buf_add(&b, "", 0);
    while ((n = fread(chunk, 1, sizeof(chunk), f)) > 0)
        buf_add(&b, chunk, n);
    int result = ferror(f) ? ERR_FILE_BAD_FILENAME : b.error;
    fclose(f);
    if (result == NOERROR) {
        int fileVersion = 0;
        /* a NUL inside is not this format's text */
        result = strlen(b.s) != b.len ? ERR_FILE_BAD_VERSION
                 : doc_read(doc, b.s, &fileVersion, ERR_FILE_BAD_VERSION, ERR_FILE);
        if (result == NOERROR)
            *version = fileVersion;
    }
    free(b.s);
    return result == NOERROR ? NOERROR : doc_fail(doc, "TVDocument_File_Load", result);
}

/*
 * compute.c - part of the tvalue6 engine STAND-IN (see tvalue6.c): Solve, balances,
 * APR, rounding, the amortization schedule, sort, expand and compress.
 *
 * Everything is computed on the Normal method: interest compounds at the rate's
 * period, whole periods are counted back from each date and the odd days before them
 * earn simple interest by the document's year length. Loans and deposits raise the
 * balance, payments and withdrawals lower it (interest first, then principal), and a
 * Rate Change line changes the rate from its date.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "tvalue6.h"

#define ERR_APR_GENERAL 400

typedef struct {
    int date;
    int order;                  /* on one date: loans and deposits, rate changes, then payments */
    int line, k;                /* occurrence k (0 first) of line */
    int event, baseType;
    int sequence;               /* the occurrence's number among its event's, 0 first */
    double flow;                /* + raises the balance, - lowers it */
} Occurrence;

typedef struct {
    double accrued, interestPaid, principalPaid, interest, principal, positive, negative, netChange;
    TVSRate rate;
} Row;

typedef struct {
    Occurrence *occ;
    int count;
} Timeline;

int line_base_type(Document *doc, const Line *line)
{
    Event *event = line->event ? event_find(doc->ws, line->event) : NULL;
    return event ? event->baseType : 0;
}

static int raises_balance(int baseType)
{
    return baseType == BASE_LOAN || baseType == BASE_DEPOSIT;
}

static int order_of(int baseType)
{
    return raises_balance(baseType) ? 0 : baseType == BASE_RATE_CHANGE ? 1 : 2;
}

static int occurrence_compare(const void *a, const void *b)
{
    const Occurrence *x = a, *y = b;
    if (x->date != y->date)
        return x->date < y->date ? -1 : 1;
    if (x->order != y->order)
        return x->order - y->order;
    if (x->line != y->line)
        return x->line - y->line;
    return x->k - y->k;
}

/* Every occurrence of the lines that have an event, in date order. */
static void timeline_build(Document *doc, const Line *lines, int lineCount, Timeline *t)
{
    int total = 0;
    for (int i = 1; i < lineCount; i++)
        total += lines[i].number;
    t->occ = malloc(sizeof(Occurrence) * (size_t)(total + 1));
    t->count = 0;
    for (int i = 1; i < lineCount; i++) {
        const Line *line = &lines[i];
        int baseType = line_base_type(doc, line);
        if (baseType == 0)
            continue;
        int number = baseType == BASE_RATE_CHANGE ? 1 : line->number;
        for (int k = 0; k < number; k++) {
            Occurrence *o = &t->occ[t->count++];
            o->date = date_occurrence(line->date, line->period, k);
            o->order = order_of(baseType);
            o->line = i;
            o->k = k;
            o->event = line->event;
            o->baseType = baseType;
            o->flow = baseType == BASE_RATE_CHANGE ? 0.0 : raises_balance(baseType) ? line->amount : -line->amount;
        }
    }
    qsort(t->occ, (size_t)t->count, sizeof(Occurrence), occurrence_compare);
    int maxEvent = 0;
    for (int i = 0; i < t->count; i++)
        maxEvent = t->occ[i].event > maxEvent ? t->occ[i].event : maxEvent;
    int *counts = calloc((size_t)maxEvent + 1, sizeof(int));
    for (int i = 0; i < t->count; i++)
        t->occ[i].sequence = counts[t->occ[i].event]++;
    free(counts);
}

/* The growth of 1 from one date to another at a rate. */
static double growth(const Document *doc, TVSRate rate, int from, int to)
{
    if (to <= from)
        return 1.0;
    double perYear = periods_per_year(doc, rate.period), days = year_days(doc);
    if (perYear == 0.0)
        return exp(rate.rate * (to - from) / days);
    TVSPeriod period = rate.period;
    if (period.type == PERIOD_NONE)
        period = (TVSPeriod){ PERIOD_MONTHLY, 12 };
    if (period.type == PERIOD_EXACT)
        period = (TVSPeriod){ PERIOD_DAILY, 1 };
    int n = (int)((to - from) * perYear / 366.0);
    while (n > 0 && date_occurrence(to, period, -n) < from)
        n--;
    while (date_occurrence(to, period, -(n + 1)) >= from)
        n++;
    int oddDays = date_occurrence(to, period, -n) - from;
    return (1.0 + rate.rate * oddDays / days) * pow(1.0 + rate.rate / perYear, n);
}

/*
 * Amortizes the timeline up to the date limit and accrues interest to it. Fills rows
 * (one per occurrence processed) when given; answers the number of occurrences processed
 * and leaves the principal and interest balances in *principal and *interest.
 */
static int amortize(Document *doc, const Line *lines, const Timeline *t, int limit, Row *rows,
                    double *principal, double *interest)
{
    double p = 0.0, i = 0.0;
    TVSRate rate = lines[0].rate;
    int done = 0, last = t->count ? t->occ[0].date : limit;
    for (; done < t->count && t->occ[done].date <= limit; done++) {
        const Occurrence *o = &t->occ[done];
        Row row;
        memset(&row, 0, sizeof(row));
        row.accrued = (p + i) * (growth(doc, rate, last, o->date) - 1.0);
        i += row.accrued;
        last = o->date;
        if (o->baseType == BASE_RATE_CHANGE)
            rate = lines[o->line].rate;
        else if (o->flow >= 0.0) {
            row.positive = o->flow;
            p += o->flow;
        }
        else {
            row.negative = -o->flow;
            row.interestPaid = i > 0.0 ? fmin(row.negative, i) : 0.0;
            row.principalPaid = row.negative - row.interestPaid;
            i -= row.interestPaid;
            p -= row.principalPaid;
        }
        row.principal = p;
        row.interest = i;
        row.netChange = -(row.accrued + o->flow);
        row.rate = rate;
        if (rows)
            rows[done] = row;
    }
    i += (p + i) * (growth(doc, rate, last, limit) - 1.0);
    *principal = p;
    *interest = i;
    return done;
}

/* The balance left after the last occurrence; *end gets its date. */
static double final_balance(Document *doc, const Line *lines, int lineCount, int *end)
{
    Timeline t;
    double p = 0.0, i = 0.0;
    timeline_build(doc, lines, lineCount, &t);
    *end = t.count ? t.occ[t.count - 1].date : 0;
    if (t.count)
        amortize(doc, lines, &t, *end, NULL, &p, &i);
    free(t.occ);
    return p + i;
}

static int has_unknowns(Document *doc)
{
    for (int i = 0; i < doc->lineCount; i++)
        if (doc->lines[i].amountUnknown || doc->lines[i].numberUnknown || doc->lines[i].rateUnknown)
            return TV_TRUE;
    return TV_FALSE;
}

static double round_amount(const Document *doc, double amount)
{
    return doc->wholeAmounts ? round(amount) : round(amount * 100.0) / 100.0;
}

static Line *lines_copy(Document *doc)
{
    Line *copy = malloc(sizeof(Line) * (size_t)(doc->lineCount + 1));
    memcpy(copy, doc->lines, sizeof(Line) * (size_t)doc->lineCount);
    return copy;
}

/* ---------------------------------------------------------------- Solve */

static int solve_amounts(Document *doc, Line *lines)
{
    int end;
    double values[2];
    for (int x = 0; x < 2; x++) {
        for (int i = 1; i < doc->lineCount; i++)
            if (lines[i].solved)
                lines[i].amount = x * lines[i].weight;
        values[x] = final_balance(doc, lines, doc->lineCount, &end);
    }
    double slope = values[1] - values[0];
    if (fabs(slope) < 1e-12)
        return ERR_COMP_UNSOLVABLE;
    double unknown = -values[0] / slope;
    if (unknown < 0.0)
        return ERR_COMP_SOLUTION_NEG;
    for (int i = 1; i < doc->lineCount; i++)
        if (lines[i].solved)
            lines[i].amount = round_amount(doc, unknown * lines[i].weight);
    return NOERROR;
}

/* The least number that brings the balance down to zero (up, for a line that raises it). */
static int solve_number(Document *doc, Line *lines, int n)
{
    double sign = raises_balance(line_base_type(doc, &lines[n])) ? -1.0 : 1.0;
    int end;
    for (int number = 1; number <= MAX_OCCURRENCES; number++) {
        lines[n].number = number;
        if (sign * final_balance(doc, lines, doc->lineCount, &end) <= 0.005)
            return NOERROR;
    }
    return ERR_COMP_UNSOLVABLE;
}

static int solve_rate(Document *doc, Line *lines, int n)
{
    int end;
    double low = 0.0, high = 0.0, fLow, fHigh, fZero;
    lines[n].rate.rate = 0.0;
    fLow = fHigh = fZero = final_balance(doc, lines, doc->lineCount, &end);
    /* up from 0 to 10 by 0.01, then down from 0 to -0.99 */
    for (int step = 1; step <= 1100 && fLow * fHigh > 0.0 ; step++) {
        low = step == 1001 ? 0.0 : high;
        fLow = step == 1001 ? fZero : fHigh;
        high = step <= 1000 ? step * 0.01 : -(step - 1000) * 0.0099;
        lines[n].rate.rate = high;
        fHigh = final_balance(doc, lines, doc->lineCount, &end);
    }
    if (fLow * fHigh > 0.0)
        return ERR_COMP_UNSOLVABLE;
    for (int iteration = 0; iteration < 200 && fHigh != 0.0; iteration++) {
        double middle = (low + high) / 2.0;
        lines[n].rate.rate = middle;
        double f = final_balance(doc, lines, doc->lineCount, &end);
        if ((f > 0.0) == (fHigh > 0.0)) {
            high = middle;
            fHigh = f;
        }
        else
            low = middle;
    }
    lines[n].rate.rate = high;
    return NOERROR;
}

/* Finds the one unknown: all unknown amounts (one unknown times their weights), or a number, or a rate. */
int CFM_Solve(int h)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    /* the copy's solved marks the unknown amounts; found is the unknown number's or rate's line */
    int amounts = 0, numbers = 0, rates = 0, found = -1;
    Line *lines = lines_copy(doc);
    for (int i = 0; i < doc->lineCount; i++) {
        Line *line = &lines[i];
        int baseType = line_base_type(doc, line);
        int eventLine = i > 0 && baseType != 0 && baseType != BASE_RATE_CHANGE;
        line->solved = line->amountUnknown && eventLine;
        amounts += line->solved;
        if (line->numberUnknown && eventLine)
            numbers++, found = i;
        if (line->rateUnknown && (i == 0 || baseType == BASE_RATE_CHANGE))
            rates++, found = i;
        line->amountUnknown = line->numberUnknown = line->rateUnknown = TV_FALSE;
    }
    int kinds = (amounts > 0) + (numbers > 0) + (rates > 0);
    int kind = amounts ? UNKNOWN_AMOUNT : numbers ? UNKNOWN_NUMBER : UNKNOWN_RATE;
    for (int i = 0; i < doc->lineCount && kind != UNKNOWN_AMOUNT; i++)
        lines[i].solved = i == found;
    int result = kinds == 0 ? ERR_COMP_NO_UNKNOWNS
               : kinds > 1 || numbers > 1 || rates > 1 ? ERR_COMP_TOO_MANY
               : kind == UNKNOWN_AMOUNT ? solve_amounts(doc, lines)
               : kind == UNKNOWN_NUMBER ? solve_number(doc, lines, found) : solve_rate(doc, lines, found);
    if (result != NOERROR) {
        free(lines);
        return doc_fail(doc, "CFM_Solve", result);
    }
    for (int i = 0; i < doc->lineCount; i++) {
        Line *line = &doc->lines[i];
        line->solved = lines[i].solved;
        if (!line->solved)
            continue;
        if (kind == UNKNOWN_AMOUNT)
            line->amount = lines[i].amount, line->amountUnknown = TV_FALSE;
        else if (kind == UNKNOWN_NUMBER)
            line->number = lines[i].number, line->numberUnknown = TV_FALSE;
        else
            line->rate.rate = lines[i].rate.rate, line->rateUnknown = TV_FALSE;
    }
    free(lines);
    doc->solvedKind = kind;
    doc_changed(doc);
    return NOERROR;
}

/* Makes the solved field unknown again; TRUE when there is nothing to restore. */
int CFM_RestoreUnknown(int h)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (doc->solvedKind == UNKNOWN_NONE)
        return TV_TRUE;
    for (int i = 0; i < doc->lineCount; i++) {
        Line *line = &doc->lines[i];
        if (!line->solved)
            continue;
        line->amountUnknown |= doc->solvedKind == UNKNOWN_AMOUNT;
        line->numberUnknown |= doc->solvedKind == UNKNOWN_NUMBER;
        line->rateUnknown |= doc->solvedKind == UNKNOWN_RATE;
        line->solved = TV_FALSE;
    }
    doc->solvedKind = UNKNOWN_NONE;
    doc_changed(doc);
    return NOERROR;
}

/* ---------------------------------------------------------------- balances */

int CFM_Balance(int h, TVSDate *dt, double *principal, double *interest)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    *principal = *interest = 0.0;
    if (has_unknowns(doc))
        return doc_fail(doc, "CFM_Balance", ERR_MUST_SOLVE);
    Timeline t;
    timeline_build(doc, doc->lines, doc->lineCount, &t);
    int result = NOERROR;
    if (t.count == 0)
        result = ERR_NOTHING_TO_AMORT;
    else if (dt->d < t.occ[0].date)
        result = ERR_BAL_BEFORE_START;
    else if (dt->d > t.occ[t.count - 1].date)
        result = ERR_BAL_AFTER_END;
    else
        amortize(doc, doc->lines, &t, dt->d, NULL, principal, interest);
    free(t.occ);
    return result == NOERROR ? NOERROR : doc_fail(doc, "CFM_Balance", result);
}

/* The first date the balance is down to the amount. */
int CFM_BalanceDate(int h, TVSDate *dt, double *amount)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (has_unknowns(doc))
        return doc_fail(doc, "CFM_BalanceDate", ERR_MUST_SOLVE);
    Timeline t;
    timeline_build(doc, doc->lines, doc->lineCount, &t);
    Row *rows = malloc(sizeof(Row) * (size_t)(t.count + 1));
    double p, i;
    amortize(doc, doc->lines, &t, t.count ? t.occ[t.count - 1].date : 0, rows, &p, &i);
    int result = ERR_BAL_AFTER_END;
    for (int n = 0; n < t.count && result != NOERROR; n++) {
        if ((n + 1 == t.count || t.occ[n + 1].date != t.occ[n].date)
            && rows[n].principal + rows[n].interest <= *amount + 0.005) {
            dt->d = t.occ[n].date;
            result = NOERROR;
        }
    }
    free(rows);
    free(t.occ);
    return result == NOERROR ? NOERROR : doc_fail(doc, "CFM_BalanceDate", result);
}

/* ---------------------------------------------------------------- APR */

/* Loans less charges, less the payments, all discounted to the first loan's date at the rate. */
static double apr_value(Document *doc, const Timeline *t, TVSRate rate, int start, double charges)
{
    double value = -charges;
    for (int n = 0; n < t->count; n++) {
        const Occurrence *o = &t->occ[n];
        if (o->baseType == BASE_LOAN || o->baseType == BASE_PAYMENT)
            value += o->flow / growth(doc, rate, start, o->date);
    }
    return value;
}

int CFM_ComputeAPR(int h, double *apr, double *financed, double *payments, double *financeCharge)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    *apr = *financed = *payments = *financeCharge = 0.0;
    if (has_unknowns(doc))
        return doc_fail(doc, "CFM_ComputeAPR", ERR_MUST_SOLVE);
    Timeline t;
    timeline_build(doc, doc->lines, doc->lineCount, &t);
    const Occurrence *firstLoan = NULL, *firstPayment = NULL;
    double loans = 0.0;
    for (int n = 0; n < t.count; n++) {
        const Occurrence *o = &t.occ[n];
        if (o->baseType == BASE_LOAN) {
            loans += o->flow;
            firstLoan = firstLoan ? firstLoan : o;
        }
        if (o->baseType == BASE_PAYMENT) {
            *payments -= o->flow;
            firstPayment = firstPayment ? firstPayment : o;
        }
    }
    int result = NOERROR;
    if (firstLoan == NULL || firstPayment == NULL)
        result = ERR_APR_UNDEFINED;
    else {
        /* points are percent of the first loan; prepaid interest days at the document rate */
        const Line *detail = &doc->lines[1];
        double loan = firstLoan->flow;
        double charges = loan * detail->points / 100.0 + detail->otherFees
                       + loan * doc->lines[0].rate.rate * detail->prepaidDays / year_days(doc);
        *financed = loans - charges;
        *financeCharge = *payments - *financed;
        TVSRate rate = { 0.0, doc->lines[firstPayment->line].period };
        double low = -0.99, high = 10.0;
        if (apr_value(doc, &t, (TVSRate){ low, rate.period }, firstLoan->date, charges)
            * apr_value(doc, &t, (TVSRate){ high, rate.period }, firstLoan->date, charges) > 0.0)
            result = ERR_APR_GENERAL;
        for (int iteration = 0; iteration < 200 && result == NOERROR; iteration++) {
            rate.rate = (low + high) / 2.0;
            if (apr_value(doc, &t, rate, firstLoan->date, charges) > 0.0)
                high = rate.rate;
            else
                low = rate.rate;
        }
        *apr = rate.rate;
    }
    free(t.occ);
    return result == NOERROR ? NOERROR : doc_fail(doc, "CFM_ComputeAPR", result);
}

/* ---------------------------------------------------------------- rounding */

int CFM_GetRoundingAmount(int h, double *amount, TVSDate *date, int *show)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (has_unknowns(doc))
        return doc_fail(doc, "CFM_GetRoundingAmount", ERR_MUST_SOLVE);
    *amount = final_balance(doc, doc->lines, doc->lineCount, &date->d);
    if (fabs(*amount) < 1e-7)
        *amount = 0.0;
    *show = round_amount(doc, *amount) != 0.0;
    return NOERROR;
}

/* Moves occurrence k of line n to a line of its own, the line after (or before, for the first) it. */
static int split_off(Document *doc, int n, int k)
{
    Line *line = &doc->lines[n];
    if (line->number == 1)
        return n;
    int at = k == 0 ? n : n + 1;
    Line copy = *line;
    copy.number = 1;
    copy.date = date_occurrence(line->date, line->period, k);
    if (k == 0)
        line->date = date_occurrence(line->date, line->period, 1);
    line->number--;
    *line_insert(doc, at) = copy;
    return at;
}

/* LastPayment: the last payment takes the rounding amount. FirstLoan: the first loan does. */
int CFM_ApplyRoundingAmount(int h, short type, short specificLine, short whereToApply)
{
    (void)specificLine;
    (void)whereToApply;
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (type == -1 || type == 4)
        return NOERROR;
    if (type != 0 && type != 1)
        return doc_fail(doc, "CFM_ApplyRoundingAmount", ERR_BAD_PARAMETER);
    if (has_unknowns(doc))
        return doc_fail(doc, "CFM_ApplyRoundingAmount", ERR_MUST_SOLVE);
    Timeline t;
    timeline_build(doc, doc->lines, doc->lineCount, &t);
    const Occurrence *target = NULL;
    for (int n = 0; n < t.count; n++)
        if (t.occ[n].baseType != BASE_RATE_CHANGE && (t.occ[n].flow < 0.0) == (type == 0) && (type == 0 || target == NULL))
            target = &t.occ[n];
    int line = target ? target->line : 0, k = target ? target->k : 0;
    free(t.occ);
    if (line == 0)
        return doc_fail(doc, "CFM_ApplyRoundingAmount", ERR_NOTHING_TO_AMORT);
    line = split_off(doc, line, k);
    int end;
    double before = final_balance(doc, doc->lines, doc->lineCount, &end);
    doc->lines[line].amount += 1.0;
    double growthToEnd = fabs(final_balance(doc, doc->lines, doc->lineCount, &end) - before);
    doc->lines[line].amount -= 1.0;
    doc->lines[line].amount += (type == 0 ? before : -before) / growthToEnd;
    doc_changed(doc);
    return NOERROR;
}

/* ---------------------------------------------------------------- amortization schedule */

/* The next line of the amortization schedule; NO_PAYMENTS after the last. */
int Amort_GetData(int h, int *numLoans, double *loanTotals, int *numPayments, double *paymentTotals,
                  int *eventId, int *eventType, int *sequence, TVSDate *dt, TVSRate *rt, char *memo,
                  int *mask, int *dataSize, double *data)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (has_unknowns(doc))
        return doc_fail(doc, "Amort_GetData", ERR_MUST_SOLVE);
    Timeline t;
    timeline_build(doc, doc->lines, doc->lineCount, &t);
    if (doc->amortNext >= t.count) {
        free(t.occ);
        return ERR_NO_PAYMENTS;
    }
    Row *rows = malloc(sizeof(Row) * (size_t)t.count);
    double p, i;
    amortize(doc, doc->lines, &t, t.occ[doc->amortNext].date, rows, &p, &i);
    const Occurrence *o = &t.occ[doc->amortNext];
    const Row *row = &rows[doc->amortNext++];
    if (*numLoans > 0)
        loanTotals[0] = row->positive, *numLoans = 1;
    if (*numPayments > 0)
        paymentTotals[0] = row->negative, *numPayments = 1;
    *eventId = o->event;
    *eventType = o->baseType;
    *sequence = o->sequence;
    dt->d = o->date;
    *rt = row->rate;
    strcpy(memo, doc->lines[o->line].memo);
    memset(data, 0, sizeof(double) * 14);
    data[0] = row->positive;
    data[1] = row->negative;
    data[2] = row->accrued;
    data[3] = row->interestPaid;
    data[4] = row->principalPaid;
    data[5] = row->interest;
    data[6] = row->principal;
    data[7] = row->principal + row->interest;
    data[13] = row->netChange;
    *mask = 0x20FF;
    *dataSize = 14;
    free(rows);
    free(t.occ);
    return NOERROR;
}

/* ---------------------------------------------------------------- sort, expand, compress */

/* Line b continues line a's series: same event, amount and period, at a's next date. */
static int continues(Document *doc, const Line *a, const Line *b)
{
    return a->event != 0 && a->event == b->event && line_base_type(doc, a) != BASE_RATE_CHANGE
        && a->amountUnknown == b->amountUnknown
        && (a->amountUnknown ? a->weight == b->weight : a->amount == b->amount)
        && !a->numberUnknown && !b->numberUnknown && !a->rateUnknown && !b->rateUnknown
        && a->period.type == b->period.type && a->period.len == b->period.len
        && a->series == b->series && strcmp(a->memo, b->memo) == 0
        && a->number + b->number <= MAX_OCCURRENCES
        && b->date == date_occurrence(a->date, a->period, a->number);
}

static void compress_line(Document *doc, int n)
{
    while (n + 1 < doc->lineCount && continues(doc, &doc->lines[n], &doc->lines[n + 1])) {
        doc->lines[n].number += doc->lines[n + 1].number;
        line_remove(doc, n + 1);
    }
}

/* A stable sort of lines 1.. by start date, and on one date by the order of their events. */
static void sort_lines(Document *doc, int byEvent)
{
    for (int i = 2; i < doc->lineCount; i++) {
        Line line = doc->lines[i];
        int keyDate = line.date, keyOrder = byEvent ? order_of(line_base_type(doc, &line)) : 0;
        int j = i - 1;
        while (j >= 1 && (doc->lines[j].date > keyDate || (doc->lines[j].date == keyDate
               && (byEvent ? order_of(line_base_type(doc, &doc->lines[j])) : 0) > keyOrder))) {
            doc->lines[j + 1] = doc->lines[j];
            j--;
        }
        doc->lines[j + 1] = line;
    }
    doc->current = -1;
    doc_changed(doc);
}

int CFM_Sort_All(int h)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    sort_lines(doc, TV_TRUE);
    for (int n = 1; n < doc->lineCount; n++)
        compress_line(doc, n);
    return NOERROR;
}

int CFM_Sort_StartDates(int h)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    sort_lines(doc, TV_FALSE);
    return NOERROR;
}

int CFM_CompressLine(int h, int n)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (n < 1 || n >= doc->lineCount)
        return doc_fail(doc, "CFM_CompressLine", ERR_LINE_OUT_OF_RANGE);
    compress_line(doc, n);
    doc->current = -1;
    return NOERROR;
}

int CFM_Compress(int h)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    for (int n = 1; n < doc->lineCount; n++)
        compress_line(doc, n);
    doc->current = -1;
    return NOERROR;
}

static void expand_line(Document *doc, int n)
{
    int number = doc->lines[n].number;
    for (int k = number - 1; k >= 1; k--) {
        Line copy = doc->lines[n];
        copy.number = 1;
        copy.date = date_occurrence(doc->lines[n].date, doc->lines[n].period, k);
        *line_insert(doc, n + 1) = copy;
    }
    doc->lines[n].number = 1;
}

/* A line of number n becomes n lines of number 1 at its dates. */
int CFM_ExpandLine(int h, int n)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    if (n == 0)
        return doc_fail(doc, "CFM_ExpandLine", ERR_EXPAND_LINE_0);
    if (n < 0 || n >= doc->lineCount)
        return doc_fail(doc, "CFM_ExpandLine", ERR_LINE_OUT_OF_RANGE);
    if (doc->lines[n].numberUnknown)
        return doc_fail(doc, "CFM_ExpandLine", ERR_EXPAND_NUMBER_UNKNOWN);
    expand_line(doc, n);
    doc->current = -1;
    return NOERROR;
}

int CFM_Expand(int h)
{
    Document *doc = doc_get(h);
    if (!doc)
        return ERR_BAD_HANDLE;
    for (int n = 1; n < doc->lineCount; n++)
        if (doc->lines[n].numberUnknown)
            return doc_fail(doc, "CFM_Expand", ERR_EXPAND_NUMBER_UNKNOWN);
    for (int n = 1; n < doc->lineCount; n++)
        if (doc->lines[n].event != 0 && line_base_type(doc, &doc->lines[n]) != BASE_RATE_CHANGE) {
            int number = doc->lines[n].number;
            expand_line(doc, n);
            n += number - 1;
        }
    doc->current = -1;
    return NOERROR;
}

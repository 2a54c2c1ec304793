/* Stand-in for the native SMEE compiler (SMEECompiler.dll): the two entry points the plug-in calls
 * (Common/NativeMethods.cs), built with gcc into SMEECompiler.dll.so by SMEECompiler.targets.
 * CompileFromFile reads the program JSON that JsonBuilder writes (state_machines -> substates ->
 * transitions, each state {name, initial_state?, actions, substates, transitions}), writes the
 * image (the JSON bytes), a report and the error file SmeeCompilerErrorReflectionTransform reads. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

enum { E_NO_INITIAL = -274, E_NAME_REUSED = -277, E_UNMATCHED_PAREN = -279, E_FILE_NOT_FOUND = -284,
       E_FILE_WRITE = -289, E_INVALID_PARAMETER = -290, E_SEE_FILE = -303 };

/* Name check: letters, digits and '_', not empty, not starting with a digit. */
EXPORT int IsValidUserNameUTF16(const uint16_t *name, int *valid)
{
    if (!valid) return E_INVALID_PARAMETER;
    *valid = 0;
    if (!name || !name[0] || (name[0] >= '0' && name[0] <= '9')) return 0;
    for (const uint16_t *p = name; *p; p++)
        if (!((*p | 32) >= 'a' && (*p | 32) <= 'z') && !(*p >= '0' && *p <= '9') && *p != '_') return 0;
    *valid = 1;
    return 0;
}

/* ---- growable byte buffer ---- */
typedef struct { char *p; size_t n, cap; } B;

static void bput(B *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) {
        size_t cap = b->cap ? b->cap : 256;
        while (b->n + n + 1 > cap) cap *= 2;
        char *q = realloc(b->p, cap);
        if (!q) abort();
        b->p = q; b->cap = cap;
    }
    memcpy(b->p + b->n, s, n);
    b->n += n;
    b->p[b->n] = 0;
}
static void bputs(B *b, const char *s) { bput(b, s, strlen(s)); }
static void bputc(B *b, char c) { bput(b, &c, 1); }
static void bprintf(B *b, const char *fmt, ...)
{
    char tmp[256];
    va_list ap;
    va_start(ap, fmt);
    int n = vsnprintf(tmp, sizeof tmp, fmt, ap);
    va_end(ap);
    if (n > 0) bput(b, tmp, (size_t)n < sizeof tmp ? (size_t)n : sizeof tmp - 1);
}
/* A JSON string literal, quoted and escaped. */
static void bjson(B *b, const char *s)
{
    bputc(b, '"');
    for (; s && *s; s++) {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\') { bputc(b, '\\'); bputc(b, (char)c); }
        else if (c == '\n') bputs(b, "\\n");
        else if (c == '\r') bputs(b, "\\r");
        else if (c == '\t') bputs(b, "\\t");
        else if (c < 0x20) bprintf(b, "\\u%04x", c);
        else bputc(b, (char)c);
    }
    bputc(b, '"');
}

/* ---- JSON tree and recursive-descent parser ---- */
enum { J_NULL, J_FALSE, J_TRUE, J_NUM, J_STR, J_ARR, J_OBJ };
typedef struct J { int t; char *s; int n, cap; struct J **v; char **k; } J;
typedef struct { const char *p, *e; int depth; } P; /* the text is NUL-terminated at e */

static void jfree(J *j)
{
    if (!j) return;
    for (int i = 0; i < j->n; i++) { jfree(j->v[i]); if (j->k) free(j->k[i]); }
    free(j->v); free(j->k); free(j->s); free(j);
}

static void jadd(J *j, char *key, J *v)
{
    if (j->n == j->cap) {
        j->cap = j->cap ? j->cap * 2 : 8;
        j->v = realloc(j->v, j->cap * sizeof *j->v);
        if (j->t == J_OBJ) j->k = realloc(j->k, j->cap * sizeof *j->k);
        if (!j->v || (j->t == J_OBJ && !j->k)) abort();
    }
    if (j->t == J_OBJ) j->k[j->n] = key;
    j->v[j->n++] = v;
}

static void ws(P *p) { while (*p->p == ' ' || *p->p == '\t' || *p->p == '\r' || *p->p == '\n') p->p++; }

static int hex4(P *p)
{
    int u = 0;
    for (int i = 0; i < 4; i++, p->p++) {
        char c = *p->p;
        int d = c >= '0' && c <= '9' ? c - '0' : (c | 32) >= 'a' && (c | 32) <= 'f' ? (c | 32) - 'a' + 10 : -1;
        if (d < 0) return -1;
        u = u * 16 + d;
    }
    return u;
}

static void utf8(B *b, unsigned u)
{
    if (u < 0x80) bputc(b, (char)u);
    else if (u < 0x800) { bputc(b, (char)(0xC0 | u >> 6)); bputc(b, (char)(0x80 | (u & 63))); }
    else if (u < 0x10000) { bputc(b, (char)(0xE0 | u >> 12)); bputc(b, (char)(0x80 | (u >> 6 & 63))); bputc(b, (char)(0x80 | (u & 63))); }
    else { bputc(b, (char)(0xF0 | u >> 18)); bputc(b, (char)(0x80 | (u >> 12 & 63)));
           bputc(b, (char)(0x80 | (u >> 6 & 63))); bputc(b, (char)(0x80 | (u & 63))); }
}

/* A string token; returns its UTF-8 text (malloc'd) or NULL when malformed. */
static char *pstr(P *p)
{
    B b = { 0 };
    if (*p->p != '"') return NULL;
    p->p++;
    bput(&b, "", 0);
    while (*p->p != '"') {
        unsigned char c = (unsigned char)*p->p++;
        if (c < 0x20) goto bad; /* control characters, and the end of the text */
        if (c != '\\') { bputc(&b, (char)c); continue; }
        switch (c = (unsigned char)*p->p++) {
        case '"': case '\\': case '/': bputc(&b, (char)c); break;
        case 'b': bputc(&b, '\b'); break;
        case 'f': bputc(&b, '\f'); break;
        case 'n': bputc(&b, '\n'); break;
        case 'r': bputc(&b, '\r'); break;
        case 't': bputc(&b, '\t'); break;
        case 'u': {
            int u = hex4(p);
            if (u < 0) goto bad;
            if (u >= 0xD800 && u < 0xDC00 && p->p[0] == '\\' && p->p[1] == 'u') {
                const char *save = p->p;
                p->p += 2;
                int lo = hex4(p);
                if (lo >= 0xDC00 && lo < 0xE000) u = 0x10000 + ((u - 0xD800) << 10) + (lo - 0xDC00);
                else p->p = save;
            }
            utf8(&b, u >= 0xD800 && u < 0xE000 ? 0xFFFD : (unsigned)u); /* lone surrogate */
            break;
        }
        default: goto bad;
        }
    }
    p->p++;
    return b.p;
bad:
    free(b.p);
    return NULL;
}

static int isdig(char c) { return c >= '0' && c <= '9'; }

static J *pval(P *p)
{
    ws(p);
    if (p->depth >= 512) return NULL;
    J *j = calloc(1, sizeof *j);
    if (!j) return NULL;
    char c = *p->p;
    if (c == '{' || c == '[') {
        char close = c == '{' ? '}' : ']';
        j->t = c == '{' ? J_OBJ : J_ARR;
        p->p++;
        ws(p);
        if (*p->p == close) { p->p++; return j; }
        for (;;) {
            char *key = NULL;
            if (j->t == J_OBJ) {
                ws(p);
                if (!(key = pstr(p))) goto bad;
                ws(p);
                if (*p->p != ':') { free(key); goto bad; }
                p->p++;
            }
            p->depth++;
            J *v = pval(p);
            p->depth--;
            if (!v) { free(key); goto bad; }
            jadd(j, key, v);
            ws(p);
            c = *p->p++;
            if (c == close) return j;
            if (c != ',') goto bad;
        }
    }
    if (c == '"') { j->t = J_STR; if (!(j->s = pstr(p))) goto bad; return j; }
    if (!strncmp(p->p, "true", 4)) { j->t = J_TRUE; p->p += 4; return j; }
    if (!strncmp(p->p, "false", 5)) { j->t = J_FALSE; p->p += 5; return j; }
    if (!strncmp(p->p, "null", 4)) { j->t = J_NULL; p->p += 4; return j; }
    const char *q = p->p; /* number: -?(0|[1-9][0-9]*)(.[0-9]+)?([eE][+-]?[0-9]+)? */
    if (*q == '-') q++;
    if (!isdig(*q)) goto bad;
    if (*q == '0') q++; else while (isdig(*q)) q++;
    if (*q == '.') { if (!isdig(*++q)) goto bad; while (isdig(*q)) q++; }
    if (*q == 'e' || *q == 'E') { q++; if (*q == '+' || *q == '-') q++; if (!isdig(*q)) goto bad; while (isdig(*q)) q++; }
    j->t = J_NUM;
    if (!(j->s = malloc((size_t)(q - p->p) + 1))) goto bad;
    memcpy(j->s, p->p, (size_t)(q - p->p));
    j->s[q - p->p] = 0;
    p->p = q;
    return j;
bad:
    jfree(j);
    return NULL;
}

static J *get(const J *j, const char *key)
{
    if (j && j->t == J_OBJ)
        for (int i = 0; i < j->n; i++) if (!strcmp(j->k[i], key)) return j->v[i];
    return NULL;
}
static const char *gets_(const J *j, const char *key) { J *v = get(j, key); return v && v->t == J_STR ? v->s : NULL; }
static int count(const J *j, const char *key) { J *v = get(j, key); return v && v->t == J_ARR ? v->n : 0; }

/* ---- the checks ---- */
typedef struct { B err; int nerr, machines, states, transitions; } C;

static void adderr(C *c, int number, const char *text, const char *loc, const char *expression)
{
    bputs(&c->err, c->nerr++ ? ",\n    " : "\n    ");
    bprintf(&c->err, "{\"ErrorNumber\": %d, \"ErrorText\": ", number);
    bjson(&c->err, text);
    bputs(&c->err, ", \"Location\": ");
    bjson(&c->err, loc);
    /* Always an array: the reflectors call Parameters.Any without a null check. */
    bputs(&c->err, ", \"Parameters\": [");
    if (expression) {
        bputs(&c->err, "{\"ParameterNumber\": 1, \"ParameterText\": \"Expression:\", \"Text\": ");
        bjson(&c->err, expression);
        bputc(&c->err, '}');
    }
    bputs(&c->err, "]}");
}

static int balanced(const char *s)
{
    int depth = 0;
    for (; *s; s++) {
        if (*s == '(') depth++;
        else if (*s == ')' && --depth < 0) return 0;
    }
    return depth == 0;
}

static char *join(const char *a, const char *b)
{
    size_t na = strlen(a), nb = strlen(b);
    char *s = malloc(na + nb + 2);
    if (!s) abort();
    memcpy(s, a, na);
    s[na] = '/';
    memcpy(s + na + 1, b, nb + 1);
    return s;
}

/* One state machine or state; loc is its location: "/<machine>" or "/<machine>/<state path>".
 * The initial state check is made on state machines only (machine != 0). */
static void walk(C *c, const J *node, const char *loc, int machine)
{
    B text = { 0 };
    J *subs = get(node, "substates"), *trans = get(node, "transitions");
    if (subs && subs->t == J_ARR && subs->n > 0) {
        const char *initial = gets_(node, "initial_state");
        if (machine && !(initial && *initial)) {
            bputs(&text, "No initial state in "); bputs(&text, loc);
            adderr(c, E_NO_INITIAL, text.p, loc, NULL);
        }
        for (int i = 0; i < subs->n; i++) {
            const J *s = subs->v[i];
            if (!s || s->t != J_OBJ) continue;
            const char *name = gets_(s, "name");
            char *path = join(loc, name ? name : "");
            c->states++;
            int earlier = 0;
            for (int k = 0; k < i; k++) {
                const char *other = gets_(subs->v[k], "name");
                earlier += name && other && !strcmp(name, other);
            }
            if (earlier == 1) { /* report a reused name once, at its second use */
                text.n = 0;
                bputs(&text, "State name used more than once: "); bputs(&text, name);
                adderr(c, E_NAME_REUSED, text.p, path, NULL);
            }
            walk(c, s, path, 0);
            free(path);
        }
    }
    for (int i = 0; trans && trans->t == J_ARR && i < trans->n; i++) {
        const char *expression = gets_(trans->v[i], "expression");
        c->transitions++;
        if (expression && !balanced(expression)) {
            text.n = 0;
            bputs(&text, "Unmatched parenthesis in expression: "); bputs(&text, expression);
            adderr(c, E_UNMATCHED_PAREN, text.p, loc, expression);
        }
    }
    free(text.p);
}

/* ---- files ---- */
static char *readall(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    B b = { 0 };
    char tmp[65536];
    size_t n;
    bput(&b, "", 0);
    while ((n = fread(tmp, 1, sizeof tmp, f)) > 0) bput(&b, tmp, n);
    int failed = ferror(f);
    fclose(f);
    if (failed) { free(b.p); return NULL; }
    *len = b.n;
    return b.p;
}

static int wfile(const char *path, const char *data, size_t n)
{
    FILE *f = fopen(path, "wb");
    if (!f) return -1;
    size_t w = fwrite(data, 1, n, f);
    return fclose(f) == 0 && w == n ? 0 : -1;
}

static int werrors(const char *path, C *c)
{
    B b = { 0 };
    bputs(&b, "{\"Error\": [");
    if (c->nerr) { bput(&b, c->err.p, c->err.n); bputs(&b, "\n"); }
    bputs(&b, "]}\n");
    int r = wfile(path, b.p, b.n);
    free(b.p);
    return r;
}

EXPORT int CompileFromFile(const char *json, const char *bin, const char *report, const char *errors)
{
    if (!json || !bin || !report || !errors) return E_INVALID_PARAMETER;
    C c = { { 0 }, 0, 0, 0, 0 };
    size_t len = 0;
    char *data = readall(json, &len);
    J *root = NULL;
    if (data) {
        P p = { data, data + len, 0 };
        if (len >= 3 && !memcmp(data, "\xEF\xBB\xBF", 3)) p.p += 3; /* UTF-8 byte order mark */
        root = pval(&p);
        ws(&p);
        if (root && (p.p != p.e || root->t != J_OBJ)) { jfree(root); root = NULL; }
    }
    if (!root) { /* unreadable: say so in the error file too, where it can be written */
        adderr(&c, E_FILE_NOT_FOUND, data ? "The program file is not valid JSON" : "The program file cannot be read", "/", NULL);
        werrors(errors, &c);
        free(c.err.p); free(data);
        return E_FILE_NOT_FOUND;
    }

    J *machines = get(root, "state_machines");
    for (int i = 0; machines && machines->t == J_ARR && i < machines->n; i++) {
        const J *m = machines->v[i];
        if (!m || m->t != J_OBJ) continue;
        const char *name = gets_(m, "name");
        char *loc = join("", name ? name : "");
        c.machines++;
        walk(&c, m, loc, 1);
        free(loc);
    }

    int di = count(root, "digital_inputs"), dout = count(root, "digital_outputs"), ai = count(root, "analog_inputs"), vars = 0;
    J *v = get(root, "variables");
    for (int i = 0; v && v->t == J_ARR && i < v->n; i++) {
        const char *config = gets_(v->v[i], "config_type");
        vars += config && strcmp(config, "unused") != 0;
    }
    const char *module = gets_(root, "module_type");
    B r = { 0 };
    bputs(&r, "SMEE compiler stand-in report\nProgram: "); bputs(&r, json);
    bputs(&r, "\nModule type: "); bputs(&r, module ? module : "(none)");
    bprintf(&r, "\nState machines: %d\nStates: %d\nTransitions: %d\n", c.machines, c.states, c.transitions);
    bprintf(&r, "Channels: %d (digital inputs %d, digital outputs %d, analog inputs %d)\n", di + dout + ai, di, dout, ai);
    bprintf(&r, "Variables in use: %d\nErrors: %d\n", vars, c.nerr);
    if (c.nerr) bputs(&r, "Image: not written (errors)\n");
    else { bputs(&r, "Image: "); bputs(&r, bin); bprintf(&r, " (%lu bytes)\n", (unsigned long)len); }

    int failed = werrors(errors, &c) != 0;
    if (c.nerr) remove(bin); /* no image from a program with errors, and no stale one either */
    else failed |= wfile(bin, data, len) != 0;
    failed |= wfile(report, r.p, r.n) != 0;

    free(r.p); free(c.err.p); free(data); jfree(root);
    return failed ? E_FILE_WRITE : c.nerr ? E_SEE_FILE : 0;
}

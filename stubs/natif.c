/* Outils communs aux remplaçants des DLL Windows (voir natif.h). */
#include "natif.h"

#include <dirent.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

char *natif_joindre(const char *a, const char *b)
{
    size_t la = strlen(a), lb = strlen(b);
    char *r = malloc(la + lb + 1);
    if (r) {
        memcpy(r, a, la);
        memcpy(r + la, b, lb + 1);
    }
    return r;
}

/* Chemin Linux du chemin Windows : '\' -> '/', puis variante de casse si le nom
   exact n'existe pas et qu'une variante existe dans le dossier. */
static char *resoudre(const char *chemin)
{
    char *p = natif_joindre(chemin, "");
    if (!p)
        return NULL;
    for (char *c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    if (access(p, F_OK) == 0)
        return p;

    char *sep = strrchr(p, '/');
    const char *nom = sep ? sep + 1 : p;
    char *dossier = sep ? strndup(p, (size_t)(sep - p) + 1) : natif_joindre("", "");
    if (!dossier)
        return p;
    DIR *d = opendir(*dossier ? dossier : ".");
    char *trouve = NULL;
    if (d) {
        struct dirent *e;
        while ((e = readdir(d)) != NULL)
            if (strcasecmp(e->d_name, nom) == 0) {
                trouve = natif_joindre(dossier, e->d_name);
                break;
            }
        closedir(d);
    }
    free(dossier);
    if (trouve) {
        free(p);
        return trouve;
    }
    return p;
}

FILE *natif_ouvrir(const char *chemin, const char *mode)
{
    if (!chemin || !*chemin)
        return NULL;
    char *p = resoudre(chemin);
    if (!p)
        return NULL;
    FILE *f = fopen(p, mode);
    free(p);
    return f;
}

int natif_lire_lignes(const char *chemin, natif_lignes *ls)
{
    ls->l = NULL;
    ls->lg = NULL;
    ls->n = 0;
    FILE *f = natif_ouvrir(chemin, "rb");
    if (!f)
        return -1;

    size_t cap = 0;
    char *buf = NULL;
    size_t taille = 0;
    ssize_t lu;
    int res = 0;
    while ((lu = getline(&buf, &taille, f)) >= 0) {
        size_t lg = (size_t)lu;
        if (lg > 0 && buf[lg - 1] == '\n')
            lg--;
        if (lg > 0 && buf[lg - 1] == '\r')
            lg--;
        if (ls->n == cap) {
            cap = cap ? cap * 2 : 256;
            char **nl = realloc(ls->l, cap * sizeof *nl);
            size_t *ng = nl ? realloc(ls->lg, cap * sizeof *ng) : NULL;
            if (nl)
                ls->l = nl;
            if (!ng) {
                res = -1;
                break;
            }
            ls->lg = ng;
        }
        const char *debut = buf;
        if (ls->n == 0 && lg >= 3 && memcmp(buf, "\xEF\xBB\xBF", 3) == 0) {
            debut += 3; /* marque d'ordre UTF-8 écrite par les StreamWriter de Mono */
            lg -= 3;
        }
        char *ligne = malloc(lg + 1);
        if (!ligne) {
            res = -1;
            break;
        }
        memcpy(ligne, debut, lg);
        ligne[lg] = '\0';
        ls->l[ls->n] = ligne;
        ls->lg[ls->n++] = lg;
    }
    if (ferror(f))
        res = -1;
    free(buf);
    fclose(f);
    if (res)
        natif_liberer_lignes(ls);
    return res;
}

void natif_liberer_lignes(natif_lignes *ls)
{
    for (size_t i = 0; i < ls->n; i++)
        free(ls->l[i]);
    free(ls->l);
    free(ls->lg);
    ls->l = NULL;
    ls->lg = NULL;
    ls->n = 0;
}

void natif_ecrire(FILE *f, const char *s, size_t lg)
{
    fwrite(s, 1, lg, f);
    fputs("\r\n", f);
}

int natif_index_creer(natif_index *ix, size_t n, size_t lg)
{
    ix->taille = 16;
    while (ix->taille < 2 * n + 2)
        ix->taille *= 2;
    ix->lg = lg;
    ix->cle = calloc(ix->taille, sizeof *ix->cle);
    ix->val = calloc(ix->taille, sizeof *ix->val);
    if (!ix->cle || !ix->val) {
        natif_index_liberer(ix);
        return -1;
    }
    return 0;
}

size_t *natif_index_chercher(natif_index *ix, const char *cle, int *nouveau)
{
    uint64_t h = 1469598103934665603u; /* FNV-1a */
    for (size_t i = 0; i < ix->lg; i++)
        h = (h ^ (unsigned char)cle[i]) * 1099511628211u;
    size_t i = (size_t)h & (ix->taille - 1);
    while (ix->cle[i]) {
        if (memcmp(ix->cle[i], cle, ix->lg) == 0) {
            if (nouveau)
                *nouveau = 0;
            return &ix->val[i];
        }
        i = (i + 1) & (ix->taille - 1);
    }
    if (!nouveau)
        return NULL;
    ix->cle[i] = cle;
    ix->val[i] = 0;
    *nouveau = 1;
    return &ix->val[i];
}

void natif_index_liberer(natif_index *ix)
{
    free(ix->cle);
    free(ix->val);
    ix->cle = NULL;
    ix->val = NULL;
}

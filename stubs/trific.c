/* Remplaçant de trific.dll (bibliothèque de tri) : trie les lignes d'un fichier
   selon les clés décrites dans un fichier .ssp, avec filtrage des doublons.
   Retour : 0 succès, 1 .ssp illisible ou incomplet, 2 entrée illisible,
   3 sortie non créée, 4 journal non ouvert, 5 mémoire insuffisante. */
#include "natif.h"

#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_CLES 16

enum { FILTRE_AUCUN, FILTRE_LIGNE, FILTRE_CLES };

typedef struct {
    size_t pos, lg;
} cle_tri;

typedef struct {
    const natif_lignes *ls;
    cle_tri cles[MAX_CLES];
    int ncles;
} contexte;

/* Compare les clés des lignes a et b (les lignes courtes sont complétées par des espaces). */
static int comparer(const contexte *c, size_t a, size_t b)
{
    const char *la = c->ls->l[a], *lb = c->ls->l[b];
    size_t na = c->ls->lg[a], nb = c->ls->lg[b];
    for (int k = 0; k < c->ncles; k++)
        for (size_t i = c->cles[k].pos; i < c->cles[k].pos + c->cles[k].lg; i++) {
            unsigned char ca = i < na ? (unsigned char)la[i] : ' ';
            unsigned char cb = i < nb ? (unsigned char)lb[i] : ' ';
            if (ca != cb)
                return ca < cb ? -1 : 1;
        }
    return 0;
}

/* Tri fusion (stable) du tableau d'indices t. */
static void trier(size_t *t, size_t *tmp, size_t n, const contexte *c)
{
    if (n < 2)
        return;
    size_t m = n / 2, i = 0, j = m, k = 0;
    trier(t, tmp, m, c);
    trier(t + m, tmp, n - m, c);
    while (i < m && j < n)
        tmp[k++] = comparer(c, t[j], t[i]) < 0 ? t[j++] : t[i++];
    while (i < m)
        tmp[k++] = t[i++];
    while (j < n)
        tmp[k++] = t[j++];
    memcpy(t, tmp, n * sizeof *t);
}

/* Si la ligne est "MOT(...)", renvoie le contenu entre la première '(' et la dernière ')'. */
static char *argument(char *ligne, const char *mot)
{
    size_t n = strlen(mot);
    while (*ligne == ' ' || *ligne == '\t')
        ligne++;
    char *fin = strrchr(ligne, ')');
    if (strncasecmp(ligne, mot, n) != 0 || ligne[n] != '(' || !fin || fin < ligne + n)
        return NULL;
    *fin = '\0';
    return ligne + n + 1;
}

int trific(const char *sspFile, uint64_t *read, uint64_t *dropped)
{
    *read = 0;
    *dropped = 0;

    natif_lignes ssp;
    if (natif_lire_lignes(sspFile, &ssp) != 0)
        return 1;
    const char *entree = NULL, *sortie = NULL, *journal = NULL;
    contexte c = { 0 };
    int filtre = FILTRE_AUCUN, res = 0;
    for (size_t i = 0; i < ssp.n && !res; i++) {
        char *a;
        if ((a = argument(ssp.l[i], "INPUTFILE")) != NULL)
            entree = a;
        else if ((a = argument(ssp.l[i], "OUTPUTFILE")) != NULL)
            sortie = a;
        else if ((a = argument(ssp.l[i], "LOGFILE")) != NULL) {
            char *v = strrchr(a, ',');
            if (v)
                *v = '\0'; /* retire ",TRUE" */
            journal = a;
        } else if ((a = argument(ssp.l[i], "KEY")) != NULL) {
            /* KEY(type,ordre,champ,position,longueur) : les deux derniers nombres */
            char *v = strrchr(a, ',');
            if (!v || c.ncles == MAX_CLES) {
                res = 1;
                break;
            }
            c.cles[c.ncles].lg = strtoul(v + 1, NULL, 10);
            *v = '\0';
            v = strrchr(a, ',');
            c.cles[c.ncles++].pos = strtoul(v ? v + 1 : a, NULL, 10);
        } else if ((a = argument(ssp.l[i], "FILTER")) != NULL) {
            char *v = strrchr(a, ',');
            v = v ? v + 1 : a;
            while (*v == ' ')
                v++;
            if (strncasecmp(v, "RECORD", 6) == 0)
                filtre = FILTRE_LIGNE;
            else if (strncasecmp(v, "KEYS", 4) == 0)
                filtre = FILTRE_CLES;
        }
    }
    if (!res && (!entree || !*entree))
        res = 2;
    else if (!res && (!sortie || !*sortie))
        res = 3;

    natif_lignes ls = { 0 };
    if (!res && natif_lire_lignes(entree, &ls) != 0)
        res = 2;
    size_t *ordre = NULL, *tmp = NULL;
    if (!res && ls.n > 0) {
        ordre = malloc(ls.n * sizeof *ordre);
        tmp = malloc(ls.n * sizeof *tmp);
        if (!ordre || !tmp)
            res = 5;
    }
    FILE *fs = NULL, *fj = NULL;
    if (!res && (fs = natif_ouvrir(sortie, "wb")) == NULL)
        res = 3;

    if (!res) {
        c.ls = &ls;
        for (size_t i = 0; i < ls.n; i++)
            ordre[i] = i;
        trier(ordre, tmp, ls.n, &c);

        size_t garde = SIZE_MAX; /* dernière ligne gardée */
        for (size_t k = 0; k < ls.n; k++) {
            size_t i = ordre[k];
            int doublon = 0;
            if (garde != SIZE_MAX && filtre == FILTRE_LIGNE)
                doublon = ls.lg[i] == ls.lg[garde] && memcmp(ls.l[i], ls.l[garde], ls.lg[i]) == 0;
            else if (garde != SIZE_MAX && filtre == FILTRE_CLES)
                doublon = comparer(&c, i, garde) == 0;
            if (!doublon) {
                natif_ecrire(fs, ls.l[i], ls.lg[i]);
                garde = i;
                continue;
            }
            (*dropped)++;
            if (journal && *journal) {
                if (!fj && (fj = natif_ouvrir(journal, "ab")) == NULL) {
                    res = 4;
                    journal = NULL;
                    continue;
                }
                natif_ecrire(fj, ls.l[i], ls.lg[i]);
            }
        }
        *read = ls.n;
        if (fclose(fs) != 0)
            res = 3;
        if (fj && fclose(fj) != 0)
            res = 4;
    }
    free(ordre);
    free(tmp);
    natif_liberer_lignes(&ls);
    natif_liberer_lignes(&ssp);
    return res;
}

/* Remplaçant de librapss.dll (genere_rapss) : produit le RAPSS à partir du fichier
   RPSS nommé dans la section [PAPRICA] du fichier ini, en numérotant les séjours.
   Retour : 0 succès, 1 ini illisible ou incomplet, 2 bornes invalides,
   3 entrée illisible, 4 sortie non créée, 5 mémoire insuffisante. */
#include "natif.h"

#include <stdlib.h>
#include <string.h>

#define POS_SEJ 41      /* numéro de séjour [41,61) */
#define LG_SEJ 20
#define POS_DATE 85     /* date d'entrée JJMMAAAA [85,93) */
#define LG_MIN 135      /* longueur minimale d'une ligne valide */
#define LG_CHEMIN 4096

enum { ENT, SOR, NUMSEQ, ERRB, ERRNB, DIFF, LOG, NB_FIC };
static const char *const cles_ini[NB_FIC] = {
    "FicRAPSSent", "FicRAPSSsor", "FicNumSejNumSeq", "FicErrBloq",
    "FicErrNonBloq", "FicDiff", "FicLog"
};

/* Valeur des n chiffres de s, ou -1 si un caractère n'est pas un chiffre. */
static long nombre(const char *s, int n)
{
    long v = 0;
    for (int i = 0; i < n; i++) {
        if (s[i] < '0' || s[i] > '9')
            return -1;
        v = v * 10 + (s[i] - '0');
    }
    return v;
}

/* Date JJMMAAAA -> AAAAMMJJ, ou -1 si ce n'est pas une date du calendrier. */
static long date_num(const char *s)
{
    static const int jours[12] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    long j = nombre(s, 2), m = nombre(s + 2, 2), a = nombre(s + 4, 4);
    if (j < 1 || m < 1 || m > 12 || a < 1)
        return -1;
    int bis = (a % 4 == 0 && a % 100 != 0) || a % 400 == 0;
    if (j > jours[m - 1] + (m == 2 && bis))
        return -1;
    return a * 10000 + m * 100 + j;
}

int genere_rapss(const char *ficIni, const char *dateDeb, const char *dateFin)
{
    /* Fichier ini et noms des fichiers */
    FILE *fi = natif_ouvrir(ficIni, "rb");
    if (!fi)
        return 1;
    fclose(fi);
    char noms[NB_FIC][LG_CHEMIN];
    for (int k = 0; k < NB_FIC; k++)
        if (GetPrivateProfileString("PAPRICA", cles_ini[k], "", noms[k], LG_CHEMIN, ficIni) == 0)
            return 1;

    /* Bornes exclues */
    long deb = dateDeb && strlen(dateDeb) == 8 ? date_num(dateDeb) : -1;
    long fin = dateFin && strlen(dateFin) == 8 ? date_num(dateFin) : -1;
    if (deb < 0 || fin < 0)
        return 2;

    natif_lignes ls;
    if (natif_lire_lignes(noms[ENT], &ls) != 0)
        return 3;

    /* Numéros d'ordre des séjours, dans l'ordre de première apparition */
    natif_index ix = { 0 };
    size_t *premiere = malloc((ls.n + 1) * sizeof *premiere); /* 1re ligne du séjour */
    size_t *lues = calloc(ls.n + 1, sizeof *lues);
    size_t *ecrites = calloc(ls.n + 1, sizeof *ecrites);
    size_t *num = malloc((ls.n + 1) * sizeof *num); /* numéro de chaque ligne (0 : aucun) */
    size_t nsej = 0;
    int res = 0;
    if (!premiere || !lues || !ecrites || !num || natif_index_creer(&ix, ls.n, LG_SEJ) != 0)
        res = 5;
    for (size_t i = 0; !res && i < ls.n; i++) {
        num[i] = 0;
        if (ls.lg[i] < POS_SEJ + LG_SEJ)
            continue;
        int nouveau;
        size_t *v = natif_index_chercher(&ix, ls.l[i] + POS_SEJ, &nouveau);
        if (nouveau) {
            *v = ++nsej;
            premiere[nsej] = i;
        }
        num[i] = *v;
        lues[*v]++;
    }

    FILE *f[NB_FIC] = { NULL };
    for (int k = SOR; !res && k < NB_FIC; k++)
        if ((f[k] = natif_ouvrir(noms[k], "wb")) == NULL)
            res = 4;

    size_t nrejet = 0, nhors = 0, necrit = 0;
    for (size_t i = 0; !res && i < ls.n; i++) {
        const char *l = ls.l[i];
        long d;
        if (ls.lg[i] < LG_MIN) {
            fprintf(f[ERRB], "Ligne %zu : ligne trop courte (%zu caractères) : %s\r\n",
                    i + 1, ls.lg[i], l);
            nrejet++;
        } else if ((d = date_num(l + POS_DATE)) < 0) {
            fprintf(f[ERRB], "Ligne %zu : date d'entrée invalide : %s\r\n", i + 1, l);
            nrejet++;
        } else if (d <= deb || d >= fin) {
            fprintf(f[ERRNB], "Ligne %zu : date d'entrée hors période : %s\r\n", i + 1, l);
            nhors++;
        } else {
            /* le numéro de séjour est remplacé par le numéro d'ordre sur 20 caractères */
            char zone[LG_SEJ + 1];
            snprintf(zone, sizeof zone, "%05zu%-15s", num[i], "");
            fwrite(l, 1, POS_SEJ, f[SOR]);
            fwrite(zone, 1, LG_SEJ, f[SOR]);
            natif_ecrire(f[SOR], l + POS_SEJ + LG_SEJ, ls.lg[i] - POS_SEJ - LG_SEJ);
            ecrites[num[i]]++;
            necrit++;
        }
    }

    for (size_t s = 1; !res && s <= nsej; s++) {
        const char *sej = ls.l[premiere[s]] + POS_SEJ;
        fprintf(f[NUMSEQ], "%.*s%05zu\r\n", LG_SEJ, sej, s);
        if (lues[s] != ecrites[s])
            fprintf(f[DIFF], "%.*s : %zu ligne(s) lue(s), %zu écrite(s)\r\n",
                    LG_SEJ, sej, lues[s], ecrites[s]);
    }
    if (!res)
        fprintf(f[LOG],
                "Lignes lues : %zu\r\n"
                "Lignes écrites dans le RAPSS : %zu\r\n"
                "Lignes rejetées : %zu\r\n"
                "Lignes hors période : %zu\r\n"
                "Nombre de séjours : %zu\r\n",
                ls.n, necrit, nrejet, nhors, nsej);

    for (int k = SOR; k < NB_FIC; k++)
        if (f[k] && fclose(f[k]) != 0 && !res)
            res = 4;
    natif_index_liberer(&ix);
    free(premiere);
    free(lues);
    free(ecrites);
    free(num);
    natif_liberer_lignes(&ls);
    return res;
}

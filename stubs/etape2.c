/* Remplaçant de etape2.dll : chaîne SRPSSA et ANO-PMSI sur le numéro de séjour PMSI
   et écrit wks\<nom>.ano ; les séjours sans patient vont dans etape1.err.
   Retour : 0 succès, 1 SRPSSA illisible, 2 ANO-PMSI illisible, 3 sortie non créée,
   4 etape1.err non ouvert, 5 mémoire insuffisante. */
#include "natif.h"

#include <stdlib.h>
#include <string.h>

#define LG_SEJ 20
#define LG_SRPSSA 51    /* séjour(20) date(8) n° d'ordre(5) FINESS(9) FINESS géo(9) */
#define LG_ANOPMSI 42   /* codes retour(5) clé anonyme(17) séjour PMSI(20) */

int etape2(const char *appDir, const char *name)
{
    char *fsrpssa = natif_joindre(appDir, "wks\\SRPSSA.$$$.srt");
    char *fanopmsi = natif_joindre(appDir, "wks\\ANO-PMSI.$$$.srt");
    char *err = natif_joindre(appDir, "wks\\etape1.err");
    char *base = natif_joindre(appDir, "wks\\");
    char *sans_ext = base ? natif_joindre(base, name) : NULL;
    char *sortie = sans_ext ? natif_joindre(sans_ext, ".ano") : NULL;
    natif_lignes srpssa = { 0 }, ano = { 0 };
    natif_index ix = { 0 };
    FILE *fs = NULL, *fe = NULL;
    int res = 0;

    if (!fsrpssa || !fanopmsi || !err || !sortie)
        res = 5;
    else if (natif_lire_lignes(fsrpssa, &srpssa) != 0)
        res = 1;
    else if (natif_lire_lignes(fanopmsi, &ano) != 0)
        res = 2;
    else if (natif_index_creer(&ix, ano.n, LG_SEJ) != 0)
        res = 5;

    /* Index ANO-PMSI : séjour PMSI -> 1re ligne du fichier */
    for (size_t i = 0; !res && i < ano.n; i++) {
        int nouveau;
        if (ano.lg[i] < LG_ANOPMSI)
            continue;
        size_t *v = natif_index_chercher(&ix, ano.l[i] + 22, &nouveau);
        if (nouveau)
            *v = i;
    }

    if (!res && (fs = natif_ouvrir(sortie, "wb")) == NULL)
        res = 3;
    for (size_t i = 0; !res && i < srpssa.n; i++) {
        const char *l = srpssa.l[i];
        size_t *v = NULL;
        if (srpssa.lg[i] == 0)
            continue;
        if (srpssa.lg[i] >= LG_SRPSSA && (v = natif_index_chercher(&ix, l, NULL)) != NULL) {
            const char *a = ano.l[*v];
            /* FINESS(9) n° d'ordre(5) codes retour(5) clé anonyme(17) date d'entrée(8) */
            fprintf(fs, "%.9s%.5s%.5s%.17s%.8s\r\n", l + 33, l + 28, a, a + 5, l + 20);
            continue;
        }
        if (!fe && (fe = natif_ouvrir(err, "ab")) == NULL) {
            res = 4;
            break;
        }
        if (srpssa.lg[i] < LG_SRPSSA)
            fprintf(fe, "Ligne SRPSSA trop courte : %s\r\n", l);
        else
            fprintf(fe, "Séjour sans patient : %.20s\r\n", l);
    }

    if (fs && fclose(fs) != 0 && !res)
        res = 3;
    if (fe && fclose(fe) != 0 && !res)
        res = 4;
    natif_index_liberer(&ix);
    natif_liberer_lignes(&srpssa);
    natif_liberer_lignes(&ano);
    free(fsrpssa);
    free(fanopmsi);
    free(err);
    free(base);
    free(sans_ext);
    free(sortie);
    return res;
}
